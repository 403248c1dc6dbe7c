/*
 * Holds the property keys and default values shared by the TroyBox receiver and its properties UI.
 * CONNECT_CHECK_INTERVAL is in seconds, the read timeout in milliseconds, and the idle timeout in
 * minutes, where 0 turns idle reconnects off.
 */
namespace VideoOS.Transact.Providers.TroyBox
{
	/// <summary>
	/// Constants used by the TroyBox provider
	///</summary>
    public class TroyBoxConstants
    {
        private TroyBoxConstants()
        {}
		
		internal static readonly int RECEIVE_BUFFERSIZE = 1024;
        internal static readonly int CONNECT_CHECK_INTERVAL = 10;
        public static readonly int	DEFAULT_READTIMEOUT_INTERVAL = 3600000; //ms
        internal static readonly int DEFAULT_IDLETIMEOUT_INTERVAL = 0;
        public static readonly string	HOST_KEY = "Host";
        public static readonly string	PORTNUMBER_KEY = "PortNumber";
        public static readonly string	IDLETIMEOUT_KEY = "IdleTimeout";
        public static readonly string   READTIMEOUT_KEY = "ReadTimeOut";

    }
}
