using System;

namespace VideoOS.Transact
{
    /// <summary>
    /// A Provider Attribute used for identifying providers.
    /// </summary>
    public class TransactProviderAttribute : Attribute
    {
        private Guid _id = Guid.Empty;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Return the guid of the provider</returns>
        public Guid Id
        {
            get { return _id; }
        }
      
        /// <summary>
        /// Set provider information using constructor
        /// </summary>
        /// <param name="sId">The Guid as a string</param>
        public TransactProviderAttribute(string sId)
        {
            _id = new Guid(sId);
        }
    }
}
