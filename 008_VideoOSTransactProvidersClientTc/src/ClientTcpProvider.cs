using System.Collections.Specialized;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact;
using System.ComponentModel;
using System.Windows.Forms;

namespace VideoOS.Transact.Providers.ClientTcp
{
    /// <summary>
    /// The TcpProvider contains the Tcp provider and factory.
    /// </summary>
    [TransactProvider("F0E11CAB-AC67-486a-B7D2-E6F7EB732DC7")]
    public class ClientTcpProvider : StreamInputProvider
    {
        private static ClientTcpProvider _instance;

        /// <summary>
        /// Gets the name of this Transact provider.
        /// </summary>
        public override string Name
        {
            get
            {
                return "TCP Client Transact provider";
            }
        }

        /// <summary>
        /// Gets a description of this Transact provider.
        /// </summary>
        public override string Description
        {
            get
            {
                return "A Provider for data received through TCP Client";
            }
        }

        /// <summary>
        /// Returns a string representing the current component.
        /// </summary>
        /// <returns>A string representing the current component.</returns>
        public override string ToString()
        {
            return "" + Name;
        }

        protected override ITransactListener CreateListener(ITransactSource source)
        {
            ClientTcpListener listener = new ClientTcpListener(this);
            listener.AddSource(source);

            return listener;
        }

        /// <summary>
        /// Creates a new data receiver.
        /// </summary>
        /// <returns>A new data receiver.</returns>
        public override IDataReceiver CreateReceiver()
        {
            return new ClientTcpDataReceiver();
        }

        /// <summary>
        /// Makes a name value pair of type string from an IProperties object containing key/value pairs.
        /// </summary>
        /// <param name="props">An IProperties object containing key/value pair properties for this source.</param>
        /// <returns>A NameValueCollection containing property keys and their values, both strings.</returns>
        public override NameValueCollection MakePropertiesNameValue(IProperties props)
        {
            NameValueCollection nv = new NameValueCollection();

            string key = "Host";
            string val = props[ClientTcpConstants.HOST_KEY]; //should be a valid host name or ip address
            nv.Add(key, val);

            key = "Port";
            val = props[ClientTcpConstants.PORTNUMBER_KEY]; //should be a valid port number
            nv.Add(key, val);

            return nv;
        }

        /// <summary>
        /// Gets the current instance of the tcp provider.
        /// </summary>
        /// <param name="server">The Transact server interface.</param>
        /// <returns>The new provider.</returns>
        public static ITransactProvider GetInstance(ITransactServer server)
        {
            try
            {
                if (_instance == null)
                    _instance = new ClientTcpProvider(server);
            }
            catch
            {
                _instance = null;
            }

            return _instance;
        }

        /// <summary>
        /// A subscription for data with reconnect to missing host, normal end of stream is detected as error.
        /// </summary>
        private ClientTcpProvider(ITransactServer server) : base(server)
        {
        }
    }
}
