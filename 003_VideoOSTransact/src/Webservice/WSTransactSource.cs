using System;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// A transaction source as the web services hand it to their clients.
    /// </summary>
    [DataContract]
    public class WSTransactSource
    {
        private Guid _id;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Returns the id of the source</returns>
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
        /// <returns>Returns the name of the source</returns>
        [DataMember]
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        private int _daysToKeepTransactions;
        /// <summary>
        /// DaysToKeepTransactions
        /// </summary>
        /// <returns>Returns the number of days the transactions of the source are kept</returns>
        [DataMember]
        public int DaysToKeepTransactions
        {
            set { _daysToKeepTransactions = value; }
            get { return _daysToKeepTransactions; }
        }

        private Guid _configurationId;
        /// <summary>
        /// ConfigurationId
        /// </summary>
        /// <returns>Returns the id of the event configuration the source was listed for (Guid.Empty when none)</returns>
        [DataMember]
        public Guid ConfigurationId
        {
            set { _configurationId = value; }
            get { return _configurationId; }
        }

        /// <summary>
        /// WSTransactSource
        /// </summary>
        public WSTransactSource()
        {
            _id = Guid.Empty;
            _name = "";
            _daysToKeepTransactions = 0;
            _configurationId = Guid.Empty;
        }

        /// <summary>
        /// WSTransactSource with params
        /// </summary>
        /// <param name="id">Id of the source</param>
        /// <param name="name">Name of the source</param>
        /// <param name="daysToKeepTransactions">Number of days the transactions are kept</param>
        /// <param name="configurationId">Id of the event configuration the source was listed for</param>
        public WSTransactSource(Guid id, string name, int daysToKeepTransactions, Guid configurationId)
        {
            _id = id;
            _name = name;
            _daysToKeepTransactions = daysToKeepTransactions;
            _configurationId = configurationId;
        }
    }
}
