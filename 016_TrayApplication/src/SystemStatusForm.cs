/*
 * Shows a status tree: a root node, a Sources node, one node per provider and, under each
 * provider, its sources, coloured and given an icon by connection state. The constructor builds an
 * image list whose insertion order defines the indexes the tree uses. Every activation clears the
 * tree and rebuilds it from a newly connected DataModel.
 */
using System;
using System.Windows.Forms;

using System.ServiceModel;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Webservice;
using System.Drawing;
using VideoOS.Transact.Version;

namespace TrayApplication
{
    public partial class SystemStatusForm : Form
    {
        /// <summary>
        /// Used for the localized text of the root node and the Sources node.
        /// </summary>
        private TrayApplication _trayApplication;
        private ImageList _imagelist;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView _treeView;

        public SystemStatusForm(TrayApplication trayApplication)
        {
            InitializeComponent();
            _trayApplication = trayApplication;
            this.Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;

            // Index order matters: 0 computer, 1 source list, 2 provider, 3 accept and 4 cancel,
            // matching the ImageIndex values set in SystemStatusForm_Activated.
            _imagelist = new ImageList();
            _imagelist.Images.Add(VersionConstants.ComputerIcon);
            _imagelist.Images.Add(VersionConstants.SourceListIcon);
            _imagelist.Images.Add(VersionConstants.ProviderIcon);
            _imagelist.Images.Add(VersionConstants.AcceptIcon);
            _imagelist.Images.Add(VersionConstants.CancelIcon);
        }

        private void SystemStatusForm_Activated(object sender, EventArgs e)
        {
            // Rebuilt on every activation, so switching back to the window refreshes source states
            // but resets expansion and selection.
            _treeView.Nodes.Clear();
            _treeView.ImageList = _imagelist;

            TreeNode rootTreeNode = new TreeNode();
            rootTreeNode.Name = "root";
            rootTreeNode.Text = _trayApplication.ResourceManager.GetString("RootNode");
            rootTreeNode.ImageIndex = 0;
            rootTreeNode.SelectedImageIndex = rootTreeNode.ImageIndex;
            _treeView.Nodes.Add(rootTreeNode);


            TreeNode sourcesTreeNode = new TreeNode();
            sourcesTreeNode.Name = "sources";
            sourcesTreeNode.Text = _trayApplication.ResourceManager.GetString("SourcesNode");
            sourcesTreeNode.ImageIndex = 1;
            sourcesTreeNode.SelectedImageIndex = sourcesTreeNode.ImageIndex;

            rootTreeNode.Nodes.Add(sourcesTreeNode);

            // Each activation creates and connects its own DataModel, then queries providers, the
            // sources of each provider and the state of each source one call at a time.
            DataModel dataModel = new DataModel();
            dataModel.Connect();

            WSTransactProvider[] providers = dataModel.GetProviders();
            foreach (WSTransactProvider provider in providers)
            {
                TreeNode treeNode = new TreeNode();
                treeNode.Name = provider.Name;
                treeNode.Text = provider.Name;
                treeNode.ImageIndex = 2;
                treeNode.SelectedImageIndex = treeNode.ImageIndex;
                sourcesTreeNode.Nodes.Add(treeNode);

                WSTransactSource[] sources = dataModel.GetSourcesForProvider(provider.Id);
                foreach (WSTransactSource source in sources)
                {
                    WSTransactSourceState state = dataModel.GetSourceState(source.Id);
                    TreeNode serverTreeNode = new TreeNode();
                    // The node key is the source id, not its name, so two sources with the same
                    // name still get distinct keys.
                    serverTreeNode.Name = source.Id.ToString();
                    serverTreeNode.Text = source.Name;
                    serverTreeNode.ForeColor = GetSourceStateColor(state);
                    // Only Running gets the accept icon at index 3; every other state, e.g.
                    // Disabled, gets the cancel icon at index 4, and Disabled is also drawn red.
                    serverTreeNode.ImageIndex = state == WSTransactSourceState.Running ? 3 : 4;
                    serverTreeNode.SelectedImageIndex = serverTreeNode.ImageIndex;
                    treeNode.Nodes.Add(serverTreeNode);
                }
            }

            // Expanded after building so that all providers and sources are visible at once.
            _treeView.ExpandAll();

        }

        /// <summary>
        /// Maps the state to a text colour: Running green, Suspended blue, Disabled red, and
        /// Undefined or any other state black.
        /// </summary>
        private Color GetSourceStateColor(WSTransactSourceState state)
        {
            switch (state)
            {
                case WSTransactSourceState.Suspended:
                    return System.Drawing.Color.Blue;

                case WSTransactSourceState.Running:
                    return System.Drawing.Color.Green;

                case WSTransactSourceState.Disabled:
                    return System.Drawing.Color.Red;

                case WSTransactSourceState.Undefined:
                    return System.Drawing.Color.Black;

                default:
                    return System.Drawing.Color.Black;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SystemStatusForm));
            this._treeView = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // _treeView
            // 
            resourceManager.ApplyResources(this._treeView, "_treeView");
            this._treeView.Name = "_treeView";
            // 
            // SystemStatusForm
            // 
            resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._treeView);
            this.Name = "SystemStatusForm";
            this.Activated += new System.EventHandler(this.SystemStatusForm_Activated);
            this.ResumeLayout(false);
        }
    }
}
