namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using System.Windows.Forms;
  using VideoOS.Transact.ClientAdmin;

  /// <summary>
  /// Properties panel of a Generic XML source. The source has no properties of its own (its port and
  /// XSD are in its configuration); the panel shows the source id that callers of the web service
  /// send with each XML.
  /// </summary>
  public class GenericXmlSourcePropertiesUI : SourcePropertiesUI
  {
    private System.Windows.Forms.GroupBox groupBoxProps;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox txtSourceId;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Creates the panel
    /// </summary>
    public GenericXmlSourcePropertiesUI()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBoxProps = new System.Windows.Forms.GroupBox();
      this.txtSourceId = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBoxProps.SuspendLayout();
      this.SuspendLayout();
      //
      // groupBoxProps
      //
      this.groupBoxProps.Controls.Add(this.txtSourceId);
      this.groupBoxProps.Controls.Add(this.label1);
      this.groupBoxProps.Dock = System.Windows.Forms.DockStyle.Top;
      this.groupBoxProps.Location = new System.Drawing.Point(0, 0);
      this.groupBoxProps.Name = "groupBoxProps";
      this.groupBoxProps.Size = new System.Drawing.Size(544, 56);
      this.groupBoxProps.TabIndex = 0;
      this.groupBoxProps.TabStop = false;
      this.groupBoxProps.Text = "Generic XML Properties";
      //
      // txtSourceId
      //
      this.txtSourceId.Location = new System.Drawing.Point(128, 22);
      this.txtSourceId.Name = "txtSourceId";
      this.txtSourceId.ReadOnly = true;
      this.txtSourceId.Size = new System.Drawing.Size(260, 20);
      this.txtSourceId.TabIndex = 1;
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(16, 24);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(54, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Source id:";
      //
      // GenericXmlSourcePropertiesUI
      //
      this.Controls.Add(this.groupBoxProps);
      this.Name = "GenericXmlSourcePropertiesUI";
      this.Size = new System.Drawing.Size(544, 58);
      this.groupBoxProps.ResumeLayout(false);
      this.groupBoxProps.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// The source id is set after the panel loads, in the edit form's own Load: it is shown once that is done.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      BeginInvoke(new MethodInvoker(ShowProperties));
    }

    /// <summary>
    /// Shows the source id (empty for a source not created yet).
    /// </summary>
    protected override void ShowProperties()
    {
      txtSourceId.Text = (SourceID == Guid.Empty) ? string.Empty : SourceID.ToString();
    }

    /// <summary>
    /// The source has no properties to retrieve.
    /// </summary>
    protected override void RetrieveProperties()
    {
    }

    /// <summary>
    /// Nothing to validate.
    /// </summary>
    protected override bool ValidateData()
    {
      return true;
    }
  }
}
