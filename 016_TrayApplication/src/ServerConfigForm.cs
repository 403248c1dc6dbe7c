/*
 * Edits the web-service connection settings held in TransactGlobals and applies them by restarting
 * the Windows service. Each activation copies the globals into the controls. OK stops the service,
 * writes the control values to the globals and the plugin configuration, then starts the service
 * again. If it starts, UpdateMasters connects through DataModel and sends the new connection data
 * to every master; if not, the globals are restored and the service is restarted with them.
 * Message text comes through the TrayApplication passed to the constructor.
 */
using System;
using System.Windows.Forms;

using VideoOS.Transact.Webservice;
using VideoOS.Transact.Util;
using VideoOS.Transact.AdminClientsUtil;
using System.ServiceModel;

namespace TrayApplication
{
    public partial class ServerConfigForm : Form
    {
        /// <summary>
        /// Used only for its ResourceManager, which supplies the localized error text in
        /// UpdateMasters.
        /// </summary>
        private TrayApplication _trayApplication;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _serviceNameTextBox;
        private System.Windows.Forms.TextBox _adminServiceNameTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _hostTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Both port controls are limited by InitializeComponent to 1024 through 65535, so any port
        /// saved from this form lies in that range.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _portNumericUpDown;
        private System.Windows.Forms.ComboBox _protocolComboBox;
        private System.Windows.Forms.TextBox _outsideHostTextBox;
        private System.Windows.Forms.NumericUpDown _outsidePortNumericUpDown;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;

        public ServerConfigForm(TrayApplication trayApplication)
        {
            InitializeComponent();
            _trayApplication = trayApplication;
            this.Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is held while stopping, saving and restarting, and is released
                // before Close.
                using (new WaitCursor())
                {
                    // The service is stopped before anything changes; if it does not stop,
                    // StopService has already shown a message and the settings stay as they were.
                    if (ApplicationMain.StopService())
                    {
                        // Save old values in case we have to revert
                        String serviceName = TransactGlobals.TransactSOAPServiceName;
                        // Snapshot of all seven globals, used only if the service fails to start
                        // with the new values.
                        String adminServiceName = TransactGlobals.TransactSOAPAdminServiceName;
                        String soapHost = TransactGlobals.TransactSOAPServiceHost;
                        String port = TransactGlobals.TransactSOAPServicePort;
                        String protocol = TransactGlobals.WebserviceProtocol;
                        String soapOutsideHost = TransactGlobals.TransactSOAPServiceOutsideHost;
                        String soapOutsidePort = TransactGlobals.TransactSOAPServiceOutsidePort;

                        // Assign new values
                        TransactGlobals.TransactSOAPServiceName = _serviceNameTextBox.Text;
                        TransactGlobals.TransactSOAPAdminServiceName = _adminServiceNameTextBox.Text;
                        TransactGlobals.TransactSOAPServiceHost = _hostTextBox.Text;
                        // The decimal from the port control becomes a plain integer string, e.g.
                        // 8443 becomes "8443".
                        TransactGlobals.TransactSOAPServicePort = Convert.ToString(_portNumericUpDown.Value);
                        // The combo box is a drop-down list, so the selected item is one of its
                        // two resource strings, or null when nothing is selected.
                        TransactGlobals.WebserviceProtocol = (String)_protocolComboBox.SelectedItem;
                        TransactGlobals.TransactSOAPServiceOutsideHost = _outsideHostTextBox.Text;
                        TransactGlobals.TransactSOAPServiceOutsidePort = Convert.ToString(_outsidePortNumericUpDown.Value);
                        
                        // Update configuration files
                        PluginConfigurationXML.UpdateSOAPData(TransactGlobals.TransactId, _serviceNameTextBox.Text, _hostTextBox.Text, Convert.ToString(_portNumericUpDown.Value), (String)_protocolComboBox.SelectedItem, _outsideHostTextBox.Text, Convert.ToString(_outsidePortNumericUpDown.Value));
                        // Kept in step with the globals if the new settings are rolled back below.

                        // StartService shows its own message, including any program found on the
                        // port, before it returns false.
                        if (ApplicationMain.StartService())
                        {
                            // Update Masters with new config
                            UpdateMasters();
                        }
                        else
                        {
                            // Old values
                            TransactGlobals.TransactSOAPServiceName = serviceName;
                            // The same seven fields saved above are restored, so the retry runs
                            // with the previous settings.
                            TransactGlobals.TransactSOAPAdminServiceName = adminServiceName;
                            TransactGlobals.TransactSOAPServiceHost = soapHost;
                            TransactGlobals.TransactSOAPServicePort = port;
                            TransactGlobals.WebserviceProtocol = protocol;
                            TransactGlobals.TransactSOAPServiceOutsideHost = soapOutsideHost;
                            TransactGlobals.TransactSOAPServiceOutsidePort = soapOutsidePort;
                            PluginConfigurationXML.UpdateSOAPData(TransactGlobals.TransactId, serviceName, soapHost, port, protocol, soapOutsideHost, soapOutsidePort);
                            //Start Transact with old values
                            ApplicationMain.StartService();
                        }
                    }
                }
                // Close is skipped when anything above throws, because the exception is caught
                // outside it and the form stays open.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }

        }
        private void _cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void ServerConfigForm_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, so coming back to the form discards unsaved edits and
            // reloads the current globals.
            _serviceNameTextBox.Text = TransactGlobals.TransactSOAPServiceName;
            _adminServiceNameTextBox.Text = TransactGlobals.TransactSOAPAdminServiceName;
            _hostTextBox.Text = TransactGlobals.TransactSOAPServiceHost;
            // Convert.ToInt32 throws on a non-numeric stored port, and NumericUpDown throws for a
            // value outside 1024 through 65535.
            _portNumericUpDown.Value = Convert.ToInt32(TransactGlobals.TransactSOAPServicePort);
            _protocolComboBox.SelectedItem = TransactGlobals.WebserviceProtocol;
            _outsideHostTextBox.Text = TransactGlobals.TransactSOAPServiceOutsideHost;
            _outsidePortNumericUpDown.Value = Convert.ToInt32(TransactGlobals.TransactSOAPServiceOutsidePort);
        }

        private void UpdateMasters()
        {
            // A new DataModel is created and connected for each push, and nothing is kept between
            // calls.
            DataModel dataModel = new DataModel();
            dataModel.Connect();

            // Built from the control values, which the OK handler has just copied into the
            // globals, so both hold the same settings.
            WSTransactConnectionData connectionData = new WSTransactConnectionData();
            connectionData.Id = TransactGlobals.TransactId;
            connectionData.ServiceName = _serviceNameTextBox.Text;
            connectionData.Host = _hostTextBox.Text;
            connectionData.Port = Convert.ToString(_portNumericUpDown.Value);
            connectionData.Protocol = (String)_protocolComboBox.SelectedItem;
            connectionData.OutsideHost = _outsideHostTextBox.Text;
            connectionData.OutsidePort = Convert.ToString(_outsidePortNumericUpDown.Value);

            // A null result means there are no masters; the loop is skipped and success stays
            // true.
            WSTransactConnectionData[] masters = dataModel.GetMasters();
            String hostName = "";
            bool success = true;
            if (masters != null)
            {
                foreach (WSTransactConnectionData master in masters)
                {
                    TransactAdminWebServiceClient masterTransactAdminWebServiceClient = null;
                    try
                    {
                        // Copies the master's seven fields into a new object for
                        // GetMasterWebServiceClient, which also sets hostName.
                        WSTransactConnectionData masterConnectionData = new WSTransactConnectionData();
                        masterConnectionData.Id = master.Id;
                        masterConnectionData.ServiceName = master.ServiceName;
                        masterConnectionData.Host = master.Host;
                        masterConnectionData.Port = master.Port;
                        masterConnectionData.Protocol = master.Protocol;
                        masterConnectionData.OutsideHost = master.OutsideHost;
                        masterConnectionData.OutsidePort = master.OutsidePort;

                        masterTransactAdminWebServiceClient = dataModel.GetMasterWebServiceClient(masterConnectionData, out hostName);

                        success = masterTransactAdminWebServiceClient.SetConnectionData("", connectionData) && success;

                        // The client is closed right after the call, so each master gets its own
                        // short-lived connection.
                        masterTransactAdminWebServiceClient.Close();
                    }
                    catch
                    {
                        // A failure to create the client or to make the call sets success to
                        // false, and the loop goes on to the next master.
                        success = false;
                        if (masterTransactAdminWebServiceClient != null)
                        {
                            masterTransactAdminWebServiceClient.Abort();
                        }
                    }
                }
            }

            if (!success)
            {
                // NotifyMasterShort has one {0} slot, filled with hostName as last set by
                // GetMasterWebServiceClient.
                String msg = String.Format(_trayApplication.ResourceManager.GetString("NotifyMasterShort"), hostName);
                MessageBox.Show(this, msg, _trayApplication.ResourceManager.GetString("CommunicationError"));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ServerConfigForm));
            this.label1 = new System.Windows.Forms.Label();
            this._serviceNameTextBox = new System.Windows.Forms.TextBox();
            this._adminServiceNameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._hostTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this._portNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._protocolComboBox = new System.Windows.Forms.ComboBox();
            this._outsideHostTextBox = new System.Windows.Forms.TextBox();
            this._outsidePortNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._outsidePortNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _serviceNameTextBox
            // 
            resourceManager.ApplyResources(this._serviceNameTextBox, "_serviceNameTextBox");
            this._serviceNameTextBox.Name = "_serviceNameTextBox";
            // 
            // _adminServiceNameTextBox
            // 
            resourceManager.ApplyResources(this._adminServiceNameTextBox, "_adminServiceNameTextBox");
            this._adminServiceNameTextBox.Name = "_adminServiceNameTextBox";
            // 
            // label2
            // 
            resourceManager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _hostTextBox
            // 
            resourceManager.ApplyResources(this._hostTextBox, "_hostTextBox");
            this._hostTextBox.Name = "_hostTextBox";
            // 
            // label3
            // 
            resourceManager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resourceManager.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resourceManager.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resourceManager.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resourceManager.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // _portNumericUpDown
            // 
            resourceManager.ApplyResources(this._portNumericUpDown, "_portNumericUpDown");
            this._portNumericUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this._portNumericUpDown.Minimum = new decimal(new int[] { 1024, 0, 0, 0 });
            this._portNumericUpDown.Name = "_portNumericUpDown";
            this._portNumericUpDown.Value = new decimal(new int[] { 1024, 0, 0, 0 });
            // 
            // _protocolComboBox
            // 
            this._protocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._protocolComboBox.FormattingEnabled = true;
            this._protocolComboBox.Items.AddRange(new object[] {
                resourceManager.GetString("_protocolComboBox.Items"),
                resourceManager.GetString("_protocolComboBox.Items1")});
            resourceManager.ApplyResources(this._protocolComboBox, "_protocolComboBox");
            this._protocolComboBox.Name = "_protocolComboBox";
            // 
            // _outsideHostTextBox
            // 
            resourceManager.ApplyResources(this._outsideHostTextBox, "_outsideHostTextBox");
            this._outsideHostTextBox.Name = "_outsideHostTextBox";
            // 
            // _outsidePortNumericUpDown
            // 
            resourceManager.ApplyResources(this._outsidePortNumericUpDown, "_outsidePortNumericUpDown");
            this._outsidePortNumericUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this._outsidePortNumericUpDown.Minimum = new decimal(new int[] { 1024, 0, 0, 0 });
            this._outsidePortNumericUpDown.Name = "_outsidePortNumericUpDown";
            this._outsidePortNumericUpDown.Value = new decimal(new int[] { 1024, 0, 0, 0 });
            // 
            // _cancelButton
            // 
            resourceManager.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _okButton
            // 
            resourceManager.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // ServerConfigForm
            // 
            resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._outsidePortNumericUpDown);
            this.Controls.Add(this._outsideHostTextBox);
            this.Controls.Add(this._protocolComboBox);
            this.Controls.Add(this._portNumericUpDown);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._hostTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._adminServiceNameTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._serviceNameTextBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ServerConfigForm";
            this.Activated += new System.EventHandler(this.ServerConfigForm_Activated);
            ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._outsidePortNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
