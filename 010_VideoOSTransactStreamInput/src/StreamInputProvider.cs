using System;
using System.Collections.Specialized;
using System.Text;

using VideoOS.Transact;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Base class for a stream input provider - e.g. RS232 or UPT
    /// specific implementations should override the abstract methods for
    /// Setting up the specific listener - the object processing the information from 
    /// the stream - see RS232Listener as an example.
    /// </summary>
    public abstract class StreamInputProvider : TransactProviderBase
    {
        protected bool _epsonDefault = true;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="server"></param>
        protected StreamInputProvider(ITransactServer server)
            : base(server)
        {
        }

        /// <summary>
        /// Crets the object that receives the data fro the port
        /// </summary>
        /// <returns></returns>
        public abstract IDataReceiver CreateReceiver();

        // Properties
        #region Properties

        /// <summary>
        /// Transforms one of the more complicated properties (IProperties) to a simple (NameValueCollection)
        /// </summary>
        /// <param name="props">The data object to be transformed</param>
        /// <returns>A NameValueCollection indexed by string keys</returns>
        public abstract NameValueCollection MakePropertiesNameValue(IProperties props);
        #endregion

        // Listeners

        #region Listeners
        protected override object GetListnerKey(ITransactSource source)
        {
            return source.Id;
        }
        #endregion

        /// <summary>
        /// Registers this provider in Transact, if the provider was not registered before
        /// it inserts a default EPSON configuration
        /// <returns>true - registered correctly; false - failed to register</returns>
        /// </summary>
        public override bool Register()
        {
            // The status is read before base.Register() because afterwards the provider would
            // always count as registered and the Epson default could never be told apart from a
            // re-registration.
            TransactProviderRegistrationStatus oldStatus = CheckRegistrationStatus();

            // Call the original registration to see if we will succed in registring the provider
            bool res = base.Register();

            // OK, now add EPSON configuration
            if (res && oldStatus == TransactProviderRegistrationStatus.NotRegistered && _epsonDefault)
            {
                // The default configuration is inserted only on the first registration; a failed
                // insert turns the whole registration into a failure even though base.Register()
                // succeeded.
                Guid newId = InsertEpsonConfiguration();
                if (newId == Guid.Empty)
                    res = false;
            }

            return res;
        }

        // Capturing

        #region Capturing
        private OneCapture _oneCapture = null;

        /// <summary>
        /// Starts capturing raw data from the input of the given source
        /// </summary>
        public bool StartCapture(ITransactSource source)
        {
            // Only one capture runs per provider; a second call while one is active reports
            // success without touching the given source.
            if (_oneCapture != null)
                return true;

            bool res = false;
            try
            {
                // If Start fails, the capture is stopped and _oneCapture cleared, so a later
                // StartCapture call tries again.
                _oneCapture = new OneCapture(this, source);
                res = _oneCapture.Start();
            }
            catch
            {
                res = false;
            }
            if (!res && _oneCapture != null)
            {
                _oneCapture.Stop();
                _oneCapture = null;
            }
            return res;
        }

        /// <summary>
        /// Stops the running capture and returns the captured data
        /// </summary>
        public byte[] StopCapture()
        {
            // Returns null when no capture is running or stopping failed; an empty array means a
            // capture ran but received nothing.
            byte[] res = null;
            try
            {
                try
                {
                    if (_oneCapture != null)
                    {
                        res = _oneCapture.Stop();
                        _oneCapture = null;
                    }
                }
                catch
                {
                    res = null;
                }
            }
            finally
            {
                // Cleared in finally so a failed stop never leaves a stale capture that would
                // block the next StartCapture.
                _oneCapture = null;
            }
            return res;
        }

        /// <summary>
        /// Returns the number of bytes captured so far
        /// </summary>
        public int GetCaptureCount()
        {
            // Safe to poll while idle: with no capture running the count is 0.
            int res = 0;
            try
            {
                if (_oneCapture != null)
                    res = _oneCapture.DataLength;
            }
            catch
            {
                res = 0;
            }
            return res;
        }

        /// <summary>
        /// Holds one capture session. If the source was running it is suspended so the capture
        /// receiver can use the input, and it is resumed on Stop.
        /// </summary>
        private class OneCapture
        {
            private ITransactSource _source;
            private ITransactServer Server { get { return _provider != null ? _provider.Server : null; } }

            private bool _sourceRunning = false;

            private StreamInputCapture _capture = null;
            internal byte[] Data { get { return _capture != null ? _capture.Buffer.ToArray() : null; } }
            internal int DataLength { get { return _capture != null ? _capture.Buffer.Count : 0; } }

            private StreamInputProvider _provider;
            private IProperties _properties;

            internal OneCapture(StreamInputProvider provider, ITransactSource source)
            {
                _provider = provider;
                _source = source;
                _properties = _source.Properties;
            }

            /// <summary>
            /// Captures from bare properties, with no source to suspend or resume.
            /// </summary>
            internal OneCapture(StreamInputProvider provider, IProperties properties)
            {
                _provider = provider;
                _source = null;
                _properties = properties;
            }

            internal bool Start()
            {
                bool res = false;

                try
                {
                    if (_provider == null)
                        return res;
                    if (_source == null && _properties == null)
                        return res;

                    if (_source != null)
                    {
                        // The running state is remembered so Stop resumes only a source that this
                        // capture suspended.
                        SourceState state = Server.GetSourceState(_source);
                        _sourceRunning = (state == SourceState.Running);
                    }
                    else
                        _sourceRunning = false;
                    if (_sourceRunning)
                        Server.SuspendSource(_source);

                    IDataReceiver dr;

                    dr = _provider.CreateReceiver();
                    // The receiver gets the source properties, not the configuration properties
                    // the listener reads masks and filters from.
                    dr.Init(_properties);

                    _capture = new StreamInputCapture(dr);
                    res = _capture.StartCapture();
                }
                catch
                {
                    res = false;
                    // A suspended source is not resumed here if start fails; only Stop resumes it.
                    if (_capture != null)
                    {
                        _capture.StopCapture();
                        _capture = null;
                    }
                }
                return res;
            }

            internal byte[] Stop()
            {
                byte[] res = null;

                try
                {
                    // Data is copied before the capture is dropped, because after that Data
                    // returns null.
                    res = Data;

                    if (_capture != null)
                    {
                        _capture.StopCapture();
                        _capture = null;
                    }
                    // Resume comes after the receiver is stopped so the source and the capture
                    // never hold the input at the same time.
                    if (_sourceRunning)
                        Server.ResumeSource(_source);
                }
                catch
                {
                    res = null;
                }
                return res;
            }
        }

        // Help function to setup a capture obhject for a particular source
        internal StreamInputCapture GetStreamInputCapture(ITransactSource source)
        {
            StreamInputCapture capture = GetStreamInputCapture(source.Properties); 
            return capture;
        }

        /// <summary>
        /// Unlike OneCapture.Start, this only assigns Props and never calls Init or Start on the
        /// receiver; the caller must start it. Returns null on failure.
        /// </summary>
        internal StreamInputCapture GetStreamInputCapture(IProperties props)
        {
            StreamInputCapture capture = null;

            try
            {
                // Create a receiver object
                IDataReceiver receiver = CreateReceiver();

                // Give it all source settings
                receiver.Props = props;

                // Set up the capture object
                capture = new StreamInputCapture(receiver);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to create a Strem Data capture", ex);
                capture = null;
            }

            return capture;
        }

        private Guid InsertDefaultConfiguration(string name, string escapeFilter)
        {
            Guid id = Guid.Empty;

            try
            {
                IProperties props = new Properties();
                // Empty start and stop masks make the parser treat every line as part of a
                // transaction, split only by the timeout in StreamInputDBStore.
                props[StreamInputConstants.ESCAPEFILTER_KEY] = escapeFilter;
                props[StreamInputConstants.STARTMASK_KEY] = "";
                props[StreamInputConstants.STOPMASK_KEY] = "";
                // Stored as a code page number string; StreamInputListener.EncodingPage parses it
                // back with Int32.Parse.
                props[StreamInputConstants.ENCODING_KEY] = Encoding.Default.CodePage.ToString();

                id = InsertConfiguration(name, props);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to insert default configuration", ex);
                id = Guid.Empty;
            }

            return id;
        }

        /// <summary>
        /// Returns Guid.Empty if the insert fails, which Register treats as a failed registration.
        /// </summary>
        protected Guid InsertEpsonConfiguration()
        {
            return InsertDefaultConfiguration("Epson default", "0D,0A;;1!0A!1B,70,00,31!1B,61,31,1D,2F,30!1B,61,30!1D,77,03!1D,68,32!1B,61,00!1B,69");
        }
    #endregion
    }
}
