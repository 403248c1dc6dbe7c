using System;
using System.Windows.Forms;
using VideoOS.Transact.ClientAdmin;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.SerialPort
{
    /// <summary>
    /// A configuraiton UI factory for the SerialPort provider.
    /// </summary>
    public class SerialPortConfigUIFactory : IConfigUIFactory
    {
        /// <summary>
        /// Gets ID for provider which created this instance. Enables IConfigUIFactory instances to be tied to it's provider.
        /// To be used by CreateSourcePropertiesUI() and CreateConfiguationEditorUI(). Id must be UNCHANGED between provider versions.
        /// </summary>
        /// <value>The provider id.</value>
        public Guid ProviderId
        {
            // The id comes from the provider type, which ties this UI factory to
            // SerialPortProvider.
            get { return TransactProviderFactory.GetProviderId(typeof(SerialPortProvider)); }
        }

        /// <summary>
        /// Creates the source properties UI instance.
        /// </summary>
        /// <returns></returns>
        public SourcePropertiesUI CreateSourcePropertiesUI()
        {
            // A new panel is returned on every call, so panels do not share selection state.
            return new SerialPortSourcePropertiesUI();
        }

        /// <summary>
        /// Creates the configuation editor UI instance.
        /// </summary>
        /// <returns></returns>
        public ConfiguationEditorUI CreateConfiguationEditorUI()
        {
            // ConfigurationEditor is created in the same way, as a new instance on each call.
            return new ConfigurationEditor();
        }
    }
}
