/*
 * A text box that takes whole numbers only.
 */
using System;
using System.Windows.Forms;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// A text box into which only digits can be typed; NumericValue reads and sets its number.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// The number in the box; 0 when it is empty or holds no number.
        /// </summary>
        public decimal NumericValue
        {
            get
            {
                decimal value;
                return decimal.TryParse(Text, out value) ? value : 0;
            }
            set { Text = decimal.Truncate(value).ToString(); }
        }

        /// <summary>
        /// Lets digits and control keys (backspace, copy, paste) through and drops other keys.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Drops every character that is not a digit from text that is set or pasted.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            string digits = string.Concat(Array.FindAll(Text.ToCharArray(), char.IsDigit));
            if (digits != Text)
            {
                int caret = SelectionStart;
                Text = digits;
                SelectionStart = Math.Min(caret, Text.Length);
                return;
            }
            base.OnTextChanged(e);
        }
    }
}
