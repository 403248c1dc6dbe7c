/*
 * The General tab: the server-wide number of days to keep transactions (the default of every source
 * that keeps the default), and the server's licence: its product code (SLC), the count key (CLK)
 * that sets how many sources may run, the MAC address a count key is issued for, and the number of
 * running sources the licence allows. Everything is read and written through the shared DataModel,
 * which must be set before Init; the data model reports failed calls itself. Init reloads all.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Util;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Control user interface for the general server settings.
    /// </summary>
    public class GeneralSettingsControl : System.Windows.Forms.UserControl
    {
        private ResourceManager _resourceManager;
        private DataModel _dataModel;

        private GroupBox _transactionsGroupBox;
        private NumericUpDown _daysUpDown;
        private Button _daysApplyButton;
        private GroupBox _licenseGroupBox;
        private TextBox _slcTextBox;
        private Button _slcApplyButton;
        private TextBox _macTextBox;
        private TextBox _clkTextBox;
        private Button _clkApplyButton;
        private TextBox _maxSourcesTextBox;
        private Label _licenseInfoLabel;

        public GeneralSettingsControl()
        {
            _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();
        }

        internal DataModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        private void InitializeComponent()
        {
            _transactionsGroupBox = new GroupBox();
            _daysUpDown = new NumericUpDown();
            _daysApplyButton = new Button();
            _licenseGroupBox = new GroupBox();
            _slcTextBox = new TextBox();
            _slcApplyButton = new Button();
            _macTextBox = new TextBox();
            _clkTextBox = new TextBox();
            _clkApplyButton = new Button();
            _maxSourcesTextBox = new TextBox();
            _licenseInfoLabel = new Label();
            SuspendLayout();

            Size = new Size(520, 380);

            _transactionsGroupBox.Text = "Transactions";
            _transactionsGroupBox.Location = new Point(8, 8);
            _transactionsGroupBox.Size = new Size(504, 56);
            _transactionsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            AddField(_transactionsGroupBox, "Days to keep transactions:", _daysUpDown, 20, 80);
            _daysUpDown.Minimum = 1;
            _daysUpDown.Maximum = 36500;
            _daysApplyButton.Text = "Apply";
            AddButton(_transactionsGroupBox, _daysApplyButton, 20, new System.EventHandler(_daysApplyButton_Click));

            _licenseGroupBox.Text = "License";
            _licenseGroupBox.Location = new Point(8, 72);
            _licenseGroupBox.Size = new Size(504, 230);
            _licenseGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            AddField(_licenseGroupBox, "Product code:", _slcTextBox, 20, 220);
            _slcApplyButton.Text = "Apply";
            AddButton(_licenseGroupBox, _slcApplyButton, 20, new System.EventHandler(_slcApplyButton_Click));
            AddField(_licenseGroupBox, "MAC address:", _macTextBox, 50, 220);
            _macTextBox.ReadOnly = true;
            AddField(_licenseGroupBox, "Count key:", _clkTextBox, 80, 220);
            _clkApplyButton.Text = "Apply";
            AddButton(_licenseGroupBox, _clkApplyButton, 80, new System.EventHandler(_clkApplyButton_Click));
            AddField(_licenseGroupBox, "Sources allowed to run:", _maxSourcesTextBox, 110, 80);
            _maxSourcesTextBox.ReadOnly = true;
            _licenseInfoLabel.Location = new Point(12, 140);
            _licenseInfoLabel.Size = new Size(480, 80);
            _licenseInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _licenseGroupBox.Controls.Add(_licenseInfoLabel);

            Controls.Add(_transactionsGroupBox);
            Controls.Add(_licenseGroupBox);
            Name = "GeneralSettingsControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Places a label and its input control on one row of the group box.
        /// </summary>
        private static void AddField(Control parent, string caption, Control field, int top, int width)
        {
            Label label = new Label();
            label.Text = caption;
            label.Location = new Point(12, top + 3);
            label.Size = new Size(150, 18);
            field.Location = new Point(164, top);
            field.Size = new Size(width, 20);
            parent.Controls.Add(label);
            parent.Controls.Add(field);
        }

        /// <summary>
        /// Places a button at the right end of a row of the group box.
        /// </summary>
        private static void AddButton(Control parent, Button button, int top, System.EventHandler click)
        {
            button.Location = new Point(parent.Width - 94, top - 2);
            button.Size = new Size(82, 23);
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button.Click += click;
            parent.Controls.Add(button);
        }

        /// <summary>
        /// Reloads every setting from the data model. A failed read leaves its box empty (the data
        /// model has reported the failure) and disables the button that would write it back.
        /// </summary>
        internal void Init()
        {
            try
            {
                int days = DataModel.GetDaysToKeepTransactions();
                // -1 means the call failed.
                _daysApplyButton.Enabled = days >= 0;
                if (days >= 0)
                    _daysUpDown.Value = Math.Max(_daysUpDown.Minimum, Math.Min(_daysUpDown.Maximum, days));

                string slc = DataModel.GetSLC();
                _slcTextBox.Text = slc;
                _macTextBox.Text = DataModel.GetMAC();
                _clkTextBox.Text = DataModel.GetCLK();
                _maxSourcesTextBox.Text = DataModel.GetMaxRunningSources().ToString();

                // Explains what the installed product code allows when it is a trial or demo code.
                switch (TransactGlobals.GetInstallationMode(slc))
                {
                    case InstallationMode.TRIAL:
                        _licenseInfoLabel.Text = _resourceManager.GetString("CLKTrial");
                        break;
                    case InstallationMode.DEMO:
                        _licenseInfoLabel.Text = _resourceManager.GetString("CLKDemo");
                        break;
                    default:
                        _licenseInfoLabel.Text = string.Empty;
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message);
            }
        }

        private void _daysApplyButton_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                DataModel.SetDaysToKeepTransactions((int)_daysUpDown.Value);
            }
            Init();
        }

        private void _slcApplyButton_Click(object sender, EventArgs e)
        {
            // A refused code is reported by the data model; the reload then shows the code in force.
            using (new WaitCursor())
            {
                DataModel.SetSLC(_slcTextBox.Text.Trim());
            }
            Init();
        }

        private void _clkApplyButton_Click(object sender, EventArgs e)
        {
            // The reload shows how many sources the new count key allows.
            using (new WaitCursor())
            {
                DataModel.SetCLK(_clkTextBox.Text.Trim());
            }
            Init();
        }
    }
}
