using System.Collections.Specialized;
using VideoOS.Transact.StreamInput;


namespace VideoOS.Transact.Providers.TroyBox
{
  	/// <summary>
    /// A Provider instance of a stream input provider. This provider is implementing the pieces needed
    /// to input text or data stream over Troy Box.
	/// </summary>
    [TransactProvider("30800FBB-EBD7-42a9-838A-56E5FB0706BE")]
    public class TroyBoxProvider : StreamInputProvider
    {
        private static TroyBoxProvider _instance = null;
        
        /// <summary>
        /// The Provider name
        /// </summary>
        public override string Name
        {
            get { return "Troy Box Transact provider"; }
        }

        /// <summary>
        /// The Provider description
        /// </summary>
        public override string Description
        {
            get { return "A Provider for data received through Troy Box serial port/IP converter"; }
        }

        /// <summary>
        /// The Provider name displayed in management client
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Create a Listener which is managing the data receiving for a source
        /// </summary>
        /// <param name="source">Source for managing Listener</param>
        /// <returns>A recently created Listener</returns>
        protected override ITransactListener CreateListener(ITransactSource source)
        {
            TroyBoxListener lsnr = new TroyBoxListener(this);
            lsnr.AddSource(source);
            return lsnr;
        }

        /// <summary>
        /// Create a IDataReceiver
        /// </summary>
        public override IDataReceiver CreateReceiver()
        {
            return new TroyBoxDataReceiver();
        }

        /// <summary>
        /// Make name-value pairs of properties for Provider
        /// </summary>
        public override NameValueCollection MakePropertiesNameValue(IProperties props)
        {
            NameValueCollection coll = new NameValueCollection(); 
            
            string key = TroyBoxConstants.HOST_KEY;
            string value = props[TroyBoxConstants.HOST_KEY];
            coll.Add(key, value);

            return coll;
        }

        //private constructor to ensure singleton
        private TroyBoxProvider(ITransactServer server) : base(server)
        { }

        /// <summary>
        /// Get the single instance of this provider
        /// </summary>
        /// <param name="server">Server</param>
        public static ITransactProvider GetInstance( ITransactServer server )
        {
            try
            {
                if (_instance == null)
                {
                    _instance = new TroyBoxProvider(server);
                }
            }
            catch
            {
                _instance = null;
            }
            return _instance;
        }
    }
}
