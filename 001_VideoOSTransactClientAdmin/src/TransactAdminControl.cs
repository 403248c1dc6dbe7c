/*
 * Hosts five settings pages in one tab control and gives every page's control the same DataModel.
 * Init connects the model, hands it to each page control and loads the Sources page, which is the
 * page shown first. After that, each tab switch checks the connection and reloads only the page
 * being opened. Dispose sets the model's _stop flag before the components are released.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using VideoOS.Transact.Util;
using VideoOS.Transact.AdminClientsUtil;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Summary description for TransactAdminControl.
    /// </summary>
    public class TransactAdminControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// One model instance is shared by all five page controls, so a connection made through it
        /// serves every page.
        /// </summary>
        private DataModel _dataModel = new DataModel();
    
        #region Controls Needing Resource Translation

        private ResourceManager _resourceManager;
        
        #endregion

        private System.Windows.Forms.TabPage _generalSettingsTabPage;
        private GeneralSettingsControl _generalSettingsControl;
        private System.Windows.Forms.TabPage _sourcesTabPage;
        private TransactSourcesAdmin _transactSourcesControl;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _masterTabPage;
        private MastersControl _masterSlaveSettingsControl;
        private System.Windows.Forms.TabPage _eventsTabPage;
        private EventsControl _eventsControl;
        private System.Windows.Forms.TabPage _eventGroupsTabPage;
        private EventConfigurationsControl _eventGroupsControl;
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;
        
        public TransactAdminControl()
        {
            _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The page controls exist only after InitializeComponent runs, so this back-reference
            // is set afterwards.
            _transactSourcesControl.AdminControl = this;
        }

        /// <summary>
        /// should only be used by the TransactSourcesAdmin class
        /// </summary>
        internal TransactSourcesAdmin Sources
        {
            get { return _transactSourcesControl; }
        }

        /// <summary>
        /// should only be used by the TransactSourcesAdmin class
        /// </summary>
        internal GeneralSettingsControl Settings
        {
            get { return _generalSettingsControl; }
        }

        private DataModel DataModel
        {
            get { return _dataModel; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                _dataModel._stop = true;
                if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactAdminControl));
            this._generalSettingsTabPage = new System.Windows.Forms.TabPage();
            this._generalSettingsControl = new VideoOS.Transact.ClientAdmin.GeneralSettingsControl();
            this._sourcesTabPage = new System.Windows.Forms.TabPage();
            this._transactSourcesControl = new VideoOS.Transact.ClientAdmin.TransactSourcesAdmin();
            this._tabControl = new System.Windows.Forms.TabControl();
            this._masterTabPage = new System.Windows.Forms.TabPage();
            this._masterSlaveSettingsControl = new VideoOS.Transact.ClientAdmin.MastersControl();
            this._eventsTabPage = new System.Windows.Forms.TabPage();
            this._eventsControl = new VideoOS.Transact.ClientAdmin.EventsControl();
            this._eventGroupsTabPage = new System.Windows.Forms.TabPage();
            this._eventGroupsControl = new VideoOS.Transact.ClientAdmin.EventConfigurationsControl();
            this._generalSettingsTabPage.SuspendLayout();
            this._sourcesTabPage.SuspendLayout();
            this._tabControl.SuspendLayout();
            this._masterTabPage.SuspendLayout();
            this._eventsTabPage.SuspendLayout();
            this._eventGroupsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _generalSettingsTabPage
            // 
            this._generalSettingsTabPage.Controls.Add(this._generalSettingsControl);
            resources.ApplyResources(this._generalSettingsTabPage, "_generalSettingsTabPage");
            this._generalSettingsTabPage.Name = "_generalSettingsTabPage";
            this._generalSettingsTabPage.UseVisualStyleBackColor = true;
            // 
            // _generalSettingsControl
            // 
            resources.ApplyResources(this._generalSettingsControl, "_generalSettingsControl");
            this._generalSettingsControl.Name = "_generalSettingsControl";
            // 
            // _sourcesTabPage
            // 
            this._sourcesTabPage.Controls.Add(this._transactSourcesControl);
            resources.ApplyResources(this._sourcesTabPage, "_sourcesTabPage");
            this._sourcesTabPage.Name = "_sourcesTabPage";
            this._sourcesTabPage.UseVisualStyleBackColor = true;
            // 
            // _transactSourcesControl
            // 
            this._transactSourcesControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._transactSourcesControl, "_transactSourcesControl");
            this._transactSourcesControl.Name = "_transactSourcesControl";
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this._sourcesTabPage);
            this._tabControl.Controls.Add(this._masterTabPage);
            this._tabControl.Controls.Add(this._eventsTabPage);
            this._tabControl.Controls.Add(this._eventGroupsTabPage);
            this._tabControl.Controls.Add(this._generalSettingsTabPage);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this._tabControl_Selecting);
            // 
            // _masterTabPage
            // 
            this._masterTabPage.Controls.Add(this._masterSlaveSettingsControl);
            resources.ApplyResources(this._masterTabPage, "_masterTabPage");
            this._masterTabPage.Name = "_masterTabPage";
            this._masterTabPage.UseVisualStyleBackColor = true;
            // 
            // _masterSlaveSettingsControl
            // 
            resources.ApplyResources(this._masterSlaveSettingsControl, "_masterSlaveSettingsControl");
            this._masterSlaveSettingsControl.Name = "_masterSlaveSettingsControl";
            // 
            // _eventsTabPage
            // 
            this._eventsTabPage.Controls.Add(this._eventsControl);
            resources.ApplyResources(this._eventsTabPage, "_eventsTabPage");
            this._eventsTabPage.Name = "_eventsTabPage";
            this._eventsTabPage.UseVisualStyleBackColor = true;
            // 
            // _eventsControl
            // 
            resources.ApplyResources(this._eventsControl, "_eventsControl");
            this._eventsControl.Name = "_eventsControl";
            // 
            // _eventGroupsTabPage
            // 
            this._eventGroupsTabPage.Controls.Add(this._eventGroupsControl);
            resources.ApplyResources(this._eventGroupsTabPage, "_eventGroupsTabPage");
            this._eventGroupsTabPage.Name = "_eventGroupsTabPage";
            this._eventGroupsTabPage.UseVisualStyleBackColor = true;
            // 
            // _eventGroupsControl
            // 
            resources.ApplyResources(this._eventGroupsControl, "_eventGroupsControl");
            this._eventGroupsControl.Name = "_eventGroupsControl";
            // 
            // TransactAdminControl
            // 
            this.Controls.Add(this._tabControl);
            this.Name = "TransactAdminControl";
            resources.ApplyResources(this, "$this");
            this._generalSettingsTabPage.ResumeLayout(false);
            this._sourcesTabPage.ResumeLayout(false);
            this._tabControl.ResumeLayout(false);
            this._masterTabPage.ResumeLayout(false);
            this._eventsTabPage.ResumeLayout(false);
            this._eventGroupsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// This must run before the tabs are used, because it is the only place the page controls
        /// receive the model. Only the Sources control is initialized here, since Selecting is not
        /// raised for the page that is already selected.
        /// </summary>
        public void Init()
        {
            DataModel.Connect();
            _transactSourcesControl.DataModel = DataModel;
            _generalSettingsControl.DataModel = DataModel;
            _masterSlaveSettingsControl.DataModel = DataModel;
            _eventsControl.DataModel = DataModel;
            _eventGroupsControl.DataModel = DataModel;
            Sources.Init();
        }

        /// <summary>
        /// When the model is not connected, the handler tries Connect once. If the connection still
        /// fails, only the Sources control is reinitialized, whatever tab was asked for. If it
        /// succeeds, the handler calls itself again to load the requested page.
        /// </summary>
        private void _tabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            using (new WaitCursor())
            {
                if (!DataModel.IsConnected(true))
                {
                    DataModel.Connect();
                    if (!DataModel.IsConnected(false))
                    {
                        _transactSourcesControl.Init();
                    }
                    else
                    {
                        _tabControl_Selecting(sender, e);
                    }
                }
                else
                {
                    if (e.TabPage == this._sourcesTabPage)
                        _transactSourcesControl.Init();
                    else if (e.TabPage == this._generalSettingsTabPage)
                        _generalSettingsControl.Init();
                    else if (e.TabPage == this._masterTabPage)
                        _masterSlaveSettingsControl.Init();
                    else if (e.TabPage == this._eventsTabPage)
                        _eventsControl.Init();
                    else if (e.TabPage == this._eventGroupsTabPage)
                        _eventGroupsControl.Init();
                }
            }
        }
    }
}
