/*
 * Edits TroyBox source properties through a single host text box. ShowProperties loads the host
 * and read timeout from the property set, ValidateData rejects an empty host, and
 * RetrieveProperties writes back the host, a fixed port and the read timeout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources; 
using System.Reflection; 
using VideoOS.Transact.ClientAdmin;

namespace VideoOS.Transact.Providers.TroyBox
{
	///<summary>
	/// User interface to handle source properties handling for TroyBox.
	///</summary>	
	public class TroyBoxSourcePropertiesUI : SourcePropertiesUI
	{
        private System.Windows.Forms.GroupBox  groupBoxProps;

        private System.Windows.Forms.Label      label1;
		private System.Windows.Forms.TextBox    txtHost;
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Not editable in the UI; it is carried from ShowProperties to RetrieveProperties so the
        /// stored value survives editing.
        /// </summary>
        private int             _readTimeout;
        private ResourceManager _resourceManager; 
		
		internal string Host
		{
			get 
			{ 
				string text= this.txtHost.Text;
				text= (text== null ? string.Empty : text.Trim());
				return text;
			}
			set 
			{
				string tmp= value;
				tmp= (tmp== null ? string.Empty : tmp.Trim());
				this.txtHost.Text= tmp;
			}
		}
        public TroyBoxSourcePropertiesUI()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent(); 
            // Supplies the message and caption text shown by ValidateData.
            _resourceManager = new ResourceManager(@"VideoOS.Transact.Providers.TroyBox.resources.resources", Assembly.GetExecutingAssembly()); 
        }
		#region Dispose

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
        #endregion
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.groupBoxProps = new System.Windows.Forms.GroupBox();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxProps.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxProps
            // 
            this.groupBoxProps.Controls.Add(this.txtHost);
            this.groupBoxProps.Controls.Add(this.label1);
            this.groupBoxProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxProps.Location = new System.Drawing.Point(0, 0);
            this.groupBoxProps.Name = "groupBoxProps";
            this.groupBoxProps.Size = new System.Drawing.Size(336, 56);
            this.groupBoxProps.TabIndex = 0;
            this.groupBoxProps.TabStop = false;
            this.groupBoxProps.Text = "Troy Box properties";
            // 
            // txtHost
            // 
            this.txtHost.Location = new System.Drawing.Point(128, 24);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new System.Drawing.Size(168, 20);
            this.txtHost.TabIndex = 2;
            this.txtHost.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Host name/address:";
            // 
            // TroyBoxSourcePropertiesUI
            // 
            this.Controls.Add(this.groupBoxProps);
            this.Name = "TroyBoxSourcePropertiesUI";
            this.Size = new System.Drawing.Size(336, 56);
            this.groupBoxProps.ResumeLayout(false);
            this.ResumeLayout(false);
        }
	
		#endregion
		
		#region SourcePropertiesUI overrides

		protected override void ShowProperties()
		{
			try
			{
                this.Host = base.Properties[TroyBoxConstants.HOST_KEY];
                // A missing value converts to 0 and is replaced by the 3600000 ms default. A
                // non-numeric value throws, shows the message, and leaves the host already filled
                // in.
                _readTimeout = Convert.ToInt32(base.Properties[TroyBoxConstants.READTIMEOUT_KEY]);
                if (_readTimeout == 0)
                {
                    _readTimeout = TroyBoxConstants.DEFAULT_READTIMEOUT_INTERVAL;
                }
			}
			catch (Exception ex)
			{
                MessageBox.Show(this, ex.Message);
			}
		}
		
		protected override void RetrieveProperties()
		{
			try
			{
                base.Properties[TroyBoxConstants.HOST_KEY] = this.Host;
                // The port is always written as 9100; no field edits it.
                base.Properties[TroyBoxConstants.PORTNUMBER_KEY] = "9100";
                base.Properties[TroyBoxConstants.READTIMEOUT_KEY] = _readTimeout.ToString();
			}
			catch (Exception ex)
			{
                MessageBox.Show(this, ex.Message);
			}
		}
		
		protected override bool ValidateData()
		{
			if (this.Host== string.Empty)
			{
                string message = _resourceManager.GetString("HostNotFillMessage"); 
                string caption = _resourceManager.GetString("ErrorCaption"); 
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand); 
                txtHost.Focus();
				return false;
			}

			return true;
		}

		#endregion
	}
}
