namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using System.IO;
  using System.Windows.Forms;
  using System.Xml;
  using System.Xml.Schema;
  using VideoOS.Transact.ClientAdmin;

  /// <summary>
  /// Configuration editor of the Generic XML provider: the port of its web services and the XSD
  /// that the XML sent to its sources must satisfy (empty: no check).
  /// </summary>
  public class GenericXmlConfigEditor : ConfiguationEditorUI
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.NumericUpDown _portNumericUpDown;
    private System.Windows.Forms.TextBox txtXsd;

    /// <summary>
    /// Creates the editor
    /// </summary>
    public GenericXmlConfigEditor()
    {
      InitializeComponent();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this._portNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.txtXsd = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).BeginInit();
      this.SuspendLayout();
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(8, 10);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(29, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Port:";
      //
      // _portNumericUpDown
      //
      this._portNumericUpDown.Location = new System.Drawing.Point(120, 8);
      this._portNumericUpDown.Maximum = new decimal(65535);
      this._portNumericUpDown.Minimum = new decimal(1024);
      this._portNumericUpDown.Name = "_portNumericUpDown";
      this._portNumericUpDown.Size = new System.Drawing.Size(85, 20);
      this._portNumericUpDown.TabIndex = 1;
      this._portNumericUpDown.Value = new decimal(int.Parse(GenericXmlProvider.DefaultPortNumber));
      //
      // label2
      //
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(8, 36);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(105, 13);
      this.label2.TabIndex = 2;
      this.label2.Text = "XSD (empty: none):";
      //
      // txtXsd
      //
      this.txtXsd.AcceptsReturn = true;
      this.txtXsd.Location = new System.Drawing.Point(120, 34);
      this.txtXsd.Multiline = true;
      this.txtXsd.Name = "txtXsd";
      this.txtXsd.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.txtXsd.Size = new System.Drawing.Size(400, 160);
      this.txtXsd.TabIndex = 3;
      this.txtXsd.WordWrap = false;
      //
      // GenericXmlConfigEditor
      //
      this.Controls.Add(this.txtXsd);
      this.Controls.Add(this.label2);
      this.Controls.Add(this._portNumericUpDown);
      this.Controls.Add(this.label1);
      this.Name = "GenericXmlConfigEditor";
      this.Size = new System.Drawing.Size(528, 202);
      ((System.ComponentModel.ISupportInitialize)(this._portNumericUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// Shows the port and XSD of the configuration.
    /// </summary>
    protected override void ShowProperties()
    {
      string port = Properties[Constants.PortNumberKey];
      int portNumber;
      if (int.TryParse(port, out portNumber) && portNumber >= _portNumericUpDown.Minimum && portNumber <= _portNumericUpDown.Maximum)
        _portNumericUpDown.Value = portNumber;
      txtXsd.Text = Properties[Constants.XsdNumberKey] ?? string.Empty;
    }

    /// <summary>
    /// Puts the port and XSD into the configuration's properties.
    /// </summary>
    protected override void RetrieveProperties()
    {
      Properties[Constants.PortNumberKey] = _portNumericUpDown.Value.ToString();
      Properties[Constants.XsdNumberKey] = txtXsd.Text.Trim();
    }

    /// <summary>
    /// The XSD, when given, must be a valid XML schema.
    /// </summary>
    protected override bool ValidateData()
    {
      string xsd = txtXsd.Text.Trim();
      if (xsd == string.Empty)
        return true;

      try
      {
        XmlSchemaSet schemas = new XmlSchemaSet();
        schemas.Add(null, XmlReader.Create(new StringReader(xsd)));
        schemas.Compile();
      }
      catch (Exception e)
      {
        MessageBox.Show(this, Resources.InvalidXsdMessage + Environment.NewLine + e.Message, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        txtXsd.Focus();
        return false;
      }

      return true;
    }
  }
}
