/*
 * Builds the stream-input configuration editor by creating its string resource manager and then
 * laying out its designer-defined controls.
 */
using System.Windows.Forms;
using VideoOS.Transact.ClientAdmin;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.StreamInput
{
    public partial class ConfigurationEditor : ConfiguationEditorUI
    {
        public ConfigurationEditor()
        {
            // ReadResource reads its strings from this manager, which uses the executing
            // assembly's name plus ".resources.resources".
            this._resourceManager = new System.Resources.ResourceManager(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();            
        }
    }
}
