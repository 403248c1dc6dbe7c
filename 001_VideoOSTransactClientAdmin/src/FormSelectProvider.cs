/*
 * Dialog that asks for a provider and a unique source name before a new source is created. It must
 * be opened through the ShowDialog overload that takes the DataModel, which stores the model and
 * fills the provider list before the form is shown. OK is enabled only when a provider is chosen
 * and a name is typed, and its click handler keeps the form open when the name already exists. The
 * caller then reads SourceProvider and SourceName.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Webservice;
using VideoOS.Transact.Util;

namespace VideoOS.Transact.ClientAdmin
{
	public class FormSelectProvider : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox _sourceProviderComboBox;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Label _nameLabel;
		private System.Windows.Forms.TextBox _nameTextBox;
		private System.Windows.Forms.Label _titleLabel;
		private System.Windows.Forms.Label _sourceProviderLabel;
		private System.ComponentModel.Container components = null;

        private VideoOS.Transact.AdminClientsUtil.DataModel _dataModel;
        private System.Resources.ResourceManager _resourceManager;

		public FormSelectProvider()
		{
            _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources",
                Assembly.GetExecutingAssembly());
            InitializeComponent();
            // The ControlTag is attached to the form and not used elsewhere in this form.
            this.Tag = new ControlTag(7827);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSelectProvider));
            this._titleLabel = new System.Windows.Forms.Label();
            this._sourceProviderComboBox = new System.Windows.Forms.ComboBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._nameLabel = new System.Windows.Forms.Label();
            this._sourceProviderLabel = new System.Windows.Forms.Label();
            this._nameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _titleLabel
            // 
            resources.ApplyResources(this._titleLabel, "_titleLabel");
            this._titleLabel.Name = "_titleLabel";
            // 
            // _sourceProviderComboBox
            // 
            this._sourceProviderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._sourceProviderComboBox, "_sourceProviderComboBox");
            this._sourceProviderComboBox.Name = "_sourceProviderComboBox";
            this._sourceProviderComboBox.SelectedIndexChanged += new System.EventHandler(this._sourceProviderComboBox_SelectedIndexChanged);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            // 
            // _nameLabel
            // 
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            // 
            // _sourceProviderLabel
            // 
            resources.ApplyResources(this._sourceProviderLabel, "_sourceProviderLabel");
            this._sourceProviderLabel.Name = "_sourceProviderLabel";
            // 
            // _nameTextBox
            // 
            resources.ApplyResources(this._nameTextBox, "_nameTextBox");
            this._nameTextBox.Name = "_nameTextBox";
            this._nameTextBox.TextChanged += new System.EventHandler(this._nameTextBox_TextChanged);
            // 
            // FormSelectProvider
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._nameTextBox);
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._sourceProviderComboBox);
            this.Controls.Add(this._titleLabel);
            this.Controls.Add(this._sourceProviderLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectProvider";
            this.Load += new System.EventHandler(this.FormSelectProvider_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion

        /// <summary>
        /// Stores the model before filling the combo, because FillCombo and the later property
        /// reads all use _dataModel.
        /// </summary>
        internal DialogResult ShowDialog(IWin32Window parent, VideoOS.Transact.AdminClientsUtil.DataModel dataModel)
        {
            _dataModel = dataModel;
            FillCombo();
            return this.ShowDialog(parent);
        }

        /// <summary>
        /// Only provider names are stored in the combo, so SourceProvider maps the chosen name back
        /// to a provider; the first entry is preselected when any exist.
        /// </summary>
        private void FillCombo()
        {
            try
            {
                _sourceProviderComboBox.Items.Clear();
                VideoOS.Transact.Webservice.WSTransactProvider[] providers = _dataModel.GetProviders();
                if (providers != null)
                {
                    foreach(VideoOS.Transact.Webservice.WSTransactProvider provider in providers)
                    {
                        _sourceProviderComboBox.Items.Add(provider.Name);
                    }
                    if (_sourceProviderComboBox.Items.Count > 0)
                        _sourceProviderComboBox.SelectedIndex = 0;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
            _okButton.Enabled = (_sourceProviderComboBox.SelectedIndex >= 0 && _nameTextBox.Text.Length >  0);
        }

        internal VideoOS.Transact.AdminClientsUtil.DataModel DataModel{ get {return _dataModel;}}
        /// <summary>
        /// Fetches the providers again and matches by name; if two share a name the last one wins.
        /// Returns null when nothing is selected or the lookup fails.
        /// </summary>
        internal WSTransactProvider SourceProvider
        {
            get 
            {
                WSTransactProvider ret = null;
                string selectedName = _sourceProviderComboBox.SelectedItem as string;
                if (selectedName != null)
                {
                    WSTransactProvider [] providers =  _dataModel.GetProviders();
                    if (providers != null)
                    {
                        foreach(WSTransactProvider provider in providers)
                        {
                            if (provider.Name == selectedName)
                                ret = provider;
                        }
                    }
                }
                return ret;
            }
        }
        internal string SourceName { get {return _nameTextBox.Text;}}

        private void _nameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Both handlers apply the same rule: a selected provider and a non-empty name.
            _okButton.Enabled = (_sourceProviderComboBox.SelectedIndex >= 0 && _nameTextBox.Text.Length >  0);
        }

        private void _sourceProviderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _okButton.Enabled = (_sourceProviderComboBox.SelectedIndex >= 0 && _nameTextBox.Text.Length >  0);
        }

        /// <summary>
        /// The dialog closes with OK once the name is checked; after a message it stays open (the
        /// button carries no DialogResult, since Mono closes a modal form as soon as one is set).
        /// The name comparison is exact and case-sensitive, so differing case
        /// is not a duplicate.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            bool duplicateName = false;
            try
            {
                WSTransactSource[] sources = _dataModel.GetSources();
                if (sources != null)
                {
                    foreach(WSTransactSource source in sources)
                    {
                        if (SourceName == source.Name)
                        {
                            duplicateName = true;
                            break;
                        }
                    }                
                    if (duplicateName)
                    {
                        string s = _resourceManager.GetString("FormSelectProvider.DuplicateName");
                        MessageBox.Show(this, s);
                        _nameTextBox.Focus();
                        this.DialogResult = DialogResult.None;
                    }
                }
                if (!duplicateName)
                    this.DialogResult = DialogResult.OK;
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                this.DialogResult = DialogResult.None;
            }
        }

        private void onHelp(object sender, HelpEventArgs hlpevent)
        {
            VideoOS.Transact.Util.TransactHelp.HelpRequested(this);
            // Marks the help request handled so it goes no further up the chain.
            hlpevent.Handled = true;
        }

        private void FormSelectProvider_Load(object sender, EventArgs e)
        {
            Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;
        }
	}
}
