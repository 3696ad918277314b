namespace Courier.NET
{
	partial class TaxpayerEditForm
	{
		private System.ComponentModel.IContainer components = null;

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
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.label5 = new System.Windows.Forms.Label();
			this.TaxCodeBox = new Courier.NET.VisualComponents.CourierTextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.PasswordBox = new Courier.NET.VisualComponents.CourierTextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.KPPEditBox = new Courier.NET.VisualComponents.CourierTextBox();
			this.RoutesList = new Courier.NET.VisualComponents.CourierGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.AccountRepresentativeBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.AbnExtInfo = new Courier.NET.VisualComponents.CourierSubEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.AutocheckMailBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.RoutesTitleLabel = new System.Windows.Forms.Label();
			this.CreateSverkaAccBtn = new System.Windows.Forms.Button();
			this.courierTextBox3 = new Courier.NET.VisualComponents.CourierTextBox();
			this.AddWarrantToOwnNBO = new Courier.NET.VisualComponents.CourierComboBox();
			this.AddWarrantLabel = new System.Windows.Forms.Label();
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
			((System.ComponentModel.ISupportInitialize)(this.RoutesList)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabPageMain
			// 
			this.tabPageMain.Controls.Add(this.AddWarrantLabel);
			this.tabPageMain.Controls.Add(this.AddWarrantToOwnNBO);
			this.tabPageMain.Controls.Add(this.courierTextBox3);
			this.tabPageMain.Controls.Add(this.CreateSverkaAccBtn);
			this.tabPageMain.Controls.Add(this.groupBox2);
			this.tabPageMain.Controls.Add(this.RoutesTitleLabel);
			this.tabPageMain.Controls.Add(this.AutocheckMailBox);
			this.tabPageMain.Controls.Add(this.AccountRepresentativeBox);
			this.tabPageMain.Controls.Add(this.KPPEditBox);
			this.tabPageMain.Controls.Add(this.TaxCodeBox);
			this.tabPageMain.Controls.Add(this.label8);
			this.tabPageMain.Controls.Add(this.label5);
			this.tabPageMain.Controls.Add(this.PasswordBox);
			this.tabPageMain.Controls.Add(this.label7);
			this.tabPageMain.Controls.Add(this.RoutesList);
			this.tabPageMain.ForeColor = System.Drawing.Color.Black;
			this.tabPageMain.Size = new System.Drawing.Size(496, 506);
			this.tabPageMain.Text = "Данные НП";
			this.tabPageMain.Controls.SetChildIndex(this.AbnCardLabel, 0);
			this.tabPageMain.Controls.SetChildIndex(this.AbnCardTextEdit, 0);
			this.tabPageMain.Controls.SetChildIndex(this.RoutesList, 0);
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
			this.tabPageMain.Controls.SetChildIndex(this.AutocheckMailBox, 0);
			this.tabPageMain.Controls.SetChildIndex(this.RoutesTitleLabel, 0);
			this.tabPageMain.Controls.SetChildIndex(this.groupBox2, 0);
			this.tabPageMain.Controls.SetChildIndex(this.CreateSverkaAccBtn, 0);
			this.tabPageMain.Controls.SetChildIndex(this.courierTextBox3, 0);
			this.tabPageMain.Controls.SetChildIndex(this.AddWarrantToOwnNBO, 0);
			this.tabPageMain.Controls.SetChildIndex(this.AddWarrantLabel, 0);
			// 
			// tabControl1
			// 
			this.tabControl1.ForeColor = System.Drawing.Color.Black;
			this.tabControl1.Size = new System.Drawing.Size(504, 532);
			this.tabControl1.TabIndex = 0;
			// 
			// blockedCheckBox
			// 
			this.blockedCheckBox.ForeColor = System.Drawing.Color.Silver;
			this.blockedCheckBox.Location = new System.Drawing.Point(339, 6);
			this.blockedCheckBox.TabIndex = 6;
			// 
			// emailErrorLabel
			// 
			this.emailErrorLabel.Location = new System.Drawing.Point(146, 69);
			// 
			// typeComboBox
			// 
			this.typeComboBox.ForeColor = System.Drawing.Color.Silver;
			this.typeComboBox.Location = new System.Drawing.Point(355, 123);
			this.typeComboBox.Size = new System.Drawing.Size(0, 21);
			this.typeComboBox.TabIndex = 7;
			this.typeComboBox.Visible = false;
			// 
			// typeLabel
			// 
			this.typeLabel.ForeColor = System.Drawing.Color.Silver;
			this.typeLabel.Location = new System.Drawing.Point(316, 126);
			this.typeLabel.Visible = false;
			// 
			// EmailLabel
			// 
			this.EmailLabel.ForeColor = System.Drawing.Color.Black;
			// 
			// emailTextBox
			// 
			this.emailTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.emailTextBox.ForeColor = System.Drawing.Color.Black;
			this.emailTextBox.Location = new System.Drawing.Point(180, 69);
			this.emailTextBox.Size = new System.Drawing.Size(308, 20);
			this.emailTextBox.TabIndex = 3;
			// 
			// codeTextBox
			// 
			this.codeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.codeTextBox.ForeColor = System.Drawing.Color.Black;
			this.codeTextBox.Location = new System.Drawing.Point(180, 45);
			this.codeTextBox.Size = new System.Drawing.Size(115, 20);
			this.codeTextBox.TextChanged += new System.EventHandler(this.codeTextBox_TextChanged);
			// 
			// nameTextBox
			// 
			this.nameTextBox.ForeColor = System.Drawing.Color.Black;
			this.nameTextBox.Location = new System.Drawing.Point(180, 19);
			this.nameTextBox.MaxLength = 1000;
			this.nameTextBox.Size = new System.Drawing.Size(308, 20);
			// 
			// CodeLabel
			// 
			this.CodeLabel.ForeColor = System.Drawing.Color.Black;
			this.CodeLabel.Size = new System.Drawing.Size(34, 13);
			this.CodeLabel.Text = "ИНН:";
			// 
			// AbnNameLabel
			// 
			this.AbnNameLabel.ForeColor = System.Drawing.Color.Black;
			// 
			// okButton
			// 
			this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
			this.okButton.Location = new System.Drawing.Point(11, 13);
			this.okButton.UseCompatibleTextRendering = true;
			// 
			// cancelButton
			// 
			this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
			this.cancelButton.Location = new System.Drawing.Point(92, 13);
			this.cancelButton.UseCompatibleTextRendering = true;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.ForeColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(0, 532);
			this.panel1.Size = new System.Drawing.Size(504, 48);
			this.panel1.TabIndex = 1;
			// 
			// certs
			// 
			this.certs.ForeColor = System.Drawing.Color.Black;
			this.certs.Size = new System.Drawing.Size(501, 325);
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
			this.certListView.Size = new System.Drawing.Size(501, 280);
			// 
			// identifierTextBox
			// 
			this.identifierTextBox.ForeColor = System.Drawing.Color.Black;
			this.identifierTextBox.Location = new System.Drawing.Point(180, 97);
			this.identifierTextBox.Size = new System.Drawing.Size(308, 20);
			// 
			// subjIdLabel
			// 
			this.subjIdLabel.ForeColor = System.Drawing.Color.Black;
			this.subjIdLabel.Location = new System.Drawing.Point(80, 100);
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
			this.tabPageUsers.Size = new System.Drawing.Size(487, 293);
			// 
			// usersListView
			// 
			this.usersListView.ForeColor = System.Drawing.Color.Black;
			this.usersListView.Size = new System.Drawing.Size(481, 255);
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
			this.tabPageSubAbonents.Size = new System.Drawing.Size(487, 293);
			// 
			// abonentsListView
			// 
			this.abonentsListView.ForeColor = System.Drawing.Color.Black;
			this.abonentsListView.Size = new System.Drawing.Size(481, 226);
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
			this.tabPageExtra.Size = new System.Drawing.Size(501, 325);
			// 
			// panelUsers
			// 
			this.panelUsers.ForeColor = System.Drawing.Color.Black;
			// 
			// AdditionalTabControl
			// 
			this.AdditionalTabControl.ForeColor = System.Drawing.Color.Black;
			this.AdditionalTabControl.Size = new System.Drawing.Size(495, 319);
			// 
			// panelCerts
			// 
			this.panelCerts.ForeColor = System.Drawing.Color.Black;
			// 
			// AbnCardTextEdit
			// 
			this.AbnCardTextEdit.ForeColor = System.Drawing.Color.Black;
			this.AbnCardTextEdit.Location = new System.Drawing.Point(376, 171);
			this.AbnCardTextEdit.Size = new System.Drawing.Size(0, 20);
			// 
			// AbnCardLabel
			// 
			this.AbnCardLabel.ForeColor = System.Drawing.Color.Black;
			this.AbnCardLabel.Location = new System.Drawing.Point(336, 174);
			// 
			// editCurrUserBtn
			// 
			this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
			this.editCurrUserBtn.UseCompatibleTextRendering = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(82, 152);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 13);
			this.label5.TabIndex = 43;
			this.label5.Text = "Код НО:";
			// 
			// TaxCodeBox
			// 
			this.TaxCodeBox.BackColor = System.Drawing.Color.White;
			this.TaxCodeBox.CheckPattern = "^\\d{4}$";
			this.TaxCodeBox.DefaultProperty = null;
			this.TaxCodeBox.Description = "Код НО";
			this.TaxCodeBox.DontCheckEmpty = false;
			this.TaxCodeBox.ExternalXMLField = null;
			this.TaxCodeBox.ExternalXMLWriteEmpty = false;
			this.TaxCodeBox.ForeColor = System.Drawing.Color.Black;
			this.TaxCodeBox.form = null;
			this.TaxCodeBox.IsDocHeader = false;
			this.TaxCodeBox.IsExternalXMLAttr = false;
			this.TaxCodeBox.Location = new System.Drawing.Point(180, 149);
			this.TaxCodeBox.MaxLength = 4;
			this.TaxCodeBox.Name = "TaxCodeBox";
			this.TaxCodeBox.Required = true;
			this.TaxCodeBox.Size = new System.Drawing.Size(60, 20);
			this.TaxCodeBox.TabIndex = 5;
			this.TaxCodeBox.ToolTipText = null;
			this.TaxCodeBox.TrimTextValue = false;
			this.TaxCodeBox.XmlTagName = "КодНО";
			this.TaxCodeBox.TextChanged += new System.EventHandler(this.TaxCodeBox_TextChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(80, 126);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(48, 13);
			this.label7.TabIndex = 48;
			this.label7.Text = "Пароль:";
			// 
			// PasswordBox
			// 
			this.PasswordBox.BackColor = System.Drawing.Color.White;
			this.PasswordBox.CheckPattern = null;
			this.PasswordBox.DefaultProperty = null;
			this.PasswordBox.Description = "Пароль на сервере";
			this.PasswordBox.DontCheckEmpty = false;
			this.PasswordBox.ExternalXMLField = null;
			this.PasswordBox.ExternalXMLWriteEmpty = false;
			this.PasswordBox.ForeColor = System.Drawing.Color.Black;
			this.PasswordBox.form = null;
			this.PasswordBox.IsDocHeader = false;
			this.PasswordBox.IsExternalXMLAttr = false;
			this.PasswordBox.Location = new System.Drawing.Point(180, 123);
			this.PasswordBox.Name = "PasswordBox";
			this.PasswordBox.PasswordChar = '*';
			this.PasswordBox.Required = true;
			this.PasswordBox.Size = new System.Drawing.Size(115, 20);
			this.PasswordBox.TabIndex = 4;
			this.PasswordBox.ToolTipText = null;
			this.PasswordBox.TrimTextValue = false;
			this.PasswordBox.XmlTagName = "ПарольСОЭД";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(316, 48);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(33, 13);
			this.label8.TabIndex = 50;
			this.label8.Text = "КПП:";
			// 
			// KPPEditBox
			// 
			this.KPPEditBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.KPPEditBox.BackColor = System.Drawing.Color.AntiqueWhite;
			this.KPPEditBox.CheckPattern = "^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$";
			this.KPPEditBox.DefaultProperty = null;
			this.KPPEditBox.Description = "КПП";
			this.KPPEditBox.DontCheckEmpty = false;
			this.KPPEditBox.ExternalXMLField = null;
			this.KPPEditBox.ExternalXMLWriteEmpty = false;
			this.KPPEditBox.ForeColor = System.Drawing.Color.Black;
			this.KPPEditBox.form = null;
			this.KPPEditBox.IsDocHeader = false;
			this.KPPEditBox.IsExternalXMLAttr = false;
			this.KPPEditBox.Location = new System.Drawing.Point(355, 45);
			this.KPPEditBox.MaxLength = 9;
			this.KPPEditBox.Name = "KPPEditBox";
			this.KPPEditBox.Required = false;
			this.KPPEditBox.Size = new System.Drawing.Size(133, 20);
			this.KPPEditBox.TabIndex = 2;
			this.KPPEditBox.ToolTipText = null;
			this.KPPEditBox.TrimTextValue = false;
			this.KPPEditBox.XmlTagName = "КПП";
			this.KPPEditBox.TextChanged += new System.EventHandler(this.KPPEditBox_TextChanged);
			// 
			// RoutesList
			// 
			this.RoutesList.CheckPattern = null;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.RoutesList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.RoutesList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.RoutesList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2});
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.RoutesList.DefaultCellStyle = dataGridViewCellStyle2;
			this.RoutesList.Description = null;
			this.RoutesList.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.RoutesList.DontCheckEmpty = false;
			this.RoutesList.ExternalColumnAttrs = null;
			this.RoutesList.ExternalXMLField = null;
			this.RoutesList.ExternalXMLWriteEmpty = false;
			this.RoutesList.form = null;
			this.RoutesList.GridControls = null;
			this.RoutesList.IsDocHeader = false;
			this.RoutesList.Location = new System.Drawing.Point(3, 390);
			this.RoutesList.Name = "RoutesList";
			this.RoutesList.RefCategory = null;
			this.RoutesList.RefColumns = null;
			this.RoutesList.Required = false;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.RoutesList.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.RoutesList.Size = new System.Drawing.Size(490, 113);
			this.RoutesList.TabIndex = 0;
			this.RoutesList.ToolTipText = null;
			this.RoutesList.TotalNumField = null;
			this.RoutesList.TrimTextValue = false;
			this.RoutesList.XmlTagName = "МаршрутыПредставления";
			this.RoutesList.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.RoutesList_CellValidating);
			this.RoutesList.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.RoutesList_RowValidating);
			// 
			// Column1
			// 
			this.Column1.HeaderText = "Код НО";
			this.Column1.Name = "Column1";
			this.Column1.Width = 180;
			// 
			// Column2
			// 
			this.Column2.HeaderText = "КПП";
			this.Column2.Name = "Column2";
			this.Column2.Width = 200;
			// 
			// AccountRepresentativeBox
			// 
			this.AccountRepresentativeBox.AutoSize = true;
			this.AccountRepresentativeBox.CheckPattern = null;
			this.AccountRepresentativeBox.Description = "Режим Уполномоченного Представителя";
			this.AccountRepresentativeBox.DontCheckEmpty = false;
			this.AccountRepresentativeBox.ExternalXMLField = null;
			this.AccountRepresentativeBox.ExternalXMLWriteEmpty = false;
			this.AccountRepresentativeBox.form = null;
			this.AccountRepresentativeBox.IsDocHeader = false;
			this.AccountRepresentativeBox.IsExternalXMLAttr = false;
			this.AccountRepresentativeBox.Location = new System.Drawing.Point(10, 183);
			this.AccountRepresentativeBox.Name = "AccountRepresentativeBox";
			this.AccountRepresentativeBox.Required = false;
			this.AccountRepresentativeBox.Size = new System.Drawing.Size(237, 17);
			this.AccountRepresentativeBox.TabIndex = 8;
			this.AccountRepresentativeBox.Text = "Режим Уполномоченного Представителя";
			this.AccountRepresentativeBox.ToolTipText = null;
			this.AccountRepresentativeBox.UseVisualStyleBackColor = true;
			this.AccountRepresentativeBox.XmlTagName = "РежимУП";
			this.AccountRepresentativeBox.CheckedChanged += new System.EventHandler(this.AccountRepresentativeBox_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.AbnExtInfo);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupBox2.Location = new System.Drawing.Point(3, 296);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(490, 81);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Доп. сведения (для заполнения доверенностей, запросов на ИОН и т.д.)";
			// 
			// AbnExtInfo
			// 
			this.AbnExtInfo.CheckPattern = null;
			this.AbnExtInfo.Description = null;
			this.AbnExtInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AbnExtInfo.DontCheckEmpty = false;
			this.AbnExtInfo.ExternalXMLField = null;
			this.AbnExtInfo.ExternalXMLWriteEmpty = false;
			this.AbnExtInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.AbnExtInfo.form = null;
			this.AbnExtInfo.InfoLabelTemplate = new string[] {
			"ОГРН(ИП):{$OGRN}",
			"Адрес:{$Address/Index}, {$Address/RegionCode}, Код города {$Address/City}",
			"{$Address/Street},{$Address/House}",
			"Руководитель: {$LastName1} {$FirstName1} {$MiddleName1} {$ИННФЛ}"};
			this.AbnExtInfo.IsDocHeader = false;
			this.AbnExtInfo.IsExternalXMLAttr = false;
			this.AbnExtInfo.Location = new System.Drawing.Point(3, 16);
			this.AbnExtInfo.Name = "AbnExtInfo";
			this.AbnExtInfo.Required = false;
			this.AbnExtInfo.Size = new System.Drawing.Size(484, 62);
			this.AbnExtInfo.SubEditForm = "OrgExtInfo";
			this.AbnExtInfo.TabIndex = 0;
			this.AbnExtInfo.ToolTipText = null;
			this.AbnExtInfo.XmlTagName = "ExtInfo";
			this.AbnExtInfo.BeforeFormShown += new System.EventHandler(this.AbnExtInfo_BeforeFormShown);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 100);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(123, 13);
			this.label1.TabIndex = 56;
			this.label1.Text = "Оператор услуги ЕГРН";
			// 
			// AutocheckMailBox
			// 
			this.AutocheckMailBox.AutoSize = true;
			this.AutocheckMailBox.Checked = true;
			this.AutocheckMailBox.CheckPattern = null;
			this.AutocheckMailBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.AutocheckMailBox.Description = "Сняв флажок, Вы можете отключить этот аккаунт ри автоматической проверке состояния почтового ящика либо при выборе опции обмена по всем учетным записям";
			this.AutocheckMailBox.DontCheckEmpty = false;
			this.AutocheckMailBox.ExternalXMLField = null;
			this.AutocheckMailBox.ExternalXMLWriteEmpty = false;
			this.AutocheckMailBox.form = null;
			this.AutocheckMailBox.IsDocHeader = false;
			this.AutocheckMailBox.IsExternalXMLAttr = false;
			this.AutocheckMailBox.Location = new System.Drawing.Point(11, 234);
			this.AutocheckMailBox.Name = "AutocheckMailBox";
			this.AutocheckMailBox.Required = false;
			this.AutocheckMailBox.Size = new System.Drawing.Size(402, 17);
			this.AutocheckMailBox.TabIndex = 52;
			this.AutocheckMailBox.Text = "Этот аккаунт активен при обмене по всем ящикам и автопроверке почты";
			this.AutocheckMailBox.ToolTipText = null;
			this.AutocheckMailBox.UseVisualStyleBackColor = true;
			this.AutocheckMailBox.XmlTagName = "AutoCheckMail";
			// 
			// RoutesTitleLabel
			// 
			this.RoutesTitleLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.RoutesTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.RoutesTitleLabel.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.RoutesTitleLabel.Location = new System.Drawing.Point(3, 377);
			this.RoutesTitleLabel.Name = "RoutesTitleLabel";
			this.RoutesTitleLabel.Size = new System.Drawing.Size(490, 13);
			this.RoutesTitleLabel.TabIndex = 1;
			this.RoutesTitleLabel.Text = "Маршруты представления";
			// 
			// CreateSverkaAccBtn
			// 
			this.CreateSverkaAccBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.CreateSverkaAccBtn.Location = new System.Drawing.Point(10, 267);
			this.CreateSverkaAccBtn.Name = "CreateSverkaAccBtn";
			this.CreateSverkaAccBtn.Size = new System.Drawing.Size(478, 23);
			this.CreateSverkaAccBtn.TabIndex = 53;
			this.CreateSverkaAccBtn.Text = "Создать учетную запись Участника Сверки с контрагентами";
			this.CreateSverkaAccBtn.UseVisualStyleBackColor = true;
			this.CreateSverkaAccBtn.Click += new System.EventHandler(this.Create_Click);
			// 
			// courierTextBox3
			// 
			this.courierTextBox3.BackColor = System.Drawing.Color.AntiqueWhite;
			this.courierTextBox3.CheckPattern = null;
			this.courierTextBox3.DefaultProperty = null;
			this.courierTextBox3.Description = null;
			this.courierTextBox3.DontCheckEmpty = false;
			this.courierTextBox3.Enabled = false;
			this.courierTextBox3.ExternalXMLField = null;
			this.courierTextBox3.ExternalXMLWriteEmpty = false;
			this.courierTextBox3.ForeColor = System.Drawing.Color.Black;
			this.courierTextBox3.form = null;
			this.courierTextBox3.IsDocHeader = false;
			this.courierTextBox3.IsExternalXMLAttr = false;
			this.courierTextBox3.Location = new System.Drawing.Point(245, 149);
			this.courierTextBox3.Name = "courierTextBox3";
			this.courierTextBox3.Required = false;
			this.courierTextBox3.Size = new System.Drawing.Size(50, 20);
			this.courierTextBox3.TabIndex = 54;
			this.courierTextBox3.ToolTipText = null;
			this.courierTextBox3.TrimTextValue = false;
			this.courierTextBox3.Visible = false;
			this.courierTextBox3.XmlTagName = "SverkaAsked";
			// 
			// AddWarrantToOwnNBO
			// 
			this.AddWarrantToOwnNBO.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.AddWarrantToOwnNBO.BackColor = System.Drawing.Color.White;
			this.AddWarrantToOwnNBO.CheckPattern = null;
			this.AddWarrantToOwnNBO.Description = null;
			this.AddWarrantToOwnNBO.DontCheckEmpty = false;
			this.AddWarrantToOwnNBO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.AddWarrantToOwnNBO.ExternalXMLField = null;
			this.AddWarrantToOwnNBO.ExternalXMLWriteEmpty = false;
			this.AddWarrantToOwnNBO.form = null;
			this.AddWarrantToOwnNBO.FormattingEnabled = true;
			this.AddWarrantToOwnNBO.IsDocHeader = false;
			this.AddWarrantToOwnNBO.IsExternalXMLAttr = false;
			this.AddWarrantToOwnNBO.Items.AddRange(new object[] {
			"Определять автоматически|auto",
			"Не прикладывать|false",
			"Прикладывать всегда|true"});
			this.AddWarrantToOwnNBO.ItemTextFormat = null;
			this.AddWarrantToOwnNBO.Location = new System.Drawing.Point(245, 206);
			this.AddWarrantToOwnNBO.Name = "AddWarrantToOwnNBO";
			this.AddWarrantToOwnNBO.Reference = null;
			this.AddWarrantToOwnNBO.Required = true;
			this.AddWarrantToOwnNBO.ShowItemsToolTip = false;
			this.AddWarrantToOwnNBO.Size = new System.Drawing.Size(243, 21);
			this.AddWarrantToOwnNBO.TabIndex = 55;
			this.AddWarrantToOwnNBO.ToolTipText = null;
			this.AddWarrantToOwnNBO.XmlTagName = "ДоверНаСвоюНБО";
			// 
			// AddWarrantLabel
			// 
			this.AddWarrantLabel.AutoSize = true;
			this.AddWarrantLabel.Location = new System.Drawing.Point(8, 210);
			this.AddWarrantLabel.Name = "AddWarrantLabel";
			this.AddWarrantLabel.Size = new System.Drawing.Size(217, 13);
			this.AddWarrantLabel.TabIndex = 56;
			this.AddWarrantLabel.Text = "Доверенность к собственной отчетности";
			// 
			// TaxpayerEditForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(504, 580);
			this.Name = "TaxpayerEditForm";
			this.Shown += new System.EventHandler(this.TaxpayerEditForm_Shown);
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
			((System.ComponentModel.ISupportInitialize)(this.RoutesList)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
