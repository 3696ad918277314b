/*
 * Edits an abonent of the "Доверитель" type by extending the generic abonent editor with a KPP
 * box, a representative-type list, a person picker and an extra-info sub-editor. The code text box
 * drives the rest of the form: each edit recolours it by the checkINN result, sets whether KPP is
 * required, and enables the person picker only for a 10-character code. Before the extra-info
 * sub-form opens, setExtInfoRequiredFields sets which of its fields are required or enabled, again
 * from the code length. On save, validateForm checks the extra info first and then the KPP
 * pattern.
 */
using System;
using System.Collections.Generic;
using Courier.NET;
using Courier.NET.GUI;
using MelveLin.util;
using Courier.NET.VisualComponents;
using static MelveLin.GUI.CustomDialogBox;
using System.Windows.Forms;
using System.Drawing;
using MelveLin.GUI;
using MelveLin.engine;
using System.Text.RegularExpressions;

namespace CourierPluginNalogPFR
{
    public class DoveritelForm : EditAbonentForm
    {
        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        public DoveritelForm()
            : base()
        {
            // Skips building controls while plugins load, so the instance then has no designer
            // controls.
            if (GenericPluginsManager.pluginsLoadingInProgress) return;
            // InitializeComponent attaches codeTextBox_TextChanged and the sub-editor's
            // BeforeFormShown handler, so the users tab and certificates panel are hidden only
            // after the designer layout exists.
            InitializeComponent();
            tabPageUsers.Hide();
            certs.Hide();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Тип абонента
        /// </summary>
        public override string AbnType
        {
            // The getter always returns the fixed type, whatever value the setter passed to the
            // base.
            get { return "Доверитель"; }
            set
            {
                base.AbnType = value;
            }
        }

        #endregion
        #region EventHandlers

        /// <summary>
        /// проверить поля формы на корректность
        /// </summary>
        protected override bool validateForm()
        {
            // check fills msg with the error text that is shown when the extra-info block fails.
            string msg;
            // The extra-info block is checked before KPP, and its failure ends validation.
            if (!AbnExtInfo.check(out msg)) { showErrorMessage(msg); return false; }
            if (codeTextBox.Text.Trim().Length == 10)
            {
                // Runs only for a 10-character trimmed code. The KPP must be exactly 9 digits, and
                // the first two may not both be zero. For example, 771301001 passes and 001301001
                // fails.
                if (!Regex.IsMatch(kppTextBox.Text, "^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})[0-9]{7}$"))
                {
                    // A bad KPP is reported through MessageBox directly, not through
                    // showErrorMessage as the extra-info error is.
                    MessageBox.Show("Неверно задан КПП.", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // Codes of any other trimmed length, such as 12 characters, pass without a KPP check,
            // even if the KPP box holds text.
            return true;
        }
        #endregion
        #region Utility methods

        /// <summary>
        /// Установить обязательность для полей формы доп. сведений
        /// </summary>
        protected virtual OrganizationEditForm setExtInfoRequiredFields()
        {
            // Casting throws InvalidCastException if the sub-form is of another type.
            var orgef = (OrganizationEditForm)AbnExtInfo.subEditForm;
            // Position and middle name become optional, while last and first name become mandatory
            // in the sub-form.
            orgef.positionTextBox.Required = false;
            orgef.lastNameTB.Required = true;
            orgef.firstNameTB.Required = true;
            orgef.middleNameTB.Required = false;
            var okopoe = orgef.OKPOEdit;
            var okatoe = orgef.OKATOEdit;
            var okveded = orgef.OkvedEdit;
            // Chained assignment locks all these fields at once.
            orgef.EmailEdit.Enabled = orgef.PhoneNumberEdit.Enabled =
                okveded.Enabled = okatoe.Enabled = okopoe.Enabled =
                    orgef.BankInfoGroupBox.Enabled = orgef.GlavBuhGroupBox.Enabled = false;
            orgef.OGRNEdit.Required = true;
            // The length here is not trimmed, so a 10-character code with a trailing space counts
            // as neither 10 nor 12 characters.
            var ul = codeTextBox.Text.Length == 12;
            // A 12-character code allows a 15-digit OGRN; any other length allows 13.
            orgef.OGRNEdit.MaxLength = ul ? 15 : 13;
            orgef.identityCardGB.Enabled = true;
            if (ul)
            {
                var dul = orgef.passportType;
                var ser = orgef.passportNumEdit;
                var iss = orgef.passportDate;
                var fms = orgef.fmsEdit;

                // Identity-document fields become mandatory only for a 12-character code. For
                // other lengths they keep whatever Required state they already had.
                fms.Required = iss.Required = ser.Required = dul.Required = true;
            }
            // The caller shown stores the returned sub-form in a local variable and does nothing
            // further with it.
            return orgef;
        }
        #endregion

        private void codeTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any non-empty result from checkINN is treated as an error text and paints the code
            // red.
            codeTextBox.ForeColor = string.IsNullOrEmpty(TaxHelper.checkINN(codeTextBox.Text)) ? CustomColorPalette.MainForeColor : Color.Red;

            // The length is taken untrimmed, so an empty code also makes KPP required. A code
            // padded with spaces can differ from what validateForm sees after Trim.
            kppTextBox.Required = codeTextBox.Text.Length <= 10;
            // The individual can be picked only while the code is exactly 10 characters. Leaving
            // that length disables the picker but keeps its value, and clearFL clears it.
            FIOEdit.Enabled = codeTextBox.Text.Length == 10;
        }

        private void AbnExtInfo_BeforeFormShown(object sender, EventArgs e)
        {
            // This runs each time before the sub-form opens, so its required and enabled flags
            // follow the code as it stands at that moment.
            OrganizationEditForm orgef = setExtInfoRequiredFields();
        }

        private void clearFL_Click(object sender, EventArgs e)
        {
            // The field is cleared only after the user confirms.
            if (CourierGUI.Instance.showWarningDlg("Очистить поле ФИО ФЛ?",null))
            {
                // The value is cleared even while the picker is disabled, which is the only way
                // shown to empty it for codes that are not 10 characters long.
                FIOEdit.setValue("");
            }
        }

        /// <summary>
        /// This field is written under the ExtInfo tag, and its sub-form is the one named
        /// OrgExtInfo. The info label shows the OGRN and address parts taken from that sub-form's
        /// data.
        /// </summary>
        public CourierSubEdit AbnExtInfo;
        private GroupBox groupBox1;
        private Label label1;
        private CourierTextBox kppTextBox;
        private Label label2;
        /// <summary>
        /// The two items pair a display text with a code after the bar. This box is required, so a
        /// representative type must always be chosen.
        /// </summary>
        private CourierComboBox DoveritelTypeBox;
        /// <summary>
        /// The picker draws from the Физлица reference and is written as FIOFL. It does not accept
        /// free text.
        /// </summary>
        private ReferencePicker FIOEdit;
        private Label FIOFLLabel;
        private Button clearFL;
        private System.ComponentModel.IContainer components = null;
        #region Component Designer generated code

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here. The base class disposes everything it
            // owns.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.AbnExtInfo = new Courier.NET.VisualComponents.CourierSubEdit();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.kppTextBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.DoveritelTypeBox = new Courier.NET.VisualComponents.CourierComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.FIOEdit = new Courier.NET.VisualComponents.ReferencePicker();
            this.FIOFLLabel = new System.Windows.Forms.Label();
            this.clearFL = new System.Windows.Forms.Button();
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
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.clearFL);
            this.tabPageMain.Controls.Add(this.FIOFLLabel);
            this.tabPageMain.Controls.Add(this.FIOEdit);
            this.tabPageMain.Controls.Add(this.label2);
            this.tabPageMain.Controls.Add(this.DoveritelTypeBox);
            this.tabPageMain.Controls.Add(this.kppTextBox);
            this.tabPageMain.Controls.Add(this.label1);
            this.tabPageMain.Controls.Add(this.groupBox1);
            this.tabPageMain.ForeColor = System.Drawing.Color.Black;
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardTextEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.subjIdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.identifierTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.groupBox1, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EmailLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label1, 0);
            this.tabPageMain.Controls.SetChildIndex(this.kppTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.blockedCheckBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnNameLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeComboBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.DoveritelTypeBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label2, 0);
            this.tabPageMain.Controls.SetChildIndex(this.FIOEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.FIOFLLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.clearFL, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.ForeColor = System.Drawing.Color.Black;
            // 
            // blockedCheckBox
            // 
            this.blockedCheckBox.ForeColor = System.Drawing.Color.Black;
            this.blockedCheckBox.Location = new System.Drawing.Point(83, 70);
            // 
            // emailErrorLabel
            // 
            this.emailErrorLabel.Location = new System.Drawing.Point(108, 113);
            // 
            // typeComboBox
            // 
            this.typeComboBox.ForeColor = System.Drawing.Color.Black;
            // 
            // typeLabel
            // 
            this.typeLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // EmailLabel
            // 
            this.EmailLabel.ForeColor = System.Drawing.Color.Black;
            this.EmailLabel.Location = new System.Drawing.Point(81, 97);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.ForeColor = System.Drawing.Color.Black;
            this.emailTextBox.Location = new System.Drawing.Point(189, 97);
            this.emailTextBox.Visible = false;
            // 
            // codeTextBox
            // 
            this.codeTextBox.ForeColor = System.Drawing.Color.Black;
            this.codeTextBox.TextChanged += new System.EventHandler(this.codeTextBox_TextChanged);
            // 
            // nameTextBox
            // 
            this.nameTextBox.ForeColor = System.Drawing.Color.Black;
            // 
            // CodeLabel
            // 
            this.CodeLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // AbnNameLabel
            // 
            this.AbnNameLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.ForeColor = System.Drawing.Color.Black;
            // 
            // certs
            // 
            this.certs.ForeColor = System.Drawing.Color.Black;
            // 
            // deleteCertButton
            // 
            this.deleteCertButton.ForeColor = System.Drawing.Color.Black;
            // 
            // addCertButton
            // 
            this.addCertButton.Enabled = false;
            this.addCertButton.ForeColor = System.Drawing.Color.Black;
            // 
            // certListView
            // 
            this.certListView.ForeColor = System.Drawing.Color.Black;
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.ForeColor = System.Drawing.Color.Black;
            this.identifierTextBox.Location = new System.Drawing.Point(336, 98);
            this.identifierTextBox.Visible = false;
            // 
            // subjIdLabel
            // 
            this.subjIdLabel.ForeColor = System.Drawing.Color.Black;
            this.subjIdLabel.Location = new System.Drawing.Point(278, 101);
            this.subjIdLabel.Visible = false;
            // 
            // addCertOtherBtn
            // 
            this.addCertOtherBtn.ForeColor = System.Drawing.Color.Black;
            // 
            // addCertMyBtn
            // 
            this.addCertMyBtn.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageUsers
            // 
            this.tabPageUsers.ForeColor = System.Drawing.Color.Black;
            // 
            // usersListView
            // 
            this.usersListView.ForeColor = System.Drawing.Color.Black;
            // 
            // addOldUserButton
            // 
            this.addOldUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // addUserButton
            // 
            this.addUserButton.Enabled = false;
            this.addUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // deleteUserButton
            // 
            this.deleteUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // editUserButton
            // 
            this.editUserButton.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageSubAbonents
            // 
            this.tabPageSubAbonents.ForeColor = System.Drawing.Color.Black;
            // 
            // abonentsListView
            // 
            this.abonentsListView.ForeColor = System.Drawing.Color.Black;
            // 
            // panelSubAbn
            // 
            this.panelSubAbn.ForeColor = System.Drawing.Color.Black;
            // 
            // addAbonentButton
            // 
            this.addAbonentButton.ForeColor = System.Drawing.Color.Black;
            // 
            // deleteAbonentButton
            // 
            this.deleteAbonentButton.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageExtra
            // 
            this.tabPageExtra.ForeColor = System.Drawing.Color.Black;
            // 
            // panelUsers
            // 
            this.panelUsers.ForeColor = System.Drawing.Color.Black;
            // 
            // AdditionalTabControl
            // 
            this.AdditionalTabControl.ForeColor = System.Drawing.Color.Black;
            // 
            // panelCerts
            // 
            this.panelCerts.ForeColor = System.Drawing.Color.Black;
            // 
            // AbnCardTextEdit
            // 
            this.AbnCardTextEdit.ForeColor = System.Drawing.Color.Black;
            // 
            // AbnCardLabel
            // 
            this.AbnCardLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // editCurrUserBtn
            // 
            this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.editCurrUserBtn.UseCompatibleTextRendering = true;
            // 
            // AbnExtInfo
            // 
            this.AbnExtInfo.CheckPattern = null;
            this.AbnExtInfo.Description = null;
            this.AbnExtInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AbnExtInfo.DontCheckEmpty = false;
            this.AbnExtInfo.ExternalXMLField = null;
            this.AbnExtInfo.ExternalXMLWriteEmpty = false;
            this.AbnExtInfo.form = null;
            this.AbnExtInfo.InfoLabelTemplate = new string[] {
        "ОГРН(ИП):{$OGRN}",
        "Адрес:{$Address/Index}, {$Address/RegionCode}, Код города {$Address/City}",
        "{$Address/Street},{$Address/House}"};
            this.AbnExtInfo.IsDocHeader = false;
            this.AbnExtInfo.IsExternalXMLAttr = false;
            this.AbnExtInfo.Location = new System.Drawing.Point(3, 16);
            this.AbnExtInfo.Name = "AbnExtInfo";
            this.AbnExtInfo.Required = false;
            this.AbnExtInfo.Size = new System.Drawing.Size(481, 68);
            this.AbnExtInfo.SubEditForm = "OrgExtInfo";
            this.AbnExtInfo.TabIndex = 44;
            this.AbnExtInfo.ToolTipText = null;
            this.AbnExtInfo.XmlTagName = "ExtInfo";
            this.AbnExtInfo.BeforeFormShown += new System.EventHandler(this.AbnExtInfo_BeforeFormShown);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.AbnExtInfo);
            this.groupBox1.Location = new System.Drawing.Point(7, 231);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(487, 87);
            this.groupBox1.TabIndex = 45;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Дополнительные сведения";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(295, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 46;
            this.label1.Text = "КПП:";
            // 
            // kppTextBox
            // 
            this.kppTextBox.BackColor = System.Drawing.Color.AntiqueWhite;
            this.kppTextBox.CheckPattern = "^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})[0-9]{7}$";
            this.kppTextBox.DefaultProperty = null;
            this.kppTextBox.Description = "КПП";
            this.kppTextBox.DontCheckEmpty = false;
            this.kppTextBox.ExternalXMLField = null;
            this.kppTextBox.ExternalXMLWriteEmpty = false;
            this.kppTextBox.ForeColor = System.Drawing.Color.Black;
            this.kppTextBox.form = null;
            this.kppTextBox.IsDocHeader = false;
            this.kppTextBox.IsExternalXMLAttr = false;
            this.kppTextBox.Location = new System.Drawing.Point(336, 45);
            this.kppTextBox.Name = "kppTextBox";
            this.kppTextBox.Required = false;
            this.kppTextBox.Size = new System.Drawing.Size(150, 20);
            this.kppTextBox.TabIndex = 47;
            this.kppTextBox.ToolTipText = null;
            this.kppTextBox.TrimTextValue = false;
            this.kppTextBox.XmlTagName = "КПП";
            // 
            // DoveritelTypeBox
            // 
            this.DoveritelTypeBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DoveritelTypeBox.BackColor = System.Drawing.Color.White;
            this.DoveritelTypeBox.CheckPattern = null;
            this.DoveritelTypeBox.Description = null;
            this.DoveritelTypeBox.DontCheckEmpty = false;
            this.DoveritelTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DoveritelTypeBox.ExternalXMLField = null;
            this.DoveritelTypeBox.ExternalXMLWriteEmpty = false;
            this.DoveritelTypeBox.form = null;
            this.DoveritelTypeBox.FormattingEnabled = true;
            this.DoveritelTypeBox.IsDocHeader = false;
            this.DoveritelTypeBox.IsExternalXMLAttr = false;
            this.DoveritelTypeBox.Items.AddRange(new object[] {
            "Законный представитель|2",
            "Уполномоченный представитель|3"});
            this.DoveritelTypeBox.ItemTextFormat = null;
            this.DoveritelTypeBox.Location = new System.Drawing.Point(167, 132);
            this.DoveritelTypeBox.Name = "DoveritelTypeBox";
            this.DoveritelTypeBox.Reference = null;
            this.DoveritelTypeBox.Required = true;
            this.DoveritelTypeBox.ShowItemsToolTip = false;
            this.DoveritelTypeBox.Size = new System.Drawing.Size(322, 21);
            this.DoveritelTypeBox.TabIndex = 48;
            this.DoveritelTypeBox.ToolTipText = null;
            this.DoveritelTypeBox.XmlTagName = "DoveritelType";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(73, 135);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 49;
            this.label2.Text = "Тип доверителя";
            // 
            // FIOEdit
            // 
            this.FIOEdit.AllowCustomValue = false;
            this.FIOEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.FIOEdit.CheckPattern = null;
            this.FIOEdit.Description = "ФИО ФЛ";
            this.FIOEdit.DontCheckEmpty = false;
            this.FIOEdit.ExternalXMLField = null;
            this.FIOEdit.ExternalXMLWriteEmpty = false;
            this.FIOEdit.form = null;
            this.FIOEdit.IsDocHeader = false;
            this.FIOEdit.IsExternalXMLAttr = false;
            this.FIOEdit.Location = new System.Drawing.Point(167, 159);
            this.FIOEdit.Name = "FIOEdit";
            this.FIOEdit.ReferenceCategory = "Физлица";
            this.FIOEdit.Required = false;
            this.FIOEdit.SelectCriteria = null;
            this.FIOEdit.Size = new System.Drawing.Size(290, 26);
            this.FIOEdit.TabIndex = 50;
            this.FIOEdit.TextTemplate = "${Фамилия} ${Имя} ${Отчество} ${Дата рождения} ИНН ${ИНН}";
            this.FIOEdit.ToolTipText = "Данные сотрудника, уполномоченного Доверителем";
            this.FIOEdit.XmlTagName = "FIOFL";
            // 
            // FIOFLLabel
            // 
            this.FIOFLLabel.AutoSize = true;
            this.FIOFLLabel.Location = new System.Drawing.Point(105, 165);
            this.FIOFLLabel.Name = "FIOFLLabel";
            this.FIOFLLabel.Size = new System.Drawing.Size(56, 13);
            this.FIOFLLabel.TabIndex = 51;
            this.FIOFLLabel.Text = "ФИО ФЛ";
            // 
            // clearFL
            // 
            this.clearFL.Location = new System.Drawing.Point(463, 160);
            this.clearFL.Name = "clearFL";
            this.clearFL.Size = new System.Drawing.Size(26, 23);
            this.clearFL.TabIndex = 52;
            this.clearFL.Text = "x";
            this.clearFL.UseVisualStyleBackColor = true;
            this.clearFL.Click += new System.EventHandler(this.clearFL_Click);
            // 
            // DoveritelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 399);
            this.Name = "DoveritelForm";
            this.Text = "Информация о Доверителе";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.tabPageMain.ResumeLayout(false);
            this.tabPageMain.PerformLayout();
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
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        
    }
}
