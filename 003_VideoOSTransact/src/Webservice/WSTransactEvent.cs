using System;
using System.Xml.Serialization;
using VideoOS.Transact;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// An event defintion used for sending events when receipt lines match event criterias
    /// </summary>
    [DataContract]
    public class WSTransactEvent
    {
        private Guid _id;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Returns the id of the event</returns>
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
        /// <returns>Returns the name of the event</returns>
        [DataMember]
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        private string _searchString;
        /// <summary>
        /// SearchString
        /// </summary>
        /// <returns>Returns the search string which is a simple string or a regular expression</returns>
        [DataMember]
        public string SearchString
        {
            set { _searchString = value; }
            get { return _searchString; }
        }

        private string _searchType;
        /// <summary>
        /// SearchType
        /// </summary>
        /// <returns>Returns the search type (Simple or Regex) of the event</returns>
        [DataMember]
        public string SearchType
        {
            set { _searchType = value; }
            get { return _searchType; }
        }

        private string _eventString;
        /// <summary>
        /// EventString
        /// </summary>
        /// <returns>Return the tcp or UDP string that is send when the receipt line has a simple or regex match</returns>
        [DataMember]
        public string EventString
        {
            set { _eventString = value; }
            get { return _eventString; }
        }

        private bool _caseSensitive;
        /// <summary>
        /// CaseSensitive
        /// </summary>
        /// <returns>Returns whether the event should have a non case sensitive search</returns>
        [DataMember]
        public bool CaseSensitive
        {
            set { _caseSensitive = value; }
            get { return _caseSensitive; }
        }

        /// <summary>
        /// WSTransactEvent
        /// </summary>
        public WSTransactEvent()
        {
            _id = Guid.Empty;
            _name = "";
            _searchString = "";
            _searchType = "Simple";
            _eventString = "";
            _caseSensitive = false;
        }

        /// <summary>
        /// WSTransactEvent with params
        /// </summary>
        public WSTransactEvent(Guid id, string name, string searchString, string searchType, string eventString, bool caseSensitive)
        {
            _id = id;
            _name = name;
            _searchString = searchString;
            _searchType = searchType;
            _eventString = eventString;
            _caseSensitive = caseSensitive;
        }
    }
}
