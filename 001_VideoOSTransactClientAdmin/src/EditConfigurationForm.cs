using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Webservice;
using VideoOS.Transact.Util;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// category: Visual
    /// Placeholder for creating, editing and copying source configurations.
    /// The Form uses an IConfigUIFactory interface to create and maintain the UI.
    /// The IConfigUIFactory instance the form uses is found through
    /// FactoryFinder, using the id of the selected provider.
    /// </summary>
    public class EditConfigurationForm : Form
    {
        #region private fields

        private IWin32Window _owner;
        private ResourceManager _resourceManager;
        private DataModel _dataModel;
        private WSTransactProvider _provider;
        private Guid _configId = Guid.Empty;
        private NameValueCollection _properties = new NameValueCollection();
        private IConfigUIFactory _factory;
        private ConfiguationEditorUI _editorUI;

        private Button _okButton;
        private Button btnCancel;
        private GroupBox groupBoxName;
        private Label label1;
        private TextBox txtName;
        private GroupBox groupBoxProperties;
        private System.ComponentModel.Container components = null;
        private string _oldName = "";

        #endregion
        #region private properties
        /// <summary>
        /// Returns/sets the ConfigName.
        /// </summary>
        private string ConfigName
        {
            get { return txtName.Text; }
            // Setting the name also records it as the baseline for the uniqueness check, so an
            // unchanged name in edit mode is not reported as a duplicate of itself.
            set { txtName.Text = value; this._oldName = value; }
        }

        /// <summary>
        /// Gets/sets the DataModel to be used. Specifies where to store the configuration information
        /// </summary>
        public DataModel dataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        /// <summary>
        /// Return the WSTransactProvider instance to be used. 
        /// </summary>
        private WSTransactProvider Provider
        {
            get { return _provider; }
        }

        /// <summary>
        /// Return the Guid  id of the configuration to be edited. 
        /// </summary>
        /// <remarks>
        /// If the form is not in edit mode the Guid.Empty is returned
        /// </remarks>
        private Guid ConfigurationId
        {
            get { return _configId; }
        }

        /// <summary>
        /// Indicate wheter or not edit mode is engaged.
        /// </summary>
        private bool IsNewConfig
        {
            // An empty id is the only marker of create mode; CreateConfig and CopyConfig both
            // reset it, so a copy is saved as a new configuration.
            get { return _configId == Guid.Empty; }
        }

        /// <summary>
        /// Return the configurationname
        /// </summary>
        internal string ConfigurationName
        {
            get { return txtName.Text; }
        }



        /// <summary>
        /// Return the IConfigUIFactory instance to be used. The instance is used to create and maintain the UI
        /// </summary>
        private IConfigUIFactory Factory
        {
            get
            {
                // The factory is looked up once per form and cached; if no provider is set yet,
                // null is returned and nothing is cached, so a later call can still find it.
                if (_factory == null && Provider != null)
                {
                    _factory = FactoryFinder.FindUIFactory(Provider.Id);
                }
                return _factory;
            }
        }

        /// <summary>
        /// Returns the ConfiguationEditorUI user control to use. 
        /// </summary>
        private ConfiguationEditorUI EditorUI
        {
            get
            {
                if (_editorUI == null)
                {
                    // Built lazily on first use and kept for the life of the form, so the
                    // provider, properties and source id it receives are those current at that
                    // moment. Factory must be non-null here or this throws.
                    _editorUI = Factory.CreateConfiguationEditorUI();
                    _editorUI.dataModel = _dataModel;
					// GetSourceId reads the owner, so _owner must already be set; the constructor
					// sets it before any access.
					_editorUI.SourceId = GetSourceId();
                }
                return _editorUI;
            }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Main constructor.
        /// </summary>
        /// <param name="owner">
        /// The owner Form
        /// </param>
        /// <param name="add">
        /// Indicates whether the form is in 'Add' mode.
        /// Will be used to set the Tag value. (used for help)
        /// </param>
        /// <remarks>
        /// A resourcemanager is created and bound to the current executingassembly.
        /// This constructor expects the Form to be empty i.e. no localized Labels using the string() constructor 
        /// </remarks>
        public EditConfigurationForm(System.Windows.Forms.IWin32Window owner, bool add)
        {

            _resourceManager = new ResourceManager(
                "VideoOS.Transact.ClientAdmin.resources.resources",
                System.Reflection.Assembly.GetExecutingAssembly()
                );

            _owner = owner;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Help
            if (add)
            {
                // The tag number selects the context help topic; add and edit mode get different
                // topics.
                Tag = new ControlTag(7838);
            }
            else
            {
                Tag = new ControlTag(7840);
            }
        }

        #endregion
        #region dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditConfigurationForm));
            this._okButton = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBoxName = new System.Windows.Forms.GroupBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxProperties = new System.Windows.Forms.GroupBox();
            this.groupBoxName.SuspendLayout();
            this.SuspendLayout();//
            // _okButton
            //
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this.btnOk_Click);//
            // btnCancel
            //
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";//
            // groupBoxName
            //
            resources.ApplyResources(this.groupBoxName, "groupBoxName");
            this.groupBoxName.Controls.Add(this.txtName);
            this.groupBoxName.Controls.Add(this.label1);
            this.groupBoxName.Name = "groupBoxName";
            this.groupBoxName.TabStop = false;//
            // txtName
            //
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";//
            // groupBoxProperties
            //
            resources.ApplyResources(this.groupBoxProperties, "groupBoxProperties");
            this.groupBoxProperties.Name = "groupBoxProperties";
            this.groupBoxProperties.TabStop = false;
            //
            // EditConfigurationForm
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBoxProperties);
            this.Controls.Add(this.groupBoxName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this._okButton);
            this.Name = "EditConfigurationForm";
            this.Load += new System.EventHandler(this.FormEditConfiguration_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this.groupBoxName.ResumeLayout(false);
            this.groupBoxName.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        #region private methods
        /// <summary>
        /// Locate the correct view of the ConfigurationEditorUI.
        /// </summary>
        /// <remarks>
        /// The EditorUI is placed in the groupBoxProperties to ease eventual userinterface changes.
        /// Thus the Form needs to be updated to the content of the current EditorUI.
        /// </remarks>
        private void PlaceEditorUI()
        {
            // First check if we got an UI
            if (_editorUI == null)
            {
                // The resource string is a format with one placeholder that receives the provider
                // name.
                string s = _resourceManager.GetString("EditConfigurationForm.UIMissing");

                string msg = String.Format(s, Provider.Name);
                throw new System.ApplicationException(msg);
            }


            // How wide should the form be?
            const int frame = 10;
            const int gap = 10;
            int mywidth = groupBoxName.Width;
            int width = _editorUI.Width;
            // The editor gets one gap on each side inside the properties box. For example, an
            // editor 300 wide needs 320; with a name box 280 wide the boxes become 320 and the
            // form 340.
            int intwidth = width + 2 * gap;
            int widestinterested = Math.Max(intwidth, mywidth);
            this.Width = widestinterested + 2 * frame;

            // Give the name group box and the properties group box the calculated width
            groupBoxName.Width = groupBoxProperties.Width = widestinterested;

            //Height of mask group
            groupBoxProperties.Height = _editorUI.Height + 3 * gap;
            // The properties height is saved here and written back after the form height changes,
            // because a resize can move anchored children.
            int buttorgIntHeight = groupBoxProperties.Height;

            // Calc all the vertical positions
            int nameTopTop = 0;
            int intTop = nameTopTop + frame + groupBoxName.Height;
            int intHeight = intTop + frame + groupBoxProperties.Height;
            // The buttons sit at intHeight, and their height plus one frame is added below them to
            // give the client height.
            int buttonTop = intHeight + _okButton.Height + frame;


            // Stretch the form to room for all the content
            int fudgeFactor = this.Height - ClientSize.Height;
            this.Height = buttonTop + fudgeFactor;

            groupBoxProperties.Height = buttorgIntHeight;

            // The place the content
            groupBoxName.Left = groupBoxProperties.Left = frame;
            groupBoxName.Top = nameTopTop;
            groupBoxProperties.Top = intTop;

            // Place the EditorUI and anchor them correct
            _editorUI.Parent = groupBoxProperties;

            // Anchoring on all four sides makes the editor grow and shrink with the properties box
            // if the form is resized.
            _editorUI.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

            // Give the groupboxheader room for the label
            _editorUI.Top = 2 * gap;
            _editorUI.Left = gap;

            _okButton.Top = btnCancel.Top = intHeight;

        }
        /// <summary>
        /// Handle the visual aspects, getting configuration information from user
        /// </summary>
        /// <returns>
        /// ConfigResult.Cancel if the user aborted the configuration
        /// ConfigResult.Error if an error occurred in the UI
        /// ConfigResult.OK if the user provided information needed to create/edit a configuration
        /// </returns>
        private ConfigResult HandleConfig()
        {
            // Any dialog result other than OK or Abort, for example closing the window, is
            // reported as Cancel.
            ConfigResult ret = ConfigResult.Cancel;

            // Fill in editorui information
            EditorUI.Provider = _provider;
            // The properties have to be handed over before ShowDialog, because the Load handler
            // calls ShowProperties.
            EditorUI.Properties = _properties;

            DialogResult res = ShowDialog(_owner);
            switch (res)
            {
                case DialogResult.OK:
                    ret = ConfigResult.OK;
                    break;
                case DialogResult.Abort:
                    ret = ConfigResult.Error;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Verify if provided name already is in use.
        /// </summary>
        /// <param name="name">
        /// Name to confirm
        /// </param>
        /// <returns>
        /// true if name exists
        /// false otherwise
        /// </returns>
        private bool nameExists(string name)
        {
            if (_provider != null)
            {
                WSTransactConfiguration[] existingConfigurations = _dataModel.GetConfigurationsForProvider(_provider.Id);
                if (existingConfigurations != null)
                {
                    foreach (WSTransactConfiguration config in existingConfigurations)
                    {
                        // The comparison here is case-sensitive, while IsUniqueName compares with
                        // the old name ignoring case.
                        if (config.Name == name)
                        {
                            return true;
                        }
                    }
                }
               
            }
            return false;
        }

        /// <summary>
        /// Checks if the ConfigurationName is unique.
        /// </summary>
        /// <returns>
        /// true if the ConfigurationName is uniqe.
        /// </returns>
        private bool IsUniqueName()
        {
            // A name equal to the one the form opened with, ignoring case, is accepted without
            // lookup. In create and copy mode that baseline is empty, and an empty name is already
            // rejected by ValidateData.
            if (String.Compare(this.ConfigurationName, this._oldName, true) == 0) return true;
            return !nameExists(ConfigurationName);
        }
        /// <summary>
        /// Verify userinformation in form and EditorUI
        /// </summary>
        /// <returns>
        /// true if all information needed to create or update a configuration exists
        /// false otherwise
        /// </returns>
        private bool ValidateData()
        {


            // Whitespace-only names are rejected as well, matching the rule that enables the OK
            // button.
            if (ConfigName == null || ConfigName.Trim() == string.Empty)
            {
                string s = _resourceManager.GetString("EditConfigurationForm.EmptyName");
                MessageBox.Show(this, s);
                txtName.Focus();

                return false;
            }

            if (!IsUniqueName())
            {
                string s = _resourceManager.GetString("EditConfigurationForm.NameNotUnique");
                MessageBox.Show(this, s);
                txtName.Focus();

                return false;
            }

            if (!EditorUI.ValidateData())
            {
                string s = _resourceManager.GetString("EditConfigurationForm.StartMaskEmpty");
                MessageBox.Show(this, s);
                txtName.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Insert new configuration to database
        /// </summary>
        /// <returns>
        /// true if config was created
        /// false otherwise
        /// </returns>
        private bool InsertConfig()
        {
            bool ret = true;

            // Get the needed info
            NameValueCollection properties = EditorUI.Properties;

            // try it
            try
            {
                Guid newId = _dataModel.CreateConfiguration(Provider.Id, ConfigName, properties);
                if (newId == Guid.Empty)
                {
                    // An empty id counts as failure and goes through the same catch, so the user
                    // sees the insert-failed message.
                    throw new System.ApplicationException("");
                }
            }
            catch (Exception ex)
            {
                ret = false;
                string s = _resourceManager.GetString("EditConfigurationForm.InsertConfigFailed");
                MessageBox.Show(this, s + Environment.NewLine + ex.Message);

            }
            return ret;
        }
        /// <summary>
        /// Update an existing configuration.
        /// </summary>
        /// <returns>
        /// true if update was successfull
        /// false otherwise
        /// </returns>
        private bool UpdateConfig()
        {
            bool ret = false;

            // Get the needed info
            NameValueCollection properties = EditorUI.Properties;
            // try it
            try
            {
                ret = _dataModel.UpdateConfiguration(ConfigurationId, ConfigName, properties);
                if (!ret)
                {
                    // A false result is turned into an exception so that it shares the error
                    // message path with real failures.
                    throw new System.ApplicationException("");
                }
            }
            catch (Exception ex)
            {
                ret = false;
                string s = _resourceManager.GetString("EditConfigurationForm.UpdateConfigFailed");
                MessageBox.Show(this, s + Environment.NewLine + ex.Message);

            }
            return ret;
        }
        
        #endregion
        #region internal methods
        /// <summary>
        /// Launch form in Create configuration mode
        /// </summary>
        /// <param name="provider">
        /// Provider to create configuration for
        /// </param>
        /// <returns>
        /// ConfigResult.OK configuration was created
        /// ConfigResult.Cancel user aborted the configuration attempt
        /// ConfigResult.Error an error occurred in the editor.
        /// </returns>
        internal ConfigResult CreateConfig(WSTransactProvider provider)
        {
            _provider = provider;
            _configId = Guid.Empty;
            _properties.Clear();
            ConfigName = string.Empty;
            ConfigResult ret = this.HandleConfig();
            return ret;
        }
        /// <summary>
        /// Launch form in Edit configuration mode
        /// </summary>
        /// <param name="provider">
        /// Provider to edit configuration for
        /// </param>
        /// <param name="config">
        /// Configuration to be edited
        /// </param>
        /// <returns>
        /// ConfigResult.OK configuration was edited
        /// ConfigResult.Cancel user aborted the configuration attempt
        /// ConfigResult.Error an error occurred in the editor.
        /// </returns>
        internal ConfigResult EditConfig(WSTransactProvider provider, WSTransactConfiguration config)
        {
            _provider = provider;
            _configId = config.Id;
            // The properties field is replaced by the stored collection rather than filled, so the
            // editor works on that object.
            _properties = _dataModel.GetPropertiesForConfiguration(provider.Id, config.Id);
            ConfigName = config.Name;

            ConfigResult ret = this.HandleConfig();
            return ret;
        }
        /// <summary>
        /// Launch form in Copy configuration mode
        /// </summary>
        /// <param name="provider">
        /// Provider to create copy configuration for
        /// </param>
        /// <param name="config">
        /// Configuration to be copied
        /// </param>
        /// <returns>
        /// ConfigResult.OK configuration copy was created
        /// ConfigResult.Cancel user aborted the configuration copy attempt
        /// ConfigResult.Error an error occurred in the editor.
        /// </returns>
        internal ConfigResult CopyConfig(WSTransactProvider provider, WSTransactConfiguration config)
        {
            _provider = provider;
            _configId = Guid.Empty;
            // The source configuration's properties are loaded but the id stays empty, so saving
            // creates a new configuration under a name the user must enter.
            _properties = _dataModel.GetPropertiesForConfiguration(provider.Id, config.Id);
            ConfigName = string.Empty;

            ConfigResult ret = this.HandleConfig();
            return ret;

        }
       /// <summary>
        /// Get the id of the source edited by the owner form, if the owner is a source editing form.
        /// </summary>
        /// <returns>
        /// The id of the source or Guid.Empty if no source is available.
        /// </returns>
        internal Guid GetSourceId()
        {

            // Any failure while reading the owner's source gives Guid.Empty, the same value as
            // when there is no source.
            Guid sourceId = Guid.Empty;
            try
            {
                // The owner is expected to be the source editing form.
                FormEditSource source = _owner as FormEditSource;
                if (source != null)
                {
                    WSTransactSource src = source.Source;
                    if (src != null)
                    {
                        sourceId = src.Id;
                    }
                }
            }
            catch
            {
                sourceId = Guid.Empty;
            }
            return sourceId;
        }       
        #endregion
        #region event handlers
        /// <summary>
        /// Set form content on load
        /// </summary>
        /// <param name="sender">
        /// Who sent us here.
        /// </param>
        /// <param name="e">
        /// System.EventArgs
        /// </param>
        /// <remarks>
        ///     Calls:
        ///         PlaceEditorUI
        ///            The EditorUI is placed in the groupBoxProperties to ease
        ///            eventual userinterface changes.
        ///            Thus the Form needs to be updated to the content of the
        ///            current EditorUI.
        /// 
        ///         EditorUI.ShowProperties
        /// </remarks>
        private void FormEditConfiguration_Load(object sender, EventArgs e)
        {

            // Set the form icon
            Icon = Version.VersionConstants.TransactIcon;

            // Save the form placement and dimensions
            Point p = Location;
            // The size before layout is stored so the form can be moved afterwards, keeping its
            // centre where it was.
            Size s = Size;

            // Layout must come before ShowProperties; PlaceEditorUI throws if the editor was never
            // created, and EditorUI was already created in HandleConfig.
            PlaceEditorUI();
            EditorUI.ShowProperties();

            // text
            string txt = IsNewConfig ? "Create Configuration" : "Edit Configuration";
            Text = txt;

            // Place the form
            Size size = Size;
            int sizeHeightDiff = size.Height - s.Height;
            int sizeWidthDiff = size.Width - s.Width;
            // The form is shifted by half of its growth. For example, if it grows 100 wider, it
            // moves 50 to the left.
            int x = p.X - sizeWidthDiff / 2;
            int y = p.Y - sizeHeightDiff / 2;
            Point newPos = new Point(x, y);
            Location = newPos;


            Refresh();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The dialog stays open after a validation failure. The button carries no DialogResult,
            // since Mono closes a modal form as soon as one is set.
            if (!ValidateData())
            {
                // Ok cancels if data is invalid
                DialogResult = DialogResult.None;
                return;
            }

            // Set the result in the EditorUI
            EditorUI.RetrieveProperties();

            bool result = true;
            try
            {
                // Which mode are we in
                if (IsNewConfig)
                {
                    using (WaitCursor wait = new WaitCursor())
                    {
                        result = InsertConfig();
                    }

                }
                else
                {
                    using (WaitCursor wait = new WaitCursor())
                    {
                        result = UpdateConfig();
                    }

                }

                // Did we manage it?
                if (!result)
                {
                    // Abort closes the dialog, and HandleConfig maps it to ConfigResult.Error.
                    DialogResult = DialogResult.Abort;
                }
                else
                    DialogResult = DialogResult.OK;

            }
            catch (Exception ex)
            {
                string s = _resourceManager.GetString("EditConfigurationForm.GeneralFailure");
                MessageBox.Show(this, s + Environment.NewLine + ex.Message);
                DialogResult = DialogResult.Abort;
            }
        }
        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // Also disabled for whitespace-only names. The event fires when ConfigName is set
            // before the dialog opens, so the initial state is correct.
            _okButton.Enabled = txtName.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Handle open context help request
        /// </summary>
        /// <param name="sender">
        /// Eventsource
        /// </param>
        /// <param name="hlpevent">
        /// The help event object
        /// </param>
        private void onHelp(object sender, HelpEventArgs hlpevent)
        {
            TransactHelp.HelpRequested(this);
            // Marking the event handled stops default help processing after the application's own
            // help has opened.
            hlpevent.Handled = true;
        }

        #endregion
    }
}
