using System;
using VideoOS.Transact.ClientAdmin;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.TroyBox
{
    /// <summary>
    /// Class to build TroyBox config UI windows.
    /// </summary>
    public class TroyBoxConfigUIFactory : IConfigUIFactory
    {
        #region IConfigUIFactory Members

        /// <summary>
        /// Provider ID
        /// </summary>
        public Guid ProviderId
        {
            get
            {
                return TransactProviderFactory.GetProviderId(typeof(TroyBoxProvider));
            }
        }

        /// <summary>
        /// Create the Source Properties UI.
        /// </summary>
        public SourcePropertiesUI CreateSourcePropertiesUI()
        {
            return new TroyBoxSourcePropertiesUI();
        }

        /// <summary>
        /// Create the ConfigurationEditor UI.
        /// </summary>
        public ConfiguationEditorUI CreateConfiguationEditorUI()
        {
            return new ConfigurationEditor();
        }

        #endregion
    }
}
