/*
 * Shows a dialog that either creates a transaction source for a given provider or edits an
 * existing one. On load it asks the provider's UI factory for a properties control and stacks it
 * between the header and configuration controls. It then fills all three controls from the data
 * model and checks the event groups the source already belongs to. The OK button and the
 * configuration control's callback both go through ValidateAndSave, which validates, then creates
 * or updates the source and reloads it. Callers must assign dataModel before setting Source or
 * showing the form, because both the Source setter and the load handler read it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Text;

using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;
using VideoOS.Transact.Version;

namespace VideoOS.Transact.ClientAdmin
{
	public class FormEditSource : System.Windows.Forms.Form
	{
		/// <summary>
		/// Looks up localized message strings by key for error dialogs; other messages come from
		/// the generated resources class.
		/// </summary>
		private ResourceManager _resourceManager;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox _eventGroupBox;
		private System.Windows.Forms.CheckedListBox _eventGroupsCheckedListBox;
		private DataModel _dataModel;
		/// <summary>
		/// Every event group the data model reports, fetched on load and shown as checkboxes.
		/// </summary>
		private WSTransactEventGroup[] _eventGroups;
        private WSTransactProvider _provider;
		private WSTransactSource _source;
		private IConfigUIFactory _factory;
		/// <summary>
		/// Made by the provider's factory on load; it stays null if that fails, and the load
		/// handler then closes the dialog as cancelled.
		/// </summary>
		private SourcePropertiesUI _sourcePropertiesControl = null;

        internal DataModel dataModel
		{
			get {return _dataModel;}
			set {_dataModel = value;}
		}

        internal WSTransactProvider Provider
		{
            get { return _provider; }
            set { _provider = value; }
		}

		internal WSTransactSource Source
		{
			set 
			{
				_source = value;
                // Setting the source also replaces the provider with the one the data model
                // reports for it, so the factory lookup uses the source's own provider.
                _provider = _dataModel.GetProviderForSource(Source.Id);
			}
			get {return _source;}
		}

		internal IConfigUIFactory Factory
		{
			get 
			{
				// Resolved lazily and cached: it stays null while no provider is set, and once
				// found it is not looked up again even if Provider changes.
				if (_factory == null && Provider != null)
				{
					_factory = FactoryFinder.FindUIFactory(Provider.Id);
				}
				return _factory;
			}
		}
		/// <summary>
		/// True only until the first successful save of a new source; LoadNewSource clears it so
		/// later saves update the source instead of creating another.
		/// </summary>
		private bool _IsNewSource;
		/// <summary>
		/// Snapshot of the values as loaded; IsSourceUpdated compares against it so that saves
		/// which change nothing are skipped.
		/// </summary>
		private WSTransactSource _orgSource;
		private NameValueCollection _orgProperties = new NameValueCollection();
		private Guid _orgConfigId = Guid.Empty;

		private SourceConfigUI _sourceConfigurationControl;
		private SourceHeaderUI _sourceHeaderControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor used when editing an existing source
		/// </summary>
		public FormEditSource()
		{
			_resourceManager = new ResourceManager(
				"VideoOS.Transact.ClientAdmin.resources.resources",
				System.Reflection.Assembly.GetExecutingAssembly());

			InitializeComponent();
			// This constructor leaves Provider and Source unset, so the caller must assign
			// dataModel and Source before the form loads.
			this.Text = "Edit Source";
			_IsNewSource = false;
			this.Tag = new ControlTag((int)HelpIDs.EditSource);
		}

        /// <summary>
        /// Constructor used when creating a new source for the given provider
        /// </summary>
        public FormEditSource(WSTransactProvider provider, string sourceName)
        {
			_resourceManager = new ResourceManager(
				"VideoOS.Transact.ClientAdmin.resources.resources",
				System.Reflection.Assembly.GetExecutingAssembly());

			InitializeComponent();

            Provider = provider;
            this.Text = "Create Source";
            _IsNewSource = true;
            // Prefills the header with the requested name and the provider's name, because no
            // source exists yet to read them from.
            _sourceHeaderControl.SourceName = sourceName;
            _sourceHeaderControl.ProviderName = provider.Name;
			this.Tag = new ControlTag((int)HelpIDs.CreateSource);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEditSource));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this._eventGroupBox = new System.Windows.Forms.GroupBox();
            this._eventGroupsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this._sourceConfigurationControl = new VideoOS.Transact.ClientAdmin.SourceConfigUI();
            this._sourceHeaderControl = new VideoOS.Transact.ClientAdmin.SourceHeaderUI();
            this._eventGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // btnOk
            //
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            // btnCancel
            //
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            //
            // _eventGroupBox
            //
            this._eventGroupBox.Controls.Add(this._eventGroupsCheckedListBox);
            resources.ApplyResources(this._eventGroupBox, "_eventGroupBox");
            this._eventGroupBox.Name = "_eventGroupBox";
            this._eventGroupBox.TabStop = false;
            //
            // _eventGroupsCheckedListBox
            //
            this._eventGroupsCheckedListBox.CheckOnClick = true;
            this._eventGroupsCheckedListBox.FormattingEnabled = true;
            resources.ApplyResources(this._eventGroupsCheckedListBox, "_eventGroupsCheckedListBox");
            this._eventGroupsCheckedListBox.Name = "_eventGroupsCheckedListBox";
            this._eventGroupsCheckedListBox.Sorted = true;
            //
            // _sourceConfigurationControl
            //
            resources.ApplyResources(this._sourceConfigurationControl, "_sourceConfigurationControl");
            this._sourceConfigurationControl.Name = "_sourceConfigurationControl";
            //
            // _sourceHeaderControl
            //
            resources.ApplyResources(this._sourceHeaderControl, "_sourceHeaderControl");
            this._sourceHeaderControl.Name = "_sourceHeaderControl";
            //
            // FormEditSource
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._eventGroupBox);
            this.Controls.Add(this._sourceConfigurationControl);
            this.Controls.Add(this._sourceHeaderControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEditSource";
            this.Load += new System.EventHandler(this.FormEditSource_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this._eventGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Returns false after showing a message if there is no factory, or if creating or placing
		/// the control fails; the load handler then cancels the dialog.
		/// </summary>
		private bool SetSourcePropertyUI()
		{
			IConfigUIFactory factory = Factory;
			if (factory == null)
			{
				string msg = _resourceManager.GetString("FormEditSource.FailedToInitFactory");
                MessageBox.Show(this,msg,Text);
				return false;
			}

			try
			{
				_sourcePropertiesControl = Factory.CreateSourcePropertiesUI();
                // The provider-specific control gets the same data model as the rest of the form.
                _sourcePropertiesControl.DataModel = _dataModel;
			}
			catch (Exception e)
			{
				string msg = _resourceManager.GetString("FormEditSource.FailedToInitPropertyUI");
				MessageBox.Show(this,msg + Environment.NewLine + e.Message,Text);
				return false;
			}
			try
			{
				PlaceSourcePropertyUI();
			}
			catch (Exception e)
			{
				string msg = _resourceManager.GetString("FormEditSource.FailedToPlacePropertyUI");
                MessageBox.Show(this, msg + Environment.NewLine + e.Message, Text);
				return false;
			}
			return true;
		}

		void PlaceSourcePropertyUI()
		{
			if (_sourcePropertiesControl == null)
			{
				string msg = _resourceManager.GetString("FormEditSource.SourcePropertyUIMissing");
				string msg2 = string.Format(msg,Provider.Name);
				throw new ApplicationException(msg2);
			}

            // Stacks the controls vertically with 5 pixel gaps. For example, a header with Top 10
            // and Height 60 puts the properties control at Top 75.
            _sourcePropertiesControl.Top = _sourceHeaderControl.Top + _sourceHeaderControl.Height + 5;
            _sourcePropertiesControl.Left = _sourceHeaderControl.Left;
            _sourcePropertiesControl.Width = _sourceHeaderControl.Width;
			_sourcePropertiesControl.Anchor = 
				((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			_sourcePropertiesControl.TabIndex = 1;
			this.Controls.Add(_sourcePropertiesControl);

            _sourceConfigurationControl.Top = _sourcePropertiesControl.Top + _sourcePropertiesControl.Height + 5;
            // The event group box follows the configuration control with no gap.
            _eventGroupBox.Top = _sourceConfigurationControl.Top + _sourceConfigurationControl.Height;
            // The form height is the configuration control's bottom, plus the group box height,
            // the OK button height and 56 pixels of margin.
            Height = _sourceConfigurationControl.Top + _sourceConfigurationControl.Height +
                     _eventGroupBox.Height + btnOk.Height + 56;
		}

        private void SaveOrgSource(WSTransactSource source)
        {
            // These defaults are used for a null source, so a new source is snapshotted as empty.
            Guid id = Guid.Empty;
            string name = "";
            int days = 0;
            Guid cid = Guid.Empty;
            NameValueCollection properties = null;
            try
            {
                if (source != null)
                {
                    id = source.Id;
                    name = source.Name;
                    days = source.DaysToKeepTransactions;
                    properties = _dataModel.GetPropertiesForSource(source.Id);
                    WSTransactConfiguration config = _dataModel.GetConfiguration(source.Id);
                    if (config != null)
                        cid = config.Id;
                    else
                        cid = Guid.Empty;

                }
            }
            catch
            {
                // If reading the source fails, the snapshot is reset to the empty defaults rather
                // than the error being passed on.
                id = Guid.Empty;
                name = "";
                days = 0;
                cid = Guid.Empty;
                properties = null;
            }
            SaveOrgSource(id, name, days, cid, properties);
        }

		private void SaveOrgSource(Guid sourceId, string name, int days, Guid configId, NameValueCollection properties)
		{
			try
			{
				_orgSource = new WSTransactSource();
				_orgSource.Id = sourceId;
				_orgSource.Name = name;
				_orgSource.DaysToKeepTransactions = days;
				_orgConfigId = configId;
				// May be null when the snapshot came from a null source or a failed read.
				_orgProperties = properties;
			}
			catch 
			{
				_orgSource = new WSTransactSource();
				_orgConfigId = Guid.Empty;
				_orgProperties = new NameValueCollection();
			}
		}

		private bool IsSourceUpdated (string name, int days, Guid configId, NameValueCollection properties)
		{
			// Each check compares with the snapshot, and the first difference found reports an
			// update.
			if (name != _orgSource.Name)	
				return true;
			if (days != _orgSource.DaysToKeepTransactions)
				return true;
			if (configId != _orgConfigId)
                return true;
            if (!properties.Equals(_orgProperties))
                return true;
			return false;
		}

		/// <summary>
		/// Pushes the current Source, or empty values for a new source, into the three controls and
		/// retakes the snapshot. Errors are shown but not rethrown. _sourcePropertiesControl must
		/// already exist.
		/// </summary>
		private void SetData()
		{
            try
            {
                _sourceConfigurationControl.Provider = Provider;
                if (Source != null)
                {
                    _sourceConfigurationControl.SourceId = Source.Id;
                    _sourceConfigurationControl.Configuration = _dataModel.GetConfiguration(Source.Id);
                    // The header receives the data model only in the edit branch.
                    _sourceHeaderControl.dataModel = _dataModel;
                    _sourceHeaderControl.Source = Source;
                    _sourcePropertiesControl.Properties = _dataModel.GetPropertiesForSource(Source.Id);
                }
                else
                {
                    _sourceConfigurationControl.SourceId = Guid.Empty;
                    _sourceConfigurationControl.Configuration = null;
                    _sourceHeaderControl.Source = null;
                    _sourcePropertiesControl.Properties = null;
                }
                // The snapshot is taken after the controls are filled, so the next save compares
                // against this state.
                SaveOrgSource(Source);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message);
            }
		}

		/// <summary>
		/// Checks the header, properties and configuration in that order and stops at the first
		/// control that fails.
		/// </summary>
		private bool ValidateData()
		{
			if (!_sourceHeaderControl.ValidateData())
				return false;
			if (!_sourcePropertiesControl.ValidateData())
				return false;
			if (!_sourceConfigurationControl.ValidateData())
				return false;
			return true;
		}

        private bool ValidateAndSave()
        {
            try
            {
                if (!ValidateData())
                    return false;

                // Pulls the user's edits into the Properties collection before it is read below.
                _sourcePropertiesControl.RetrieveProperties();
                using (WaitCursor waiting = new WaitCursor())
                {
                    string sourceName = _sourceHeaderControl.SourceName;
                    int daysToStore = _sourceHeaderControl.DaysToStore;
                    NameValueCollection properties = _sourcePropertiesControl.Properties;
                    Guid configId = Guid.Empty;
                    // The configuration id stays Guid.Empty unless the control reports a valid
                    // configuration and actually holds one.
                    if (_sourceConfigurationControl.IsValidConfig && _sourceConfigurationControl.Configuration != null)
                        configId = _sourceConfigurationControl.Configuration.Id;
                    // Determine event groups

                    List<Guid> eventGroupsForSource = new List<Guid>();
                    // Collects the ids of the checked groups; the list is sorted by display name,
                    // so their order follows the names.
                    foreach (EventGroupListBoxItem eventGroupItem in _eventGroupsCheckedListBox.CheckedItems)
                    {
                        eventGroupsForSource.Add(eventGroupItem.EventGroup.Id);
                    }
                    if (_IsNewSource)
                    {
                        Guid newSourceId = _dataModel.CreateSource(Provider.Id, sourceName, configId,
                                                                daysToStore, eventGroupsForSource, properties);
                        // The data model signals a failed insert by returning Guid.Empty.
                        if (newSourceId == Guid.Empty)
                        {
                            MessageBox.Show(this, VideoOs.Transact.ClientAdmin.resources.resources.FormEditSource_InsertSourceFailed);
                            return false;
                        }
                        // Reloading the stored source switches the form into edit mode.
                        LoadNewSource(newSourceId);
                    }
                    else
                    {
                        // Event group changes are compared against the stored groups, so an edit
                        // that only changes groups is saved too.
                        Guid[] orgGroups = _dataModel.GetEventGroupIdsForSource(Source.Id);
                        List<Guid> orgGroupList = orgGroups != null ? new List<Guid>(orgGroups) : new List<Guid>();
                        // Compares by count and membership, not order. Stored {A,B} against
                        // checked {B,A} is unchanged. Stored {A,B} against checked {A,C} is
                        // changed, because B is not among the checked ids.
                        bool groupsChanged = orgGroupList.Count != eventGroupsForSource.Count ||
                                             !orgGroupList.TrueForAll(eventGroupsForSource.Contains);
                        if (!groupsChanged && !IsSourceUpdated(sourceName, daysToStore, configId, properties))
                        {
                            // Nothing differs, so the save counts as successful without calling
                            // the data model.
                            return true;
                        }
                        if (!_dataModel.UpdateSource(Source.Id, sourceName, configId,
                                                     daysToStore, eventGroupsForSource, properties))
                        {
                            MessageBox.Show(this, VideoOs.Transact.ClientAdmin.resources.resources.FormEditSource_UpdateSourceFailed);
                            return false;
                        }
                        // Reloads the source so the form holds the stored values.
                        LoadNewSource(Source.Id);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from validation, the data model or LoadNewSource end up here and make
                // the save report failure.
                MessageBox.Show(this, VideoOs.Transact.ClientAdmin.resources.resources.FormEditSource_InsUpdSourceFailed + Environment.NewLine + e.Message);
                return false;
            }
            return true;
        }

        void LoadNewSource(Guid sourceId)
        {
            // Throws when the data model cannot return the source; callers catch the exception and
            // report a failed save.
            WSTransactSource source = _dataModel.GetSource(sourceId);
            if (source == null)
            {
                string msg = _resourceManager.GetString("FormEditSource.SourceNotFound");
                throw new ApplicationException(msg);
            }
            _source = source;
            _IsNewSource = false;
        }

		/// <summary>
		/// Called by the configuration control before it handles the configuration.
        /// Creates the source if told so. All changes gets saved.
		/// </summary>
		/// <returns>The id of the new source or Guid.Empty (on errors)</returns>
		private Guid BeforeHandleConfig()
		{
			Guid sourceId = Guid.Empty;
	
			try
			{
                bool isValid = ValidateAndSave();
                if (isValid)
                {
                    sourceId = _source.Id;
                    // Refreshing the controls and the snapshot means that a later OK compares
                    // against what was just saved.
                    SetData(); // Sets original
                }

			}
			catch
			{
				// Any exception is reported to the configuration control as Guid.Empty.
				sourceId = Guid.Empty;
			}

			return sourceId;
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A successful save closes the dialog; on failure it stays open (set only after the
				// save, since Mono closes a modal form as soon as a DialogResult is set).
				bool isValid = ValidateAndSave();
				if (!isValid)
				{
					// None keeps the modal dialog open so the user can correct the input.
					DialogResult = DialogResult.None;
				}
				else
					DialogResult = DialogResult.OK;
			}
			catch (Exception ee)
			{
				string msg = _resourceManager.GetString("FormEditSource.InsUpdSourceFailed");
				MessageBox.Show(this,msg + Environment.NewLine + ee.Message);
				DialogResult = DialogResult.None;
			}
		}

		private void FormEditSource_Load(object sender, System.EventArgs e)
		{
            Icon = VersionConstants.TransactIcon;
			_sourceConfigurationControl.dataModel = _dataModel;
			// The event groups are fetched before the properties control is built and are listed
			// further down.
			_eventGroups = _dataModel.GetEventGroups();
			// On failure the property control stays null, so the dialog is closed as cancelled.
			bool OK = SetSourcePropertyUI();
			if (!OK)
			{
				DialogResult = DialogResult.Cancel;
				return;
			}
			// SetData needs the properties control, so it runs only after SetSourcePropertyUI
			// succeeded.
			SetData();
			List<Guid> eventGroupsList = new List<Guid>();
			if (Source != null)
			{
				_sourcePropertiesControl.SourceID = Source.Id;
				Guid[] eventGroups = _dataModel.GetEventGroupIdsForSource(Source.Id);
				if (eventGroups != null)
					eventGroupsList = new List<Guid>(eventGroups);							
			}

			if (_eventGroups != null)
			{
				foreach (WSTransactEventGroup group in _eventGroups)
				{
					EventGroupListBoxItem item = new EventGroupListBoxItem();
					item.EventGroup = group;
					// A group starts out checked only when the source is already linked to it; for
					// a new source every box starts unchecked.
					if (eventGroupsList.Contains(group.Id))
					{
						_eventGroupsCheckedListBox.Items.Add(item,true);
					}
					else
					{
						_eventGroupsCheckedListBox.Items.Add(item,false);
					}
				}
			}
			// The callback is registered last, so the configuration control can trigger a save
			// only once the form is fully populated.
			_sourceConfigurationControl.BeforeHandleConfig = new SourceConfigUI.BeforeHandleConfigDelegate(this.BeforeHandleConfig);
		}

		/// <summary>
		/// Shows the help for this form.
		/// </summary>
		private void onHelp(object sender, HelpEventArgs hlpevent)
        {
            TransactHelp.HelpRequested(this);
            // Marks the request handled so it goes no further after this form's help is shown.
            hlpevent.Handled = true;
        }
	}

	/// <summary>
	/// An object to be displayed in an EventGroupCheckedListBox
	/// Helps separate visual listbox content from the underlying Transact object.
	/// </summary>
	public class EventGroupListBoxItem
	{
		internal WSTransactEventGroup EventGroup 
        { get; set; }
		/// <summary>
		/// Visible name to be displayed in the event group list box.
		/// </summary>
		/// <returns>Visible Name</returns>
		public override string ToString()
		{
			// Returns an empty string when no group is assigned, so the list shows a blank entry.
			if (EventGroup != null)
				return EventGroup.Name;
			else
				return "";
		}
	}
}
