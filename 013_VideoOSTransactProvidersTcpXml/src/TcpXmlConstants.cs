namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// TcpXmlConstants
	/// </summary>
	public class TcpXmlConstants
	{
		private TcpXmlConstants()
		{
		}

		///<summary>Defines the size of the tcp read buffer</summary>
		internal static readonly int RECEIVE_BUFFERSIZE= 1024;
		///<summary>Defines the number of seconds between each connection check. This interval is a trade off between fast reconnect and unnecessary processing.</summary>
		internal static readonly int CONNECT_CHECK_INTERVAL = 10;
		///<summary>The default for readtimeout on sockets. Roughly 1hour</summary>
		internal static readonly int DEFAULT_READTIMEOUT_INTERVAL = 60 * 60 * 1000;
		///<summary>The default timeout before a socket is determined to be dead. Default is no timeout</summary>
		internal static readonly int DEFAULT_IDLETIMEOUT_INTERVAL = 0;

		///<summary>Key for Host</summary>
		public static readonly string HOST_KEY = "Host";

		///<summary>Key for Port</summary>
		public static readonly string PORTNUMBER_KEY = "PortNumber";

		///<summary>Key for Idletimeout</summary>
		public static readonly string IDLETIMEOUT_KEY = "IdleTimeout";

		///<summary>Key for ReadTimeout</summary>
		public static readonly string READTIMEOUT_KEY="ReadTimeOut";
	}
}
