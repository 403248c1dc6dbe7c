namespace VideoOS.Transact.Providers.ClientTcp
{
	// Constants
    public class ClientTcpConstants
	{
		private ClientTcpConstants() {}

        internal static readonly int RECEIVE_BUFFERSIZE = 1024;
		internal static readonly int CONNECT_CHECK_INTERVAL = 10; //seconds

        /// <summary>
        /// The default read timeout interval in milliseconds.  This is used when an interval is not specified
        /// in the provider configuration properties.
        /// </summary>
        public static readonly int DEFAULT_READTIMEOUT_INTERVAL = 3600000; //milliseconds

        /// <summary>
        /// The default idle timeout interval in milliseconds.  This is used when an interval is not specified
        /// in the provider configuration properties.
        /// </summary>
        internal static readonly int DEFAULT_IDLETIMEOUT_INTERVAL = 0; //milliseconds

        /// <summary>
        /// The configuration properties key used to store and retrieve the host name.
        /// </summary>
        public static readonly string HOST_KEY = "Host";

        /// <summary>
        /// The configuration properties key used to store and retrieve the host port number.
        /// </summary>
        public static readonly string PORTNUMBER_KEY = "PortNumber";

        /// <summary>
        /// The configuration properties key used to store and retrieve the idle timeout value.
        /// </summary>
        public static readonly string IDLETIMEOUT_KEY = "IdleTimeout";

        /// <summary>
        /// The configuration properties key used to store and retrieve the read timeout value.
        /// </summary>
        public static readonly string READTIMEOUT_KEY = "ReadTimeOut";
	}
}
