using System.Windows.Forms;
namespace CourierPluginNalogPFR
{
    partial class DoveritelEditForm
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
            this.tabPageWarrant = new System.Windows.Forms.TabPage();
            this.credentialsGroupBox = new System.Windows.Forms.GroupBox();
            this.PolnomochList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.fizLicoComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.okatoTB = new System.Windows.Forms.TextBox();
            this.innTb = new System.Windows.Forms.TextBox();
            this.flRadioButton = new System.Windows.Forms.RadioButton();
            this.ulRadioButton = new System.Windows.Forms.RadioButton();
            this.kppTB = new System.Windows.Forms.TextBox();
            this.resetButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.certifierComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.courierDatePicker2 = new Courier.NET.VisualComponents.CourierDatePicker();
            this.courierDatePicker1 = new Courier.NET.VisualComponents.CourierDatePicker();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.doveritNum = new Courier.NET.VisualComponents.CourierTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.groupBox2.SuspendLayout();
            this.tabPageEGRN.SuspendLayout();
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
            this.tabPageWarrant.SuspendLayout();
            this.credentialsGroupBox.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // AbnExtInfo
            // 
            this.AbnExtInfo.Size = new System.Drawing.Size(433, 69);
            // 
            // AccountRepresentativeBox
            // 
            this.AccountRepresentativeBox.ForeColor = System.Drawing.Color.Silver;
            this.AccountRepresentativeBox.Location = new System.Drawing.Point(83, 123);
            this.AccountRepresentativeBox.Visible = false;
            // 
            // TaxCodeBox
            // 
            this.TaxCodeBox.Location = new System.Drawing.Point(167, 71);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(81, 74);
            // 
            // label7
            // 
            this.label7.Visible = false;
            // 
            // PasswordBox
            // 
            this.PasswordBox.Visible = false;
            // 
            // addDoverToOwnNBO
            // 
            this.addDoverToOwnNBO.ForeColor = System.Drawing.Color.Silver;
            this.addDoverToOwnNBO.Location = new System.Drawing.Point(83, 146);
            this.addDoverToOwnNBO.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(3, 247);
            this.groupBox2.Size = new System.Drawing.Size(439, 88);
            // 
            // tabPageEGRN
            // 
            this.tabPageEGRN.Size = new System.Drawing.Size(446, 514);
            // 
            // editCurrUserBtn
            // 
            this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.editCurrUserBtn.UseCompatibleTextRendering = true;
            // 
            // RoutesTitleLabel
            // 
            this.RoutesTitleLabel.Location = new System.Drawing.Point(3, 335);
            this.RoutesTitleLabel.Size = new System.Drawing.Size(439, 13);
            this.RoutesTitleLabel.Visible = false;
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.linkLabel2);
            this.tabPageMain.Size = new System.Drawing.Size(445, 464);
            this.tabPageMain.Controls.SetChildIndex(this.RoutesTitleLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AutocheckMailBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.subjIdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.identifierTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.blockedCheckBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label7, 0);
            this.tabPageMain.Controls.SetChildIndex(this.PasswordBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeComboBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label5, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnNameLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EmailLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label8, 0);
            this.tabPageMain.Controls.SetChildIndex(this.TaxCodeBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.KPPEditBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AccountRepresentativeBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.groupBox2, 0);
            this.tabPageMain.Controls.SetChildIndex(this.addDoverToOwnNBO, 0);
            this.tabPageMain.Controls.SetChildIndex(this.linkLabel2, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageWarrant);
            this.tabControl1.Size = new System.Drawing.Size(453, 490);
            this.tabControl1.Controls.SetChildIndex(this.tabPageEGRN, 0);
            this.tabControl1.Controls.SetChildIndex(this.tabPageExtra, 0);
            this.tabControl1.Controls.SetChildIndex(this.tabPageWarrant, 0);
            this.tabControl1.Controls.SetChildIndex(this.certs, 0);
            this.tabControl1.Controls.SetChildIndex(this.tabPageMain, 0);
            // 
            // blockedCheckBox
            // 
            this.blockedCheckBox.TabIndex = 0;
            // 
            // emailErrorLabel
            // 
            this.emailErrorLabel.Location = new System.Drawing.Point(239, 103);
            // 
            // typeComboBox
            // 
            this.typeComboBox.TabIndex = 1;
            // 
            // EmailLabel
            // 
            this.EmailLabel.Location = new System.Drawing.Point(198, 103);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.Location = new System.Drawing.Point(221, 100);
            this.emailTextBox.Size = new System.Drawing.Size(128, 20);
            this.emailTextBox.TabIndex = 0;
            this.emailTextBox.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 490);
            this.panel1.Size = new System.Drawing.Size(453, 40);
            // 
            // certs
            // 
            this.certs.Size = new System.Drawing.Size(446, 514);
            // 
            // certListView
            // 
            this.certListView.Size = new System.Drawing.Size(446, 469);
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.Location = new System.Drawing.Point(167, 100);
            this.identifierTextBox.Size = new System.Drawing.Size(125, 20);
            this.identifierTextBox.Visible = false;
            // 
            // subjIdLabel
            // 
            this.subjIdLabel.Location = new System.Drawing.Point(111, 103);
            this.subjIdLabel.Visible = false;
            // 
            // tabPageUsers
            // 
            this.tabPageUsers.Size = new System.Drawing.Size(432, 482);
            // 
            // usersListView
            // 
            this.usersListView.Size = new System.Drawing.Size(426, 444);
            // 
            // tabPageSubAbonents
            // 
            this.tabPageSubAbonents.Size = new System.Drawing.Size(432, 482);
            // 
            // abonentsListView
            // 
            this.abonentsListView.Size = new System.Drawing.Size(426, 415);
            // 
            // panelSubAbn
            // 
            this.panelSubAbn.Size = new System.Drawing.Size(426, 32);
            // 
            // tabPageExtra
            // 
            this.tabPageExtra.Size = new System.Drawing.Size(446, 514);
            // 
            // panelUsers
            // 
            this.panelUsers.Size = new System.Drawing.Size(426, 32);
            // 
            // AdditionalTabControl
            // 
            this.AdditionalTabControl.Size = new System.Drawing.Size(440, 508);
            // 
            // panelCerts
            // 
            this.panelCerts.Size = new System.Drawing.Size(446, 32);
            // 
            // tabPageWarrant
            // 
            this.tabPageWarrant.Controls.Add(this.credentialsGroupBox);
            this.tabPageWarrant.Controls.Add(this.groupBox3);
            this.tabPageWarrant.Controls.Add(this.groupBox1);
            this.tabPageWarrant.Location = new System.Drawing.Point(4, 22);
            this.tabPageWarrant.Name = "tabPageWarrant";
            this.tabPageWarrant.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageWarrant.Size = new System.Drawing.Size(446, 514);
            this.tabPageWarrant.TabIndex = 4;
            this.tabPageWarrant.Text = "Доверенность";
            this.tabPageWarrant.UseVisualStyleBackColor = true;
            // 
            // credentialsGroupBox
            // 
            this.credentialsGroupBox.Controls.Add(this.PolnomochList);
            this.credentialsGroupBox.Controls.Add(this.groupBox5);
            this.credentialsGroupBox.Controls.Add(this.groupBox4);
            this.credentialsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.credentialsGroupBox.Location = new System.Drawing.Point(3, 101);
            this.credentialsGroupBox.Name = "credentialsGroupBox";
            this.credentialsGroupBox.Size = new System.Drawing.Size(440, 410);
            this.credentialsGroupBox.TabIndex = 30;
            this.credentialsGroupBox.TabStop = false;
            this.credentialsGroupBox.Text = "Полномочия";
            // 
            // PolnomochList
            // 
            this.PolnomochList.CheckBoxes = true;
            this.PolnomochList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.PolnomochList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PolnomochList.FullRowSelect = true;
            this.PolnomochList.HideSelection = false;
            this.PolnomochList.Location = new System.Drawing.Point(3, 16);
            this.PolnomochList.MultiSelect = false;
            this.PolnomochList.Name = "PolnomochList";
            this.PolnomochList.ShowItemToolTips = true;
            this.PolnomochList.Size = new System.Drawing.Size(434, 242);
            this.PolnomochList.TabIndex = 36;
            this.PolnomochList.UseCompatibleStateImageBehavior = false;
            this.PolnomochList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Код";
            this.columnHeader1.Width = 50;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Наименование полномочия";
            this.columnHeader2.Width = 375;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.fizLicoComboBox);
            this.groupBox5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox5.Location = new System.Drawing.Point(3, 258);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(434, 47);
            this.groupBox5.TabIndex = 31;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Лицо, осуществляющее полномочия";
            // 
            // fizLicoComboBox
            // 
            this.fizLicoComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fizLicoComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fizLicoComboBox.FormattingEnabled = true;
            this.fizLicoComboBox.Location = new System.Drawing.Point(6, 19);
            this.fizLicoComboBox.Name = "fizLicoComboBox";
            this.fizLicoComboBox.Size = new System.Drawing.Size(423, 21);
            this.fizLicoComboBox.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.okatoTB);
            this.groupBox4.Controls.Add(this.innTb);
            this.groupBox4.Controls.Add(this.flRadioButton);
            this.groupBox4.Controls.Add(this.ulRadioButton);
            this.groupBox4.Controls.Add(this.kppTB);
            this.groupBox4.Controls.Add(this.resetButton);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox4.Location = new System.Drawing.Point(3, 305);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(434, 102);
            this.groupBox4.TabIndex = 35;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Место осуществления полномочий";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(19, 71);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(44, 13);
            this.label14.TabIndex = 33;
            this.label14.Text = "ОКАТО";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(228, 45);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(30, 13);
            this.label13.TabIndex = 32;
            this.label13.Text = EXTPROP_KPP;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(32, 45);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(31, 13);
            this.label12.TabIndex = 31;
            this.label12.Text = "ИНН";
            // 
            // okatoTB
            // 
            this.okatoTB.Location = new System.Drawing.Point(69, 68);
            this.okatoTB.MaxLength = 11;
            this.okatoTB.Name = "okatoTB";
            this.okatoTB.Size = new System.Drawing.Size(358, 20);
            this.okatoTB.TabIndex = 29;
            // 
            // innTb
            // 
            this.innTb.Location = new System.Drawing.Point(69, 42);
            this.innTb.MaxLength = 10;
            this.innTb.Name = "innTb";
            this.innTb.Size = new System.Drawing.Size(154, 20);
            this.innTb.TabIndex = 30;
            this.innTb.TextChanged += new System.EventHandler(this.innTb_TextChanged);
            // 
            // flRadioButton
            // 
            this.flRadioButton.AutoSize = true;
            this.flRadioButton.Location = new System.Drawing.Point(132, 19);
            this.flRadioButton.Name = "flRadioButton";
            this.flRadioButton.Size = new System.Drawing.Size(116, 17);
            this.flRadioButton.TabIndex = 25;
            this.flRadioButton.Text = "Физическое лицо";
            this.flRadioButton.UseVisualStyleBackColor = true;
            // 
            // ulRadioButton
            // 
            this.ulRadioButton.AutoSize = true;
            this.ulRadioButton.Checked = true;
            this.ulRadioButton.Location = new System.Drawing.Point(6, 19);
            this.ulRadioButton.Name = "ulRadioButton";
            this.ulRadioButton.Size = new System.Drawing.Size(120, 17);
            this.ulRadioButton.TabIndex = 21;
            this.ulRadioButton.TabStop = true;
            this.ulRadioButton.Text = "Юридическое лицо";
            this.ulRadioButton.UseVisualStyleBackColor = true;
            this.ulRadioButton.CheckedChanged += new System.EventHandler(this.ulRadioButton_CheckedChanged);
            // 
            // kppTB
            // 
            this.kppTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.kppTB.Location = new System.Drawing.Point(265, 42);
            this.kppTB.MaxLength = 9;
            this.kppTB.Name = "kppTB";
            this.kppTB.Size = new System.Drawing.Size(164, 20);
            this.kppTB.TabIndex = 26;
            // 
            // resetButton
            // 
            this.resetButton.Location = new System.Drawing.Point(352, 13);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(75, 23);
            this.resetButton.TabIndex = 1;
            this.resetButton.Text = "Сбросить";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.certifierComboBox);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(3, 53);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(440, 48);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Удостоверитель";
            // 
            // certifierComboBox
            // 
            this.certifierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.certifierComboBox.FormattingEnabled = true;
            this.certifierComboBox.Location = new System.Drawing.Point(5, 19);
            this.certifierComboBox.Name = "certifierComboBox";
            this.certifierComboBox.Size = new System.Drawing.Size(429, 21);
            this.certifierComboBox.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.courierDatePicker2);
            this.groupBox1.Controls.Add(this.courierDatePicker1);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.doveritNum);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(440, 50);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Данные о доверенности";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 22);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(41, 13);
            this.label11.TabIndex = 6;
            this.label11.Text = "Номер";
            // 
            // courierDatePicker2
            // 
            this.courierDatePicker2.BackColor = System.Drawing.Color.AntiqueWhite;
            this.courierDatePicker2.Checked = false;
            this.courierDatePicker2.CheckPattern = null;
            this.courierDatePicker2.Description = null;
            this.courierDatePicker2.DontCheckEmpty = false;
            this.courierDatePicker2.ExternalXMLField = null;
            this.courierDatePicker2.ExternalXMLWriteEmpty = false;
            this.courierDatePicker2.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.courierDatePicker2.IsDocHeader = false;
            this.courierDatePicker2.IsExternalXMLAttr = false;
            this.courierDatePicker2.Location = new System.Drawing.Point(335, 19);
            this.courierDatePicker2.Name = "courierDatePicker2";
            this.courierDatePicker2.Required = false;
            this.courierDatePicker2.ShowCheckBox = true;
            this.courierDatePicker2.Size = new System.Drawing.Size(99, 20);
            this.courierDatePicker2.TabIndex = 5;
            this.courierDatePicker2.TitleLabel = null;
            this.courierDatePicker2.ToolTipText = null;
            this.courierDatePicker2.XmlTagName = "WarrantToDate";
            // 
            // courierDatePicker1
            // 
            this.courierDatePicker1.BackColor = System.Drawing.Color.AntiqueWhite;
            this.courierDatePicker1.CheckPattern = null;
            this.courierDatePicker1.Description = null;
            this.courierDatePicker1.DontCheckEmpty = false;
            this.courierDatePicker1.ExternalXMLField = null;
            this.courierDatePicker1.ExternalXMLWriteEmpty = false;
            this.courierDatePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.courierDatePicker1.IsDocHeader = false;
            this.courierDatePicker1.IsExternalXMLAttr = false;
            this.courierDatePicker1.Location = new System.Drawing.Point(212, 20);
            this.courierDatePicker1.Name = "courierDatePicker1";
            this.courierDatePicker1.Required = false;
            this.courierDatePicker1.Size = new System.Drawing.Size(89, 20);
            this.courierDatePicker1.TabIndex = 4;
            this.courierDatePicker1.TitleLabel = null;
            this.courierDatePicker1.ToolTipText = null;
            this.courierDatePicker1.XmlTagName = "WarrantFromDate";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(307, 23);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(22, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "по:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(190, 23);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(16, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "с:";
            // 
            // doveritNum
            // 
            this.doveritNum.BackColor = System.Drawing.Color.White;
            this.doveritNum.CheckPattern = null;
            this.doveritNum.DefaultProperty = null;
            this.doveritNum.Description = null;
            this.doveritNum.DontCheckEmpty = false;
            this.doveritNum.ExternalXMLField = null;
            this.doveritNum.ExternalXMLWriteEmpty = false;
            this.doveritNum.IsDocHeader = false;
            this.doveritNum.IsExternalXMLAttr = false;
            this.doveritNum.Location = new System.Drawing.Point(56, 19);
            this.doveritNum.MaxLength = 50;
            this.doveritNum.Name = "doveritNum";
            this.doveritNum.Required = true;
            this.doveritNum.Size = new System.Drawing.Size(128, 20);
            this.doveritNum.TabIndex = 1;
            this.doveritNum.ToolTipText = null;
            this.doveritNum.TrimTextValue = false;
            this.doveritNum.XmlTagName = "WarrantNum";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(44, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Номер:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 71);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(44, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "ОКАТО";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "ИНН";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(229, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 13);
            this.label3.TabIndex = 24;
            this.label3.Text = EXTPROP_KPP;
            // 
            // linkLabel2
            // 
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linkLabel2.Location = new System.Drawing.Point(8, 131);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(259, 15);
            this.linkLabel2.TabIndex = 52;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Text = "Перейти на закладку \"Доверенность\"";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            // 
            // DoveritelEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(453, 530);
            this.Name = "DoveritelEditForm";
            this.Text = "Информация о представляемом лице";
            this.groupBox2.ResumeLayout(false);
            this.tabPageEGRN.ResumeLayout(false);
            this.tabPageEGRN.PerformLayout();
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
            this.tabPageWarrant.ResumeLayout(false);
            this.credentialsGroupBox.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage tabPageWarrant;
        private System.Windows.Forms.GroupBox groupBox1;
        private Courier.NET.VisualComponents.CourierTextBox doveritNum;
        private System.Windows.Forms.Label label6;
        private Courier.NET.VisualComponents.CourierDatePicker courierDatePicker2;        
        private Courier.NET.VisualComponents.CourierDatePicker courierDatePicker1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox certifierComboBox;
        private System.Windows.Forms.GroupBox credentialsGroupBox;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.TextBox okatoTB;
        private System.Windows.Forms.TextBox innTb;
        private System.Windows.Forms.RadioButton flRadioButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton ulRadioButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox kppTB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.ComboBox fizLicoComboBox;
        protected System.Windows.Forms.ListView PolnomochList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private LinkLabel linkLabel2;
        private Label label14;
        private Label label13;
        private Label label12;
        private Label label11;

    }
}
