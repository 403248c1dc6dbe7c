/*
 * Lets an administrator choose, for one source, a configuration belonging to the current provider,
 * and create, edit, copy or delete configurations from the same panel. The combo box holds only
 * configuration names; every read of Configuration fetches the provider's configurations again and
 * matches the selected name, while _orgConfig remembers the chosen configuration so
 * RefreshConfigurations can reselect it by Id. Setup must set dataModel first, then Provider,
 * which fills the combo, then Configuration, which selects an entry. Add, edit and copy first run
 * the BeforeHandleConfig delegate and stop if it returns Guid.Empty; every change ends with the
 * list reloaded.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Net.Sockets;
using VideoOS.Transact;

using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using System.Resources;

using VideoOS.Transact.Util;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Summary description for SourceConfigUI.
    /// </summary>
    public class SourceConfigUI : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Returns the Id of the source being configured; Guid.Empty makes the add, edit or copy
        /// handler stop.
        /// </summary>
        internal delegate Guid BeforeHandleConfigDelegate();

        ResourceManager _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Source being configured, which IsDeleteAllowed ignores when checking which sources use a
        /// configuration. OnBeforeHandleConfig overwrites it with the delegate's result.
        /// </summary>
        Guid _sourceId = Guid.Empty;
        Webservice.WSTransactProvider _provider;
        IConfigUIFactory _factory;
        /// <summary>
        /// Configuration the combo should show. It is set by the Configuration setter and by each
        /// selection change, and is matched by Id when the list is refilled.
        /// </summary>
        Webservice.WSTransactConfiguration _orgConfig;
        VideoOS.Transact.AdminClientsUtil.DataModel _dataModel;
        /// <summary>
        /// True only while the BeforeHandleConfig delegate runs; during that time ValidateData
        /// accepts a missing selection.
        /// </summary>
        bool _transientMode;
        BeforeHandleConfigDelegate _beforeHandleConfig;

        internal VideoOS.Transact.AdminClientsUtil.DataModel dataModel {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        /// <summary>
        /// Setting the provider reloads the combo with that provider's configuration names, so
        /// dataModel must already be set. The previous selection is not restored here.
        /// </summary>
        internal Webservice.WSTransactProvider Provider
        {
            set
            {
                _provider = value;
                FillCombo();
            }
            get { return _provider; }
        }

        /// <summary>
        /// The getter looks the selected name up again in the data model and returns null when
        /// nothing is selected or the name is no longer found; with duplicate names the first match
        /// wins. The setter needs Provider unless the value is null.
        /// </summary>
        internal Webservice.WSTransactConfiguration Configuration
        {
            set
            {
                _orgConfig = value;
                SelectConfiguration();
            }
            get
            {
                Webservice.WSTransactConfiguration config = GetConfiguration(_configurationsComboBox.SelectedItem as string);
                return config;
            }
        }

        /// <summary>
        /// Looked up on first use from the provider Id and then cached. It stays null, and is
        /// looked up again on the next read, while Provider is null or no factory is found.
        /// </summary>
        internal IConfigUIFactory Factory
        {
            get
            {
                //Get it first time we need it
                if (_factory == null && Provider != null)
                {
                    _factory = FactoryFinder.FindUIFactory(Provider.Id);
                }
                return _factory;
            }
        }

        internal Guid SourceId
        {
            set { _sourceId = value; }
            get { return _sourceId; }
        }

        /// <summary>
        /// False when the no-configuration box is checked.
        /// </summary>
        internal bool IsValidConfig
        {
            get 
            { 
                    return !_noConfigcheckBox.Checked; 
            }
        }

        internal BeforeHandleConfigDelegate BeforeHandleConfig
        {
            get { return _beforeHandleConfig; }
            set { _beforeHandleConfig = value; }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.GroupBox groupBoxConfiguration;
        private System.Windows.Forms.ComboBox _configurationsComboBox;
        private System.Windows.Forms.Button _addNewButton;
        private System.Windows.Forms.Button _editButton;
        private System.Windows.Forms.Button _deleteButton;
        private System.Windows.Forms.Button _copyButton;
        private CheckBox _noConfigcheckBox;

        public SourceConfigUI()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceConfigUI));
            this.groupBoxConfiguration = new System.Windows.Forms.GroupBox();
            this._noConfigcheckBox = new System.Windows.Forms.CheckBox();
            this._copyButton = new System.Windows.Forms.Button();
            this._configurationsComboBox = new System.Windows.Forms.ComboBox();
            this._addNewButton = new System.Windows.Forms.Button();
            this._editButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this.groupBoxConfiguration.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxConfiguration
            // 
            this.groupBoxConfiguration.Controls.Add(this._noConfigcheckBox);
            this.groupBoxConfiguration.Controls.Add(this._copyButton);
            this.groupBoxConfiguration.Controls.Add(this._configurationsComboBox);
            this.groupBoxConfiguration.Controls.Add(this._addNewButton);
            this.groupBoxConfiguration.Controls.Add(this._editButton);
            this.groupBoxConfiguration.Controls.Add(this._deleteButton);
            resources.ApplyResources(this.groupBoxConfiguration, "groupBoxConfiguration");
            this.groupBoxConfiguration.Name = "groupBoxConfiguration";
            this.groupBoxConfiguration.TabStop = false;
            // 
            // _noConfigcheckBox
            // 
            resources.ApplyResources(this._noConfigcheckBox, "_noConfigcheckBox");
            this._noConfigcheckBox.Name = "_noConfigcheckBox";
            // 
            // _copyButton
            // 
            resources.ApplyResources(this._copyButton, "_copyButton");
            this._copyButton.Name = "_copyButton";
            this._copyButton.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // _configurationsComboBox
            // 
            this._configurationsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._configurationsComboBox, "_configurationsComboBox");
            this._configurationsComboBox.Name = "_configurationsComboBox";
            this._configurationsComboBox.SelectedIndexChanged += new System.EventHandler(this.comboConfigurations_SelectedIndexChanged);
            // 
            // _addNewButton
            // 
            resources.ApplyResources(this._addNewButton, "_addNewButton");
            this._addNewButton.Name = "_addNewButton";
            this._addNewButton.Click += new System.EventHandler(this.btnAddConfiguration_Click);
            // 
            // _editButton
            // 
            resources.ApplyResources(this._editButton, "_editButton");
            this._editButton.Name = "_editButton";
            this._editButton.Click += new System.EventHandler(this.btnEditConfiguration_Click);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Click += new System.EventHandler(this.btnDeleteConfiguration_Click);
            // 
            // SourceConfigUI
            // 
            this.Controls.Add(this.groupBoxConfiguration);
            this.Name = "SourceConfigUI";
            resources.ApplyResources(this, "$this");
            this.groupBoxConfiguration.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Returns true without further checks when the no-configuration box is checked or while in
        /// transient mode. Otherwise a missing selection shows an error, moves focus to the combo
        /// and returns false.
        /// </summary>
        internal bool ValidateData()
        {
            if (IsValidConfig == false || _transientMode)
                return true;

            if (Configuration == null)
            {
                string message = _resourceManager.GetString("SourceConfigUi.MustSelectConfiguration");
                string caption = _resourceManager.GetString("ErrorCaption");

                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

                _configurationsComboBox.Focus();
                return false;
            }
            return true;
        }

        #region Support routines

        /// <summary>
        /// Selects the entry whose configuration Id matches _orgConfig, setting SelectedItem by
        /// name. A null _orgConfig clears the selection. If no Id matches, the selection is left as
        /// it was, which after FillCombo means none.
        /// </summary>
        void SelectConfiguration()
        {
            if (_orgConfig == null)
            {
                _configurationsComboBox.SelectedIndex = -1;
                return;
            }

            Webservice.WSTransactConfiguration[] configurations = _dataModel.GetConfigurationsForProvider(Provider.Id);
            if (configurations != null)
                foreach (Webservice.WSTransactConfiguration config in configurations)
                {
                    if (config != null)
                        if (config.Id == _orgConfig.Id)
                        {
                            _configurationsComboBox.SelectedItem = config.Name;
                            break;
                        }
                }
        }

        /// <summary>
        /// Clearing first means a null Provider leaves an empty list rather than old names.
        /// </summary>
        void FillCombo()
        {
            _configurationsComboBox.Items.Clear();
            if (Provider == null)
                return;

            Webservice.WSTransactConfiguration[] configurations = _dataModel.GetConfigurationsForProvider(Provider.Id);
            if (configurations != null)
                foreach (Webservice.WSTransactConfiguration config in configurations)
                {
                    _configurationsComboBox.Items.Add(config.Name);
                }
        }

        /// <summary>
        /// Reloads the names and restores the remembered selection. Any failure is shown in a
        /// message box rather than thrown, so callers continue.
        /// </summary>
        void RefreshConfigurations()
        {
            try
            {
                FillCombo();
                SelectConfiguration();    // Preserve selection if still valid
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(this, exc.Message);
            }
        }

        /// <summary>
        /// Opens EditConfigurationForm in create mode for the provider. On OK it reloads the list
        /// and selects the new entry by its exact name; FindStringExact returns -1 when the name is
        /// absent, which clears the selection.
        /// </summary>
        void AddConfiguration()
        {
            try
            {
                EditConfigurationForm dialog = new EditConfigurationForm(ParentForm, true);
                dialog.dataModel = _dataModel;
                ConfigResult result = dialog.CreateConfig(Provider);
                if (result == ConfigResult.OK)
                {
                    RefreshConfigurations();
                    _configurationsComboBox.SelectedIndex = _configurationsComboBox.FindStringExact(dialog.ConfigurationName);
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(this, exc.Message);
            }
        }

        void EditConfiguration()
        {
            try
            {
                // The selected configuration is re-read by Id first, so one deleted elsewhere is
                // reported, and the refresh below drops it from the list before returning.
                Webservice.WSTransactConfiguration config = LocateAndWarn(Configuration);
                RefreshConfigurations();
                if (config == null)
                    return;

                EditConfigurationForm dialog = new EditConfigurationForm(ParentForm, false);
                dialog.dataModel = _dataModel;
                ConfigResult result = dialog.EditConfig(Provider, config);
                if (result == ConfigResult.OK)
                {
                    RefreshConfigurations();
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(this, exc.Message);
            }
        }

        /// <summary>
        /// Allows deletion when nothing is selected or when every source using the configuration is
        /// this control's own source. For a configuration used only by the current source it
        /// returns true. If any other source also uses it, the loop stops at that source and
        /// returns false.
        /// </summary>
        bool IsDeleteAllowed()
        {
            // Nothing to check if no configuration is selected
            if (Configuration == null || Configuration.Id == Guid.Empty)
                return true;

            bool allow = true;
            Webservice.WSTransactSource[] sources = _dataModel.GetSourcesForConfiguration(Configuration.Id);

            // Allow if no existing sources use the configuration
            if (sources != null)
                foreach (Webservice.WSTransactSource source in sources)
                {
                    if (source.Id != _sourceId)
                    {
                        allow = false;
                        break;
                    }
                }
            return allow;
        }

        /// <summary>
        /// Re-reads the selection and refreshes, then either asks for confirmation before deleting
        /// or explains that other sources still use the configuration. The question defaults to No.
        /// The finally block refreshes again inside its own try, so the deleted name leaves the
        /// list even after an earlier failure, and a refresh error does not escape.
        /// </summary>
        void DeleteConfiguration()
        {
            try
            {
                Webservice.WSTransactConfiguration config = LocateAndWarn(Configuration);
                RefreshConfigurations();
                if (config == null)
                    return;

                if (IsDeleteAllowed())
                {
                    string caption = _resourceManager.GetString("SourceConfigUi.DeleteConfgCaption");
                    string message = _resourceManager.GetString("SourceConfigUi.AskDeleteConfiguration");

                    DialogResult result = MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (result == DialogResult.Yes)
                    {
                        _dataModel.DeleteConfiguration(Configuration.Id);
                    }
                }
                else
                {
                    string message = _resourceManager.GetString("SourceConfigUi.ConfigurationHasSources");
                    string formattedMessage = String.Format(message, Environment.NewLine);
                    System.Windows.Forms.MessageBox.Show(formattedMessage);
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(this, exc.Message);
            }
            finally
            {
                try
                {
                    RefreshConfigurations();
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(this, exc.Message);
                }
            }
        }

        /// <summary>
        /// Uses the same re-read and refresh steps as edit, then opens EditConfigurationForm's copy
        /// mode on the selected configuration and reloads the list on OK.
        /// </summary>
        void CopyConfiguration()
        {
            try
            {
                Webservice.WSTransactConfiguration config = LocateAndWarn(Configuration);
                RefreshConfigurations();
                if (config == null)
                    return;

                EditConfigurationForm dialog = new EditConfigurationForm(ParentForm, false);
                dialog.dataModel = _dataModel;
                ConfigResult result = dialog.CopyConfig(Provider, config);
                if (result == ConfigResult.OK)
                {
                    RefreshConfigurations();
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(this, exc.Message);
            }
        }

        Webservice.WSTransactConfiguration LocateConfiguration(Guid configId)
        {
            Webservice.WSTransactConfiguration config = null;
            Webservice.WSTransactConfiguration[] configurations = _dataModel.GetConfigurationsForProvider(Provider.Id);
            if (configurations != null)
                foreach (Webservice.WSTransactConfiguration curConfig in configurations)
                {
                    if (curConfig.Id == configId)
                    {
                        config = curConfig;
                        break;
                    }
                }
            return config;
        }

        /// <summary>
        /// Looks a configuration up again by Id among the provider's current ones. Null input
        /// returns null without a message. An Id that no longer exists shows the deleted message
        /// and returns null, so callers stop.
        /// </summary>
        Webservice.WSTransactConfiguration LocateAndWarn(Webservice.WSTransactConfiguration config)
        {
            if (config != null)
            {
                Guid configId = config.Id;
                config = LocateConfiguration(configId);
                if (config == null)
                {
                    string message = _resourceManager.GetString("SourceConfigUi.ConfigWasDeleted");
                    System.Windows.Forms.MessageBox.Show(this, message);
                }
            }
            return config;
        }

        /// <summary>
        /// Runs the delegate with transient mode on, so ValidateData does not block while it works;
        /// the finally turns the mode off even if the delegate throws. Without a delegate the
        /// result is Guid.Empty. The result always replaces _sourceId.
        /// </summary>
        Guid OnBeforeHandleConfig()
        {
            Guid newId = Guid.Empty;

            if (BeforeHandleConfig != null)
            {
                try
                {
                    // In transient mode - don't block action while validating
                    _transientMode = true;
                    newId = BeforeHandleConfig();
                    _transientMode = false;
                }
                finally
                {
                    _transientMode = false;
                }
            }
            // Save the source id returned by the handler
            _sourceId = newId;
            return newId;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Continues only when OnBeforeHandleConfig yields a source Id. The wait cursor is disposed
        /// in finally, so it is reset on any outcome.
        /// </summary>
        void btnAddConfiguration_Click(object sender, System.EventArgs e)
        {
            if (OnBeforeHandleConfig() == Guid.Empty)
                return;

            WaitCursor waitCursor = new WaitCursor();
            try
            {
                RefreshConfigurations();
                AddConfiguration();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
            finally
            {
                if (waitCursor != null)
                    waitCursor.Dispose();
            }
        }

        void btnEditConfiguration_Click(object sender, System.EventArgs e)
        {
            if (OnBeforeHandleConfig() == Guid.Empty)
                return;

            WaitCursor waitCursor = new WaitCursor();
            try
            {
                EditConfiguration();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
            finally
            {
                if (waitCursor != null)
                    waitCursor.Dispose();
            }
        }

        /// <summary>
        /// Unlike add, edit and copy, delete does not call OnBeforeHandleConfig, so _sourceId keeps
        /// its current value for the in-use check.
        /// </summary>
        void btnDeleteConfiguration_Click(object sender, System.EventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    DeleteConfiguration();
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
        }

        void btnCopy_Click(object sender, System.EventArgs e)
        {
            if (OnBeforeHandleConfig() == Guid.Empty)
                return;

            try
            {
                using (new WaitCursor())
                {
                    CopyConfiguration();
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Enables edit and copy for any selection, and delete only when IsDeleteAllowed also
        /// agrees. It then records the selection in _orgConfig so later refreshes restore it.
        /// </summary>
        void comboConfigurations_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                int index = _configurationsComboBox.SelectedIndex;
                bool hasSelection = index != -1;
                _editButton.Enabled = hasSelection;
                _copyButton.Enabled = hasSelection;
                _deleteButton.Enabled = hasSelection && IsDeleteAllowed();
                _orgConfig = Configuration;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
        }
        #endregion

        /// <summary>
        /// Searches the provider's configurations by name in order, returning null when the array
        /// is null or no name matches.
        /// </summary>
        Webservice.WSTransactConfiguration GetConfiguration(string name)
        {
            Webservice.WSTransactConfiguration[] configurations = _dataModel.GetConfigurationsForProvider(Provider.Id);
            if (configurations != null)
                foreach (Webservice.WSTransactConfiguration config in configurations)
                {
                    if (config.Name == name)
                        return config;
                }
            return null;
        }

    }
}
