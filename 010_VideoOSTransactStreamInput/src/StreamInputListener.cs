/*
 * Turns bytes from a stream receiver into stored transaction lines for the first configured
 * source. Start first runs Init, which builds a fresh StreamInputDataHandler and initialises the
 * lazily created receiver with the source's properties, and then starts the receiver. After that,
 * each DataReceived event flows through HandleReceivedData into the handler's filter and database
 * store. Filter, mask, encoding and search-method settings are read from the source's
 * configuration properties on every access and are not cached here.
 */
using System;

using VideoOS.Transact.Reader;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Base class for handleing listening to a stream input - the creates an object that represents
    /// the actual physical or logical input (like the RS-232 port - or the the Network port on the 
    /// computer)
    /// </summary>
    public abstract class StreamInputListener : TransactListenerBase
    {
        private StreamInputDataHandler _dataHandler;
        private IDataReceiver _receiver;

        /// <summary>
        /// Constructor for a Stream Input listener
        /// </summary>
        /// <param name="provider">The stream input provider that contrls this listener</param>
        public StreamInputListener(ITransactProvider provider)
            : base (provider)
        {
        }

        /// <summary>
        /// Only the first entry of Sources is used; with no sources, Source and both property sets
        /// below are null.
        /// </summary>
        public ITransactSource Source { get { return (Sources != null && Sources.Count > 0 ? Sources[0] : null); } }

        protected internal IProperties ConfigProps { get { return (Source != null && Source.Configuration != null ? Source.Configuration.Properties : null); } }
        protected internal IProperties SrcProps { get { return (Source != null ? Source.Properties : null); } }

        protected internal IDataReceiver Receiver
        {
            get
            {
                // The receiver is created once through the provider, which must be a
                // StreamInputProvider or the cast throws. The handler is attached only at
                // creation, so repeated Start calls do not subscribe twice.
                if (_receiver == null)
                {
                    _receiver = CreateReceiver();
                    _receiver.DataReceived += new DataReceivedCallBack(HandleReceivedData);
                }
                return _receiver; 
            }
        }

        protected internal string EscapeFilter
        {
            get
            {
                string res ="";
                // Without configuration the filter text is empty; StreamInputDataHandler passes it
                // to TransactFilter to build its filter list.
                if (ConfigProps != null)
                    res = ConfigProps[StreamInputConstants.ESCAPEFILTER_KEY];
                return res;
            }
        }

        public int EncodingPage
        {
            get
            {
                int res = System.Text.Encoding.Default.CodePage;
                if (ConfigProps != null)
                {
                    string s = ConfigProps[StreamInputConstants.ENCODING_KEY];
                    try
                    {
                        // Int32.Parse throws on a missing or non-numeric value, and the exception
                        // is logged with the default code page kept. For example, "850" gives 850,
                        // while "abc" gives Encoding.Default.CodePage.
                        int encodingPage = Int32.Parse(s);
                        res = encodingPage;
                    }
                    catch (Exception ex)
                    {
                        TransactLogger.LogException("Failed to retrieve Encodin page", ex);
                    }
                }
                return res;
            }
        }

        protected internal string StartMask
        {
            get
            {
                string res = "";
                if (ConfigProps != null)
                {
                    res = ConfigProps[StreamInputConstants.STARTMASK_KEY];
                    // RealMask reads SearchMethod again, so in wildcard mode a mask such as
                    // "TOTAL*" is turned into a regular expression before TransactParser compiles
                    // it.
                    res = RealMask(res);
                }
                return res;
            }
        }

        protected internal string StopMask
        {
            get
            {
                string res = "";
                if (ConfigProps != null)
                {
                    res = ConfigProps[StreamInputConstants.STOPMASK_KEY];
                    // This uses the same conversion as StartMask; an empty result means the parser
                    // has no stop mask.
                    res = RealMask(res);
                }
                return res;
            }
        }

        protected internal MaskPatternMethod SearchMethod
        {
            get
            {
                // A missing or unknown search method falls back to Wildcards, as in the editor, so
                // masks are then converted from wildcards.
                MaskPatternMethod res = MaskPatternMethod.Wildcards;
                try
                {
                    if (ConfigProps != null)
                    {
                        string s = ConfigProps[StreamInputConstants.SEARCHMETHOD_KEY];
                        // Enum.Parse needs the member name as written, and a missing key value
                        // makes it throw, which the catch below absorbs.
                        res = (MaskPatternMethod)Enum.Parse(typeof(MaskPatternMethod), s);
                    }
                }
                catch
                {
                    res = MaskPatternMethod.Wildcards;
                }
                return res;
            }
        }

        protected IDataReceiver CreateReceiver()
        {
            return ((StreamInputProvider)Provider).CreateReceiver();
        }
        
        protected virtual bool Init ()
        {
            try
            {
                if (Provider == null)
                    return false;
                // A new handler is built on every Init, so each Start begins with an empty filter
                // buffer and a new DB store with no open transaction.
                _dataHandler = new StreamInputDataHandler (this);
                if (_dataHandler == null)
                    return false;


                if (Receiver == null)
                    return false;
                // The receiver is given the source's own Properties, not the configuration
                // properties used for masks and encoding. A false result aborts Start before the
                // receiver runs, and a missing source throws here, is caught, and also returns
                // false.
                if (!Receiver.Init(Source.Properties))
                    return false;
            }
            catch (Exception ex)
            {
                TransactLogger.LogException(ex);
                return false;
            }
            return true;
        }

        public override bool Start ()
        {
            if (!Init())
                return false;
            return Receiver.Start();
        }

        public override bool Stop ()
        {
            // Uses the field rather than Receiver, so stopping a listener that never started does
            // not create a receiver.
            if (_receiver != null)
                _receiver.Stop();
            return true;
        }

        public override void OnEventUpdated(Guid eventId)
        {
            // Passed down through the data handler and DB store to the parser, which drops its
            // cached event lists.
            if (_dataHandler != null)
                _dataHandler.OnEventUpdated(eventId);
        }


        private void HandleReceivedData(DataReceivedEventArgs args)
        {
            try
            {
                // Exceptions are logged here so that none propagate back into the receiver that
                // raised the event.
                _dataHandler.HandleInput(args.Data);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException(ex);
            }
        }

        /// <summary>
        /// In wildcard mode the configured mask is a wildcard pattern, so "*" and "?" are converted
        /// first, as the editor does; other methods keep the text, such as regular expressions and
        /// event GUID lists, unchanged.
        /// </summary>
        private string RealMask(string mask)
        {
            string res = "";
            MaskPatternMethod searchMethod = SearchMethod;
            if (searchMethod == MaskPatternMethod.Wildcards)
            {
                // Convert * and ? in pattern
                res = WildCardRegEx.WildcardToRegex(mask ?? String.Empty);
            }
            else
            {
                res = mask;
            }
            return res;
        }

    }
}
