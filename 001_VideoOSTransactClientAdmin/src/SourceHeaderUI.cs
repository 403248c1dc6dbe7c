/*
 * Shows a source's name and provider as read-only labels and lets staff choose how long its
 * transactions are kept. Assigning Source fills the labels and the retention choice at once, so
 * dataModel must be set before Source for the provider lookup to work. DaysToStore packs the three
 * radio buttons into one integer. ValidateData should run before DaysToStore is read, because an
 * empty days box would otherwise be read as 7.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Resources;
using System.Reflection;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.ClientAdmin
{
	///<summary>
	/// Source header user interface.
	///</summary>
	public class SourceHeaderUI : System.Windows.Forms.UserControl
	{
		private System.Resources.ResourceManager _resourceManager;
        private WSTransactSource _source;
		private DataModel _dataModel;
		
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton _timeToStoreDefaultRadioButton;
		private System.Windows.Forms.RadioButton _timeToStoreForEverRadioButton;
		private System.Windows.Forms.RadioButton _timeToStoreDaysRadioButton;
		private NumericTextBox _timeToStoreDaysTextBox;
		private System.Windows.Forms.Label _daysLabel;
		private System.Windows.Forms.Label _nameLabel;
		private System.Windows.Forms.GroupBox _timeToStoreGroupBox;
		private System.Windows.Forms.Label _providerLabel;
		private System.Windows.Forms.Label label4;
		private System.ComponentModel.Container components = null;

		internal WSTransactSource Source
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value;
				FillData();
			}
		}

		internal DataModel dataModel
		{
			get
			{
				return _dataModel;
			}
			set
			{
				_dataModel = value;
			}
		}

		internal string SourceName
		{
			get
			{
				// Null text reads as empty, and the value is trimmed on both get and set.
				string text = _nameLabel.Text;
				if (text == null)
				{
					text = string.Empty;
				}
				return text.Trim();
			}
			set
			{
				if (value != null)
				{
					_nameLabel.Text = value.Trim();
				}
				else
				{
					_nameLabel.Text = string.Empty;
				}
			}
		}

		internal string ProviderName
		{
			get
			{
				string text = _providerLabel.Text;
				if (text == null)
				{
					text = string.Empty;
				}
				return text.Trim();
			}
			set
			{
				if (value != null)
				{
					_providerLabel.Text = value.Trim();
				}
				else
				{
					_providerLabel.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Encodes retention as -1 for keep forever, 0 for the default, and any other value for
		/// that many days. With the days option chosen, the text 30 gives 30, while unparsable or
		/// empty text falls back to 7.
		/// </summary>
		internal int DaysToStore
		{
			get
			{
				if (_timeToStoreDaysRadioButton.Checked)
				{
					int days = 7;
					try
					{
						days = Int32.Parse(_timeToStoreDaysTextBox.Text);
					}
					catch
					{
					}
					return days;
				}
				if (_timeToStoreDefaultRadioButton.Checked)
				{
					return 0;
				}
				return -1;
			}
			set
			{
				if (value == -1)
				{
					_timeToStoreForEverRadioButton.Checked = true;
				}
				else
				{
					if (value == 0)
					{
						_timeToStoreDefaultRadioButton.Checked = true;
					}
					else
					{
						// The radio is checked before the count is set, because checking it can
						// run the handler that writes the default 7. Setting the stored value
						// afterwards, say 14, keeps that default from replacing it.
						_timeToStoreDaysRadioButton.Checked = true;
						_timeToStoreDaysTextBox.NumericValue = value;
					}
				}
			}
		}

		public SourceHeaderUI()
		{
			_resourceManager = new System.Resources.ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceHeaderUI));
            this._timeToStoreGroupBox = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this._timeToStoreDefaultRadioButton = new System.Windows.Forms.RadioButton();
            this._timeToStoreDaysRadioButton = new System.Windows.Forms.RadioButton();
            this._timeToStoreForEverRadioButton = new System.Windows.Forms.RadioButton();
            this._daysLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._nameLabel = new System.Windows.Forms.Label();
            this._providerLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._timeToStoreDaysTextBox = new NumericTextBox();
            this._timeToStoreGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _timeToStoreGroupBox
            // 
            this._timeToStoreGroupBox.Controls.Add(this.label2);
            this._timeToStoreGroupBox.Controls.Add(this._timeToStoreDefaultRadioButton);
            this._timeToStoreGroupBox.Controls.Add(this._timeToStoreDaysRadioButton);
            this._timeToStoreGroupBox.Controls.Add(this._timeToStoreDaysTextBox);
            this._timeToStoreGroupBox.Controls.Add(this._timeToStoreForEverRadioButton);
            this._timeToStoreGroupBox.Controls.Add(this._daysLabel);
            resources.ApplyResources(this._timeToStoreGroupBox, "_timeToStoreGroupBox");
            this._timeToStoreGroupBox.Name = "_timeToStoreGroupBox";
            this._timeToStoreGroupBox.TabStop = false;
            this._timeToStoreGroupBox.Enter += new System.EventHandler(this.groupBoxSourceDetails_Enter);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _timeToStoreDefaultRadioButton
            // 
            this._timeToStoreDefaultRadioButton.Checked = true;
            resources.ApplyResources(this._timeToStoreDefaultRadioButton, "_timeToStoreDefaultRadioButton");
            this._timeToStoreDefaultRadioButton.Name = "_timeToStoreDefaultRadioButton";
            this._timeToStoreDefaultRadioButton.TabStop = true;
            // 
            // _timeToStoreDaysRadioButton
            // 
            resources.ApplyResources(this._timeToStoreDaysRadioButton, "_timeToStoreDaysRadioButton");
            this._timeToStoreDaysRadioButton.Name = "_timeToStoreDaysRadioButton";
            this._timeToStoreDaysRadioButton.CheckedChanged += new System.EventHandler(this._timeToStoreDaysRadioButton_CheckedChanged);
            // 
            // _timeToStoreForEverRadioButton
            // 
            resources.ApplyResources(this._timeToStoreForEverRadioButton, "_timeToStoreForEverRadioButton");
            this._timeToStoreForEverRadioButton.Name = "_timeToStoreForEverRadioButton";
            // 
            // _daysLabel
            // 
            resources.ApplyResources(this._daysLabel, "_daysLabel");
            this._daysLabel.Name = "_daysLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _nameLabel
            // 
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            // 
            // _providerLabel
            // 
            resources.ApplyResources(this._providerLabel, "_providerLabel");
            this._providerLabel.Name = "_providerLabel";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _timeToStoreDaysTextBox
            // 
            resources.ApplyResources(this._timeToStoreDaysTextBox, "_timeToStoreDaysTextBox");
            this._timeToStoreDaysTextBox.Name = "_timeToStoreDaysTextBox";
            this._timeToStoreDaysTextBox.NumericValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // SourceHeaderUI
            // 
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._timeToStoreGroupBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._providerLabel);
            this.Controls.Add(this.label4);
            this.Name = "SourceHeaderUI";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.SourceHeaderUI_Load);
            this._timeToStoreGroupBox.ResumeLayout(false);
            this._timeToStoreGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region public methods

		/// <summary>
		/// Rejects only the case where the days option is chosen but its box is empty, moving focus
		/// there so the user can type a count. The other two choices always pass.
		/// </summary>
		internal bool ValidateData()
		{
			if (_timeToStoreDaysRadioButton.Checked && _timeToStoreDaysTextBox.Text == string.Empty)
			{
				string text = _resourceManager.GetString("SourceHeaderUI.EmptyDays");
				MessageBox.Show(this, text);
				_timeToStoreDaysTextBox.Focus();
				return false;
			}
			return true;
		}
		#endregion
		#region private methods
		/// <summary>
		/// With no source, both labels keep their current text and retention resets to the default
		/// (0). The provider name comes from a data model lookup by source id, not from the source
		/// object itself.
		/// </summary>
		private void FillData()
		{
			if (Source != null)
			{
				SourceName = Source.Name;
				ProviderName = _dataModel.GetProviderForSource(Source.Id).Name;
			}
			if (Source != null)
			{
				DaysToStore = Source.DaysToKeepTransactions;
			}
			else
			{
				DaysToStore = 0;
			}
		}

		private void RetrieveData()
		{
		}
		#endregion

		#region GUI event handling

		/// <summary>
		/// Choosing the days option seeds 7 and enables the box and its label. Leaving it clears
		/// the box and disables both, and DaysToStore then ignores the box because it reads the
		/// text only while this option is checked.
		/// </summary>
		private void _timeToStoreDaysRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_timeToStoreDaysRadioButton.Checked)
			{
				_timeToStoreDaysTextBox.Text = "7";
			}
			else
			{
				_timeToStoreDaysTextBox.Text = "";
			}
			_timeToStoreDaysTextBox.Enabled = _timeToStoreDaysRadioButton.Checked;
			_daysLabel.Enabled = _timeToStoreDaysRadioButton.Checked;
		}

		#endregion

		private void groupBoxSourceDetails_Enter(object sender, EventArgs e)
		{
		}

		private void SourceHeaderUI_Load(object sender, EventArgs e)
		{

		}

	}
}
