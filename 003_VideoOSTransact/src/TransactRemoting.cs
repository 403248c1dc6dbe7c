using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;

namespace VideoOS.Transact
{
	public class TransactRemoting
	{
		public static readonly string SERVICE_NAME = "RetailserverCreator";
		public static readonly string APPLICATION_NAME = "TransactService";
		public static readonly string INI_FILENAME = "TRANSACT.INI";
		public static readonly string INI_SECTION_NAME = "RetailServer";
		public static readonly string HOST_KEY = "Transact.Remoting.Host";
		public static readonly string PORTNUMBER_KEY = "Transact.Remoting.PortNumber";
		public static readonly string CHANNELTYPE_KEY = "Transact.Remoting.ChannelType";

		public static readonly string TCP_CHANNELTYPE = "tcp";
		public static readonly string HTTP_CHANNELTYPE = "http";

		public static readonly string DEFAULT_HOST = "localhost";
		public static readonly int DEFAULT_PORT = 9000;
		public static readonly string DEFAULT_CHANNELTYPE = TCP_CHANNELTYPE;

		/// <summary>
		/// The remoting host name
		/// </summary>
		/// <returns></returns>
		public static string GetRemotingHost()
		{
			return Util.TransactGlobals.TransactHost;
		}

		/// <summary>
		/// Sets the remoting host name
		/// </summary>
		/// <param name="propertyValue"></param>
		/// <returns></returns>
		public static bool SetRemotingHost(string propertyValue)
		{
			Util.TransactGlobals.TransactHost = propertyValue;
			return true;
		}

		/// <summary>
		/// The remoting port number
		/// </summary>
		/// <returns></returns>
		public static string GetRemotingPort()
		{
			return Util.TransactGlobals.TransactPort;
		}

		/// <summary>
		/// Sets the remoting port number
		/// </summary>
		/// <param name="propertyValue"></param>
		/// <returns></returns>
		public static bool SetRemotingPort(string propertyValue)
		{
			Util.TransactGlobals.TransactPort = propertyValue;
			return true;
		}

		/// <summary>
		/// The remoting channel type
		/// </summary>
		/// <returns></returns>
		public static string GetRemotingChannelType()
		{
			return Util.TransactGlobals.TransactChannelType;
		}

		/// <summary>
		/// Sets the remoting channel type
		/// </summary>
		/// <param name="propertyValue"></param>
		/// <returns></returns>
		public static bool SetRemotingChannelType(string propertyValue)
		{
			if (String.Compare(propertyValue, TCP_CHANNELTYPE, true) != 0 && String.Compare(propertyValue, HTTP_CHANNELTYPE, true) != 0)
				return false;
			Util.TransactGlobals.TransactChannelType = propertyValue;
			return true;
		}

		/// <summary>
		/// Set up the Remoting server
		/// </summary>
		/// <returns>True if the server could be set up</returns>
		public static bool ConfigureRemotingServer()
		{
			bool retVal = false;
			string portNumber;
			string channelType;
			portNumber = GetRemotingPort();
			channelType = GetRemotingChannelType();
			if (portNumber != String.Empty && channelType != String.Empty)
				retVal = ConfigureRemotingServer(portNumber, channelType);
			return retVal;
		}

		/// <summary>
		/// Configures the remoting server with the various channel types.
		/// </summary>
		/// <param name="portNumber">The port number.</param>
		/// <param name="channelType">Type of the channel.</param>
		/// <returns></returns>
		public static bool ConfigureRemotingServer(string portNumber, string channelType)
		{
			bool retVal = true;

			try
			{
				// Set a pretty conservative leasing time, in case the client dies without releasing the objects
				LifetimeServices.LeaseTime = TimeSpan.FromHours(5);
				LifetimeServices.LeaseManagerPollTime = TimeSpan.FromMinutes(5);
				LifetimeServices.RenewOnCallTime = TimeSpan.FromHours(1);
				LifetimeServices.SponsorshipTimeout = TimeSpan.FromHours(1);

				if (channelType == null || channelType.Trim() == String.Empty)
					channelType = TCP_CHANNELTYPE;
				channelType = channelType.ToLowerInvariant();

				IServerChannelSinkProvider serverSinkProvider;
				if (channelType == HTTP_CHANNELTYPE)
				{
					// Binary messages on HTTP too: Mono's SOAP formatter cannot read back the DateTime arguments of the reader
					serverSinkProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
				}
				else
				{
					serverSinkProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
				}

				// Custom Header Remoting sink provider etc
				var customHeaderSinkProvider = new CustomHeaderServerSinkProvider(new ListDictionary(), null);

				// chain the Custom Header Remoting sink provider after the server sink provider
				// in the sink chain that was setup
				serverSinkProvider.Next = customHeaderSinkProvider;

				// Setting properties for the channel.
				var properties = new Hashtable();

				properties["port"] = int.Parse(portNumber);
				// the objects handed out name the server by its Remoting host setting, not by an address the runtime picks
				properties["machineName"] = GetRemotingHost();

				IChannel channel = null;
				if (channelType == HTTP_CHANNELTYPE)
				{
					properties["timeout"] = "1000";
					// calls that this process makes through the channel use binary messages as well
					channel = new HttpChannel(properties, new BinaryClientFormatterSinkProvider(), serverSinkProvider);
				}
				else
				{
					channel = new TcpChannel(properties, null, serverSinkProvider);
				}

				// Register the channel for use.
				ChannelServices.RegisterChannel(channel);

				// register the well known object.
				RemotingConfiguration.ApplicationName = APPLICATION_NAME;
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(TransactServerFactory), SERVICE_NAME, WellKnownObjectMode.Singleton);
			}
			catch (Exception ex)
			{
				TransactLogger.LogException("Failed to initialize Remoting server", ex);
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Configures the remoting server.
		/// </summary>
		/// <param name="portNumber">The port number.</param>
		/// <param name="channelType">Type of the channel.</param>
		/// <returns></returns>
		public static bool ConfigureRemotingServer(int portNumber, string channelType)
		{
			return ConfigureRemotingServer(portNumber.ToString(), channelType);
		}

		public static string MakeServerUrl()
		{
			string url = String.Empty;

			string host = "";
			string port = "";
			string channelType = "";
			bool status = ReadRemotingProperties(ref host, ref port, ref channelType);

			if (status)
				url = MakeServerUrl(host, port, channelType);

			return url;
		}

		public static string MakeServerUrl(string host, string portNumber, string channelType)
		{
			string url =
				channelType + "://" +
				host + ":" +
				portNumber + "/" +
				APPLICATION_NAME + "/" +
				SERVICE_NAME;

			return url;
		}

		public static string MakeServerUrl(string host, string portNumber)
		{
			return MakeServerUrl(host, portNumber, TCP_CHANNELTYPE);
		}

		/// <summary>
		/// Connects to the retail server at the given host and port number, that has
		/// been configured using channel type specified.
		/// </summary>
		/// <param name="host">The host machine where the retail server is running</param>
		/// <param name="portNumber">The port number on which it is listening</param>
		/// <param name="channelType">Type of the channel. Anything other than http uses the tcp channel</param>
		/// <returns></returns>
		public static ITransactServer GetRemoteRetailServer(string host, string portNumber, string channelType)
		{
			if (channelType != null)
				channelType = channelType.ToLowerInvariant();
			string channelToUse = (channelType == HTTP_CHANNELTYPE) ? "http client" : "tcp client";

			IChannel channel = ChannelServices.GetChannel(channelToUse);
			if(channel != null)
				ChannelServices.UnregisterChannel(channel);

			if (channelType == HTTP_CHANNELTYPE)
			{
				// Binary messages, as the server's HTTP channel expects
				IClientChannelSinkProvider clientSinkProvider = new BinaryClientFormatterSinkProvider();
				clientSinkProvider.Next = new UrlClientSinkProvider();
				channel = new HttpClientChannel(channelToUse, clientSinkProvider);
				ChannelServices.RegisterChannel(channel, false);
			}
			else
			{
				// CHANNELTYPE_TCP
				IClientChannelSinkProvider clientSinkProvider = new BinaryClientFormatterSinkProvider();
				clientSinkProvider.Next = new UrlClientSinkProvider();
				channel = new TcpClientChannel(channelToUse, clientSinkProvider);
				ChannelServices.RegisterChannel(channel, false);
			}

			string url = MakeServerUrl(host, portNumber, channelType);
			ITransactServer theServer = null;
			try
			{
				object obj = Activator.GetObject(typeof(TransactServerFactory), url);
				TransactServerFactory factory = obj as TransactServerFactory;
				theServer = factory.CreateServerInstance();
			}
			catch (Exception ex)
			{
				TransactLogger.LogException("Failed to retrieve Remoting Transact Server", ex);
				theServer = null;
			}

			return theServer;
		}

		/// <summary>
		/// Gets the remote retail server.
		/// </summary>
		/// <returns></returns>
		public static ITransactServer GetRemoteRetailServer()
		{
			ITransactServer theServer = null;
			string host = "";
			string port = "";
			string channelType = "";
			bool status = ReadRemotingProperties(ref host, ref port, ref channelType);

			if (status)
				theServer = GetRemoteRetailServer(host, port, channelType);

			return theServer;
		}

		private static bool ReadRemotingProperties(ref string host, ref string port, ref string channelType)
		{
			bool retVal = true;
			try
			{
				host = GetRemotingHost();
				port = GetRemotingPort();
				channelType = GetRemotingChannelType();

				if (IsValidProperty(host) == false ||
				  IsValidProperty(port) == false ||
				  IsValidProperty(channelType) == false)
				{
					string message = "Invalid/missing remoting properties\n" + "Host: '" + host + "'" + "Port: '" + port + "'" + "Channel type: '" + channelType + "'";
					throw new ApplicationException(message);
				}
			}
			catch (Exception ex)
			{
				TransactLogger.LogException(ex);
				retVal = false;
			}

			return retVal;
		}

		private static bool IsValidProperty(string prop)
		{
			bool retVal = true;
			if (prop == null || prop.Trim() == String.Empty)
				retVal = false;
			return retVal;
		}

		// No instantiation
		private TransactRemoting() { }
	}
}
