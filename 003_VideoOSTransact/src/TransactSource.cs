using System;
using System.Collections.Generic;
using System.Xml;

namespace VideoOS.Transact
{
    /// <summary>
    /// A source of receipt data (a cash register), handled by one provider.
    /// </summary>
    public class TransactSource : MarshalByRefObject, ITransactSource, IInternalTransactSource
    {
        private Guid _id;
        private int _comId;
        private string _name;
        private ITransactProvider _provider;
        private IProperties _properties = new Properties();
        private ITransactSourceConfiguration _configuration;
        private int _daysToKeepTransactions;
        private List<ITransactEventConfiguration> _eventConfigurations = new List<ITransactEventConfiguration>();

        /// <summary>
        /// Create a source
        /// </summary>
        /// <param name="id">Source id</param>
        /// <param name="comId">The COM id of the source</param>
        /// <param name="name">Source name</param>
        /// <param name="provider">The provider that handles the source (may be null)</param>
        public TransactSource(Guid id, int comId, string name, ITransactProvider provider)
        {
            _id = id;
            _comId = comId;
            _name = name;
            _provider = provider;
        }

        #region ITransactSource Members

        /// <summary>Source id</summary>
        public Guid Id { get { return _id; } set { _id = value; } }

        /// <summary>COM id</summary>
        public int ComId { get { return _comId; } set { _comId = value; } }

        /// <summary>Source name</summary>
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>The provider that handles the source</summary>
        public ITransactProvider Provider { get { return _provider; } }

        /// <summary>The source properties</summary>
        public IProperties Properties { get { return _properties; } }

        /// <summary>The configuration the source uses</summary>
        public ITransactSourceConfiguration Configuration { get { return _configuration; } }

        /// <summary>Days to keep transactions</summary>
        public int DaysToKeepTransactions { get { return _daysToKeepTransactions; } }

        /// <summary>Id of the last line received</summary>
        public int LastTransactionLineId { get; set; }

        /// <summary>Id of the latest line stored</summary>
        public int LatestTransactionLineId { get; set; }

        /// <summary>Time of the last line received</summary>
        public DateTime LastTransactionLineTime { get; set; }

        /// <summary>Id of the first line received</summary>
        public int FirstTransactionLineId { get; set; }

        /// <summary>Id of the earliest line stored</summary>
        public int EarliestTransactionLineId { get; set; }

        /// <summary>Time of the first line received</summary>
        public DateTime FirstTransactionLineTime { get; set; }

        /// <summary>The event groups the source belongs to</summary>
        public List<ITransactEventConfiguration> EventConfigurations { get { return _eventConfigurations; } }

        /// <summary>
        /// The source as XML
        /// </summary>
        /// <returns>A Source element with its id, COM id and name</returns>
        public string ToXml()
        {
            XmlDocument xDoc = new XmlDocument();
            XmlElement xSource = xDoc.CreateElement("Source");
            xSource.SetAttribute("Id", _id.ToString());
            xSource.SetAttribute("ComId", _comId.ToString());
            xSource.SetAttribute("Name", _name);
            return xSource.OuterXml;
        }

        #endregion

        #region IInternalTransactSource Members

        void IInternalTransactSource.SetName(string name) { _name = name; }

        void IInternalTransactSource.SetProvider(ITransactProvider provider) { _provider = provider; }

        void IInternalTransactSource.SetProperties(IProperties properties) { _properties = properties; }

        void IInternalTransactSource.SetConfiguration(ITransactSourceConfiguration configuration) { _configuration = configuration; }

        void IInternalTransactSource.SetDaysToKeepTransactions(int days) { _daysToKeepTransactions = days; }

        void IInternalTransactSource.SetEventConfigurations(List<ITransactEventConfiguration> configuration) { _eventConfigurations = configuration; }

        #endregion
    }
}
