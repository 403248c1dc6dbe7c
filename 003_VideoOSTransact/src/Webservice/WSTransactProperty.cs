namespace VideoOS.Transact.Webservice
{
    using System.Data.SqlClient;

    using VideoOS.Transact.Reader;


    using VideoOS.Transact.Data;

    using VideoOS.Transact.Util;

    using VideoOS.Transact;
    using System.Runtime.Serialization;

    /// <summary>
    /// Encapsulates a generic transact property
    /// Contains a key/value setup where the meaning
    /// of the entities is not determined here.
    /// </summary>
    [DataContract]
	 public class WSTransactProperty
	 {
        string _key;
        string _value;

        /// <summary>
        /// The key for the property
        /// </summary>
        [DataMember]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// The value for the property
        /// </summary>
        [DataMember]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public WSTransactProperty()
        {
            _key = "";
            _value = "";
        }

        /// <summary>
        /// Constructor for creating a initialized transact property
        /// </summary>
        /// <param name="key">The key for the property</param>
        /// <param name="value">The value for the property</param>
        public WSTransactProperty(string key, string value)
        {
            _key = key;
            _value = value;
        }

	 }
}
