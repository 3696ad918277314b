/*
 * Abonent edit form for the ЕГРН type built on CSCPSOSForm. It hides the inherited edit button and
 * resizes the abonent list.
 */
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins;
using Courier.NET.updates;

namespace CourierPluginNalogPFR.standard_plugins {
    public class EGRNEditForm : CSCPSOSForm {

        //обязательное объявление
        private System.ComponentModel.IContainer components = null;

        public EGRNEditForm() {
            // While plugins are still loading, the constructor returns before InitializeComponent,
            // so the inherited controls keep their base layout.
            if(GenericPluginsManager.pluginsLoadingInProgress) return;
            this.InitializeComponent(); /*ОБЯЗАТЕЛЬНОЕ ОБЪВЛЕНИЕ, КОТОРОЕ ДОЛЖНО БЫТЬ ИМЕННО ТУТ!*/
        }

        public override string AbnType {
            get { return "ЕГРН"; }
            // The getter ignores any value that is set and always returns ЕГРН. The setter only
            // updates the base value.
            set { base.AbnType = value; }
        }

        protected override void Dispose(bool disposing) {
            //обязательно добавить это
            if(disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() //ОБЯЗАТЕЛЬНОЕ ОБЪЯВЛЕНИЕ, ВИДИМОСТЬ ЛЮБАЯ, НАПРИМЕР, PRIVATE, НО НАЗВАНИЕ НЕ МЕНЯЕТСЯ
        {
            this.tabPageMain.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.certs.SuspendLayout();
            this.tabPageUsers.SuspendLayout();
            this.tabPageSubAbonents.SuspendLayout();
            this.panelSubAbn.SuspendLayout();
            this.SuspendLayout();
            // 
            // editCscpButton
            // 
            this.editCscpButton.Visible = false;
            // 
            // abonentsListView
            // 
            this.abonentsListView.Size = new System.Drawing.Size(481, 228);
            // 
            // EGRNEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 399);
            this.Name = "EGRNEditForm";
            this.Text = "EGRNEditForm";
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

        #endregion
    }
}
