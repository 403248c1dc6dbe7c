/*
 * Admin control for editing one source's TCP XML settings: a host text box and a port spinner
 * limited to 1024–65535. ShowProperties copies the stored Properties into the controls,
 * RetrieveProperties writes them back, and ValidateData rejects an empty host with a message taken
 * from the assembly's resources. The read timeout has no control of its own; a field carries it
 * from ShowProperties to RetrieveProperties.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using VideoOS.Transact.ClientAdmin;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// TcpXmlSourcePropertiesUI.
	/// </summary>
	public class TcpXmlSourcePropertiesUI : SourcePropertiesUI
	{
		private System.Windows.Forms.GroupBox groupBoxProps;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.NumericUpDown _portNumericUpDown;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Held so that RetrieveProperties writes back a read timeout, which falls back to the
		/// receiver's default when none is stored.
		/// </summary>
		private int _readTimeout;
		private ResourceManager _resourceManager;

		public TcpXmlSourcePropertiesUI()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_resourceManager = new ResourceManager("VideoOS.Transact.Providers.TcpXml.resources.resources", Assembly.GetExecutingAssembly());
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBoxProps = new System.Windows.Forms.GroupBox();
			this._portNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.txtHost = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxProps.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxProps
			// 
			this.groupBoxProps.Controls.Add(this._portNumericUpDown);
			this.groupBoxProps.Controls.Add(this.txtHost);
			this.groupBoxProps.Controls.Add(this.label2);
			this.groupBoxProps.Controls.Add(this.label1);
			this.groupBoxProps.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBoxProps.Location = new System.Drawing.Point(0, 0);
			this.groupBoxProps.Name = "groupBoxProps";
			this.groupBoxProps.Size = new System.Drawing.Size(544, 99);
			this.groupBoxProps.TabIndex = 0;
			this.groupBoxProps.TabStop = false;
			this.groupBoxProps.Text = "TCP XML Properties";
			// 
			// _portNumericUpDown
			// 
			this._portNumericUpDown.Location = new System.Drawing.Point(128, 46);
			this._portNumericUpDown.Maximum = new System.Decimal(new int[] {
			65535,
			0,
			0,
			0});
			this._portNumericUpDown.Minimum = new System.Decimal(new int[] {
			1024,
			0,
			0,
			0});
			this._portNumericUpDown.Name = "_portNumericUpDown";
			this._portNumericUpDown.Size = new System.Drawing.Size(85, 20);
			this._portNumericUpDown.TabIndex = 2;
			this._portNumericUpDown.Value = new System.Decimal(new int[] {
			5000,
			0,
			0,
			0});
			// 
			// txtHost
			// 
			this.txtHost.Location = new System.Drawing.Point(128, 24);
			this.txtHost.Name = "txtHost";
			this.txtHost.Size = new System.Drawing.Size(168, 20);
			this.txtHost.TabIndex = 1;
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
			// TcpXmlSourcePropertiesUI
			// 
			this.Controls.Add(this.groupBoxProps);
			this.Name = "TcpXmlSourcePropertiesUI";
			this.Size = new System.Drawing.Size(544, 101);
			this.groupBoxProps.ResumeLayout(false);
			this.groupBoxProps.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		internal string Host
		{
			get 
			{
				string host = txtHost.Text;
				// The text is trimmed, so a host made only of spaces reads as empty and fails
				// ValidateData.
				host = (host == null) ? String.Empty : host.Trim();
				return host;
			}
			set
			{
				string host = value;
				host = (host == null) ? String.Empty : host.Trim();
				txtHost.Text = host;
			}
		}

		internal string Port
		{
			get 
			{
				return _portNumericUpDown.Value.ToString(); 
			}
			set
			{
				
				// Out-of-range values are clamped to the spinner's limits, which the spinner would
				// otherwise reject. For example, "80" becomes 1024 and "70000" becomes 65535. A
				// non-numeric string throws from Convert.ToInt32.
				int i = Convert.ToInt32(value);
				if (i < 1024)
				{
					i = 1024;
				}
				else if (i > 65535)
				{
					i = 65535;
				}

				_portNumericUpDown.Value = i;
			}
		}

		protected override void ShowProperties()
		{
			try 
			{
				//Shows properties
				this.Host = Properties[TcpXmlConstants.HOST_KEY];
				if (Properties[TcpXmlConstants.PORTNUMBER_KEY] == null)
				{
					//Set default port number 5000
					this.Port = Convert.ToString(5000);
				}
				else 
				{
					this.Port = Properties[TcpXmlConstants.PORTNUMBER_KEY];
				}

				// Convert.ToInt32 turns a missing (null) value into 0, and 0 is then replaced by
				// the default of 60*60*1000 ms.
				_readTimeout = Convert.ToInt32(Properties[TcpXmlConstants.READTIMEOUT_KEY]);
				if(_readTimeout == 0)
				{
					_readTimeout = TcpXmlConstants.DEFAULT_READTIMEOUT_INTERVAL;
				}

			}
			catch (Exception e) 
			{
				// Any failure, such as a non-numeric stored port, is shown to the user instead of
				// being thrown, which can leave the controls only partly filled.
				MessageBox.Show(this, e.Message);
			}
		}

		protected override void RetrieveProperties()
		{
			try 
			{
				//Updates properties
				Properties[TcpXmlConstants.HOST_KEY] = this.Host;
				Properties[TcpXmlConstants.PORTNUMBER_KEY] = this.Port;
				// All values are stored as strings; the port is the spinner's decimal value
				// written as text, for example "5000".
				Properties[TcpXmlConstants.READTIMEOUT_KEY] = _readTimeout.ToString();
			}
			catch (Exception e) 
			{
				MessageBox.Show(this, e.Message);
			}
		}

		protected override bool ValidateData()
		{
			// The Host property must be a non-empty string
			if (this.Host == string.Empty) 
			{
				string error_message = _resourceManager.GetString("HostNotFillMessage");
				string error_caption = _resourceManager.GetString("ErrorCaption");
				MessageBox.Show(this, error_message, error_caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				txtHost.Focus();
				
				return false;
			}

			return true;
		}
	}
}
