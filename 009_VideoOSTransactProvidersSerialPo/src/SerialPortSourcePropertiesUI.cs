/*
 * Edits a serial-port source's settings in a WinForms control. The constructor fills the parity,
 * handshake, port, data-bits and stop-bits lists with fixed choices and defaults, while the baud
 * choices come from the form's resources. ShowProperties turns each stored string property into a
 * selection, falling back to a default when the value is missing or matches no item.
 * RetrieveProperties writes the selections back as strings under the SerialPortConstants keys that
 * SerialPortDataReceiver reads. Enum choices are stored by name, and the COM port is stored as a
 * 1-based number while its list index is 0-based.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VideoOS.Transact.ClientAdmin;
using VideoOS.IO.SerialPort;

namespace VideoOS.Transact.Providers.SerialPort
{
    /// <summary>
    /// Summary description for SerialPortSourcePropertiesUI.
    /// </summary>
    public class SerialPortSourcePropertiesUI : SourcePropertiesUI
    {
		private System.Windows.Forms.GroupBox groupBoxProps;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboHandshake;
		private System.Windows.Forms.ComboBox _portComboBox;
		private System.Windows.Forms.ComboBox _bitsPerSecondComboBox;
        private System.Windows.Forms.ComboBox comboParity;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboStopBits;
        private System.Windows.Forms.ComboBox comboDataBits;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public SerialPortSourcePropertiesUI() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Fill all comboboxes with constant values
            comboParity.Items.Clear();
            // Items are the enum values themselves, so ToString gives the enum name;
            // RetrieveProperties stores that name and ShowProperties matches it again with
            // FindStringExact.
            comboParity.Items.Add(ParityType.none);
            comboParity.Items.Add(ParityType.even);
            comboParity.Items.Add(ParityType.mark);
            comboParity.Items.Add(ParityType.odd);
            comboParity.Items.Add(ParityType.space);
            comboParity.SelectedIndex = 0;

            comboHandshake.Items.Clear();
            comboHandshake.Items.Add(HandshakeType.none);
            comboHandshake.Items.Add(HandshakeType.rtschallengr);
            comboHandshake.Items.Add(HandshakeType.xonxoff);
            comboHandshake.Items.Add(HandshakeType.xtschallengr);
            comboHandshake.SelectedIndex = 0;

            // The item at index i holds "COM" + (i + 1), so index 2 is COM3; ShowProperties and
            // RetrieveProperties both rely on this offset of one.
            _portComboBox.Items.Clear();
            // We will allow project to set COM no. between 1st and 29th. 
            for (int i = 1; i < 30; i++)
            {
                string cb = "COM" + i.ToString();
                _portComboBox.Items.Add(cb);
            }
            _portComboBox.SelectedIndex = 0;

            // Items are boxed ints from 5 to 8, so they must be matched by value through
            // SelectedItem rather than by text.
            comboDataBits.Items.Clear();
            for (int i = 5; i <= 8; i++)
            {
                comboDataBits.Items.Add(i);
            }
            // Index 3 is the value 8, the default.
            comboDataBits.SelectedIndex = 3;

            comboStopBits.Items.Clear();
            // None at index 0 is the default, and it is also what ShowProperties falls back to.
            comboStopBits.Items.Add(StopBitsType.None);
            comboStopBits.Items.Add(StopBitsType.One);
            comboStopBits.Items.Add(StopBitsType.Two);
            comboStopBits.SelectedIndex = 0;

            // If no resource item reads exactly "9600", FindStringExact returns -1 and the list is
            // left with no selection.
            _bitsPerSecondComboBox.SelectedIndex = _bitsPerSecondComboBox.FindStringExact("9600"); // Set default bits per second
		}

		/// <summary>
		/// Clean up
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
		/// Designer support function. Do not modify
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialPortSourcePropertiesUI));
            this.groupBoxProps = new System.Windows.Forms.GroupBox();
            this.comboParity = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this._bitsPerSecondComboBox = new System.Windows.Forms.ComboBox();
            this._portComboBox = new System.Windows.Forms.ComboBox();
            this.comboHandshake = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboDataBits = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboStopBits = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBoxProps.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxProps
            // 
            this.groupBoxProps.Controls.Add(this.comboStopBits);
            this.groupBoxProps.Controls.Add(this.label6);
            this.groupBoxProps.Controls.Add(this.comboDataBits);
            this.groupBoxProps.Controls.Add(this.label5);
            this.groupBoxProps.Controls.Add(this.comboParity);
            this.groupBoxProps.Controls.Add(this.label4);
            this.groupBoxProps.Controls.Add(this._bitsPerSecondComboBox);
            this.groupBoxProps.Controls.Add(this._portComboBox);
            this.groupBoxProps.Controls.Add(this.comboHandshake);
            this.groupBoxProps.Controls.Add(this.label3);
            this.groupBoxProps.Controls.Add(this.label2);
            this.groupBoxProps.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBoxProps, "groupBoxProps");
            this.groupBoxProps.Name = "groupBoxProps";
            this.groupBoxProps.TabStop = false;
            // 
            // comboParity
            // 
            this.comboParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboParity, "comboParity");
            this.comboParity.Name = "comboParity";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _bitsPerSecondComboBox
            // 
            this._bitsPerSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._bitsPerSecondComboBox, "_bitsPerSecondComboBox");
            this._bitsPerSecondComboBox.Items.AddRange(new object[] {
            resources.GetString("_bitsPerSecondComboBox.Items"),
            resources.GetString("_bitsPerSecondComboBox.Items1"),
            resources.GetString("_bitsPerSecondComboBox.Items2"),
            resources.GetString("_bitsPerSecondComboBox.Items3"),
            resources.GetString("_bitsPerSecondComboBox.Items4"),
            resources.GetString("_bitsPerSecondComboBox.Items5"),
            resources.GetString("_bitsPerSecondComboBox.Items6"),
            resources.GetString("_bitsPerSecondComboBox.Items7"),
            resources.GetString("_bitsPerSecondComboBox.Items8"),
            resources.GetString("_bitsPerSecondComboBox.Items9"),
            resources.GetString("_bitsPerSecondComboBox.Items10"),
            resources.GetString("_bitsPerSecondComboBox.Items11"),
            resources.GetString("_bitsPerSecondComboBox.Items12")});
            this._bitsPerSecondComboBox.Name = "_bitsPerSecondComboBox";
            // 
            // _portComboBox
            // 
            this._portComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._portComboBox, "_portComboBox");
            this._portComboBox.Name = "_portComboBox";
            // 
            // comboHandshake
            // 
            this.comboHandshake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboHandshake, "comboHandshake");
            this.comboHandshake.Name = "comboHandshake";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboDataBits
            // 
            this.comboDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboDataBits, "comboDataBits");
            this.comboDataBits.Name = "comboDataBits";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboStopBits
            // 
            this.comboStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboStopBits, "comboStopBits");
            this.comboStopBits.Name = "comboStopBits";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // SerialPortSourcePropertiesUI
            // 
            this.Controls.Add(this.groupBoxProps);
            this.Name = "SerialPortSourcePropertiesUI";
            resources.ApplyResources(this, "$this");
            this.groupBoxProps.ResumeLayout(false);
            this.groupBoxProps.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

	    /// <summary>
		/// Selects a specific handshake type in the handshake combobox
		/// </summary>
		/// <param name="hsname">Handshake</param>
		private void SelectHandshake(string hsname)
		{
			// set handshake in comobox
			int index = 0;
			// Compares each item's enum name with hsname, ignoring case; for example "XONXOFF"
			// selects xonxoff at index 2. An empty or unmatched name leaves index 0, which is
			// none.
			int count = comboHandshake.Items.Count;
			try
			{
				for (int i=0; i < count; i++)
				{
					string str = comboHandshake.Items[i].ToString();
					if (string.Compare(str, hsname, true) == 0)
					{
						index = i;
						break;
					}
				}
			}
			catch(Exception)
			{
				index = 0;
			}
			comboHandshake.SelectedIndex = index;
		}

        protected override void ShowProperties()
        {
            if (base.Properties != null)
            {
                try
                {
                   // COM1 is selected first, so a missing, non-numeric or out-of-range stored port
                   // keeps COM1 when the parse or the index assignment throws.
                   _portComboBox.SelectedIndex = 0;
                    string portno = base.Properties[SerialPortConstants.SERIALPORT_KEY];
                    try
                    {
                        // For example, a stored "3" gives index 2, which is COM3.
                        _portComboBox.SelectedIndex = int.Parse(portno) - 1;
                    }
                    catch
                    {
                        // Ignore
                    }

                    // The baud default is applied first and replaced only when the stored text
                    // exactly matches one of the items.
                    _bitsPerSecondComboBox.SelectedIndex = _bitsPerSecondComboBox.FindStringExact("9600"); // Set default bits per second

                    string baud = base.Properties[SerialPortConstants.BAUDRATE_KEY];
                    try
                    {
                        int iresult = _bitsPerSecondComboBox.FindStringExact(baud);
                        if (iresult != -1)
                        {
                            _bitsPerSecondComboBox.SelectedIndex = iresult;
                        }
                    }
                    catch
                    {
                        // Ignore
                    }

                    string handshake = base.Properties[SerialPortConstants.HANDSHAKE_KEY];
                    // A missing value becomes empty, which matches no item, so the handshake list
                    // falls back to none.
                    if (handshake == null) handshake = String.Empty;
                    SelectHandshake(handshake);

                    string parity = base.Properties[SerialPortConstants.PARITY_KEY];
                    try
                    {
                        // An unmatched name sets the index to -1, which is then reset to 0 (none).
                        comboParity.SelectedIndex = comboParity.FindStringExact(parity);
                        if (comboParity.SelectedIndex == -1)
                        {
                            comboParity.SelectedIndex = 0;
                        }
                    }
                    catch
                    {
                        comboParity.SelectedIndex = comboParity.FindStringExact("none");
                    }

                    string databits = base.Properties[SerialPortConstants.DATABITS_KEY];
                    try
                    {
                        // The stored text is converted to an int, so it can equal one of the boxed
                        // int items; for example "7" selects 7. A value that is not in the list
                        // leaves SelectedItem null, which falls back to 8, and non-numeric text
                        // throws and falls back to 8 in the catch.
                        comboDataBits.SelectedItem = Convert.ToInt32(databits);
                        if (comboDataBits.SelectedItem == null)
                        {
                            comboDataBits.SelectedItem = 8;
                        }
                    }
                    catch
                    {
                        comboDataBits.SelectedItem = 8;
                    }


                    string stopbits = base.Properties[SerialPortConstants.STOPBITS_KEY];
                    try
                    {
                        // Stop bits follow the same rule as parity: an unmatched name falls back
                        // to index 0, None.
                        comboStopBits.SelectedIndex = comboStopBits.FindStringExact(stopbits);
                        if (comboStopBits.SelectedIndex == -1)
                        {
                            comboStopBits.SelectedIndex = 0;
                        }
                    }
                    catch
                    {
                        comboStopBits.SelectedIndex = 0;
                    }
                   
                }
                catch (Exception ex)
                {
                    // Any failure not caught by a field's own handler is shown to the user, and
                    // the remaining fields keep whatever was set so far.
                    System.Windows.Forms.MessageBox.Show(this, ex.Message);
                }
            }
        }

        protected override void RetrieveProperties()
        {
            try
            {
                // Unboxing the handshake comes before any assignment, so when no handshake is
                // selected the exception skips all six writes and no property changes.
                HandshakeType selectedHandshake = (HandshakeType)comboHandshake.SelectedItem;
                string handshake = selectedHandshake.ToString();

                // A selected index is turned back into a port number, so index 2 is stored as "3".
                base.Properties[SerialPortConstants.SERIALPORT_KEY] = (_portComboBox.SelectedIndex + 1).ToString();
                // The baud items are strings, so the selected text is stored as it is; with no
                // selection this stores null.
                base.Properties[SerialPortConstants.BAUDRATE_KEY] = _bitsPerSecondComboBox.SelectedItem as string;
                base.Properties[SerialPortConstants.HANDSHAKE_KEY] = handshake;
                // Parity and stop bits are stored as enum names, and data bits as digits such as
                // "8".
                base.Properties[SerialPortConstants.PARITY_KEY] = comboParity.SelectedItem.ToString();
                base.Properties[SerialPortConstants.DATABITS_KEY] = comboDataBits.SelectedItem.ToString();
                base.Properties[SerialPortConstants.STOPBITS_KEY] = comboStopBits.SelectedItem.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message);
            }
        }

        protected override bool ValidateData()
        {
            try
            {
                // Only the handshake is checked; the other lists are drop-down lists that start
                // with a default selection.
                object handshake = comboHandshake.SelectedItem;
                HandshakeType hst = HandshakeType.none;
                try
                {
                    // Unboxing throws when nothing is selected, which shows the message, moves
                    // focus to the list and rejects the data.
                    hst = ((HandshakeType)handshake);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(this, "Handsake must be chosen from the list");
                    comboHandshake.Focus();
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any other failure also rejects the data.
                System.Windows.Forms.MessageBox.Show(this, "Error while validating prot data:\n" + ex.Message);
                return false;
            }
            return true;
        }


        private void txtPortNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            base.EnsureNumeric(e);
        }

        private void txtBaud_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            base.EnsureNumeric(e);
        }
    }
}
