/*
 * Decides whether a decoded line starts or ends a transaction, and converts filtered byte lines to
 * strings. StreamInputDBStore builds it from the listener's masks, encoding page and search
 * method, then calls ByteListArrayToStringArray, followed by IsStartTransaction and
 * IsEndTransaction for each line. In Events mode each mask is a comma-separated list of event
 * GUIDs matched through TransactEvent; in every other mode the mask is compiled as one regular
 * expression. Regexes, events and the encoding are built lazily on first use and cached, and
 * OnEventUpdated clears only the event caches.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using VideoOS.Transact.Data;
using VideoOS.Transact.Reader;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Represents objectsthat pases the data that comes from the Stream input
    /// (e.i. telling when a transaction starts and when it ends)
    /// </summary>
    public class TransactParser
    {
        private String _startMask = String.Empty;
        private String _stopMask = String.Empty;

        /// <summary>
        /// Set once in the constructor; it decides whether the regex properties or the event
        /// properties below are ever filled.
        /// </summary>
        private MaskPatternMethod _searchMethod;

        private int _encodingPage = Encoding.Default.CodePage;

        private Regex[] _regExsStart = null;
        private Regex[] _regExsStop = null;

        private TransactEvent[] _eventsStart = null;
        private TransactEvent[] _eventsStop = null;
        private TransactEvent[] StartEvents
        {
            get
            {
                // Built only in Events mode with a non-empty mask. An empty array is cached as
                // well, so the lookup is not repeated until OnEventUpdated clears it.
                if (_eventsStart == null && _startMask != String.Empty && _searchMethod == MaskPatternMethod.Events)
                {
                    _eventsStart = GetEventsFromMask(_startMask);
                }
                return _eventsStart;
            }
        }
        private TransactEvent[] StopEvents
        {
            get
            {
                if (_eventsStop == null && _stopMask != String.Empty && _searchMethod == MaskPatternMethod.Events)
                {
                    _eventsStop = GetEventsFromMask(_stopMask);
                }
                return _eventsStop;
            }
        }

        private TransactEvent[] GetEventsFromMask(string mask)
        {
            // parse guids and retrieve events
            string[] guids = mask.Split(',');
            System.Collections.Generic.List<System.Guid> eventIdList = new System.Collections.Generic.List<Guid>();
            foreach (string guidStr in guids)
            {
                Guid g;
                if (Guid.TryParse(guidStr, out g)) eventIdList.Add(g);
            }
            {
                System.Collections.Generic.List<TransactEvent> events = new System.Collections.Generic.List<TransactEvent>();
                foreach (Guid g in eventIdList)
                {
                    // GUIDs with no event on the server are dropped; each event found is copied
                    // into a TransactEvent that carries its search settings.
                    ITransactEvent e = VideoOS.Transact.TransactServer.GetInstance().Events.Find(g);
                    if (e != null)
                    {
                        TransactEvent tEvent = new TransactEvent(e.Id, e.Name, e.SearchString, e.SearchType.ToString(), e.EventString, e.CaseSensitive);
                        events.Add(tEvent);
                    }
                }
                return events.ToArray();
            }
        }
        private Regex[] StartRegexs
        {
            get
            {
                // The mask is used as a regular expression as given; in wildcard mode the listener
                // has already converted it to one.
                if (_regExsStart == null && _startMask != String.Empty && _searchMethod != MaskPatternMethod.Events)
                {
                    // One pattern per mask is compiled. An invalid pattern makes the Regex
                    // constructor throw on first use, and unlike the event arrays, this array is
                    // never rebuilt.
                    _regExsStart = new Regex[1];
                    _regExsStart[0] = new Regex(_startMask);
                }
                return _regExsStart;
            }
        }


        private Regex[] StopRegexs
        {
            get
            {
                if (_regExsStop == null && _stopMask != String.Empty && _searchMethod != MaskPatternMethod.Events)
                {
                    _regExsStop = new Regex[1];
                    _regExsStop[0] = new Regex(_stopMask);
                }
                return _regExsStop;
            }
        }

        private Encoding _converterEncoding = null;

        private Encoding ConverterEncoding
        {
            get
            {
                try
                {
                    if (_converterEncoding == null)
                    {
                        // Looked up once; an unknown code page is logged and Encoding.Default is
                        // used instead, and that fallback is then cached.
                        _converterEncoding = Encoding.GetEncoding(_encodingPage);
                    }
                }
                catch (Exception ex)
                {
                    TransactLogger.LogException("Failed to create encoder", ex);
                    _converterEncoding = System.Text.Encoding.Default;
                }
                return _converterEncoding;
            }
        }

        private bool IsMatch(string line, Regex[] regexs)
        {
            if (regexs != null)
            {
                foreach (Regex regex in regexs)
                {
                    if (regex != null)
                    {
                        // Match searches anywhere in the line, so a mask need not cover the whole
                        // line unless the pattern anchors it.
                        Match m = regex.Match(line);
                        if (m.Success)
                            return true;
                    }
                }
            }
            return false;
        }

        private bool IsMatch(string line, TransactEvent[] events)
        {
            if (events != null)
            {
                foreach (TransactEvent eve in events)
                {
                    if (eve != null)
                    {
                        // The first event whose ShouldSendEvent accepts the line makes the line a
                        // match.
                        if (eve.ShouldSendEvent(line))
                            return true;
                    }
                }
            }
            return false;
        }

        public TransactParser(string startMask, string stopMask, int encodingPage, MaskPatternMethod searchMethod)
        {
            _startMask = startMask ?? String.Empty;
            _stopMask = stopMask ?? String.Empty;
            _encodingPage = encodingPage;
            _searchMethod = searchMethod;
        }

        public bool HasStartMask
        {
            get
            {
                // StreamInputDBStore uses this to recognise a parser without a start mask. There,
                // every line counts as inside a transaction, and a timer closes the transaction.
                return _startMask != null && _startMask != String.Empty;
            }
        }

        public bool HasStopMask
        {
            get
            {
                return _stopMask != null && _stopMask != String.Empty;
            }
        }

        public bool IsStartTransaction(string line)
        {
            // With an empty start mask both caches stay null, so this returns false for every
            // line.
            if (_searchMethod == MaskPatternMethod.Events)
                return IsMatch(line, StartEvents);
            return IsMatch(line, StartRegexs);
        }

        public bool IsEndTransaction(string line)
        {
            if (_searchMethod == MaskPatternMethod.Events)
                return IsMatch(line, StopEvents);
            return IsMatch(line, StopRegexs);
        }

        public String ByteListToString(System.Collections.Generic.List<byte> list)
        {
            byte[] bytes = list.ToArray();
            String res = ConverterEncoding.GetString(bytes);
            return res;
        }

        public string[] ByteListArrayToStringArray(System.Collections.Generic.List<byte>[] listArray)
        {
            int size = listArray.Length;
            string[] res = new string[size];
            for (int i = 0; i < size; i++)
            {
                // The output keeps the order and count of the input lines, and an empty array
                // gives an empty result.
                res[i] = ByteListToString(listArray[i]);
            }

            return res;
        }

        /// <summary>
        /// library calls this method each time a transact event was modified, deleted or a new one was created
        /// </summary>
        /// <param name="eventId">ID of the event which was changed. if this ID is empty (new Guid), then this method was
        /// called because a new event was created</param>
        public void OnEventUpdated(Guid eventId)
        {
            // Setting the caches to null makes StartEvents and StopEvents look the events up again
            // on next use, whichever eventId changed.
            _eventsStart = null;
            _eventsStop = null;
        }
    }
}
