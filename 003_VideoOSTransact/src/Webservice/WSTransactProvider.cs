using System;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// A transaction provider (plug-in) as the web services hand it to their clients.
    /// </summary>
    [DataContract]
    public class WSTransactProvider
    {
        private Guid _id;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Returns the id of the provider</returns>
        [DataMember]
        public Guid Id
        {
            set { _id = value; }
            get { return _id; }
        }

        private string _name;
        /// <summary>
        /// Name
        /// </summary>
        /// <returns>Returns the name of the provider</returns>
        [DataMember]
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        private string _description;
        /// <summary>
        /// Description
        /// </summary>
        /// <returns>Returns the description of the provider</returns>
        [DataMember]
        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }

        /// <summary>
        /// WSTransactProvider with params
        /// </summary>
        /// <param name="id">Id of the provider</param>
        /// <param name="name">Name of the provider</param>
        /// <param name="description">Description of the provider</param>
        public WSTransactProvider(Guid id, string name, string description)
        {
            _id = id;
            _name = name;
            _description = description;
        }
    }
}
