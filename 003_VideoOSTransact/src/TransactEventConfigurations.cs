using System;

namespace VideoOS.Transact
{
    /// <summary>
    ///     Represents a collection of event configurations. Item of the collection are of type
    ///     <see
    ///         cref="Video.Transact.ITransactEventConfiguration" />
    ///     .
    /// </summary>
    /// <seealso cref="T:Video.Transact.ITransactSourceConfiguration"> </seealso>
    /// <seealso cref="T:Video.Transact.ITransactProvider"> </seealso>
    /// <seealso cref="T:Video.Transact.ITransactSourceConfigurations"> </seealso>
    public class TransactEventConfigurations : System.Collections.Generic.List<ITransactEventConfiguration>,
        ITransactEventConfigurations
    {
        /// <summary>
        ///     Locate an event configuration by its Id attribute.
        /// </summary>
        /// <param name="configurationIdId">The id to look for.</param>
        /// <returns>
        ///     The requested configuration if found, otherwise null.
        /// </returns>
        public ITransactEventConfiguration Find(Guid configurationIdId)
        {
            // Returns the first match in list order; Guid.Empty matches any configuration stored
            // with an empty id.
            ITransactEventConfiguration retVal = null;

            foreach (ITransactEventConfiguration config in this)
            {
                if (config.Id == configurationIdId)
                {
                    retVal = config;
                    break;
                }
            }

            return retVal;
        }
    }
}
