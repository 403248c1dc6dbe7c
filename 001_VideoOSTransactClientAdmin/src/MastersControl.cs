/*
 * The Masters tab: lists the master servers that this server reports to and lets the user add and
 * delete them through the shared DataModel, which must be set before Init. A master is its admin
 * web service's address: service name, host, port and protocol; the server knows a master by host
 * and port. Each list item keeps its WSTransactConnectionData in Tag. Init reloads the list.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Control user interface for the master servers.
    /// </summary>
    public class MastersControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Init compares the service protocol to this value with case-sensitive string equality, so
        /// only an exact "Net.Tcp" selects it in the new-master fields; any other value falls back
        /// to http.
        /// </summary>
        private const string _httpProtocol = "http";
        private const string _netTcpProtocol = "Net.Tcp";

        private ResourceManager _resourceManager;
        private DataModel _dataModel;

        private ListView _mastersListView;
        private Button _deleteButton;
        private GroupBox _newMasterGroupBox;
        private TextBox _hostTextBox;
        private TextBox _portTextBox;
        private ComboBox _protocolComboBox;
        private TextBox _serviceNameTextBox;
        private Button _addButton;
        private Label _notifyLabel;

        public MastersControl()
        {
            _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();
        }

        internal DataModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        /// <summary>
        /// The master of the selected row, or null when no row is selected.
        /// </summary>
        private WSTransactConnectionData SelectedMaster
        {
            // MultiSelect is off, so at most one row is selected, and the `as` cast yields null
            // rather than throwing if a row's Tag holds something other than connection data.
            get
            {
                if (_mastersListView.SelectedItems.Count > 0)
                    return _mastersListView.SelectedItems[0].Tag as WSTransactConnectionData;
                return null;
            }
        }

        private void InitializeComponent()
        {
            _mastersListView = new ListView();
            _deleteButton = new Button();
            _newMasterGroupBox = new GroupBox();
            _hostTextBox = new TextBox();
            _portTextBox = new TextBox();
            _protocolComboBox = new ComboBox();
            _serviceNameTextBox = new TextBox();
            _addButton = new Button();
            _notifyLabel = new Label();
            SuspendLayout();

            Size = new Size(520, 380);

            _mastersListView.Location = new Point(8, 8);
            _mastersListView.Size = new Size(414, 200);
            _mastersListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _mastersListView.View = View.Details;
            _mastersListView.FullRowSelect = true;
            _mastersListView.HideSelection = false;
            _mastersListView.MultiSelect = false;
            _mastersListView.Columns.Add("Service name", 120);
            _mastersListView.Columns.Add("Host", 130);
            _mastersListView.Columns.Add("Port", 60);
            _mastersListView.Columns.Add("Protocol", 70);
            _mastersListView.SelectedIndexChanged += new System.EventHandler(_mastersListView_SelectedIndexChanged);

            _deleteButton.Text = "Delete";
            _deleteButton.Location = new Point(430, 8);
            _deleteButton.Size = new Size(82, 23);
            _deleteButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _deleteButton.Enabled = false;
            _deleteButton.Click += new System.EventHandler(_deleteButton_Click);

            _newMasterGroupBox.Text = "New master";
            _newMasterGroupBox.Location = new Point(8, 214);
            _newMasterGroupBox.Size = new Size(504, 110);
            _newMasterGroupBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            AddField(_newMasterGroupBox, "Host:", _hostTextBox, 12, 20, 180);
            AddField(_newMasterGroupBox, "Port:", _portTextBox, 300, 20, 80);
            AddField(_newMasterGroupBox, "Service name:", _serviceNameTextBox, 12, 50, 180);
            AddField(_newMasterGroupBox, "Protocol:", _protocolComboBox, 300, 50, 80);
            _protocolComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _protocolComboBox.Items.AddRange(new object[] { _httpProtocol, _netTcpProtocol });
            _hostTextBox.TextChanged += new System.EventHandler(_newMaster_TextChanged);
            _portTextBox.TextChanged += new System.EventHandler(_newMaster_TextChanged);
            _serviceNameTextBox.TextChanged += new System.EventHandler(_newMaster_TextChanged);
            _portTextBox.KeyPress += new KeyPressEventHandler(_portTextBox_KeyPress);

            _addButton.Text = "Add";
            _addButton.Location = new Point(414, 78);
            _addButton.Size = new Size(82, 23);
            _addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _addButton.Enabled = false;
            _addButton.Click += new System.EventHandler(_addButton_Click);
            _newMasterGroupBox.Controls.Add(_addButton);

            _notifyLabel.Location = new Point(8, 330);
            _notifyLabel.Size = new Size(504, 44);
            _notifyLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Controls.Add(_mastersListView);
            Controls.Add(_deleteButton);
            Controls.Add(_newMasterGroupBox);
            Controls.Add(_notifyLabel);
            Name = "MastersControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Places a label and its input control side by side in the parent.
        /// </summary>
        private static void AddField(Control parent, string caption, Control field, int left, int top, int width)
        {
            Label label = new Label();
            label.Text = caption;
            // The label sits 3 px lower than the field so its text lines up with the box's text,
            // and the field starts 90 px right of the label's left edge, 2 px past the 88 px
            // label. For example, Port at left 300 puts its label at 300 to 388 and its box at
            // 390.
            label.Location = new Point(left, top + 3);
            label.Size = new Size(88, 18);
            field.Location = new Point(left + 90, top);
            field.Size = new Size(width, 20);
            parent.Controls.Add(label);
            parent.Controls.Add(field);
        }

        /// <summary>
        /// Reloads the masters from the data model and resets the new-master fields to this
        /// server's own web service settings. A null result (a failed call, already reported by the
        /// data model) leaves the list empty.
        /// </summary>
        internal void Init()
        {
            try
            {
                // The old rows and their selection go away here, so Delete is disabled until the
                // user picks a row in the new list.
                _mastersListView.Items.Clear();
                _deleteButton.Enabled = false;

                // Null leaves the list empty.
                WSTransactConnectionData[] masters = DataModel.GetMasters();
                if (masters != null)
                {
                    foreach (WSTransactConnectionData master in masters)
                    {
                        ListViewItem item = new ListViewItem(new string[] { master.ServiceName, master.Host, master.Port, master.Protocol });
                        // The row keeps the object exactly as GetMasters returned it, so Delete
                        // later passes the server's own data back rather than values rebuilt from
                        // the columns.
                        item.Tag = master;
                        _mastersListView.Items.Add(item);
                    }
                }

                // Setting Text raises TextChanged, which recomputes the Add button's state; with
                // the host cleared, Add stays disabled until a host is typed.
                _hostTextBox.Text = string.Empty;
                _portTextBox.Text = TransactGlobals.TransactSOAPServicePort;
                _serviceNameTextBox.Text = TransactGlobals.TransactSOAPAdminServiceName;
                _protocolComboBox.SelectedItem = _netTcpProtocol.Equals(TransactGlobals.WebserviceProtocol) ? _netTcpProtocol : _httpProtocol;
                _notifyLabel.Text = _resourceManager.GetString("RemotingAdmin.NotifyMasterShort");
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message);
            }
        }

        private void _mastersListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            _deleteButton.Enabled = SelectedMaster != null;
        }

        private void _newMaster_TextChanged(object sender, EventArgs e)
        {
            // Add is enabled only when host, port and service name are all non-blank; text made
            // only of spaces counts as empty.
            _addButton.Enabled = _hostTextBox.Text.Trim().Length > 0 && _portTextBox.Text.Trim().Length > 0
                && _serviceNameTextBox.Text.Trim().Length > 0;
        }

        private void _portTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and control keys such as backspace reach the port box.
            e.Handled = !(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar));
        }

        private void _addButton_Click(object sender, EventArgs e)
        {
            WSTransactConnectionData master = new WSTransactConnectionData();
            // Values are trimmed, matching the non-blank check that enabled Add.
            master.ServiceName = _serviceNameTextBox.Text.Trim();
            master.Host = _hostTextBox.Text.Trim();
            master.Port = _portTextBox.Text.Trim();
            master.Protocol = (string)_protocolComboBox.SelectedItem;

            // Init runs only after a successful create, because it clears the new-master fields;
            // on failure the entered values stay for the user to correct.
            bool created;
            using (new WaitCursor())
            {
                created = DataModel.CreateMaster(master);
            }
            if (created)
                Init();
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            WSTransactConnectionData master = SelectedMaster;
            // Guards against a click arriving when no row, or no connection data, is selected.
            if (master == null)
                return;

            bool deleted;
            using (new WaitCursor())
            {
                // On success the list is reloaded from the server; on failure the row stays and
                // stays selected.
                deleted = DataModel.DeleteMaster(master);
            }
            if (deleted)
                Init();
        }
    }
}
