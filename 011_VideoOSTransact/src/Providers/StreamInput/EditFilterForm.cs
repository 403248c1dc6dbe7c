using System;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using VideoOS.Transact;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;

#pragma warning disable 1591

namespace VideoOS.Transact.Providers.StreamInput
{
    /// <summary>
    /// This class shows a form with a filter (search)
    /// string, substitution string,
    /// Is New Line check box,
    /// and OK, Cancel, and help buttons.
    /// The values of the filter string, the substitution string,
    /// and the Is New Line check box can be set by the caller.
    /// The caller retrieves the updated values from the 
    /// public properties.
    /// </summary>
    public class EditFilterForm : Form
    {
        private ResourceManager _resourceManager;

        /// <summary>
        /// Encoding.Default is the system ANSI code page. It must match whatever consumer turns
        /// these strings back into bytes.
        /// </summary>
        private Encoding _encoding = Encoding.Default;

        /// <summary>
        /// Gets/Set the encoding used to parse the substitution
        /// string. The sequence '\x07' is not converted to a character.
        /// Instead, the encoding is used to produce a sequences of characters.
        /// </summary>
        /// <value>Encoding to be used to parse the sequence '\x07'</value>
        public Encoding Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        /// <summary>
        /// Gets/Sets true if new line is checked.
        /// </summary>
        /// <value>True if Is New Line is checked</value>
        public bool IsNewLine
        {
            get
            {
                return _isNewLine;
            }
            set
            {
                _isNewLine = value;
            }
        }

        /// <summary>
        /// Gets/Sets the filter (search) string. Raw text
        /// representing the original value of the filter
        /// string. If the raw string contains control characters
        /// they are replaced by the output of the \x## sequence.
        /// If a substitution sequence is invalid null
        /// is returned.
        /// </summary>
        /// <value>Raw text representing the original value
        /// of the filter string.</value>
        public string FilterString
        {
            get
            {
                return _filterString;
            }
            set
            {
                _filterString = value;
            }
        }

        /// <summary>
        /// Gets/Sets the substitution string. Raw text
        /// representing the original value of the
        /// substitution string. If the raw string contains
        /// control characters they are replaced by the output
        /// of the \x## sequence.
        /// If a substitution sequence is invalid null
        /// is returned. The substitution string is disabled
        /// if the Is New Line check box is checked.
        /// </summary>
        /// <value>Raw text representing the original value
        /// of the substitution string.</value>
        public string SubstitutionString
        {
            get
            {
                return _substitutionString;
            }
            set
            {
                _substitutionString = value;
            }
        }

        private bool _isNewLine;

        private string _filterString;

        private string _substitutionString;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _substitutionTextBox;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Label _substitutionLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox _filterTextBox;
        private System.Windows.Forms.CheckBox _isNewLineCheckBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Initializes a new instance of the EditFilterForm class.
        /// </summary>
        public EditFilterForm()
        {
            _resourceManager = new ResourceManager(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();
            // Required to make TransactHelp find the right UI file/html for this type
            Tag = new ControlTag(7847);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditFilterForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._substitutionLabel = new System.Windows.Forms.Label();
            this._substitutionTextBox = new System.Windows.Forms.TextBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this._filterTextBox = new System.Windows.Forms.TextBox();
            this._isNewLineCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _substitutionLabel
            // 
            resources.ApplyResources(this._substitutionLabel, "_substitutionLabel");
            this._substitutionLabel.Name = "_substitutionLabel";
            // 
            // _substitutionTextBox
            // 
            resources.ApplyResources(this._substitutionTextBox, "_substitutionTextBox");
            this._substitutionTextBox.Name = "_substitutionTextBox";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _filterTextBox
            // 
            resources.ApplyResources(this._filterTextBox, "_filterTextBox");
            this._filterTextBox.Name = "_filterTextBox";
            this._filterTextBox.TextChanged += new System.EventHandler(this._filterTextBox_TextChanged);
            // 
            // _isNewLineCheckBox
            // 
            resources.ApplyResources(this._isNewLineCheckBox, "_isNewLineCheckBox");
            this._isNewLineCheckBox.Name = "_isNewLineCheckBox";
            this._isNewLineCheckBox.CheckedChanged += new System.EventHandler(this._isNewLineCheckBox_CheckedChanged);
            // 
            // EditFilterForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._isNewLineCheckBox);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._substitutionTextBox);
            this.Controls.Add(this._substitutionLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._filterTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditFilterForm";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this.Load += new System.EventHandler(this.SubstitutionForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void ThrowInvalidArg(string raw)
        {
            /*
             Invalid escape sequence: {0}
             */
            string format = _resourceManager.GetString("SubstitutionForm.InvalidEscapeSequence");
            string text = string.Format(format, raw);
            throw (new ArgumentException(text));
        }

        /// <summary>
        /// Return encoded byte string.
        /// Parameter is a 4 character escaped byte or
        /// character.
        /// Convert escaped byte into a byte.
        /// Return the byte for 0-127.
        /// 128-255 will depend on encoding.
        /// '\x21' will be returned as '!' and not '0x21'.
        /// Must be exactly four characters.
        /// Can be either upper or lower case.
        /// </summary>
        /// <param name="raw">A 4 character escaped byte or character</param>
        /// <returns>String representation of byte or character</returns>
        private string ParseEscapedByte(string raw)
        {
            if (raw.Length != 4)
            {
                ThrowInvalidArg(raw);
            }

            if (raw[0] != '\\' || (Char.ToUpper(raw[1]) != 'X'))
            {
                ThrowInvalidArg(raw);
            }

            byte value = 0;

            try
            {
                string number = raw.Substring(2);
                // Exactly two hex digits of either case are accepted, for example "\x0A" and
                // "\x0a" both give 10. Anything that is not hex throws and is reported as an
                // invalid sequence.
                value = Byte.Parse(number, System.Globalization.NumberStyles.AllowHexSpecifier);
                byte[] array = new byte[1];
                array[0] = value;
                // The byte is decoded with the Encoding property. With the default encoding,
                // values above 127 depend on the system code page and can become a character other
                // than the one with that code.
                return Encoding.GetChars(array)[0].ToString();
            }
            catch
            {
                ThrowInvalidArg(raw);
            }
            // Never reached: ThrowInvalidArg always throws. It is there only because the compiler
            // requires every path to return a value.
            return "";
        }

        /// <summary>
        /// Return a string, converting combinations of
        /// '\x' characters into a character (9 == TAB 
        /// and 10 == New Line).
        /// Any other character that is not part of a \x
        /// combination is returned as is.
        /// All of the '\x' combinations must be exactly
        /// 4 characters long. Fewer characters will
        /// throw an exception.
        /// </summary>
        /// <param name="raw">String with substitution
        /// sequences (\x## built into it)</param>
        /// <returns>String with substitution sequences
        /// replaced with their character or new line.</returns>
        private string ParseSubstitutionString(string raw)
        {
            StringBuilder buffer = new StringBuilder();

            int index = 0;

            while (index < raw.Length)
            {
                // Only a backslash followed by x or X starts an escape. A lone backslash, or a
                // backslash before any other character, is copied literally. For example "a\\b"
                // stays as is.
                if (raw.Length - index >= 2 && raw[index] == '\\' && (Char.ToUpper(raw[index + 1]) == 'X'))
                {
                    if (raw.Length - index >= 4)
                    {
                        buffer.Append(ParseEscapedByte(raw.Substring(index, 4)));
                        index += 4;
                    }
                    else
                    {
                        // A "\x" with fewer than two characters after it, such as "ab\x4" at the
                        // end of the text, is rejected with this message. The text here is fixed
                        // English, unlike the resource text used by ThrowInvalidArg.
                        throw (new ArgumentException("Invalid escape sequence: " + raw.Substring(index)));
                    }
                }
                else
                {
                    buffer.Append(raw[index]);
                    index++;
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Validate that the filter string and
        /// substitution string are valid strings.
        /// Show a message describing each error.
        /// </summary>
        /// <returns>True means the parameters are acceptable</returns>
        private bool ValidateData()
        {
            bool result = true;

            try
            {
                // Each field is parsed on its own, so both errors can be shown. A field that fails
                // is set to null and the result is false, which keeps the dialog open through
                // _okButton_Click.
                FilterString = ParseSubstitutionString(_filterTextBox.Text);
            }
            catch (Exception ex)
            {
                result = false;
                FilterString = null;
                MessageBox.Show(this, ex.Message);
            }

            try
            {
                SubstitutionString = ParseSubstitutionString(_substitutionTextBox.Text);
            }
            catch (Exception ex)
            {
                result = false;
                SubstitutionString = null;
                MessageBox.Show(this, ex.Message);
            }
            // IsNewLine is copied even when validation fails. When it is checked the substitution
            // box has been cleared, so SubstitutionString becomes empty.
            IsNewLine = _isNewLineCheckBox.Checked;

            return result;
        }

        /// <summary>
        /// Build a string representing the value of the raw filter
        /// string. showing escaped bytes.
        /// </summary>
        /// <param name="filterString">Raw filter string with control characters</param>
        /// <returns>Filter string display format. Control characters replaced with \x## notation</returns>
        private string GetFilterString(string filterString)
        {
            if (filterString == null)
            {
                return null;
            }
            StringBuilder buffer = new StringBuilder();

            foreach (char c in filterString.ToCharArray())
            {
                // Only control characters and the backslash are escaped. Each one is encoded and every resulting
                // byte is written as \x## in lowercase hex. For example TAB (9) becomes "\x09" and
                // LF becomes "\x0a". Other printable characters are written
                // unchanged.
                if (Char.IsControl(c) || c == '\\')
                {
                    char[] array = new char[1];
                    array[0] = c;

                    byte[] bytes = Encoding.GetBytes(array);

                    foreach (byte b in bytes)
                    {
                        if (b < 16)
                        {
                            // Pads values below 16 to two digits, so that ParseEscapedByte, which
                            // needs exactly four characters, can read the output back.
                            buffer.AppendFormat(@"\x0{0:x}", b);
                        }
                        else
                        {
                            buffer.AppendFormat(@"\x{0:x}", b);
                        }
                    }
                }
                else
                {
                    buffer.Append(c);
                }
            }

            return buffer.ToString();
        }

        private void SubstitutionForm_Load(object sender, EventArgs e)
        {
            Icon = VersionConstants.TransactIcon;

            try
            {
                _filterTextBox.Text = GetFilterString(FilterString);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }

            try
            {
                _substitutionTextBox.Text = GetFilterString(SubstitutionString);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
            _isNewLineCheckBox.Checked = IsNewLine;
            _okButton.Enabled = _filterTextBox.Text.Length > 0;
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            bool result = ValidateData();

            // None keeps the form open for corrections. The button carries no DialogResult,
            // since Mono closes a modal form as soon as one is set.
            DialogResult = result ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.None;
        }

        private void _isNewLineCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_isNewLineCheckBox.Checked)
            {
                // Checking Is New Line empties the substitution text, so the substitution that was
                // typed is lost even if the box is unchecked again.
                _substitutionTextBox.Text = "";
                _substitutionTextBox.Enabled = false;
            }
            else
            {
                _substitutionTextBox.Enabled = true;
            }
        }

        private void _filterTextBox_TextChanged(object sender, EventArgs e)
        {
            // OK requires a non-empty filter text. This handler only runs when the text changes,
            // so Load also sets the initial state of OK.
            _okButton.Enabled = _filterTextBox.Text.Length > 0;
        }

        private void onHelp(object sender, HelpEventArgs hlpevent)
        {
            TransactHelp.HelpRequested(this);
            hlpevent.Handled = true;
        }
    }
}
