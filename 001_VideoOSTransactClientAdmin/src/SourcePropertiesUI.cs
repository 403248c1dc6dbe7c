using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.ClientAdmin
{
	/// <summary>
	/// Description for UserInterface.
	/// </summary>
	public class SourcePropertiesUI : System.Windows.Forms.UserControl
	{
		private System.Collections.Specialized.NameValueCollection _properties = null;
		protected VideoOS.Transact.AdminClientsUtil.DataModel _dataModel = null;

		/// <summary>
		/// Set and/or get current properties to this item. The deriving class must first set the properties and then call the Properties set to refresh
		/// </summary>
		protected internal System.Collections.Specialized.NameValueCollection Properties
		{
			// Setting the collection calls ShowProperties at once, so a derived class must be
			// ready to display before it sets it.
			set
			{
				_properties = value;
				ShowProperties();
			}
			get
			{
				// Never returns null: an empty collection is created on first read, without
				// calling ShowProperties.
				if (_properties == null)
				{
					_properties = new NameValueCollection();
				}
				return _properties;
			}
		}

		public VideoOS.Transact.AdminClientsUtil.DataModel DataModel
		{
			set
			{
				_dataModel = value;
			}
			get
			{
				return _dataModel;
			}
		}

		/// <summary>
		/// TransactSource source GUID
		/// </summary>
		public Guid SourceID
		{
			get
			{
				return _sourceId;
			}
			set
			{
				_sourceId = value;
			}
		}

		/// <summary>
		/// TransactSource source GUID
		/// </summary>
		protected Guid _sourceId = Guid.Empty;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SourcePropertiesUI()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SourcePropertiesUI));
            // 
            // SourcePropertiesUI
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "SourcePropertiesUI";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
        }
		#endregion

		/// <summary>
		/// Updates the data shown in the UI with the data contained in the Properties.
		/// </summary>
		protected internal virtual void ShowProperties()
		{
			throw(new System.NotImplementedException ("ShowProperties"));
		}

		/// <summary>
		/// Take all the current data from the form and modify the Properties collection. Does NOT write back the data to web service calls.
		/// </summary>
		protected internal virtual void RetrieveProperties()
		{
			throw(new System.NotImplementedException ("FillProperties"));
		}

		/// <summary>
		/// Helper method to limit input for numeric text boxes
		/// </summary>
		protected void EnsureNumeric(KeyPressEventArgs e)
		{
			// Digits and control keys, such as backspace, are marked not handled so they reach the
			// box; other keys keep Handled as set by the caller, so this does not itself block
			// them.
			Char chr = e.KeyChar;

			if (Char.IsDigit(chr) || Char.IsControl(chr)) 
			{ 
				e.Handled = false; 
			}
		}

		/// <summary>
		/// Validate all the data entered on form and return false if errors were detected and ensure some nice dialog to the user.
		/// Override this method to perform data validation.
		/// </summary>
		protected internal virtual bool ValidateData()
		{
			throw new NotImplementedException("ValidateData method is not implemented");
		}
	}
}
