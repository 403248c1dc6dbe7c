/*
 * Edits one event definition in a modal dialog: a name, a search pattern with its search type and
 * a flag, and an event string. One constructor starts a new event with a fresh Guid, and the other
 * loads an existing event. Both call SetOKButtonStatus, and the text handlers call it again, so OK
 * is enabled only while all three required fields are filled. SetMatchStatus builds a Regex from
 * the current pattern, type and flag whenever any of them or the test text changes, and it shows
 * whether the test text matches. The OK click rejects a name already in the supplied list, and the
 * caller reads the result back through TransactEvent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VideoOs.Transact.ClientAdmin
{
	/// <summary>
	/// Summary description for EventForm.
	/// </summary>
	public class EventForm : System.Windows.Forms.Form
	{
        private VideoOS.Transact.Webservice.WSTransactEvent _transactEvent;
        private string _originalName;
        private System.Collections.Generic.List<string> _existingNames;        

		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox _eventStringTextBox;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _nameTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _searchStringTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _searchTypeComboBox;
        private System.Windows.Forms.CheckBox _caseSensitiveCheckBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox _checkStringTextBox;
        private System.Windows.Forms.Label _checkResultLabel;

        internal EventForm(System.Collections.Generic.List<string> existingNames)
		{
			InitializeComponent();

            // This is set after InitializeComponent, so it replaces the title applied from the
            // form resources.
            Text = VideoOs.Transact.ClientAdmin.resources.resources.Event_CreateEventTitle;

            _transactEvent = new VideoOS.Transact.Webservice.WSTransactEvent();
            _transactEvent.Id = Guid.NewGuid();
            // With an empty original name, every entered name is checked against the list. An
            // empty name never reaches that check, because OK stays disabled while the name is
            // empty.
            _originalName = "";
            _existingNames = existingNames;

            // Setting the index raises SelectedIndexChanged, which sets the checkbox label for the
            // first type and clears the checkbox.
            _searchTypeComboBox.SelectedIndex = 0;
            _caseSensitiveCheckBox.Checked = false;

            SetOKButtonStatus();

            Tag = new VideoOS.Transact.Util.ControlTag(7858);
        }

        internal EventForm(VideoOS.Transact.Webservice.WSTransactEvent transactEvent, System.Collections.Generic.List<string> existingNames)
        {
            InitializeComponent();

            Text = VideoOs.Transact.ClientAdmin.resources.resources.Event_EditEventTitle;

            // The caller's own object is kept, and the TransactEvent getter later overwrites it,
            // so edits land in that instance.
            _transactEvent = transactEvent;
            _originalName = transactEvent.Name;
            _existingNames = existingNames;

            _nameTextBox.Text = transactEvent.Name;
            _searchStringTextBox.Text = transactEvent.SearchString;
            // Choosing the type runs the SelectedIndexChanged handler, and that handler clears the
            // checkbox. CaseSensitive must therefore be restored after this line, not before it.
            _searchTypeComboBox.SelectedItem = transactEvent.SearchType;
            _eventStringTextBox.Text = transactEvent.EventString;
            _caseSensitiveCheckBox.Checked = transactEvent.CaseSensitive;

            SetOKButtonStatus();

            Tag = new VideoOS.Transact.Util.ControlTag(7858);
        }

        /// <summary>
        /// Each read copies the current control values into the held event and returns that same
        /// instance. Reading it therefore changes the event whatever button closed the dialog.
        /// </summary>
        internal VideoOS.Transact.Webservice.WSTransactEvent TransactEvent
        {
            get
            {
                _transactEvent.Name = _nameTextBox.Text;
                _transactEvent.SearchString = _searchStringTextBox.Text;
                _transactEvent.SearchType = (string)_searchTypeComboBox.SelectedItem;
                _transactEvent.EventString = _eventStringTextBox.Text;
                _transactEvent.CaseSensitive = _caseSensitiveCheckBox.Checked;
                return _transactEvent;
            }
        }

        private void _nameTextBox_TextChanged(object sender, EventArgs e)
        {
            SetOKButtonStatus();
        }

        private void _searchStringTextBox_TextChanged(object sender, EventArgs e)
        {
            SetOKButtonStatus();
            SetMatchStatus();
        }

        private void _eventStringTextBox_TextChanged(object sender, EventArgs e)
        {
            SetOKButtonStatus();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Keeping the original name is allowed even though that name is in the list, so an
            // edited event can be saved under its own name. The lookup compares strings exactly,
            // so 'Sale' and 'sale' count as different names.
            if ((_originalName != _nameTextBox.Text) && _existingNames.Contains(_nameTextBox.Text))
            {
                string message = VideoOs.Transact.ClientAdmin.resources.resources.Event_AlreadyExist;
                string caption = VideoOs.Transact.ClientAdmin.resources.resources.Event_ErrorTitle;                
                MessageBox.Show(message, caption);
                // The dialog stays open after the message. The button carries no DialogResult,
                // since Mono closes a modal form as soon as one is set.
                this.DialogResult = DialogResult.None;
            }
            else
                this.DialogResult = DialogResult.OK;
        }

        private void _searchTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo items are compared with literal type names here and in SetMatchStatus. For
            // Regex the checkbox means multi-line; for every other type it means case sensitivity.
            // The checkbox is cleared on each type change, so a setting chosen under one meaning
            // does not carry over to the other.
            if ((string)_searchTypeComboBox.SelectedItem == "Regex")
            {
                _caseSensitiveCheckBox.Text = VideoOs.Transact.ClientAdmin.resources.resources.EventMultiLine;
                _caseSensitiveCheckBox.Checked = false;
            }
            else
            {
                _caseSensitiveCheckBox.Text = VideoOs.Transact.ClientAdmin.resources.resources.EventCaseSensitive;
                _caseSensitiveCheckBox.Checked = false;
            }
            // Unchecking raises CheckedChanged only when the box was checked, so the match result
            // is refreshed here explicitly for the new type.
            SetMatchStatus();
        }

        private void EventForm_Load(object sender, EventArgs e)
        {
            Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;
        }

        private void _checkStringTextBox_TextChanged(object sender, EventArgs e)
        {
            SetMatchStatus();
        }

        private void _caseSensitiveCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SetMatchStatus();
        }

        /// <summary>
        /// Only the name, the pattern and the event string are required; the test text is not.
        /// Whitespace counts as filled, because only the empty string is rejected.
        /// </summary>
        private void SetOKButtonStatus()
        {
            if ( (_nameTextBox.Text != "") && (_searchStringTextBox.Text != "") && (_eventStringTextBox.Text != "") )
            {
                _okButton.Enabled = true;
            }
            else
            {
                _okButton.Enabled = false;
            }
        }

        void onHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            VideoOS.Transact.Util.TransactHelp.HelpRequested(this);
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Empty test text clears the result instead of reporting No match.
        /// </summary>
        private void SetMatchStatus()
        {
            if (_checkStringTextBox.Text == String.Empty)
            {
                _checkResultLabel.Text = String.Empty;
            }
            else
            {
                System.Text.RegularExpressions.Regex regex = null;
                string regexString = _searchStringTextBox.Text;

                try
                {
                    // A type string that matches no case falls to default, leaves regex null and
                    // reports No match.
                    switch ((string)_searchTypeComboBox.SelectedItem)
                    {
                        case "Simple":
                            if (!_caseSensitiveCheckBox.Checked)
                            {
                                // Without the flag the pattern and the test text are both compared
                                // upper-cased, as the server matches lines.
                                regexString = regexString.ToUpper();
                            }
                            // Simple differs from Wildcards only in the asterisks added on both
                            // sides before the same conversion.
                            regexString = VideoOS.Transact.StreamInput.WildCardRegEx.WildcardToRegex("*" + regexString + "*");
                            regex = new System.Text.RegularExpressions.Regex(regexString);
                            break;

                        case "Exact":
                            if (!_caseSensitiveCheckBox.Checked)
                            {
                                regexString = regexString.ToUpper();
                            }
                            // Escape makes every character literal, and ^ with \Z ties the pattern
                            // to the whole text, allowing only a final newline. Example: pattern
                            // 'ab' with the box unchecked becomes '^AB\Z'. The test text 'ab' is
                            // upper-cased to 'AB' and matches; 'abc' does not.
                            regexString = "^" + System.Text.RegularExpressions.Regex.Escape(regexString) + "\\Z";
                            regex = new System.Text.RegularExpressions.Regex(regexString);
                            break;

                        case "Wildcards":
                            if (!_caseSensitiveCheckBox.Checked)
                            {
                                regexString = regexString.ToUpper();
                            }
                            regexString = VideoOS.Transact.StreamInput.WildCardRegEx.WildcardToRegex(regexString);
                            regex = new System.Text.RegularExpressions.Regex(regexString);
                            break;

                        case "Regex":
                            // The pattern is used as typed, without upper-casing, so here the
                            // checkbox only switches multi-line mode.
                            if (_caseSensitiveCheckBox.Checked)
                            {
                                regex = new System.Text.RegularExpressions.Regex(regexString, System.Text.RegularExpressions.RegexOptions.Multiline);
                            }
                            else
                            {
                                regex = new System.Text.RegularExpressions.Regex(regexString);
                            }
                            break;
                        default:
                            // no regex object
                            break;
                    }

                    bool matches = false;
                    if (regex != null)
                    {
                        // The test text is upper-cased exactly when the pattern was: for the three
                        // non-regex types with the box unchecked. Regex mode never upper-cases the
                        // text.
                        System.Text.RegularExpressions.Match match = regex.Match(_caseSensitiveCheckBox.Checked || (string)_searchTypeComboBox.SelectedItem == "Regex" ? _checkStringTextBox.Text : _checkStringTextBox.Text.ToUpper());
                        matches = match.Success;
                    }

                    if (matches)
                    {
                        _checkResultLabel.Text = VideoOs.Transact.ClientAdmin.resources.resources.EventMatch;
                    }
                    else
                    {
                        _checkResultLabel.Text = VideoOs.Transact.ClientAdmin.resources.resources.EventNoMatch;
                    }
                }
                catch (Exception ) 
                {
                    // An invalid pattern, such as an unclosed '(' in Regex mode, makes the Regex
                    // constructor throw. That case is shown as No match rather than as an error.
                    _checkResultLabel.Text = VideoOs.Transact.ClientAdmin.resources.resources.EventNoMatch;
                }
            }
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventForm));
            this._eventStringTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._nameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._searchStringTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._searchTypeComboBox = new System.Windows.Forms.ComboBox();
            this._caseSensitiveCheckBox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this._checkStringTextBox = new System.Windows.Forms.TextBox();
            this._checkResultLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _eventStringTextBox
            // 
            resources.ApplyResources(this._eventStringTextBox, "_eventStringTextBox");
            this._eventStringTextBox.Name = "_eventStringTextBox";
            this._eventStringTextBox.TextChanged += new System.EventHandler(this._eventStringTextBox_TextChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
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
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _searchStringTextBox
            // 
            resources.ApplyResources(this._searchStringTextBox, "_searchStringTextBox");
            this._searchStringTextBox.Name = "_searchStringTextBox";
            this._searchStringTextBox.TextChanged += new System.EventHandler(this._searchStringTextBox_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _searchTypeComboBox
            // 
            resources.ApplyResources(this._searchTypeComboBox, "_searchTypeComboBox");
            this._searchTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._searchTypeComboBox.FormattingEnabled = true;
            this._searchTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("_searchTypeComboBox.Items"),
            resources.GetString("_searchTypeComboBox.Items1"),
            resources.GetString("_searchTypeComboBox.Items2"),
            resources.GetString("_searchTypeComboBox.Items3")});
            this._searchTypeComboBox.Name = "_searchTypeComboBox";
            this._searchTypeComboBox.SelectedIndexChanged += new System.EventHandler(this._searchTypeComboBox_SelectedIndexChanged);
            // 
            // _caseSensitiveCheckBox
            // 
            resources.ApplyResources(this._caseSensitiveCheckBox, "_caseSensitiveCheckBox");
            this._caseSensitiveCheckBox.Name = "_caseSensitiveCheckBox";
            this._caseSensitiveCheckBox.UseVisualStyleBackColor = true;
            this._caseSensitiveCheckBox.CheckedChanged += new System.EventHandler(this._caseSensitiveCheckBox_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _checkStringTextBox
            // 
            resources.ApplyResources(this._checkStringTextBox, "_checkStringTextBox");
            this._checkStringTextBox.Name = "_checkStringTextBox";
            this._checkStringTextBox.TextChanged += new System.EventHandler(this._checkStringTextBox_TextChanged);
            // 
            // _checkResultLabel
            // 
            resources.ApplyResources(this._checkResultLabel, "_checkResultLabel");
            this._checkResultLabel.Name = "_checkResultLabel";
            // 
            // EventForm
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._checkResultLabel);
            this.Controls.Add(this._checkStringTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._caseSensitiveCheckBox);
            this.Controls.Add(this._eventStringTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this._searchTypeComboBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._searchStringTextBox);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._nameTextBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EventForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.EventForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
	}
}
