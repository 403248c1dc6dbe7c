namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using VideoOS.Transact.ClientAdmin;
  using VideoOS.Transact.ProviderManagement;

 	/// <summary>
	/// Factory used when administrating a "GenericXml" source
	/// </summary>
	public class GenericXmlConfigUIFactory : IConfigUIFactory
	{
		#region IConfigUIFactory Members

    /// <summary>
    /// Tells which transact provider id it will be created for
    /// </summary>
    public Guid ProviderId
    {
      get { return new Guid("101E6A9F-9FCC-490a-A51D-B1F51A726C08"); }
    }

    /// <summary>
    /// Create an instance of the source properties editor for the "Generic Xml" source
    /// </summary>
    /// <returns></returns>
		public SourcePropertiesUI CreateSourcePropertiesUI()
		{
      return new GenericXmlSourcePropertiesUI();
		}

    /// <summary>
    /// Create an instance of the configuration editor for the "Generic Xml" source
    /// </summary>
    /// <returns></returns>
    public ConfiguationEditorUI CreateConfiguationEditorUI()
    {
      return new GenericXmlConfigEditor();
    }
		#endregion
	}
}
