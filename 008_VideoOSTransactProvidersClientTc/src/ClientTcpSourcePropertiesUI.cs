/*
 * A panel for editing a source's host and port. ShowProperties copies the stored properties into
 * the controls, RetrieveProperties writes them back, and ValidateData rejects an empty host. The
 * read timeout has no control; it is loaded in ShowProperties and written back unchanged, so it
 * survives an edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using VideoOS.Transact.ClientAdmin;
using System.Reflection;
using System.Resources;

namespace VideoOS.Transact.Providers.ClientTcp
{
    /// <summary>
    /// Summary description for ClientTcpSourcePropertiesUI.
    /// </summary>
    public class ClientTcpSourcePropertiesUI : SourcePropertiesUI
    {
        /// <summary>
        /// Trims the text and turns null into an empty string, so whitespace-only input counts as
        /// empty in ValidateData.
        /// </summary>
        internal string Host
        {
            get
            {
                string h = _hostTextBox.Text;
                h = h == null ? string.Empty : h.Trim();	// remove leading and trailing blanks
                return h;
            }
            set
            {
                string h = value;
                h = h == null ? string.Empty : h.Trim();	// remove leading and trailing blanks
                _hostTextBox.Text = h;
            }
        }

        /// <summary>
        /// The setter clamps to 1024–65535, the control's own Minimum and Maximum, because setting
        /// Value outside that range would throw. For example, "80" becomes 1024 and "70000" becomes
        /// 65535. Convert.ToInt32 returns 0 for null, so null becomes 1024, while non-numeric text
        /// throws FormatException.
        /// </summary>
        internal string Port
        {
            get { return _portNumericUpDown.Value.ToString(); }
            set
            {
                int port = Convert.ToInt32(value);  // make sure the port is an integer, if not it shouldn't have passed the provider gui filtering for ints.
                if (port < 1024)
                    port = 1024;
                if (port > 65535)
                    port = 65535;
                _portNumericUpDown.Value = port;
            }
        }


        private System.Windows.Forms.GroupBox groupBoxProps;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _hostTextBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		private System.Windows.Forms.NumericUpDown _portNumericUpDown;
        /// <summary>
        /// This is only assigned in ShowProperties. If RetrieveProperties runs without a prior
        /// ShowProperties, it writes "0".
        /// </summary>
        private int _readTimeout;                           // Note: do not change this value in this class
        private System.Resources.ResourceManager _resourceManager;

        /// <summary/>
        public ClientTcpSourcePropertiesUI()
        {
            InitializeComponent();
            // Holds the message and caption strings that ValidateData shows.
            this._resourceManager = new System.Resources.ResourceManager("VideoOS.Transact.Providers.ClientTcp.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary/>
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxProps = new System.Windows.Forms.GroupBox();
            this._portNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._hostTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxProps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxProps
            // 
            this.groupBoxProps.Controls.Add(this._portNumericUpDown);
            this.groupBoxProps.Controls.Add(this._hostTextBox);
            this.groupBoxProps.Controls.Add(this.label2);
            this.groupBoxProps.Controls.Add(this.label1);
            this.groupBoxProps.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxProps.Location = new System.Drawing.Point(0, 0);
            this.groupBoxProps.Name = "groupBoxProps";
            this.groupBoxProps.Size = new System.Drawing.Size(544, 99);
            this.groupBoxProps.TabIndex = 0;
            this.groupBoxProps.TabStop = false;
            this.groupBoxProps.Text = "Client TCP Properties";
            // 
            // _portNumericUpDown
            // 
            this._portNumericUpDown.Location = new System.Drawing.Point(128, 46);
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
            this._portNumericUpDown.Size = new System.Drawing.Size(85, 20);
            this._portNumericUpDown.TabIndex = 2;
            this._portNumericUpDown.Value = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            // 
            // _hostTextBox
            // 
            this._hostTextBox.Location = new System.Drawing.Point(128, 24);
            this._hostTextBox.Name = "txtHost";
            this._hostTextBox.Size = new System.Drawing.Size(168, 20);
            this._hostTextBox.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Port:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Host name/address:";
            // 
            // ClientTcpSourcePropertiesUI
            // 
            this.Controls.Add(this.groupBoxProps);
            this.Name = "ClientTcpSourcePropertiesUI";
            this.Size = new System.Drawing.Size(544, 101);
            this.groupBoxProps.ResumeLayout(false);
            this.groupBoxProps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Calling base method.
        /// </summary>
        protected override void ShowProperties()
        {
            try
            {
                this.Host = base.Properties[ClientTcpConstants.HOST_KEY];
                // A missing port falls back to 5000, the same value the designer gives the
                // control.
                if (base.Properties[ClientTcpConstants.PORTNUMBER_KEY] == null)
                {
                    this.Port = Convert.ToString(5000);
                }
                else
                {
                    this.Port = base.Properties[ClientTcpConstants.PORTNUMBER_KEY];
                }
                // A missing timeout converts to 0 and is replaced by the 3600000 ms default.
                // Non-numeric text throws instead, after Host and Port have already been set.
                this._readTimeout = Convert.ToInt32(base.Properties[ClientTcpConstants.READTIMEOUT_KEY]);
                if (this._readTimeout == 0)
                {
                    this._readTimeout = ClientTcpConstants.DEFAULT_READTIMEOUT_INTERVAL;
                }

            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than rethrown. Controls filled before the
                // failure keep their new values.
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Calling base method.
        /// </summary>
        protected override void RetrieveProperties()
        {
            try
            {
                base.Properties[ClientTcpConstants.HOST_KEY] = this.Host;
                base.Properties[ClientTcpConstants.PORTNUMBER_KEY] = this.Port;
                // Written back even though it is not editable here, so the stored timeout is kept.
                base.Properties[ClientTcpConstants.READTIMEOUT_KEY] = this._readTimeout.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Calling base method.
        /// </summary>
        protected override bool ValidateData()
        {
            if (this.Host == string.Empty)
            {
                string hostNotFilledMessage = this._resourceManager.GetString("HostNotFillMessage");
                string errorCaption = this._resourceManager.GetString("ErrorCaption");
                MessageBox.Show(this, hostNotFilledMessage, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Returns focus to the host box so the user can correct it before the save is
                // retried.
                this._hostTextBox.Focus();
                return false;
            }

            return true;
        }
    }
}
