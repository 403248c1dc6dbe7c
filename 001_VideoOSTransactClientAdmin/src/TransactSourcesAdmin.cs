/*
 * Shows the transaction sources held by the shared DataModel in a sorted list and lets the user
 * add, edit, delete, suspend or resume them through dialogs and buttons. The host must set
 * DataModel and then call Init, which checks the connection and fills the list. Each list item
 * keeps its WSTransactSource in Tag, and every action reads the selection from there and looks the
 * source up again by Id. Before editing, deleting or adding, the list is compared with the model
 * and reloaded if they differ, and every reload puts the selection back on the same source Id.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Webservice;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;

namespace VideoOS.Transact.ClientAdmin 
{
	public class TransactSourcesAdmin : UserControl
	{
        /// <summary>
        /// Shared with the dialogs opened here, so they read and change the same set of sources,
        /// providers and states.
        /// </summary>
        private VideoOS.Transact.AdminClientsUtil.DataModel _dataModel;

        private TransactAdminControl _adminControl;
		private System.Windows.Forms.ListView _sourcesListView;
		private System.Windows.Forms.ColumnHeader _providerColumnHeader;
		private System.Windows.Forms.ColumnHeader _sourceNameColumnHeader;
		private System.Windows.Forms.Button _addSourceButton;
		private System.Windows.Forms.Button _editSourceButton;
		private System.Windows.Forms.Button _deleteSourceButton;
		private System.Windows.Forms.Button _refreshButton;
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ColumnHeader _stateColumnHeader;
        private System.Windows.Forms.Button _suspenResumeButton;
        /// <summary>
        /// Supplies the localized message and state strings from the named resource set in this
        /// assembly; it is created before InitializeComponent so it is ready for any handler.
        /// </summary>
        private System.Resources.ResourceManager _resourceManager;

        /// <summary>
        /// MultiSelect is off, so at most one item is selected; returns null when nothing is
        /// selected or the item's Tag is not a WSTransactSource.
        /// </summary>
        private WSTransactSource SelectedSource
        {
            get
            {   
                WSTransactSource ret = null;
                if (_sourcesListView.SelectedItems.Count > 0)
                    ret = _sourcesListView.SelectedItems[0].Tag as WSTransactSource;
                return ret;
            }
        }
        internal TransactAdminControl AdminControl
        {
            get { return _adminControl; }
            set { _adminControl = value; }
        }
        internal VideoOS.Transact.AdminClientsUtil.DataModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

		public TransactSourcesAdmin()
		{
            _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources",
                                      System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactSourcesAdmin));
            this._sourcesListView = new System.Windows.Forms.ListView();
            this._sourceNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._providerColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._stateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._addSourceButton = new System.Windows.Forms.Button();
            this._editSourceButton = new System.Windows.Forms.Button();
            this._deleteSourceButton = new System.Windows.Forms.Button();
            this._refreshButton = new System.Windows.Forms.Button();
            this._suspenResumeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _sourcesListView
            // 
            resources.ApplyResources(this._sourcesListView, "_sourcesListView");
            this._sourcesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._sourceNameColumnHeader,
            this._providerColumnHeader,
            this._stateColumnHeader});
            this._sourcesListView.FullRowSelect = true;
            this._sourcesListView.HideSelection = false;
            this._sourcesListView.MultiSelect = false;
            this._sourcesListView.Name = "_sourcesListView";
            this._sourcesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._sourcesListView.UseCompatibleStateImageBehavior = false;
            this._sourcesListView.View = System.Windows.Forms.View.Details;
            this._sourcesListView.DoubleClick += new System.EventHandler(this._sourcesListView_DoubleClick);
            this._sourcesListView.SelectedIndexChanged += new System.EventHandler(this._sourcesListView_SelectedIndexChanged);
            // 
            // _sourceNameColumnHeader
            // 
            resources.ApplyResources(this._sourceNameColumnHeader, "_sourceNameColumnHeader");
            // 
            // _providerColumnHeader
            // 
            resources.ApplyResources(this._providerColumnHeader, "_providerColumnHeader");
            // 
            // _stateColumnHeader
            // 
            resources.ApplyResources(this._stateColumnHeader, "_stateColumnHeader");
            // 
            // _addSourceButton
            // 
            resources.ApplyResources(this._addSourceButton, "_addSourceButton");
            this._addSourceButton.Name = "_addSourceButton";
            this._addSourceButton.Click += new System.EventHandler(this.btnAddSource_Click);
            // 
            // _editSourceButton
            // 
            resources.ApplyResources(this._editSourceButton, "_editSourceButton");
            this._editSourceButton.Name = "_editSourceButton";
            this._editSourceButton.Click += new System.EventHandler(this.btnEditSource_Click);
            // 
            // _deleteSourceButton
            // 
            resources.ApplyResources(this._deleteSourceButton, "_deleteSourceButton");
            this._deleteSourceButton.Name = "_deleteSourceButton";
            this._deleteSourceButton.Click += new System.EventHandler(this.btnDeleteSource_Click);
            // 
            // _refreshButton
            // 
            resources.ApplyResources(this._refreshButton, "_refreshButton");
            this._refreshButton.Name = "_refreshButton";
            this._refreshButton.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // _suspenResumeButton
            // 
            resources.ApplyResources(this._suspenResumeButton, "_suspenResumeButton");
            this._suspenResumeButton.Name = "_suspenResumeButton";
            this._suspenResumeButton.Click += new System.EventHandler(this._suspenResumeButton_Click);
            // 
            // TransactSourcesAdmin
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._suspenResumeButton);
            this.Controls.Add(this._refreshButton);
            this.Controls.Add(this._deleteSourceButton);
            this.Controls.Add(this._editSourceButton);
            this.Controls.Add(this._addSourceButton);
            this.Controls.Add(this._sourcesListView);
            this.Name = "TransactSourcesAdmin";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Returns false, without touching the list, when DataModel reports no connection; any
        /// exception while checking or loading is swallowed and also returns false.
        /// </summary>
        internal bool Init()
        {
            bool ret = true;
            try
            {
                if (DataModel.IsConnected(true) == false)
                {
                    return false;
                }
                RefreshSources();
            }
            catch(Exception)
            {
                ret = false;
            }
            return ret;
        }


        private void RefreshSources()
        {
            ShowSources();
            // A width of -2 asks the ListView to size the column to its header, and because the
            // state column is last it also stretches to fill the remaining width.
            _stateColumnHeader.Width = -2;
        }

        /// <summary>
        /// Maps a state to a resource key and returns that localized text; any state other than
        /// Disabled, Suspended or Running uses the Undefined key.
        /// </summary>
        private string StateName(WSTransactSourceState state)
        {
            string key = "";
            string ret = "Error";
            switch (state)
            {
                case WSTransactSourceState.Disabled:
                    key = "SourceState.Disabled";
                    break;
                case WSTransactSourceState.Suspended:
                    key = "SourceState.Suspended";
                    break;
                case WSTransactSourceState.Running:
                    key = "SourceState.Running";
                    break;
                default:
                    key = "SourceState.Undefined";
                    break;
            }
            ret = _resourceManager.GetString(key);
            return ret;
        }

        private void ShowSources()
        {
            // The selected Id is captured before Clear, because clearing the items drops the
            // selection.
            Guid srcGuid = Guid.Empty;
            WSTransactSource selected = SelectedSource;
            if (selected != null)
                srcGuid = selected.Id;
            WSTransactSource [] sources = _dataModel.GetSources();
            // When the model returns null the old items stay on screen unchanged rather than being
            // cleared.
            if (sources != null)
            {
                _sourcesListView.Items.Clear();
                for (int n = 0; n < sources.Length; n++)
                {
                    WSTransactSource src = sources[n];
                    string itemName = src.Name;
                    WSTransactProvider provider = _dataModel.GetProviderForSource(src.Id);
                    // Sources whose provider cannot be found are left off the list entirely.
                    if (provider != null)
                    {
                        string state = StateName(_dataModel.GetSourceState(src.Id));
                        ListViewItem item = new ListViewItem(new string[] {itemName, provider.Name, state});
                        item.Tag = src;
                        _sourcesListView.Items.Add(item);
                    }
                }
                // The list sorts itself on insert, so the index a source ends up at is unknown;
                // FindSourceOnList searches by Id. A source deleted elsewhere yields -1 and
                // nothing is selected.
                if (srcGuid != Guid.Empty)
                {
                    int n = FindSourceOnList(srcGuid);
                    if (n != -1)
                        _sourcesListView.Items[n].Selected = true;
                }
            }
        }

        /// <summary>
        /// Linear scan comparing each item's source Id; returns the first matching index or -1. Any
        /// exception, such as an item whose Tag is not a source, is shown to the user and -1 is
        /// returned.
        /// </summary>
        private int FindSourceOnList(Guid sourceId)
        {   
            int ret = -1;
            try
            {
                int count = _sourcesListView.Items.Count;
                for (int n = 0; n < count; n++)
                {
                    WSTransactSource item = _sourcesListView.Items[n].Tag as WSTransactSource;
                    if (item.Id == sourceId)
                    {
                        ret = n;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Two steps: FormSelectProvider picks a provider and a name, then FormEditSource is opened
        /// with them. The list is reloaded after the second dialog whatever its result; cancelling
        /// the first dialog or having no provider selected stops without a reload.
        /// </summary>
        private void NewSource()
        {
            try
            {
                using (FormSelectProvider dlg = new FormSelectProvider())
                {
                    DialogResult retDlg = dlg.ShowDialog(this, DataModel);
                    if (retDlg == DialogResult.OK)
                    {
                        WSTransactProvider provider = dlg.SourceProvider;
                        if (provider != null)
                        {
                            using (FormEditSource dlgSource = new FormEditSource(provider, dlg.SourceName))
                            {
                                dlgSource.dataModel = _dataModel;
                                dlgSource.ShowDialog(this);
                            }
                            RefreshSources();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        private void EditSource()
        {
            try
            {
                // The selection is read before the possible reload, so the source clicked on is
                // the one that gets edited.
                WSTransactSource selectedSrc = SelectedSource;
                if (AreSourcesChanged())
                    RefreshSources();
                if (selectedSrc == null)
                    return;
                // The source is fetched again from the model by Id, so a source removed by another
                // client gives a message instead of an edit on stale data.
                WSTransactSource realSourceInDataModel = LocateSourceOnDataModel(selectedSrc.Id);
                if (realSourceInDataModel == null)
                {

                    String msg = _resourceManager.GetString("TransactSourcesAdmin.SourceWasDeleted");
                    MessageBox.Show(this, msg);
                    return;
                }
                using (FormEditSource dlg = new FormEditSource())
                {
                    dlg.dataModel = _dataModel;
                    dlg.Source = realSourceInDataModel;
                    dlg.ShowDialog(this);
                }
                // After the dialog closes, whatever its result, a source that is Running is
                // suspended and then resumed.
                WSTransactSourceState state = _dataModel.GetSourceState(realSourceInDataModel.Id);
                if (state == WSTransactSourceState.Running)
                {
                    _dataModel.SuspendSource(realSourceInDataModel.Id);
                    _dataModel.ResumeSource(realSourceInDataModel.Id);
                }
                RefreshSources();
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Same selection and re-lookup steps as EditSource, followed by a confirmation that
        /// defaults to No.
        /// </summary>
        private void DeleteSource()
        {
            try
            {
                WSTransactSource selectedSrc = SelectedSource;
                if (AreSourcesChanged())
                    RefreshSources();
                if (selectedSrc == null)
                    return;
                WSTransactSource realSourceInDataModel = LocateSourceOnDataModel(selectedSrc.Id);
                if (realSourceInDataModel == null)
                {
                    String msg = _resourceManager.GetString("TransactSourcesAdmin.SourceWasDeleted");
                    MessageBox.Show(this, msg);
                    return;
                }
                DialogResult result = MessageBox.Show(this, 
                    string.Format(_resourceManager.GetString("TransactSourceManager.DeleteMessage"), realSourceInDataModel.Name), 
                    _resourceManager.GetString("TransactSourceManager.DeleteMessageTitle"),
                    MessageBoxButtons.YesNo , MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result== DialogResult.Yes)
                {
                    bool deleted = _dataModel.DeleteSource(realSourceInDataModel.Id);
                    // The list is reloaded before the result is checked, so it matches the model
                    // whether or not the deletion worked; a failure is raised as an exception and
                    // shown by the catch below.
                    RefreshSources();
                    if (deleted == false)
                        throw new ApplicationException(_resourceManager.GetString("TransactSourceManager.FailToDelete"));
                    // The deleted source can no longer be selected, so the buttons that need a
                    // selection are turned off.
                    _suspenResumeButton.Enabled = false;
                    _deleteSourceButton.Enabled = false;
                    _editSourceButton.Enabled = false;
                }                
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Locates the source with _sourceId_ on the DataModel.
        /// If there is no such source (it was deleted from another client) return null
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        private WSTransactSource LocateSourceOnDataModel(Guid sourceId)
        {
            WSTransactSource selectedSource = DataModel.GetSource(sourceId);
            return selectedSource;
        }

        /// <summary>
        /// Determine whether a source exist on the listview
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        private bool ExistSourceOnListView(WSTransactSource src)
        {
            bool ret = false;
            foreach(ListViewItem item in _sourcesListView.Items)
            {
                if (src == item.Tag)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Determine whether source exist on the data model
        /// </summary>
        private bool ExistSourceOnDataModel(WSTransactSource src)
        {
            bool ret = false;
            WSTransactSource [] sources = DataModel.GetSources();
            if (sources != null)
            {
                foreach(WSTransactSource item in sources)
                {
                    if (item.Id == src.Id)
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// True when every source in the model is on the list by reference; a null array from the
        /// model counts as true.
        /// </summary>
        private bool AllSourcesExistOnListView()
        {
            bool ret = true;
            WSTransactSource [] sources = DataModel.GetSources();
            if (sources != null)
            {
                foreach(WSTransactSource item in sources)
                {
                    if (ExistSourceOnListView(item) == false)
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// True when every listed source still exists in the model by Id; the cast throws if an
        /// item's Tag is not a WSTransactSource.
        /// </summary>
        private bool AllSourcesExistOnDataModel()
        {
            bool ret = true;
            foreach(ListViewItem item in _sourcesListView.Items)
            {
                WSTransactSource src = (WSTransactSource)item.Tag;
                if (ExistSourceOnDataModel(src) == false)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// True when the list and the model differ in either direction; the second check runs only
        /// when the first one passes.
        /// </summary>
        private bool AreSourcesChanged()
        {
            bool ret = false;
            ret = AllSourcesExistOnDataModel();
            if (ret)
                ret = AllSourcesExistOnListView();
            return !ret;
        }

        /// <summary>
        /// The button reads Resume for a Suspended source and Suspend for a Running one; with no
        /// selection, or any other state such as Disabled, it is disabled and its text is left as
        /// it was.
        /// </summary>
        private void SetSuspendResumeText()
        {
            WSTransactSource src = SelectedSource;
            if (src == null)
            {
                _suspenResumeButton.Enabled = false;
                return;
            }
            WSTransactSourceState state = _dataModel.GetSourceState(src.Id);
            switch (state)
            {
                case WSTransactSourceState.Suspended:
                    _suspenResumeButton.Text = _resourceManager.GetString("TransactSourcesAdmin.ResumeSource");
                    _suspenResumeButton.Enabled = true;
                    break;
                case WSTransactSourceState.Running:
                    _suspenResumeButton.Text = _resourceManager.GetString("TransactSourcesAdmin.SuspendSource");
                    _suspenResumeButton.Enabled = true;
                    break;
                default:
                    _suspenResumeButton.Enabled = false;
                    break;
            }
        }

        private void btnEditSource_Click(object sender, EventArgs e)
        {
            // The WaitCursor is disposed when the block ends, even if EditSource throws.
            using (new WaitCursor())
            {
                EditSource();
            }
        }

        private void btnAddSource_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    // Reloads a stale list first so the duplicate-name check and the new item work
                    // against the current model.
                    if (AreSourcesChanged())
                        RefreshSources();
                    NewSource();
                }
                catch(Exception ex)
                {
                    MessageBox.Show(this, ex.Message);
                }
            }
        }

        private void btnDeleteSource_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                DeleteSource();
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                // Stays Guid.Empty when nothing is selected, and then normally no item is found.
                Guid selId = Guid.Empty;
                if (SelectedSource != null)
                    selId = SelectedSource.Id;
                RefreshSources();
                int n = FindSourceOnList(selId);
                if (n != -1)
                {
                    _sourcesListView.Items[n].Selected = true;
                    _sourcesListView.Items[n].Focused = true;
                    // ShowSources has already restored the selection; this also focuses the item
                    // and gives keyboard focus to the list.
                    _sourcesListView.Select();
                }
            }
        }

        private void _sourcesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enable = _sourcesListView.SelectedItems.Count > 0;
            _deleteSourceButton.Enabled = enable;
            _editSourceButton.Enabled = enable;
            SetSuspendResumeText();
        }

        private void _suspenResumeButton_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                if (SelectedSource != null)
                {
                    Guid sourceId = SelectedSource.Id;
                    WSTransactSourceState state = DataModel.GetSourceState(sourceId);
                    // Any state other than Running, including Disabled, leads to a resume call.
                    if (state == WSTransactSourceState.Running)
                        DataModel.SuspendSource(sourceId);
                    else 
                        DataModel.ResumeSource(sourceId);
                    // Refresh
                    RefreshSources();
                    // Find the source
                    int n = FindSourceOnList(sourceId);
                    // Unselect all
                    foreach (ListViewItem item in _sourcesListView.Items)
                        item.Selected = false;
                    // Select source
                    if (n != -1)
                    {
                        _sourcesListView.Items[n].Selected = true;
                        _sourcesListView.Items[n].Focused = true;
                        _sourcesListView.Select();
                    }
                }
                // Called in every case so the button text follows the new state even when the
                // selection itself did not change.
                SetSuspendResumeText();
            }
        }

        private void _sourcesListView_DoubleClick(object sender, EventArgs e)
        {
            // A double click on an empty area leaves no selection, so nothing opens.
            if (SelectedSource != null)
            {
                using (new WaitCursor())
                {
                    EditSource();
                }
            }
        }
	}
}
