using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Resources;
using System.Windows.Forms;

namespace VideoOs.Transact.ClientAdmin
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class FormEditSource
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal FormEditSource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("VideoOs.Transact.ClientAdmin.FormEditSource", typeof(FormEditSource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Point _eventGroupBox_Location
        {
            get { return (Point)ResourceManager.GetObject("_eventGroupBox.Location", resourceCulture); }
        }

        internal static Size _eventGroupBox_Size
        {
            get { return (Size)ResourceManager.GetObject("_eventGroupBox.Size", resourceCulture); }
        }

        internal static int _eventGroupBox_TabIndex
        {
            get { return (int)ResourceManager.GetObject("_eventGroupBox.TabIndex", resourceCulture); }
        }

        internal static string _eventGroupBox_Text
        {
            get { return ResourceManager.GetString("_eventGroupBox.Text", resourceCulture); }
        }

        internal static Point _eventGroupsCheckedListBox_Location
        {
            get { return (Point)ResourceManager.GetObject("_eventGroupsCheckedListBox.Location", resourceCulture); }
        }

        internal static Size _eventGroupsCheckedListBox_Size
        {
            get { return (Size)ResourceManager.GetObject("_eventGroupsCheckedListBox.Size", resourceCulture); }
        }

        internal static int _eventGroupsCheckedListBox_TabIndex
        {
            get { return (int)ResourceManager.GetObject("_eventGroupsCheckedListBox.TabIndex", resourceCulture); }
        }

        internal static Point _sourceConfigurationControl_Location
        {
            get { return (Point)ResourceManager.GetObject("_sourceConfigurationControl.Location", resourceCulture); }
        }

        internal static Size _sourceConfigurationControl_Size
        {
            get { return (Size)ResourceManager.GetObject("_sourceConfigurationControl.Size", resourceCulture); }
        }

        internal static int _sourceConfigurationControl_TabIndex
        {
            get { return (int)ResourceManager.GetObject("_sourceConfigurationControl.TabIndex", resourceCulture); }
        }

        internal static AnchorStyles _sourceHeaderControl_Anchor
        {
            get { return (AnchorStyles)ResourceManager.GetObject("_sourceHeaderControl.Anchor", resourceCulture); }
        }

        internal static Point _sourceHeaderControl_Location
        {
            get { return (Point)ResourceManager.GetObject("_sourceHeaderControl.Location", resourceCulture); }
        }

        internal static Padding _sourceHeaderControl_Padding
        {
            get { return (Padding)ResourceManager.GetObject("_sourceHeaderControl.Padding", resourceCulture); }
        }

        internal static Size _sourceHeaderControl_Size
        {
            get { return (Size)ResourceManager.GetObject("_sourceHeaderControl.Size", resourceCulture); }
        }

        internal static int _sourceHeaderControl_TabIndex
        {
            get { return (int)ResourceManager.GetObject("_sourceHeaderControl.TabIndex", resourceCulture); }
        }

        internal static AnchorStyles btnCancel_Anchor
        {
            get { return (AnchorStyles)ResourceManager.GetObject("btnCancel.Anchor", resourceCulture); }
        }

        internal static ImeMode btnCancel_ImeMode
        {
            get { return (ImeMode)ResourceManager.GetObject("btnCancel.ImeMode", resourceCulture); }
        }

        internal static Point btnCancel_Location
        {
            get { return (Point)ResourceManager.GetObject("btnCancel.Location", resourceCulture); }
        }

        internal static Size btnCancel_Size
        {
            get { return (Size)ResourceManager.GetObject("btnCancel.Size", resourceCulture); }
        }

        internal static int btnCancel_TabIndex
        {
            get { return (int)ResourceManager.GetObject("btnCancel.TabIndex", resourceCulture); }
        }

        internal static string btnCancel_Text
        {
            get { return ResourceManager.GetString("btnCancel.Text", resourceCulture); }
        }

        internal static AnchorStyles btnOk_Anchor
        {
            get { return (AnchorStyles)ResourceManager.GetObject("btnOk.Anchor", resourceCulture); }
        }

        internal static ImeMode btnOk_ImeMode
        {
            get { return (ImeMode)ResourceManager.GetObject("btnOk.ImeMode", resourceCulture); }
        }

        internal static Point btnOk_Location
        {
            get { return (Point)ResourceManager.GetObject("btnOk.Location", resourceCulture); }
        }

        internal static Size btnOk_Size
        {
            get { return (Size)ResourceManager.GetObject("btnOk.Size", resourceCulture); }
        }

        internal static int btnOk_TabIndex
        {
            get { return (int)ResourceManager.GetObject("btnOk.TabIndex", resourceCulture); }
        }

        internal static string btnOk_Text
        {
            get { return ResourceManager.GetString("btnOk.Text", resourceCulture); }
        }
    }
    public class EventGroupForm : Form
    {
        #region Private fields
        private string _originalName;
        private Guid _id;
        private List<string> _existingNames;
        private VideoOS.Transact.AdminClientsUtil.DataModel _dataModel;
        private List<VideoOS.Transact.Webservice.WSTransactEventGroup> _eventGroups;
        #endregion
        #region Constructors and destructor
        internal EventGroupForm(List<string> existingNames, VideoOS.Transact.Webservice.WSTransactEvent[] allEvents)
        {
            InitializeComponent();

            Text = VideoOs.Transact.ClientAdmin.resources.resources.EventGroup_CreateEventGroupTitle;            
            Tag = new VideoOS.Transact.Util.ControlTag(7862);
            _id = Guid.NewGuid();
            _originalName = "";
            _existingNames = existingNames;

            _nameTextBox.Text = "";
            _addressTextBox.Text = "";
            _portNumericUpDown.Value = 1234;
            _protocolComboBox.SelectedIndex = 0;
            foreach (VideoOS.Transact.Webservice.WSTransactEvent transactEvent in allEvents)
            {
                EventCheckedListBoxItem eventCheckedListBoxItem = new EventCheckedListBoxItem();
                eventCheckedListBoxItem.Event = transactEvent;
                _eventsCheckedListBox.Items.Add(eventCheckedListBoxItem, CheckState.Unchecked);
            }
            _eventGroupsMatchTextBox.Text = "";
            _eventsRadioButton.Checked = true;
            _eventsCheckedListBox.Enabled = true;
            _eventGroupRadioButton.Checked = false;
            _eventGroupsMatchTextBox.Enabled = false;
            _eventGroupsEventStringTextBox.Enabled = false;
            _testButton.Enabled = false;            
        }

        internal EventGroupForm(VideoOS.Transact.Webservice.WSTransactEventGroup transactEventGroup, VideoOS.Transact.Webservice.WSTransactEvent[] groupEvents, List<string> existingNames, VideoOS.Transact.Webservice.WSTransactEvent[] allEvents)
        {
            InitializeComponent();

            Text = VideoOs.Transact.ClientAdmin.resources.resources.EventGroup_EditEventGroupTitle;
            _originalName = transactEventGroup.Name;
            _id = transactEventGroup.Id;
            _existingNames = existingNames;

            _nameTextBox.Text = transactEventGroup.Name;            
            _addressTextBox.Text = transactEventGroup.Host;
            _portNumericUpDown.Value = transactEventGroup.Port;
            _protocolComboBox.SelectedItem = transactEventGroup.Protocol;
            foreach (VideoOS.Transact.Webservice.WSTransactEvent transactEvent in allEvents)
            {
                EventCheckedListBoxItem eventCheckedListBoxItem = new EventCheckedListBoxItem();
                eventCheckedListBoxItem.Event = transactEvent;
                bool shouldBeChecked = false;
                foreach (VideoOS.Transact.Webservice.WSTransactEvent groupEvent in groupEvents)
                {
                    if (groupEvent.Id == transactEvent.Id)
                        shouldBeChecked = true;
                }
                if (shouldBeChecked)
                    _eventsCheckedListBox.Items.Add(eventCheckedListBoxItem, CheckState.Checked);
                else
                    _eventsCheckedListBox.Items.Add(eventCheckedListBoxItem, CheckState.Unchecked);
            }
            _eventGroupsMatchTextBox.Text = transactEventGroup.EventGroupCombinationMatchDefinition;
            _eventGroupsEventStringTextBox.Text = transactEventGroup.EventGroupCombinationMatchEventString;
            if (string.IsNullOrEmpty(transactEventGroup.EventGroupCombinationMatchDefinition))
            {
                _eventsRadioButton.Checked = true;
                _eventsCheckedListBox.Enabled = true;
                _eventGroupRadioButton.Checked = false;
                _eventGroupsMatchTextBox.Enabled = false;
                _eventGroupsEventStringTextBox.Enabled = false;
            }
            else
            {
                _eventsRadioButton.Checked = false;
                _eventsCheckedListBox.Enabled = false;
                _eventGroupRadioButton.Checked = true;
                _eventGroupsMatchTextBox.Enabled = true;
                _eventGroupsEventStringTextBox.Enabled = true;
            }
            _testButton.Enabled = false;
            Tag = new VideoOS.Transact.Util.ControlTag(7862);
        }
        #endregion
        #region Internal properties
        internal VideoOS.Transact.Webservice.WSTransactEventGroup TransactEventGroup
        {
            get
            {
                VideoOS.Transact.Webservice.WSTransactEventGroup transactEventGroup = new VideoOS.Transact.Webservice.WSTransactEventGroup();

                transactEventGroup.Id = _id;
                transactEventGroup.Name = _nameTextBox.Text;                                                   
                transactEventGroup.Host = _addressTextBox.Text;
                transactEventGroup.Port = Convert.ToInt32(_portNumericUpDown.Value);
                transactEventGroup.Protocol = (string)_protocolComboBox.SelectedItem;
                if (_eventsRadioButton.Checked)
                {
                    transactEventGroup.EventGroupCombinationMatchDefinition = "";
                    transactEventGroup.EventGroupCombinationMatchEventString = "";
                }
                else
                {
                    transactEventGroup.EventGroupCombinationMatchDefinition = _eventGroupsMatchTextBox.Text;
                    transactEventGroup.EventGroupCombinationMatchEventString = _eventGroupsEventStringTextBox.Text;
                }
                return transactEventGroup;
            }
        }

        internal List<VideoOS.Transact.Webservice.WSTransactEvent> TransactEvents
        {
            get
            {
                List<VideoOS.Transact.Webservice.WSTransactEvent> transactEvents = new List<VideoOS.Transact.Webservice.WSTransactEvent>();
                if (_eventsRadioButton.Checked)
                {
                    foreach (EventCheckedListBoxItem eventCheckedListBoxItem in _eventsCheckedListBox.CheckedItems)
                    {
                        transactEvents.Add(eventCheckedListBoxItem.Event);
                    }
                }
                return transactEvents;
            }
        }

        internal VideoOS.Transact.AdminClientsUtil.DataModel DataModel
        {
            set { _dataModel = value; }
        }
        #endregion
        #region Protected methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventGroupForm));
            this.label1 = new System.Windows.Forms.Label();
            this._nameTextBox = new System.Windows.Forms.TextBox();
            this._eventsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._addressTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._protocolComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this._portNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._testButton = new System.Windows.Forms.Button();
            this._eventsRadioButton = new System.Windows.Forms.RadioButton();
            this._eventGroupRadioButton = new System.Windows.Forms.RadioButton();
            this._eventGroupsMatchTextBox = new System.Windows.Forms.TextBox();
            this._matchExpressionLabel = new System.Windows.Forms.Label();
            this._matchEventStringLabel = new System.Windows.Forms.Label();
            this._eventGroupsEventStringTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _nameTextBox
            // 
            resources.ApplyResources(this._nameTextBox, "_nameTextBox");
            this._nameTextBox.Name = "_nameTextBox";
            this._nameTextBox.TextChanged += new System.EventHandler(this._nameTextBox_TextChanged);
            // 
            // _eventsCheckedListBox
            // 
            resources.ApplyResources(this._eventsCheckedListBox, "_eventsCheckedListBox");
            this._eventsCheckedListBox.CheckOnClick = true;
            this._eventsCheckedListBox.FormattingEnabled = true;
            this._eventsCheckedListBox.Name = "_eventsCheckedListBox";
            this._eventsCheckedListBox.Sorted = true;
            this._eventsCheckedListBox.SelectedIndexChanged += new System.EventHandler(this._eventsCheckedListBox_SelectedIndexChanged);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _addressTextBox
            // 
            resources.ApplyResources(this._addressTextBox, "_addressTextBox");
            this._addressTextBox.Name = "_addressTextBox";
            this._addressTextBox.TextChanged += new System.EventHandler(this._addressTextBox_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _protocolComboBox
            // 
            resources.ApplyResources(this._protocolComboBox, "_protocolComboBox");
            this._protocolComboBox.FormattingEnabled = true;
            this._protocolComboBox.Items.AddRange(new object[] {
            resources.GetString("_protocolComboBox.Items"),
            resources.GetString("_protocolComboBox.Items1")});
            this._protocolComboBox.Name = "_protocolComboBox";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _portNumericUpDown
            // 
            resources.ApplyResources(this._portNumericUpDown, "_portNumericUpDown");
            this._portNumericUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this._portNumericUpDown.Minimum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this._portNumericUpDown.Name = "_portNumericUpDown";
            this._portNumericUpDown.Value = new decimal(new int[] {
            1234,
            0,
            0,
            0});
            // 
            // _testButton
            // 
            resources.ApplyResources(this._testButton, "_testButton");
            this._testButton.Name = "_testButton";
            this._testButton.UseVisualStyleBackColor = true;
            this._testButton.Click += new System.EventHandler(this._testButton_Click);
            // 
            // _eventsRadioButton
            // 
            resources.ApplyResources(this._eventsRadioButton, "_eventsRadioButton");
            this._eventsRadioButton.Name = "_eventsRadioButton";
            this._eventsRadioButton.UseVisualStyleBackColor = true;
            this._eventsRadioButton.CheckedChanged += new System.EventHandler(this._eventsRadioButton_CheckedChanged);
            // 
            // _eventGroupRadioButton
            // 
            resources.ApplyResources(this._eventGroupRadioButton, "_eventGroupRadioButton");
            this._eventGroupRadioButton.Name = "_eventGroupRadioButton";
            this._eventGroupRadioButton.TabStop = true;
            this._eventGroupRadioButton.UseVisualStyleBackColor = true;
            // 
            // _eventGroupsMatchTextBox
            // 
            resources.ApplyResources(this._eventGroupsMatchTextBox, "_eventGroupsMatchTextBox");
            this._eventGroupsMatchTextBox.Name = "_eventGroupsMatchTextBox";
            this._eventGroupsMatchTextBox.TextChanged += new System.EventHandler(this._eventGroupsTextBox_TextChanged);
            // 
            // _matchExpressionLabel
            // 
            resources.ApplyResources(this._matchExpressionLabel, "_matchExpressionLabel");
            this._matchExpressionLabel.Name = "_matchExpressionLabel";
            // 
            // _matchEventStringLabel
            // 
            resources.ApplyResources(this._matchEventStringLabel, "_matchEventStringLabel");
            this._matchEventStringLabel.Name = "_matchEventStringLabel";
            // 
            // _eventGroupsEventStringTextBox
            // 
            resources.ApplyResources(this._eventGroupsEventStringTextBox, "_eventGroupsEventStringTextBox");
            this._eventGroupsEventStringTextBox.Name = "_eventGroupsEventStringTextBox";
            // 
            // EventGroupForm
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._eventGroupsEventStringTextBox);
            this.Controls.Add(this._matchEventStringLabel);
            this.Controls.Add(this._matchExpressionLabel);
            this.Controls.Add(this._eventGroupsMatchTextBox);
            this.Controls.Add(this._eventGroupRadioButton);
            this.Controls.Add(this._eventsRadioButton);
            this.Controls.Add(this._testButton);
            this.Controls.Add(this._portNumericUpDown);
            this.Controls.Add(this._protocolComboBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._addressTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._eventsCheckedListBox);
            this.Controls.Add(this._nameTextBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EventGroupForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.EventGroupForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _nameTextBox;
        private System.Windows.Forms.CheckedListBox _eventsCheckedListBox;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.TextBox _addressTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox _protocolComboBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown _portNumericUpDown;
        private System.Windows.Forms.Button _testButton;
        private System.Windows.Forms.RadioButton _eventsRadioButton;
        private System.Windows.Forms.RadioButton _eventGroupRadioButton;
        private System.Windows.Forms.TextBox _eventGroupsMatchTextBox;
        private System.Windows.Forms.Label _matchExpressionLabel;
        private System.Windows.Forms.Label _matchEventStringLabel;
        private System.Windows.Forms.TextBox _eventGroupsEventStringTextBox;
        #endregion

        private void _nameTextBox_TextChanged(object sender, EventArgs e)
        {
            SetOKButtonStatus();
        }

        private void _addressTextBox_TextChanged(object sender, EventArgs e)
        {
            SetOKButtonStatus();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            if (_originalName != _nameTextBox.Text && _existingNames.Contains(_nameTextBox.Text))
            {
                MessageBox.Show(VideoOs.Transact.ClientAdmin.resources.resources.EventGroup_AlreadyExist, VideoOs.Transact.ClientAdmin.resources.resources.EventGroup_ErrorTitle);
                this.DialogResult = DialogResult.None;
            }
            else
                this.DialogResult = DialogResult.OK;
        }

        private void _testButton_Click(object sender, EventArgs e)
        {
            if (_eventsCheckedListBox.SelectedItem != null)
            {
                VideoOS.Transact.Webservice.WSTransactEvent wsTransactEvent = ((EventCheckedListBoxItem)_eventsCheckedListBox.SelectedItem).Event;
                _dataModel.SendGenericEvent(wsTransactEvent.Id, _addressTextBox.Text, Convert.ToInt32(_portNumericUpDown.Value), _protocolComboBox.Text);
            }
        }

        private void EventGroupForm_Load(object sender, EventArgs e)
        {
            this.Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;
            _eventGroups = new List<VideoOS.Transact.Webservice.WSTransactEventGroup>(_dataModel.GetEventGroups());
            SetOKButtonStatus();
        }

        private void _eventsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            _eventGroupRadioButton.Checked = !_eventsRadioButton.Checked;
            _eventsCheckedListBox.Enabled = _eventsRadioButton.Checked;
            _eventGroupsMatchTextBox.Enabled = !_eventsRadioButton.Checked;
            _eventGroupsEventStringTextBox.Enabled = !_eventsRadioButton.Checked;
            if(_eventsRadioButton.Checked && _eventsCheckedListBox.SelectedItems.Count > 0)
            {
                _testButton.Enabled = true;
            }
            else
            {
                _testButton.Enabled = false;
            }

            SetOKButtonStatus();
        }

        private void SetOKButtonStatus()
        {
            if (_nameTextBox.Text != "" && _addressTextBox.Text != "")
            {
                if (_eventGroupRadioButton.Checked)
                {
                    if (CheckEventGroupMatchDefinition())
                        _okButton.Enabled = true;
                    else
                        _okButton.Enabled = false;
                }
                else
                    _okButton.Enabled = true;
            }
            else
                _okButton.Enabled = false;
        }

        private void onHelp(object sender, HelpEventArgs hlpevent)
        {
            VideoOS.Transact.Util.TransactHelp.HelpRequested(this);
            hlpevent.Handled = true;
        }

        private void _eventsCheckedListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(_eventsCheckedListBox.SelectedItems.Count > 0)
            {
                _testButton.Enabled = true;
            }
            else
            {
                _testButton.Enabled = false;
            }            
        }

        private void _eventGroupsTextBox_TextChanged(object sender, EventArgs e)
        {
            SetOKButtonStatus();
        }

        private bool CheckEventGroupMatchDefinition()
        {
            try
            {
                if (_eventGroupsMatchTextBox.Text == string.Empty)
                {
                    return true;
                }

                List<string> parts = new List<string>();
                string newPart = "";
                bool insideString = false;
                foreach (char character in _eventGroupsMatchTextBox.Text.ToCharArray())
                {
                    if (character == '"' && insideString == false)
                    {
                        insideString = true;
                        newPart = "\"";
                    }
                    else if (character == '"' && insideString != false)
                    {
                        insideString = false;
                        parts.Add(newPart + "\"");
                        newPart = string.Empty;
                    }
                    else if (insideString)
                    {
                        newPart += character;
                    }
                    else if (character == ' ')
                    {
                        if (newPart != string.Empty)
                        {
                            parts.Add(newPart);
                            newPart = string.Empty;
                        }
                    }
                    else if (character == '(' || character == ')')
                    {
                        if (newPart != string.Empty)
                        {
                            parts.Add(newPart);
                            newPart = string.Empty;
                        }
                        parts.Add(character.ToString());
                    }
                    else
                    {
                        newPart += character;
                    }
                }
                if (newPart != string.Empty)
                {
                    parts.Add(newPart);
                }

                List<object> declarations = new List<object>();
                foreach (string part in parts)
                {
                    if (part.ToUpper() == "NOT" || part.ToUpper() == "AND" || part.ToUpper() == "OR")
                    {
                        declarations.Add(part.ToUpper());
                        continue;
                    }
                    if ((part == "(") || (part == ")"))
                    {
                        declarations.Add(part);
                        continue;
                    }
                    string trimmedPart = null;
                    try
                    {
                        trimmedPart = part.Substring(1, part.Length - 2);
                        VideoOS.Transact.Webservice.WSTransactEventGroup wsTransactEventGroup = _eventGroups.First(s => s.Name == trimmedPart);
                        if (wsTransactEventGroup.Name != _nameTextBox.Text && (wsTransactEventGroup.EventGroupCombinationMatchDefinition == null || wsTransactEventGroup.EventGroupCombinationMatchDefinition == string.Empty))
                        {
                            declarations.Add(true);
                        }
                        else
                        {
                            MessageBox.Show(VideoOs.Transact.ClientAdmin.resources.resources.EventGroupInvalidGroupInCombined, VideoOs.Transact.ClientAdmin.resources.resources.EventGroup_ErrorTitle);
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }

                bool changed = true;
                while (changed)
                {
                    changed = false;
                    int leftParenthesis = -1;
                    int rightParenthesis = -1;
                    object calculatedValue = null;
                    for (int index = 0; index < declarations.Count; index = index + 1)
                    {
                        if (declarations[index] as string == "(")
                        {
                            leftParenthesis = index;
                        }
                        else if (declarations[index] as string == ")")
                        {
                            rightParenthesis = index;
                            calculatedValue = ParseSubMatchDefinition(declarations.GetRange(leftParenthesis + 1, index - leftParenthesis - 1));
                            break;
                        }
                    }
                    if ((leftParenthesis != -1 && rightParenthesis == -1) ||
                        (leftParenthesis == -1 && rightParenthesis != -1))
                    {
                        return false;
                    }
                    if (calculatedValue != null)
                    {
                        declarations.RemoveRange(leftParenthesis, rightParenthesis - leftParenthesis + 1);
                        declarations.Insert(leftParenthesis, calculatedValue);
                        changed = true;
                    }
                }
                object end = ParseSubMatchDefinition(declarations);
                return (bool)end;
            }
            catch
            {
                return false;
            }
        }

        private object ParseSubMatchDefinition(List<object> parts)
        {
            while (parts.Count > 1)
            {
                int not = parts.LastIndexOf("NOT");
                if (not >= 0 && not + 1 < parts.Count)
                {
                    // NOT may stand anywhere, as the server takes it. Only the form is checked
                    // here (every group counts as true), so NOT keeps its operand's value.
                    bool result = (bool)parts[not + 1];
                    parts.RemoveAt(not);
                    parts.RemoveAt(not);
                    parts.Insert(not, result);
                }
                else if (parts[1] as string == "AND")
                {
                    bool result = (bool)parts[0] && (bool)parts[2];
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.Insert(0, result);
                }
                else if (parts[1] as string == "OR")
                {
                    bool result = (bool)parts[0] || (bool)parts[2];
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.Insert(0, result);
                }
                else
                {
                    return false;
                }

            }
            if (parts.Count == 1)
                return parts[0];
            return false;
        }
    }
}
