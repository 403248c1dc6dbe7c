/*
 * Supplies the admin client's editing controls for the TCP XML provider. The provider id is
 * derived from the provider type, and each Create call returns a new source-properties control or
 * configuration-editor control.
 */
using System;
using VideoOS.Transact.ClientAdmin;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// Summary description for TcpXmlConfigUIFactory.
	/// </summary>
	public class TcpXmlConfigUIFactory : IConfigUIFactory
	{
		#region IConfigUIFactory Members

		public Guid ProviderId
		{
			get
			{
				return TransactProviderFactory.GetProviderId(typeof(TcpXmlProvider));
			}
		}
		public SourcePropertiesUI CreateSourcePropertiesUI()
		{
			return new TcpXmlSourcePropertiesUI();
		}

		public ConfiguationEditorUI CreateConfiguationEditorUI()
		{
			return new TcpXmlConfigurationEditor();
		}

		#endregion
	}
}
