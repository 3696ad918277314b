namespace CourierPluginNalogPFR
{
    partial class PredstLicoEditForm
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPageWarrant = new System.Windows.Forms.TabPage();
            this.credentialsGroupBox = new System.Windows.Forms.GroupBox();
            this.PolnomochList = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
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
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.doveritelComboBox = new System.Windows.Forms.ComboBox();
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
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.DoverKPPList = new Courier.NET.VisualComponents.CourierTextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.SubstKPPCheckbox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.groupBox2.SuspendLayout();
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
            this.groupBox6.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // AbnExtInfo
            // 
            this.AbnExtInfo.Size = new System.Drawing.Size(484, 69);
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
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(81, 74);
            // 
            // KPPEditBox
            // 
            this.KPPEditBox.CheckPattern = "^(([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})|000000000)$" +
                "";
            this.KPPEditBox.Size = new System.Drawing.Size(128, 20);
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.Color.Black;
            // 
            // label7
            // 
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.Visible = false;
            // 
            // PasswordBox
            // 
            this.PasswordBox.Enabled = false;
            this.PasswordBox.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(3, 247);
            this.groupBox2.Size = new System.Drawing.Size(490, 88);
            // 
            // AutocheckMailBox
            // 
            this.AutocheckMailBox.ForeColor = System.Drawing.Color.Black;
            // 
            // RoutesTitleLabel
            // 
            this.RoutesTitleLabel.Location = new System.Drawing.Point(3, 335);
            this.RoutesTitleLabel.Visible = false;
            // 
            // CreateSverkaAccBtn
            // 
            this.CreateSverkaAccBtn.ForeColor = System.Drawing.Color.Black;
            this.CreateSverkaAccBtn.Size = new System.Drawing.Size(473, 23);
            // 
            // AddWarrantToOwnNBO
            // 
            this.AddWarrantToOwnNBO.ForeColor = System.Drawing.Color.Black;
            this.AddWarrantToOwnNBO.Size = new System.Drawing.Size(181, 21);
            // 
            // AddWarrantLabel
            // 
            this.AddWarrantLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.linkLabel2);
            this.tabPageMain.Size = new System.Drawing.Size(496, 464);
            this.tabPageMain.Controls.SetChildIndex(this.AddWarrantToOwnNBO, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AddWarrantLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardTextEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CreateSverkaAccBtn, 0);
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
            this.tabPageMain.Controls.SetChildIndex(this.linkLabel2, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageWarrant);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Size = new System.Drawing.Size(504, 490);
            this.tabControl1.Controls.SetChildIndex(this.tabPage1, 0);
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
            this.typeComboBox.Size = new System.Drawing.Size(50, 21);
            this.typeComboBox.TabIndex = 1;
            // 
            // EmailLabel
            // 
            this.EmailLabel.Location = new System.Drawing.Point(198, 103);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.Enabled = false;
            this.emailTextBox.Location = new System.Drawing.Point(221, 100);
            this.emailTextBox.Size = new System.Drawing.Size(128, 20);
            this.emailTextBox.TabIndex = 0;
            this.emailTextBox.Visible = false;
            // 
            // nameTextBox
            // 
            this.nameTextBox.Size = new System.Drawing.Size(303, 20);
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 490);
            this.panel1.Size = new System.Drawing.Size(504, 40);
            // 
            // certs
            // 
            this.certs.Size = new System.Drawing.Size(496, 514);
            // 
            // certListView
            // 
            this.certListView.Size = new System.Drawing.Size(496, 469);
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.Enabled = false;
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
            this.tabPageUsers.Size = new System.Drawing.Size(482, 482);
            // 
            // usersListView
            // 
            this.usersListView.Size = new System.Drawing.Size(476, 444);
            // 
            // tabPageSubAbonents
            // 
            this.tabPageSubAbonents.Size = new System.Drawing.Size(482, 482);
            // 
            // abonentsListView
            // 
            this.abonentsListView.Size = new System.Drawing.Size(476, 415);
            // 
            // panelSubAbn
            // 
            this.panelSubAbn.Size = new System.Drawing.Size(476, 32);
            // 
            // tabPageExtra
            // 
            this.tabPageExtra.Size = new System.Drawing.Size(496, 514);
            // 
            // panelUsers
            // 
            this.panelUsers.Size = new System.Drawing.Size(476, 32);
            // 
            // AdditionalTabControl
            // 
            this.AdditionalTabControl.Size = new System.Drawing.Size(490, 508);
            // 
            // panelCerts
            // 
            this.panelCerts.Size = new System.Drawing.Size(496, 32);
            // 
            // AbnCardTextEdit
            // 
            this.AbnCardTextEdit.Size = new System.Drawing.Size(50, 20);
            // 
            // tabPageWarrant
            // 
            this.tabPageWarrant.Controls.Add(this.credentialsGroupBox);
            this.tabPageWarrant.Controls.Add(this.groupBox6);
            this.tabPageWarrant.Controls.Add(this.groupBox3);
            this.tabPageWarrant.Controls.Add(this.groupBox1);
            this.tabPageWarrant.Location = new System.Drawing.Point(4, 22);
            this.tabPageWarrant.Name = "tabPageWarrant";
            this.tabPageWarrant.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabPageWarrant.Size = new System.Drawing.Size(496, 464);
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
            this.credentialsGroupBox.Location = new System.Drawing.Point(3, 149);
            this.credentialsGroupBox.Name = "credentialsGroupBox";
            this.credentialsGroupBox.Size = new System.Drawing.Size(490, 312);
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
            this.PolnomochList.Size = new System.Drawing.Size(484, 144);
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
            this.groupBox5.Location = new System.Drawing.Point(3, 160);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(484, 47);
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
            this.fizLicoComboBox.Size = new System.Drawing.Size(473, 21);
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
            this.groupBox4.Location = new System.Drawing.Point(3, 207);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(484, 102);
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
            this.okatoTB.Size = new System.Drawing.Size(154, 20);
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
            this.kppTB.Size = new System.Drawing.Size(214, 20);
            this.kppTB.TabIndex = 26;
            // 
            // resetButton
            // 
            this.resetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.resetButton.Location = new System.Drawing.Point(406, 13);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(75, 23);
            this.resetButton.TabIndex = 1;
            this.resetButton.Text = "Сбросить";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.doveritelComboBox);
            this.groupBox6.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox6.Location = new System.Drawing.Point(3, 101);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(490, 48);
            this.groupBox6.TabIndex = 31;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Доверитель";
            // 
            // doveritelComboBox
            // 
            this.doveritelComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.doveritelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.doveritelComboBox.FormattingEnabled = true;
            this.doveritelComboBox.Location = new System.Drawing.Point(5, 19);
            this.doveritelComboBox.Name = "doveritelComboBox";
            this.doveritelComboBox.Size = new System.Drawing.Size(477, 21);
            this.doveritelComboBox.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.certifierComboBox);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(3, 53);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(490, 48);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Удостоверитель";
            // 
            // certifierComboBox
            // 
            this.certifierComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.certifierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.certifierComboBox.FormattingEnabled = true;
            this.certifierComboBox.Location = new System.Drawing.Point(5, 19);
            this.certifierComboBox.Name = "certifierComboBox";
            this.certifierComboBox.Size = new System.Drawing.Size(477, 21);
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
            this.groupBox1.Size = new System.Drawing.Size(490, 50);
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
            this.courierDatePicker2.ExternalXMLDateFormat = null;
            this.courierDatePicker2.ExternalXMLField = null;
            this.courierDatePicker2.ExternalXMLWriteEmpty = false;
            this.courierDatePicker2.form = null;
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
            this.courierDatePicker1.ExternalXMLDateFormat = null;
            this.courierDatePicker1.ExternalXMLField = null;
            this.courierDatePicker1.ExternalXMLWriteEmpty = false;
            this.courierDatePicker1.form = null;
            this.courierDatePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.courierDatePicker1.IsDocHeader = false;
            this.courierDatePicker1.IsExternalXMLAttr = false;
            this.courierDatePicker1.Location = new System.Drawing.Point(212, 20);
            this.courierDatePicker1.Name = "courierDatePicker1";
            this.courierDatePicker1.Required = false;
            this.courierDatePicker1.ShowCheckBox = true;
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
            this.doveritNum.Description = "Номер доверенности";
            this.doveritNum.DontCheckEmpty = false;
            this.doveritNum.ExternalXMLField = null;
            this.doveritNum.ExternalXMLWriteEmpty = false;
            this.doveritNum.ForeColor = System.Drawing.Color.Black;
            this.doveritNum.form = null;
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
            this.linkLabel2.Location = new System.Drawing.Point(6, 123);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(259, 15);
            this.linkLabel2.TabIndex = 52;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Text = "Перейти на закладку \"Доверенность\"";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox7);
            this.tabPage1.Controls.Add(this.panel3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabPage1.Size = new System.Drawing.Size(496, 514);
            this.tabPage1.TabIndex = 5;
            this.tabPage1.Text = "Филиалы";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.DoverKPPList);
            this.groupBox7.Controls.Add(this.label15);
            this.groupBox7.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox7.Location = new System.Drawing.Point(3, 45);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(490, 227);
            this.groupBox7.TabIndex = 6;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Список КПП для ИСоП";
            // 
            // DoverKPPList
            // 
            this.DoverKPPList.BackColor = System.Drawing.Color.AntiqueWhite;
            this.DoverKPPList.CheckPattern = null;
            this.DoverKPPList.DefaultProperty = null;
            this.DoverKPPList.Description = null;
            this.DoverKPPList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DoverKPPList.DontCheckEmpty = false;
            this.DoverKPPList.ExternalXMLField = null;
            this.DoverKPPList.ExternalXMLWriteEmpty = false;
            this.DoverKPPList.ForeColor = System.Drawing.Color.Black;
            this.DoverKPPList.form = null;
            this.DoverKPPList.IsDocHeader = false;
            this.DoverKPPList.IsExternalXMLAttr = false;
            this.DoverKPPList.Location = new System.Drawing.Point(3, 16);
            this.DoverKPPList.Multiline = true;
            this.DoverKPPList.Name = "DoverKPPList";
            this.DoverKPPList.Required = false;
            this.DoverKPPList.Size = new System.Drawing.Size(484, 165);
            this.DoverKPPList.TabIndex = 4;
            this.DoverKPPList.ToolTipText = null;
            this.DoverKPPList.TrimTextValue = false;
            this.DoverKPPList.XmlTagName = "ДоверСписокКПП";
            // 
            // label15
            // 
            this.label15.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label15.ForeColor = System.Drawing.Color.DimGray;
            this.label15.Location = new System.Drawing.Point(3, 181);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(484, 43);
            this.label15.TabIndex = 2;
            this.label15.Text = "Если список пуст, доверенность будет предлагаться только при полном совпадении КПП" +
                " или при КПП вида 00000000. Вы можете вносить КПП в виде масок вида 7805* через " +
                "запятую";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.SubstKPPCheckbox);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(490, 42);
            this.panel3.TabIndex = 5;
            // 
            // SubstKPPCheckbox
            // 
            this.SubstKPPCheckbox.AutoSize = true;
            this.SubstKPPCheckbox.CheckPattern = null;
            this.SubstKPPCheckbox.Description = null;
            this.SubstKPPCheckbox.DontCheckEmpty = false;
            this.SubstKPPCheckbox.ExternalXMLField = null;
            this.SubstKPPCheckbox.ExternalXMLWriteEmpty = false;
            this.SubstKPPCheckbox.form = null;
            this.SubstKPPCheckbox.IsDocHeader = false;
            this.SubstKPPCheckbox.IsExternalXMLAttr = false;
            this.SubstKPPCheckbox.Location = new System.Drawing.Point(14, 12);
            this.SubstKPPCheckbox.Name = "SubstKPPCheckbox";
            this.SubstKPPCheckbox.Required = false;
            this.SubstKPPCheckbox.Size = new System.Drawing.Size(300, 17);
            this.SubstKPPCheckbox.TabIndex = 0;
            this.SubstKPPCheckbox.Text = "Подменять КПП в доверенности на КПП из файла отчётности";
            this.SubstKPPCheckbox.ToolTipText = "КПП при генерации ИСоП будет подменяться, даже если он не 000000000";
            this.SubstKPPCheckbox.UseVisualStyleBackColor = true;
            this.SubstKPPCheckbox.XmlTagName = "ДоверПодменаКПП";
            // 
            // PredstLicoEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 530);
            this.Name = "PredstLicoEditForm";
            this.Text = "Информация о представляемом лице";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.groupBox2.ResumeLayout(false);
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
            this.groupBox6.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        public override string AbnType
        {
            get
            {
                return "ПредстЛицо";
            }
            set
            {
                base.AbnType = value;
            }
        }
        System.Collections.Generic.List<CourierNETLib.DB.CourierAbonentUdostoveritel> certifiers = null;
        System.Collections.Generic.List<CourierNETLib.DB.CourierAbonentDoveritel> doveritels = null;
        private Courier.NET.VisualComponents.CourierDatePicker courierDatePicker2;


        private Courier.NET.VisualComponents.CourierDatePicker courierDatePicker1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private Courier.NET.VisualComponents.CourierTextBox doveritNum;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox certifierComboBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TabPage tabPageWarrant;
        private System.Windows.Forms.GroupBox credentialsGroupBox;
        protected System.Windows.Forms.ListView PolnomochList;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.ComboBox fizLicoComboBox;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.TextBox okatoTB;
        private System.Windows.Forms.TextBox innTb;
        private System.Windows.Forms.RadioButton flRadioButton;
        private System.Windows.Forms.RadioButton ulRadioButton;
        private System.Windows.Forms.TextBox kppTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;

        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.ComboBox doveritelComboBox;
        private Courier.NET.VisualComponents.CourierCheckBox SubstKPPCheckbox;
        private Courier.NET.VisualComponents.CourierTextBox DoverKPPList;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Panel panel3;
    }
}
