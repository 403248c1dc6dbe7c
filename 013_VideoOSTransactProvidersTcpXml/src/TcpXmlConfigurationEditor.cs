using System;
using VideoOS.Transact.ClientAdmin;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// Configuration editor of the TCP XML provider. Its configuration holds no keys, so there is
	/// nothing to show, retrieve or validate.
	/// </summary>
	public class TcpXmlConfigurationEditor : ConfiguationEditorUI
	{
		protected override void ShowProperties()
		{
		}

		protected override void RetrieveProperties()
		{
		}

		protected override bool ValidateData()
		{
			return true;
		}
	}
}
