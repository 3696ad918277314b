/*
 * Edit form for abonents of type "ПФР", built on EditAbonentForm. While plugins are loading, the
 * constructor leaves the inherited controls as they are. Otherwise InitializeComponent recolours,
 * resizes and hides base-form controls and hooks the code field's TextChanged. On save,
 * validateForm copies the code into the hidden identifier field, runs the base checks, then
 * requires the code to match the pattern. While the user types, the same pattern turns the code
 * text red whenever it doesn't match.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.engine;

namespace Courier.NET
{
    [CourierAbnForm]
    public class PfrEditForm : EditAbonentForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Skipping InitializeComponent leaves controls unset while plugins load.
        /// </summary>
        public PfrEditForm()
        {
            //Не рисовать формы, пока загружаются плагины.
            if (GenericPluginsManager.pluginsLoadingInProgress) return;
            InitializeComponent();
        }

        /// <summary>
        /// Reading always gives "ПФР"; a value that is set is passed to the base but never read
        /// back here.
        /// </summary>
        public override string AbnType
        {
            get { return "ПФР"; }
            set { base.AbnType = value; }
        }

        protected override bool validateForm()
        {
            //идентификатор равен коду
            identifierTextBox.Text = codeTextBox.Text;
            // The copy above comes first so the base checks already see the identifier equal to
            // the code; the user can't fill that field, because InitializeComponent hides it.
            bool b= base.validateForm();
            if(!b)
                return false;
            
            string ret = "";
            string code = codeTextBox.Text;
            // Accepts 3 digits, dash, 3 digits, then optionally a dash with 2 to 5 digits; the
            // empty alternative makes that tail optional. "123-456" and "123-456-78901" pass (14
            // chars, the MaxLength), "123-456-7" fails.
            bool f = Regex.IsMatch(code,@"^\d{3}-\d{3}(-\d{2,5}|)$", RegexOptions.Singleline);
            if (!f) ret += "Ошибка в поле Код СФР\r\n";
            if (string.IsNullOrEmpty(ret)) return true;
            ((GenericArmGUI)Engine.getGUI()).showErrorMessage("Обнаружены следующие ошибки:\r\n" + ret);
            return false;
        }

        void codeTextBox_TextChanged(object sender, EventArgs e)
        {
            // Same pattern as validateForm; change both together or typing colour and save check
            // will disagree.
            bool f = Regex.IsMatch(codeTextBox.Text, @"^\d{3}-\d{3}(-\d{2,5}|)$", RegexOptions.Singleline);
            codeTextBox.ForeColor = f ? CustomColorPalette.MainForeColor : System.Drawing.Color.Red;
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
            this.tabPageMain.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.certs.SuspendLayout();
            this.tabPageUsers.SuspendLayout();
            this.tabPageSubAbonents.SuspendLayout();
            this.panelSubAbn.SuspendLayout();
            this.tabPageExtra.SuspendLayout();
            this.panelUsers.SuspendLayout();
            this.AdditionalTabControl.SuspendLayout();
            this.panelCerts.SuspendLayout();
            this.SuspendLayout();
            tabPageMain.ForeColor = System.Drawing.Color.Black;
            tabPageMain.Size = new System.Drawing.Size(544, 325);
            tabControl1.ForeColor = System.Drawing.Color.Black;
            tabControl1.Size = new System.Drawing.Size(552, 351);
            blockedCheckBox.ForeColor = System.Drawing.Color.Black;
            blockedCheckBox.Location = new System.Drawing.Point(83, 124);
            typeComboBox.ForeColor = System.Drawing.Color.Black;
            typeComboBox.Size = new System.Drawing.Size(198, 21);
            typeComboBox.Visible = false;
            typeLabel.ForeColor = System.Drawing.Color.Black;
            typeLabel.Visible = false;
            EmailLabel.ForeColor = System.Drawing.Color.Black;
            EmailLabel.Visible = false;
            emailTextBox.ForeColor = System.Drawing.Color.Black;
            emailTextBox.Visible = false;
            codeTextBox.ForeColor = System.Drawing.Color.Black;
            codeTextBox.MaxLength = 14;
            codeTextBox.Size = new System.Drawing.Size(199, 20);
            codeTextBox.TextChanged += codeTextBox_TextChanged;
            nameTextBox.ForeColor = System.Drawing.Color.Black;
            nameTextBox.Size = new System.Drawing.Size(369, 20);
            CodeLabel.ForeColor = System.Drawing.Color.Black;
            CodeLabel.Size = new System.Drawing.Size(71, 13);
            CodeLabel.Text = "Код участка:";
            AbnNameLabel.ForeColor = System.Drawing.Color.Black;
            okButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            okButton.UseCompatibleTextRendering = true;
            cancelButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            cancelButton.UseCompatibleTextRendering = true;
            panel1.BackColor = System.Drawing.Color.Black;
            panel1.ForeColor = System.Drawing.Color.Black;
            panel1.Location = new System.Drawing.Point(0, 351);
            panel1.Size = new System.Drawing.Size(552, 40);
            certs.ForeColor = System.Drawing.Color.Black;
            certs.Size = new System.Drawing.Size(501, 333);
            deleteCertButton.ForeColor = System.Drawing.Color.Black;
            addCertButton.ForeColor = System.Drawing.Color.Black;
            certListView.ForeColor = System.Drawing.Color.Black;
            certListView.Size = new System.Drawing.Size(501, 288);
            identifierTextBox.ForeColor = System.Drawing.Color.Black;
            identifierTextBox.Size = new System.Drawing.Size(198, 20);
            identifierTextBox.Visible = false;
            subjIdLabel.ForeColor = System.Drawing.Color.Black;
            subjIdLabel.Visible = false;
            addCertOtherBtn.ForeColor = System.Drawing.Color.Black;
            addCertMyBtn.ForeColor = System.Drawing.Color.Black;
            tabPageUsers.ForeColor = System.Drawing.Color.Black;
            tabPageUsers.Size = new System.Drawing.Size(487, 301);
            usersListView.ForeColor = System.Drawing.Color.Black;
            usersListView.Size = new System.Drawing.Size(481, 263);
            addOldUserButton.ForeColor = System.Drawing.Color.Black;
            addUserButton.ForeColor = System.Drawing.Color.Black;
            deleteUserButton.ForeColor = System.Drawing.Color.Black;
            editUserButton.ForeColor = System.Drawing.Color.Black;
            tabPageSubAbonents.ForeColor = System.Drawing.Color.Black;
            abonentsListView.ForeColor = System.Drawing.Color.Black;
            panelSubAbn.ForeColor = System.Drawing.Color.Black;
            addAbonentButton.ForeColor = System.Drawing.Color.Black;
            deleteAbonentButton.ForeColor = System.Drawing.Color.Black;
            tabPageExtra.ForeColor = System.Drawing.Color.Black;
            tabPageExtra.Size = new System.Drawing.Size(501, 333);
            panelUsers.ForeColor = System.Drawing.Color.Black;
            AdditionalTabControl.ForeColor = System.Drawing.Color.Black;
            AdditionalTabControl.Size = new System.Drawing.Size(495, 327);
            panelCerts.ForeColor = System.Drawing.Color.Black;
            AbnCardTextEdit.ForeColor = System.Drawing.Color.Black;
            AbnCardTextEdit.Location = new System.Drawing.Point(339, 69);
            AbnCardTextEdit.Size = new System.Drawing.Size(197, 20);
            AbnCardLabel.ForeColor = System.Drawing.Color.Black;
            AbnCardLabel.Location = new System.Drawing.Point(292, 72);
            editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            editCurrUserBtn.UseCompatibleTextRendering = true;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            base.ClientSize = new System.Drawing.Size(552, 391);
            base.Name = "PfrEditForm";
            base.Controls.SetChildIndex(panel1, 0);
            base.Controls.SetChildIndex(tabControl1, 0);
            tabPageMain.ResumeLayout(false);
            tabPageMain.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.certs.ResumeLayout(false);
            this.certs.PerformLayout();
            this.tabPageUsers.ResumeLayout(false);
            this.tabPageSubAbonents.ResumeLayout(false);
            this.panelSubAbn.ResumeLayout(false);
            this.tabPageExtra.ResumeLayout(false);
            this.panelUsers.ResumeLayout(false);
            this.AdditionalTabControl.ResumeLayout(false);
            this.panelCerts.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
