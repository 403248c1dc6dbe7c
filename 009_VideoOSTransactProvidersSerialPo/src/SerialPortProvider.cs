using System;
using System.ComponentModel;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact;
using System.Collections.Specialized;

namespace VideoOS.Transact.Providers.SerialPort
{
    /// <summary>
    /// Summary description for SerialPortListener.
    /// </summary>
    public class SerialPortListener : StreamInputListener
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialPortListener"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public SerialPortListener(ITransactProvider provider) : base(provider)
        {
        }
    }

    /// <summary>
    /// The Serial Port stream input provider. Will read a stream of data from a serial port.
    /// </summary>
    [TransactProviderAttribute("BB4ADBB4-9E5E-499e-B0FF-768DDE5C25B1")]
    public class SerialPortProvider : StreamInputProvider
    {
        #region Variables
        /// <summary>
        /// Shared by every caller of GetInstance, so all sources configured for this provider are
        /// served by one provider object.
        /// </summary>
        static SerialPortProvider _instance;
        #endregion Variables

        #region Properties
        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        /// <value>The name of the provider.</value>
        public override string Name
        {
            // Shown to staff as the provider's display name, and ToString returns this same text.
            get { return "Serial Port Transact provider"; }
        }

        /// <summary>
        /// Gets the description of the provider.
        /// </summary>
        /// <value>The description of the provider.</value>
        public override string Description
        {
            get { return "A Provider for data received through serial port"; }
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Is called when source is added to listener. 
        /// Must return a valid listener.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        protected override ITransactListener CreateListener(ITransactSource source)
        {
            // For this provider we have one listener per source.
            SerialPortListener listener = new SerialPortListener(this);
            // AddSource leads to CreateReceiver being called, so each source gets its own
            // SerialPortDataReceiver and therefore its own serial port.
            listener.AddSource(source); // This will call CreateReceiver since sources are added
            return listener;
        }

        /// <summary>
        /// Creates the IDataReceiver used when retrieving stream data.
        /// </summary>
        /// <returns></returns>
        public override IDataReceiver CreateReceiver()
        {
            // A new receiver is returned on every call, so receivers never share a port handle,
            // byte queue or timer.
            return new SerialPortDataReceiver();
        }

        /// <summary>
        /// Return a Name Value collection containing the non-default properties of the provider.
        /// </summary>
        /// <returns>Name Value collection</returns>
        public override NameValueCollection MakePropertiesNameValue(IProperties props)
        {
            // The labels are the text staff see; the values are the raw stored strings. A key that
            // was never saved adds a null value, not an error.
            NameValueCollection dict = new NameValueCollection();
            dict.Add("COM Port", props[SerialPortConstants.SERIALPORT_KEY]);
            dict.Add("Baud", props[SerialPortConstants.BAUDRATE_KEY]);
            dict.Add("Handshake", props[SerialPortConstants.HANDSHAKE_KEY]);
            dict.Add("Parity", props[SerialPortConstants.PARITY_KEY]);
            dict.Add("Data bits", props[SerialPortConstants.DATABITS_KEY]);
            dict.Add("Stop bits", props[SerialPortConstants.STOPBITS_KEY]);
            return dict;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        public static ITransactProvider GetInstance(ITransactServer server)
        {
            // If the constructor throws, null is returned and the next call tries to create the
            // provider again.
            try
            {
                // This check is not locked, so two threads calling at the same time could each
                // build an instance, and the last one assigned is kept.
                if (_instance == null)
                    _instance = new SerialPortProvider(server);
            }
            catch
            {
                _instance = null;
            }
            return _instance;
        }
        #endregion Methods

        #region Constructor Destructor
        /// <summary>
        /// Private so that GetInstance is the only way to create the provider.
        /// </summary>
        private SerialPortProvider(ITransactServer server)
            : base(server)
        {
        }
        #endregion Constructor Destructor

    }
}
