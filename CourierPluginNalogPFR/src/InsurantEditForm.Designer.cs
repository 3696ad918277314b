namespace CourierPluginNalogPFR
{
    partial class InsurantEditForm : Courier.NET.EditAbonentForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TargetPFRCodeEdit = new Courier.NET.VisualComponents.CourierTextBox();
            this.propertyLabel1 = new Courier.NET.VisualComponents.PropertyLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.cscspPwdBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.AutocheckMailBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.KPPTextBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.KPPLabel = new Courier.NET.VisualComponents.PropertyLabel();
            this.EDPFRRegBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.EDPFRRegLabel = new System.Windows.Forms.Label();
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
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.EDPFRRegLabel);
            this.tabPageMain.Controls.Add(this.EDPFRRegBox);
            this.tabPageMain.Controls.Add(this.KPPTextBox);
            this.tabPageMain.Controls.Add(this.KPPLabel);
            this.tabPageMain.Controls.Add(this.AutocheckMailBox);
            this.tabPageMain.Controls.Add(this.cscspPwdBox);
            this.tabPageMain.Controls.Add(this.TargetPFRCodeEdit);
            this.tabPageMain.Controls.Add(this.propertyLabel1);
            this.tabPageMain.Controls.Add(this.label1);
            this.tabPageMain.ForeColor = System.Drawing.Color.Black;
            this.tabPageMain.Controls.SetChildIndex(this.label1, 0);
            this.tabPageMain.Controls.SetChildIndex(this.subjIdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.identifierTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.propertyLabel1, 0);
            this.tabPageMain.Controls.SetChildIndex(this.TargetPFRCodeEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnNameLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EmailLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeComboBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.blockedCheckBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.cscspPwdBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AutocheckMailBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardTextEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.KPPLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.KPPTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EDPFRRegBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EDPFRRegLabel, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.ForeColor = System.Drawing.Color.Black;
            // 
            // blockedCheckBox
            // 
            this.blockedCheckBox.ForeColor = System.Drawing.Color.Black;
            this.blockedCheckBox.Location = new System.Drawing.Point(386, 261);
            // 
            // emailErrorLabel
            // 
            this.emailErrorLabel.Location = new System.Drawing.Point(382, 48);
            // 
            // typeComboBox
            // 
            this.typeComboBox.ForeColor = System.Drawing.Color.Black;
            this.typeComboBox.Location = new System.Drawing.Point(219, 293);
            this.typeComboBox.Visible = false;
            // 
            // typeLabel
            // 
            this.typeLabel.ForeColor = System.Drawing.Color.Black;
            this.typeLabel.Location = new System.Drawing.Point(184, 296);
            this.typeLabel.Visible = false;
            // 
            // EmailLabel
            // 
            this.EmailLabel.ForeColor = System.Drawing.Color.Black;
            this.EmailLabel.Location = new System.Drawing.Point(375, 301);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.ForeColor = System.Drawing.Color.Black;
            this.emailTextBox.Location = new System.Drawing.Point(416, 298);
            this.emailTextBox.ReadOnly = true;
            this.emailTextBox.Size = new System.Drawing.Size(78, 20);
            this.emailTextBox.Visible = false;
            // 
            // codeTextBox
            // 
            this.codeTextBox.ForeColor = System.Drawing.Color.Black;
            this.codeTextBox.Location = new System.Drawing.Point(180, 44);
            this.codeTextBox.MaxLength = 14;
            this.codeTextBox.Size = new System.Drawing.Size(137, 20);
            this.codeTextBox.TextChanged += new System.EventHandler(this.codeTextBox_TextChanged);
            // 
            // nameTextBox
            // 
            this.nameTextBox.ForeColor = System.Drawing.Color.Black;
            this.nameTextBox.Location = new System.Drawing.Point(178, 19);
            this.nameTextBox.Size = new System.Drawing.Size(310, 20);
            // 
            // CodeLabel
            // 
            this.CodeLabel.ForeColor = System.Drawing.Color.Black;
            this.CodeLabel.Location = new System.Drawing.Point(76, 49);
            this.CodeLabel.Size = new System.Drawing.Size(92, 13);
            this.CodeLabel.Text = "Рег.номер СФР:";
            // 
            // AbnNameLabel
            // 
            this.AbnNameLabel.ForeColor = System.Drawing.Color.Black;
            this.AbnNameLabel.Location = new System.Drawing.Point(112, 19);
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
            this.certs.Controls.Add(this.label3);
            this.certs.ForeColor = System.Drawing.Color.Black;
            this.certs.Controls.SetChildIndex(this.panelCerts, 0);
            this.certs.Controls.SetChildIndex(this.label3, 0);
            this.certs.Controls.SetChildIndex(this.certListView, 0);
            // 
            // deleteCertButton
            // 
            this.deleteCertButton.ForeColor = System.Drawing.Color.Black;
            // 
            // addCertButton
            // 
            this.addCertButton.ForeColor = System.Drawing.Color.Black;
            // 
            // certListView
            // 
            this.certListView.ForeColor = System.Drawing.Color.Black;
            this.certListView.Location = new System.Drawing.Point(0, 61);
            this.certListView.Size = new System.Drawing.Size(501, 249);
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.ForeColor = System.Drawing.Color.Black;
            this.identifierTextBox.Visible = false;
            // 
            // subjIdLabel
            // 
            this.subjIdLabel.ForeColor = System.Drawing.Color.Black;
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
            this.AbnCardTextEdit.Location = new System.Drawing.Point(180, 71);
            this.AbnCardTextEdit.Size = new System.Drawing.Size(137, 20);
            this.AbnCardTextEdit.Visible = true;
            this.AbnCardTextEdit.TextChanged += new System.EventHandler(this.AbnCardTextEdit_TextChanged);
            // 
            // AbnCardLabel
            // 
            this.AbnCardLabel.ForeColor = System.Drawing.Color.Black;
            this.AbnCardLabel.Location = new System.Drawing.Point(134, 73);
            this.AbnCardLabel.Visible = true;
            // 
            // editCurrUserBtn
            // 
            this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.editCurrUserBtn.UseCompatibleTextRendering = true;
            // 
            // TargetPFRCodeEdit
            // 
            this.TargetPFRCodeEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TargetPFRCodeEdit.BackColor = System.Drawing.Color.White;
            this.TargetPFRCodeEdit.CheckPattern = "^\\d{3}-\\d{3}(-\\d{2,5}|)$";
            this.TargetPFRCodeEdit.DefaultProperty = null;
            this.TargetPFRCodeEdit.Description = null;
            this.TargetPFRCodeEdit.DontCheckEmpty = false;
            this.TargetPFRCodeEdit.ExternalXMLField = null;
            this.TargetPFRCodeEdit.ExternalXMLWriteEmpty = false;
            this.TargetPFRCodeEdit.ForeColor = System.Drawing.Color.Black;
            this.TargetPFRCodeEdit.form = null;
            this.TargetPFRCodeEdit.IsDocHeader = false;
            this.TargetPFRCodeEdit.IsExternalXMLAttr = false;
            this.TargetPFRCodeEdit.Location = new System.Drawing.Point(403, 45);
            this.TargetPFRCodeEdit.MaxLength = 13;
            this.TargetPFRCodeEdit.Name = "TargetPFRCodeEdit";
            this.TargetPFRCodeEdit.Required = true;
            this.TargetPFRCodeEdit.Size = new System.Drawing.Size(86, 20);
            this.TargetPFRCodeEdit.TabIndex = 44;
            this.TargetPFRCodeEdit.ToolTipText = null;
            this.TargetPFRCodeEdit.TrimTextValue = false;
            this.TargetPFRCodeEdit.XmlTagName = "КодУчасткаПФР";
            // 
            // propertyLabel1
            // 
            this.propertyLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyLabel1.AutoSize = true;
            this.propertyLabel1.Location = new System.Drawing.Point(323, 49);
            this.propertyLabel1.Name = "propertyLabel1";
            this.propertyLabel1.PropertyName = null;
            this.propertyLabel1.Size = new System.Drawing.Size(66, 13);
            this.propertyLabel1.TabIndex = 45;
            this.propertyLabel1.Text = "Код УПФР:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 100);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 13);
            this.label1.TabIndex = 46;
            this.label1.Text = "Пароль на сервере:";
            // 
            // cscspPwdBox
            // 
            this.cscspPwdBox.BackColor = System.Drawing.Color.White;
            this.cscspPwdBox.CheckPattern = null;
            this.cscspPwdBox.DefaultProperty = null;
            this.cscspPwdBox.Description = "Пароль на сервере";
            this.cscspPwdBox.DontCheckEmpty = false;
            this.cscspPwdBox.ExternalXMLField = null;
            this.cscspPwdBox.ExternalXMLWriteEmpty = false;
            this.cscspPwdBox.ForeColor = System.Drawing.Color.Black;
            this.cscspPwdBox.form = null;
            this.cscspPwdBox.IsDocHeader = false;
            this.cscspPwdBox.IsExternalXMLAttr = false;
            this.cscspPwdBox.Location = new System.Drawing.Point(178, 97);
            this.cscspPwdBox.Name = "cscspPwdBox";
            this.cscspPwdBox.PasswordChar = '*';
            this.cscspPwdBox.Required = true;
            this.cscspPwdBox.Size = new System.Drawing.Size(137, 20);
            this.cscspPwdBox.TabIndex = 47;
            this.cscspPwdBox.ToolTipText = null;
            this.cscspPwdBox.TrimTextValue = false;
            this.cscspPwdBox.XmlTagName = "ПарольCSCP";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.PeachPuff;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.ForeColor = System.Drawing.Color.Maroon;
            this.label3.Location = new System.Drawing.Point(0, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(501, 29);
            this.label3.TabIndex = 6;
            this.label3.Text = "Внимание! Сертификату для сдачи в СФР проставьте право подписи Страхователь (ран" +
    "ее ФСС) и не ставьте флаг шифрования!";
            this.label3.Visible = false;
            // 
            // AutocheckMailBox
            // 
            this.AutocheckMailBox.AutoSize = true;
            this.AutocheckMailBox.Checked = true;
            this.AutocheckMailBox.CheckPattern = null;
            this.AutocheckMailBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutocheckMailBox.Description = "Сняв флажок, Вы можете отключить этот аккаунт ри автоматической проверке состоя" +
    "ния почтового ящика либо при выборе опции обмена по всем учетным записям";
            this.AutocheckMailBox.DontCheckEmpty = false;
            this.AutocheckMailBox.ExternalXMLField = null;
            this.AutocheckMailBox.ExternalXMLWriteEmpty = false;
            this.AutocheckMailBox.form = null;
            this.AutocheckMailBox.IsDocHeader = false;
            this.AutocheckMailBox.IsExternalXMLAttr = false;
            this.AutocheckMailBox.Location = new System.Drawing.Point(6, 123);
            this.AutocheckMailBox.Name = "AutocheckMailBox";
            this.AutocheckMailBox.Required = false;
            this.AutocheckMailBox.Size = new System.Drawing.Size(402, 17);
            this.AutocheckMailBox.TabIndex = 67;
            this.AutocheckMailBox.Text = "Этот аккаунт активен при обмене по всем ящикам и автопроверке почты";
            this.AutocheckMailBox.ToolTipText = null;
            this.AutocheckMailBox.UseVisualStyleBackColor = true;
            this.AutocheckMailBox.XmlTagName = "AutoCheckMail";
            // 
            // KPPTextBox
            // 
            this.KPPTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.KPPTextBox.BackColor = System.Drawing.Color.White;
            this.KPPTextBox.CheckPattern = "";
            this.KPPTextBox.DefaultProperty = null;
            this.KPPTextBox.Description = null;
            this.KPPTextBox.DontCheckEmpty = false;
            this.KPPTextBox.ExternalXMLField = null;
            this.KPPTextBox.ExternalXMLWriteEmpty = false;
            this.KPPTextBox.ForeColor = System.Drawing.Color.Black;
            this.KPPTextBox.form = null;
            this.KPPTextBox.IsDocHeader = false;
            this.KPPTextBox.IsExternalXMLAttr = false;
            this.KPPTextBox.Location = new System.Drawing.Point(361, 70);
            this.KPPTextBox.MaxLength = 9;
            this.KPPTextBox.Name = "KPPTextBox";
            this.KPPTextBox.Required = true;
            this.KPPTextBox.Size = new System.Drawing.Size(127, 20);
            this.KPPTextBox.TabIndex = 68;
            this.KPPTextBox.ToolTipText = null;
            this.KPPTextBox.TrimTextValue = false;
            this.KPPTextBox.XmlTagName = "КПП";
            // 
            // KPPLabel
            // 
            this.KPPLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.KPPLabel.AutoSize = true;
            this.KPPLabel.Location = new System.Drawing.Point(323, 73);
            this.KPPLabel.Name = "KPPLabel";
            this.KPPLabel.PropertyName = null;
            this.KPPLabel.Size = new System.Drawing.Size(33, 13);
            this.KPPLabel.TabIndex = 69;
            this.KPPLabel.Text = "КПП:";
            // 
            // EDPFRRegBox
            // 
            this.EDPFRRegBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EDPFRRegBox.CheckPattern = null;
            this.EDPFRRegBox.Description = "";
            this.EDPFRRegBox.DontCheckEmpty = false;
            this.EDPFRRegBox.ExternalXMLField = null;
            this.EDPFRRegBox.ExternalXMLWriteEmpty = false;
            this.EDPFRRegBox.form = null;
            this.EDPFRRegBox.IsDocHeader = false;
            this.EDPFRRegBox.IsExternalXMLAttr = false;
            this.EDPFRRegBox.Location = new System.Drawing.Point(6, 146);
            this.EDPFRRegBox.Name = "EDPFRRegBox";
            this.EDPFRRegBox.Required = false;
            this.EDPFRRegBox.Size = new System.Drawing.Size(483, 35);
            this.EDPFRRegBox.TabIndex = 70;
            this.EDPFRRegBox.Text = "Зарегистрирован в ЭДПФР (ставьте флажок вручную, ТОЛЬКО если уверены, что Вы дейс" +
    "твительно зарегистрированы!)";
            this.EDPFRRegBox.ToolTipText = null;
            this.EDPFRRegBox.UseVisualStyleBackColor = true;
            this.EDPFRRegBox.Visible = false;
            this.EDPFRRegBox.XmlTagName = "IsRegisteredOnEDPFR";
            this.EDPFRRegBox.CheckedChanged += new System.EventHandler(this.EDPFRRegBox_CheckedChanged);
            this.EDPFRRegBox.Click += new System.EventHandler(this.EDPFRRegBox_Click);
            // 
            // EDPFRRegLabel
            // 
            this.EDPFRRegLabel.AutoSize = true;
            this.EDPFRRegLabel.ForeColor = System.Drawing.Color.Red;
            this.EDPFRRegLabel.Location = new System.Drawing.Point(8, 184);
            this.EDPFRRegLabel.Name = "EDPFRRegLabel";
            this.EDPFRRegLabel.Size = new System.Drawing.Size(239, 13);
            this.EDPFRRegLabel.TabIndex = 71;
            this.EDPFRRegLabel.Text = "Вы не зарегистрированы в системе ЭДПФР!";
            // 
            // InsurantEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 399);
            this.Name = "InsurantEditForm";
            this.Text = "Информация о Страхователе";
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
            this.ResumeLayout(false);

        }

        #endregion
    }
}
