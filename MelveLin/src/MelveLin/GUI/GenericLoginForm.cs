/*
 * Login dialog built on the shared database login form that sets an optional caption, loads a key
 * image and a fallback gradient background, and closes the startup splash on load. Image and
 * splash failures are swallowed.
 */
using System;
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.GUI;

namespace MelveLin.GUI
{
  public class GenericLoginForm : Courier.NET.DBLoginForm
  {
    private System.ComponentModel.IContainer components;
    public GenericLoginForm(string caption)
    {
      InitializeComponent();
      Text = caption;
      init();
    }

    public GenericLoginForm()
    {
      InitializeComponent();
      init();
    }

    /// <summary>
    /// A failure loading the key image skips the background fallback as well, because both are in
    /// the same try block.
    /// </summary>
    private void init()
    {
      try
      {
        KeyImgBox.Load("images/64x64/agt_web.png");
        if (BackgroundImage == null) {
          BackgroundImage = Courier.NET.GUI.IconsCache.loadBitmapNoLock(@"images/graygradient_v.png");
        }
      }
      catch (Exception) {}
    }

    protected override void  OnLoad(EventArgs e)
    {
      try
      {
        GenericArmGUI.splash.closeSplash();
      }
      catch {}
    }

    protected override void saveToSettings()
    {
    }

    private void GenericLoginForm_Shown(object sender, EventArgs e)
    {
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
            ((System.ComponentModel.ISupportInitialize)(this.KeyImgBox)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PwdBox
            // 
            this.PwdBox.BackColor = System.Drawing.Color.White;
            // 
            // OKBtn
            // 
            this.OKBtn.Location = new System.Drawing.Point(136, 8);
            this.OKBtn.UseCompatibleTextRendering = true;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(217, 8);
            this.CancelBtn.UseCompatibleTextRendering = true;
            // 
            // chooseConnBtn
            // 
            this.chooseConnBtn.UseCompatibleTextRendering = true;
            this.chooseConnBtn.Visible = false;
            // 
            // connLabel
            // 
            this.connLabel.ForeColor = System.Drawing.Color.White;
            this.connLabel.Visible = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.Size = new System.Drawing.Size(304, 43);
            // 
            // GenericLoginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 136);
            this.Name = "GenericLoginForm";
            this.Text = "GenericLoginForm";
            this.Shown += new System.EventHandler(this.GenericLoginForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.KeyImgBox)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

    }
  }
}
