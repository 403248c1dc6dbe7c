/*
 * Registers the TCP XML stream-input provider and creates its parts: a listener bound to each
 * source, and a new TcpXmlDataReceiver on every request. GetInstance keeps one shared provider.
 * Register adds a default configuration only the first time the provider is registered.
 */
using System;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOS.Transact.ClientAdmin;
using VideoOS.Transact.StreamInput;
using System.Collections.Specialized;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// TcpXmlProvider contains the Listener class that handles communication and storage of transactions.
	/// </summary>
    [TransactProvider("39edf3b4-1a9d-4cde-80fc-99bafbb4f7f1")]
	public class TcpXmlProvider : StreamInputProvider
	{
		private static TcpXmlProvider _instance;
        
		public override string Name
		{
			get { return "TCP XML Transact provider"; }
		}

		public override string Description
		{
			get { return "A provider for data received through TCP XML"; }
		}

		public override string ToString()
		{
			return Name;
		}

		protected override ITransactListener CreateListener(ITransactSource source)
		{
			TcpXmlListener listener = new TcpXmlListener(this);
			listener.AddSource(source);
			return listener;
		}

        public override IDataReceiver CreateReceiver()
        {
            return new TcpXmlDataReceiver();
        }

		public override NameValueCollection MakePropertiesNameValue(IProperties props)
		{
			NameValueCollection nv = new NameValueCollection();

			// Host name
			string key = "Host";
			string value = props[TcpXmlConstants.HOST_KEY];
			nv.Add(key, value);

			// Port
			key = "Port";
			// The port is listed under the key "Port" rather than PortNumber, so the returned keys
			// differ from the stored property keys.
			value = props[TcpXmlConstants.PORTNUMBER_KEY];
			nv.Add(key, value);

			return nv;
		}

		public static ITransactProvider GetInstance(ITransactServer server)
		{
			try
			{
				// If the constructor throws, _instance is set back to null and null is returned,
				// so a later call tries again.
				if (_instance == null)
				{
					_instance = new TcpXmlProvider(server);
				}
			}
			catch
			{
				_instance = null;
			}

			return _instance;
		}

		private TcpXmlProvider(ITransactServer server) : base(server)
		{
			_epsonDefault = false;
		}

		public override bool Register()
		{
			// The status is read before base.Register, so it shows whether the provider was
			// registered before this call.
			TransactProviderRegistrationStatus status = base.CheckRegistrationStatus();

			// Register the provider
			bool success = base.Register();

			if (success && status == TransactProviderRegistrationStatus.NotRegistered)
			{
				// Try to create default configuation
				Guid configId = Guid.Empty;
				try 
				{
					IProperties configProps = new Properties();
					configId = this.InsertConfiguration("Analytics", configProps); // create a name for the configuration
				}
				catch(Exception e) 
				{
					TransactLogger.LogException("Failed to insert default configuration", e);
					configId = Guid.Empty;
				}

				// If the default configuration could not be created, Register returns false even
				// though base registration succeeded.
				if (configId == Guid.Empty) 
				{
					success = false;
				}
			}

			return success;
		}
	}
}
