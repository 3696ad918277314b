/*
 * Edit form for a "Росстат" abonent built on the shared abonent edit form. It hides the type
 * selector and the identifier fields, limits the code to the ТОГС pattern, and copies the code
 * into the hidden identifier on every keystroke, so the stored identifier always equals the code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using System.Text.RegularExpressions;
using MelveLin.engine;

namespace CourierPluginNalogPFR
{
    public class RosstatEditForm : Courier.NET.EditAbonentForm
    {
        /// <summary>
        /// Two digits, optionally followed by a hyphen and two more: "45" or "45-12". MaxLength 5
        /// fits the longer form.
        /// </summary>
        protected Regex RSCodePattern = new Regex(@"^\d\d(|-\d\d)$");
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// The base constructor still runs during plugin loading; only this form's changes to the
        /// inherited controls are skipped.
        /// </summary>
        public RosstatEditForm()
        {
            // While plugins are loading, none of the setup below is applied.
            if (GenericPluginsManager.pluginsLoadingInProgress)
                return;
            InitializeComponent();
        }

        public override string AbnType
        {
          get
          {
            // The getter always returns this fixed type. A value that is set still reaches the
            // base.
            return "Росстат";
          }
          set
          {
            base.AbnType = value;
          }
        }        

        private void codeTextBox_TextChanged(object sender, EventArgs e)
        {            
            // The handler is attached only in InitializeComponent, so a form created while plugins
            // load does not mirror the code.
            identifierTextBox.Text = codeTextBox.Text;            
        }

        protected override bool checkAbnCode(string val)
        {
            // Example: "45-12" matches, but "4512" and "45-1" fail because the group must be empty
            // or a hyphen plus exactly two digits; a null val makes Regex throw
            // ArgumentNullException.
            return RSCodePattern.IsMatch(val);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Changes only controls created by the base form; each inherited container's layout is
        /// suspended first and resumed at the end, so all changes are laid out once.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPageMain.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.certs.SuspendLayout();
            this.tabPageUsers.SuspendLayout();
            this.tabPageSubAbonents.SuspendLayout();
            this.panelSubAbn.SuspendLayout();
            this.SuspendLayout();
            // 
            // typeComboBox
            // 
            this.typeComboBox.Visible = false;
            // 
            // typeLabel
            // 
            this.typeLabel.Visible = false;
            // 
            // codeTextBox
            // 
            this.codeTextBox.MaxLength = 5;
            this.codeTextBox.TextChanged += new System.EventHandler(this.codeTextBox_TextChanged);
            // 
            // CodeLabel
            // 
            this.CodeLabel.Size = new System.Drawing.Size(60, 13);
            this.CodeLabel.Text = "Код ТОГС:";
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.Visible = false;
            // 
            // subjIdLabel
            // 
            this.subjIdLabel.Visible = false;
            // 
            // RosstatEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 399);
            this.Name = "RosstatEditForm";
            this.Text = "RosstatEditForm";
            this.tabPageMain.ResumeLayout(false);
            this.tabPageMain.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.certs.ResumeLayout(false);
            this.certs.PerformLayout();
            this.tabPageUsers.ResumeLayout(false);
            this.tabPageSubAbonents.ResumeLayout(false);
            this.panelSubAbn.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
