/*
 * Supplies the admin client with this provider's configuration UI: the provider id is derived from
 * the ClientTcpProvider type, and each Create call returns a new source properties panel or
 * configuration editor.
 */
using System;
using VideoOS.Transact;
using VideoOS.Transact.ClientAdmin;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.ClientTcp
{
    /// <summary>
    /// The ClientTcpConfigUIFactory modified VideoOS.Transact.StreamInput.StreamInputProvider.
    /// </summary>
    public class ClientTcpConfigUIFactory: IConfigUIFactory
	{
		public Guid ProviderId
		{
			get
			{
                return TransactProviderFactory.GetProviderId(typeof(ClientTcpProvider));
			}
		}
		public SourcePropertiesUI CreateSourcePropertiesUI()
		{
			return new ClientTcpSourcePropertiesUI();
		}
		public ConfiguationEditorUI CreateConfiguationEditorUI()
		{
			return new ConfigurationEditor();
		}
		
	}

}
