/*
 * Shows a borderless, always-on-top window, centred on screen and kept out of the taskbar, whose
 * only content is a background image. On load it picks the trial, demo or standard image according
 * to the license's installation mode, then sizes the window to that image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace VideoOs
{
    namespace Transact
    {
        namespace ClientAdmin
        {
            public class SplashForm : System.Windows.Forms.Form
            {
                private System.ComponentModel.IContainer components;
                protected override void Dispose(bool disposing)
                {
                    if (disposing)
                    {
                        if (components != null)
                        {
                            components.Dispose();
                        }
                    }
                    base.Dispose(disposing);
                }
                
                #region Windows Form Designer generated code

                /// <summary>
                /// SplashForm_Load replaces both the background image assigned here from resources
                /// and the fixed 450 by 220 size.
                /// </summary>
                private void InitializeComponent()
                {
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
                    this.SuspendLayout();
                    // 
                    // SplashForm
                    // 
                    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                    this.BackColor = System.Drawing.SystemColors.Window;
                    this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
                    this.ClientSize = new System.Drawing.Size(450, 220);
                    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    this.Name = "SplashForm";
                    this.ShowInTaskbar = false;
                    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    this.Text = "SplashForm";
                    this.TopMost = true;
                    this.Load += new System.EventHandler(this.SplashForm_Load);
                    this.ResumeLayout(false);

                }
                #endregion

                public SplashForm()
                {
                    //
                    // Required for Windows Form Designer support
                    //	
                    InitializeComponent();
                }



                private void SplashForm_Load(object sender, System.EventArgs e)
                {
                    // Any mode other than TRIAL and DEMO falls to the standard image.
                    switch (VideoOS.Transact.Util.TransactGlobals.GetInstallationMode(VideoOS.Transact.Util.TransactGlobals.TransactLicense))
                    {
                        case VideoOS.Transact.Util.InstallationMode.TRIAL:
                            BackgroundImage = VideoOS.Transact.Version.VersionConstants.SplashImageTrial;
                            break;
                        case VideoOS.Transact.Util.InstallationMode.DEMO:
                            BackgroundImage = VideoOS.Transact.Version.VersionConstants.SplashImageDemo;
                            break;
                        default:
                            BackgroundImage = VideoOS.Transact.Version.VersionConstants.SplashImage;
                            break;
                    }
                    // The window takes the image's size, so a font-scaled window does not tile it.
                    ClientSize = BackgroundImage.Size;
                }



            }
        }
    }
}
