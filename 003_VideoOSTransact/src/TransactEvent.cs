using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using VideoOS.CommonUtility;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact.Util;

namespace VideoOS.Transact
{
    /// <summary>
    ///<para> Transact Event.</para>
    ///<para> If an event is TCP/UDP enabled, a TCP/UDP event will be sent if the transaction line matched the event criteria</para>
    /// </summary>
    public class TransactEvent : ITransactEvent
    {
        private Guid _id = Guid.Empty;

        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Return the Id of the event</returns>
        public Guid Id
        {
            set { _id = value; }
            get { return _id; }
        }

        private string _name = "";

        /// <summary>
        /// Name
        /// </summary>
        /// <returns>Return the Name of the event. The Name is used to create events in client applications</returns>
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        private string _searchString = "";
        /// <summary>
        /// SearchString
        /// </summary>
        /// <returns>Return the SearchString used for evaluation of new receipt lines</returns>
        public string SearchString
        {
            set
            {
                _searchString = value;
                _cachedRegex = null;
            }
            get { return _searchString; }
        }

        private SearchTypes _searchType;
        /// <summary>
        /// SearchType
        /// </summary>
        /// <returns>Return the SearchType of the event</returns>
        public SearchTypes SearchType
        {
            set
            {
                _searchType = value;
                _cachedRegex = null;
            }
            get { return _searchType; }
        }

        private string _eventString = "";
        
        /// <summary>
        /// EventString
        /// </summary>
        /// <returns>Return the EventString that will be sent when an event has the SimpleString/UDP or RegEx/UDP event type.</returns>
        public string EventString
        {
            set
            {
                _eventString = value;
            }
            get { return _eventString; }
        }

        private bool _caseSensitive;

        /// <summary>
        /// CaseSensitive
        /// </summary>
        /// <returns>Return the CaseSensitive of the event</returns>
        public bool CaseSensitive
        {
            set
            {
                _caseSensitive = value;
                _cachedRegex = null;
            }
            get
            {
                return _caseSensitive;
            }
        }

        private Regex _cachedRegex;

        /// <summary>
        /// Get the expression object for matching with the search expression.<para></para>
        /// Note that the same object is always returned, so do not change it
        /// </summary>
        /// <returns>Regular expression</returns>
        public Regex GetRegularExpression()
        {
            try
            {
                Regex result = _cachedRegex;
                if (result == null)
                {
                    if (_caseSensitive && SearchType == SearchTypes.Regex)
                        result = new Regex(RealSearchString(), RegexOptions.Multiline);
                    else
                        result = new Regex(RealSearchString());
                    _cachedRegex = result;
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string RealSearchString()
        {
            string search;
            if (!_caseSensitive && SearchType != SearchTypes.Regex)
                search = SearchString.ToUpper();
            else
                search = SearchString;
            switch (SearchType)
            {
                case SearchTypes.Simple:
                    search = WildCardRegEx.WildcardToRegex("*" + search + "*");
                    break;
                case SearchTypes.Wildcards:
                    search = WildCardRegEx.WildcardToRegex(search);
                    break;
                case SearchTypes.Exact:
                    search = "^" + Regex.Escape(search) + @"\z";
                    break;
            }
            return search;
        }

        /// <summary>
        /// TransactReaderLineShouldSendEvent
        /// </summary>
        /// <returns>Return true if the TransactReaderLine should send this event</returns>
        public bool ShouldSendEvent(string input)
        {
            try
            {
                if (!_caseSensitive && SearchType != SearchTypes.Regex)
                    //do not match case
                    input = input.ToUpper();

                Regex exp = GetRegularExpression();

                // Check to see if a match occurs in the parsed input
                Match match = exp.Match(input);

                return match.Success;
            }
            catch (Exception ex)
            {
                TransactLogger.LogDebug("Failed to check event: " + ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Create a new TransactEvent
        /// </summary>
        public TransactEvent(Guid id, string name, string searchString, SearchTypes searchType, string eventString, bool caseSensitive)
        {
            _id = id;
            _name = name;
            _searchString = searchString;
            _searchType = searchType;
            _eventString = eventString;
            _caseSensitive = caseSensitive;
        }

        /// <summary>
        /// Create a new TransactEvent
        /// </summary>
        public TransactEvent(Guid id, string name, string searchString, string searchTypeAsString, string eventString, bool caseSensitive)
        {
            _id = id;
            _name = name;
            _searchString = searchString;
            _searchType = (SearchTypes) Enum.Parse(typeof (SearchTypes), searchTypeAsString, true);
            _eventString = eventString;
            _caseSensitive = caseSensitive;
        }
    }

    /// <summary>
    /// Store a list of Events
    /// </summary>
    public class TransactEvents : List<ITransactEvent>, ITransactEvents
    {
        /// <summary>
        /// Find
        /// </summary>
        /// <returns>Return the first ITransactEvent with the eventId</returns>
        public ITransactEvent Find(Guid eventId)
        {
            ITransactEvent retEvent = null;
            foreach (ITransactEvent aEvent in this)
            {
                if (aEvent.Id == eventId)
                {
                    retEvent = aEvent;
                    break;
                }
            }
            return retEvent;
        }

        /// <summary>
        /// Determine whether an element is contained in the list.
        /// </summary>
        /// <param name="eventId">Event ID</param>
        /// <returns>true if the item is found in the list; otherwise, false.</returns>
        public bool Contains(Guid eventId)
        {
            return (Find(eventId) != null);
        }
    }
}
