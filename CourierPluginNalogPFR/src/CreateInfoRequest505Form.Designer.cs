using System;
namespace CourierPluginNalogPFR
{
    partial class CreateInfoRequest505Form
    {
        public const string knd = "1166101";

        /// <summary>
        /// Gets or sets a value indicating whether это УЛ
        /// </summary>
        /// <value>
        ///   <c>true</c> значит это УЛ (10 знаков). 
        /// </value>
        public bool IsSenderUL { get; set; }

        public System.Windows.Forms.ToolStripButton FIASBtn;

        public System.Windows.Forms.GroupBox groupBox4;

        public Courier.NET.VisualComponents.CourierComboBox responseType;
        public Courier.NET.VisualComponents.CourierComboBox requestType;
        public Courier.NET.VisualComponents.CourierDatePicker endDate;
        public Courier.NET.VisualComponents.CourierDatePicker startDate;
        public Courier.NET.VisualComponents.ReferencePickerWithDropdown taxAgency;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label22;

        public Courier.NET.DB.CourierAbonent payerAbn = null;

        public Courier.NET.VisualComponents.CourierGridView KBKList;

        private System.Windows.Forms.Label NonReqHintLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.Button addPairButton;
        public System.Windows.Forms.Button removePairButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        public Courier.NET.VisualComponents.CourierComboBox signerComboBox;
        public Courier.NET.VisualComponents.CourierDBListComboBox npComboBox;
        private System.Windows.Forms.Label label3;
        public Courier.NET.VisualComponents.CourierComboBox kppTextBox;

        protected string currentOrgDirectorFIO = "";
        private System.Windows.Forms.LinkLabel linkLabel1;
        protected System.Windows.Forms.Label EndPeriodLabel;
        protected System.Windows.Forms.Label StartPeriodLabel;
        public System.Windows.Forms.Label label21;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private Courier.NET.VisualComponents.CourierCheckBox KBKCheckBox;
        private WindowsFormsAero.ThemeText.ThemedLabel mode0000Label;

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.responseType = new Courier.NET.VisualComponents.CourierComboBox();
            this.requestType = new Courier.NET.VisualComponents.CourierComboBox();
            this.endDate = new Courier.NET.VisualComponents.CourierDatePicker();
            this.startDate = new Courier.NET.VisualComponents.CourierDatePicker();
            this.taxAgency = new Courier.NET.VisualComponents.ReferencePickerWithDropdown();
            this.EndPeriodLabel = new System.Windows.Forms.Label();
            this.StartPeriodLabel = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.KBKList = new Courier.NET.VisualComponents.CourierGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NonReqHintLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.kppTextBox = new Courier.NET.VisualComponents.CourierComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.signerComboBox = new Courier.NET.VisualComponents.CourierComboBox();
            this.npComboBox = new Courier.NET.VisualComponents.CourierDBListComboBox();
            this.addPairButton = new System.Windows.Forms.Button();
            this.removePairButton = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.KBKCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.mode0000Label = new WindowsFormsAero.ThemeText.ThemedLabel();
            this.panel1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.KBKList)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.mode0000Label);
            this.panel1.Controls.Add(this.KBKCheckBox);
            this.panel1.Controls.Add(this.addPairButton);
            this.panel1.Controls.Add(this.removePairButton);
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 380);
            this.panel1.Size = new System.Drawing.Size(748, 69);
            this.panel1.Controls.SetChildIndex(this.F12HintLabel, 0);
            this.panel1.Controls.SetChildIndex(this.removePairButton, 0);
            this.panel1.Controls.SetChildIndex(this.addPairButton, 0);
            this.panel1.Controls.SetChildIndex(this.KBKCheckBox, 0);
            this.panel1.Controls.SetChildIndex(this.mode0000Label, 0);
            // 
            // F12HintLabel
            // 
            this.F12HintLabel.ForeColor = System.Drawing.Color.FloralWhite;
            this.F12HintLabel.Location = new System.Drawing.Point(243, 46);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.responseType);
            this.groupBox4.Controls.Add(this.requestType);
            this.groupBox4.Controls.Add(this.endDate);
            this.groupBox4.Controls.Add(this.startDate);
            this.groupBox4.Controls.Add(this.taxAgency);
            this.groupBox4.Controls.Add(this.EndPeriodLabel);
            this.groupBox4.Controls.Add(this.StartPeriodLabel);
            this.groupBox4.Controls.Add(this.label21);
            this.groupBox4.Controls.Add(this.label20);
            this.groupBox4.Controls.Add(this.label22);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox4.Location = new System.Drawing.Point(0, 138);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(748, 78);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Параметры запроса";
            // 
            // responseType
            // 
            this.responseType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.responseType.BackColor = System.Drawing.Color.White;
            this.responseType.CheckPattern = null;
            this.responseType.Description = "Предпочтительный формат ответа";
            this.responseType.DontCheckEmpty = false;
            this.responseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.responseType.ExternalXMLField = null;
            this.responseType.ExternalXMLWriteEmpty = false;
            this.responseType.form = null;
            this.responseType.FormattingEnabled = true;
            this.responseType.IsDocHeader = false;
            this.responseType.IsExternalXMLAttr = false;
            this.responseType.Items.AddRange(new object[] {
            "XML|2",
            "RTF|1",
            "PDF|4"});
            this.responseType.ItemTextFormat = null;
            this.responseType.Location = new System.Drawing.Point(680, 49);
            this.responseType.Name = "responseType";
            this.responseType.Reference = null;
            this.responseType.Required = true;
            this.responseType.ShowItemsToolTip = false;
            this.responseType.Size = new System.Drawing.Size(62, 21);
            this.responseType.TabIndex = 5;
            this.responseType.ToolTipText = null;
            this.responseType.XmlTagName = "AnswerType";
            // 
            // requestType
            // 
            this.requestType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.requestType.BackColor = System.Drawing.Color.White;
            this.requestType.CheckPattern = null;
            this.requestType.Description = "Вид услуги";
            this.requestType.DontCheckEmpty = false;
            this.requestType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.requestType.DropDownWidth = 500;
            this.requestType.ExternalXMLField = null;
            this.requestType.ExternalXMLWriteEmpty = false;
            this.requestType.form = null;
            this.requestType.IsDocHeader = false;
            this.requestType.IsExternalXMLAttr = false;
            this.requestType.ItemTextFormat = null;
            this.requestType.Location = new System.Drawing.Point(77, 49);
            this.requestType.Name = "requestType";
            this.requestType.Reference = null;
            this.requestType.Required = true;
            this.requestType.ShowItemsToolTip = false;
            this.requestType.Size = new System.Drawing.Size(533, 21);
            this.requestType.TabIndex = 4;
            this.requestType.ToolTipText = null;
            this.requestType.XmlTagName = "Service";
            this.requestType.SelectedIndexChanged += new System.EventHandler(this.requestType_SelectedIndexChanged);
            // 
            // endDate
            // 
            this.endDate.BackColor = System.Drawing.Color.White;
            this.endDate.CheckPattern = null;
            this.endDate.Description = "Конец периода";
            this.endDate.DontCheckEmpty = false;
            this.endDate.ExternalXMLDateFormat = null;
            this.endDate.ExternalXMLField = null;
            this.endDate.ExternalXMLWriteEmpty = false;
            this.endDate.form = null;
            this.endDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.endDate.IsDocHeader = false;
            this.endDate.IsExternalXMLAttr = false;
            this.endDate.Location = new System.Drawing.Point(429, 23);
            this.endDate.Name = "endDate";
            this.endDate.Required = true;
            this.endDate.Size = new System.Drawing.Size(129, 20);
            this.endDate.TabIndex = 3;
            this.endDate.TitleLabel = null;
            this.endDate.ToolTipText = "Конец периода, за который формируется справка";
            this.endDate.XmlTagName = "DateTo";
            // 
            // startDate
            // 
            this.startDate.BackColor = System.Drawing.Color.White;
            this.startDate.CheckPattern = null;
            this.startDate.Description = "Начало периода";
            this.startDate.DontCheckEmpty = false;
            this.startDate.ExternalXMLDateFormat = null;
            this.startDate.ExternalXMLField = null;
            this.startDate.ExternalXMLWriteEmpty = false;
            this.startDate.form = null;
            this.startDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.startDate.IsDocHeader = false;
            this.startDate.IsExternalXMLAttr = false;
            this.startDate.Location = new System.Drawing.Point(267, 23);
            this.startDate.Name = "startDate";
            this.startDate.Required = true;
            this.startDate.Size = new System.Drawing.Size(129, 20);
            this.startDate.TabIndex = 2;
            this.startDate.TitleLabel = null;
            this.startDate.ToolTipText = "Начало периода, за который формируется справка";
            this.startDate.XmlTagName = "DateFrom";
            // 
            // taxAgency
            // 
            this.taxAgency.CheckPattern = "\\d{4}";
            this.taxAgency.Description = "Налоговый орган";
            this.taxAgency.DontCheckEmpty = false;
            this.taxAgency.ExternalXMLField = null;
            this.taxAgency.ExternalXMLWriteEmpty = false;
            this.taxAgency.form = null;
            this.taxAgency.IsDocHeader = false;
            this.taxAgency.IsExternalXMLAttr = false;
            this.taxAgency.Location = new System.Drawing.Point(74, 19);
            this.taxAgency.Name = "taxAgency";
            this.taxAgency.ReferenceCategory = "AGENCIES";
            this.taxAgency.Required = true;
            this.taxAgency.SelectCriteria = "";
            this.taxAgency.Size = new System.Drawing.Size(94, 26);
            this.taxAgency.TabIndex = 0;
            this.taxAgency.ToolTipText = null;
            this.taxAgency.UseKeyAsValueText = true;
            this.taxAgency.XmlTagName = "TaxAgency";
            // 
            // EndPeriodLabel
            // 
            this.EndPeriodLabel.AutoSize = true;
            this.EndPeriodLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.EndPeriodLabel.Location = new System.Drawing.Point(402, 27);
            this.EndPeriodLabel.Name = "EndPeriodLabel";
            this.EndPeriodLabel.Size = new System.Drawing.Size(21, 13);
            this.EndPeriodLabel.TabIndex = 1;
            this.EndPeriodLabel.Text = "по";
            // 
            // StartPeriodLabel
            // 
            this.StartPeriodLabel.AutoSize = true;
            this.StartPeriodLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.StartPeriodLabel.Location = new System.Drawing.Point(178, 25);
            this.StartPeriodLabel.Name = "StartPeriodLabel";
            this.StartPeriodLabel.Size = new System.Drawing.Size(83, 13);
            this.StartPeriodLabel.TabIndex = 1;
            this.StartPeriodLabel.Text = "За период с:";
            // 
            // label21
            // 
            this.label21.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label21.AutoSize = true;
            this.label21.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label21.Location = new System.Drawing.Point(628, 52);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(46, 13);
            this.label21.TabIndex = 1;
            this.label21.Text = "Ответ:";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label20.Location = new System.Drawing.Point(18, 52);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(53, 13);
            this.label20.TabIndex = 1;
            this.label20.Text = "Услуга:";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label22.Location = new System.Drawing.Point(42, 26);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(29, 13);
            this.label22.TabIndex = 1;
            this.label22.Text = "НО:";
            // 
            // KBKList
            // 
            this.KBKList.AllowUserToAddRows = false;
            this.KBKList.AllowUserToResizeRows = false;
            this.KBKList.CheckPattern = "^(\\d{20})$\r\n*\r\n*\r\n*";
            this.KBKList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.KBKList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.KBKList.Description = "Список КБК";
            this.KBKList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KBKList.DontCheckEmpty = false;
            this.KBKList.ExternalColumnAttrs = null;
            this.KBKList.ExternalXMLField = null;
            this.KBKList.ExternalXMLWriteEmpty = false;
            this.KBKList.form = null;
            this.KBKList.GridControls = null;
            this.KBKList.IsDocHeader = false;
            this.KBKList.Location = new System.Drawing.Point(0, 216);
            this.KBKList.Name = "KBKList";
            this.KBKList.ReadOnly = true;
            this.KBKList.RefCategory = null;
            this.KBKList.RefColumns = null;
            this.KBKList.Required = false;
            this.KBKList.RowHeadersVisible = false;
            this.KBKList.RowHeadersWidth = 40;
            this.KBKList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.KBKList.Size = new System.Drawing.Size(748, 145);
            this.KBKList.TabIndex = 5;
            this.KBKList.ToolTipText = "КБК для запроса";
            this.KBKList.TotalNumField = null;
            this.KBKList.TrimTextValue = false;
            this.KBKList.XmlTagName = "KBK";
            // 
            // Column1
            // 
            this.Column1.FillWeight = 40F;
            this.Column1.HeaderText = "КБК";
            this.Column1.MinimumWidth = 150;
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 150;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Column2.FillWeight = 60F;
            this.Column2.HeaderText = "Описание";
            this.Column2.MinimumWidth = 500;
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 500;
            // 
            // NonReqHintLabel
            // 
            this.NonReqHintLabel.BackColor = System.Drawing.Color.AntiqueWhite;
            this.NonReqHintLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.NonReqHintLabel.Location = new System.Drawing.Point(0, 361);
            this.NonReqHintLabel.Name = "NonReqHintLabel";
            this.NonReqHintLabel.Size = new System.Drawing.Size(748, 19);
            this.NonReqHintLabel.TabIndex = 6;
            this.NonReqHintLabel.Text = "Поля, отмеченные таким цветом фона, необязательны к заполнению (остальные - обяза" +
    "тельны)";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.kppTextBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.signerComboBox);
            this.groupBox1.Controls.Add(this.npComboBox);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 62);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(748, 76);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Сведения о субъектах запроса";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(616, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(33, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "КПП";
            // 
            // kppTextBox
            // 
            this.kppTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.kppTextBox.BackColor = System.Drawing.Color.White;
            this.kppTextBox.CheckPattern = "^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$";
            this.kppTextBox.Description = "КПП";
            this.kppTextBox.DontCheckEmpty = true;
            this.kppTextBox.ExternalXMLField = null;
            this.kppTextBox.ExternalXMLWriteEmpty = false;
            this.kppTextBox.form = null;
            this.kppTextBox.IsDocHeader = false;
            this.kppTextBox.IsExternalXMLAttr = false;
            this.kppTextBox.ItemTextFormat = null;
            this.kppTextBox.Location = new System.Drawing.Point(655, 19);
            this.kppTextBox.MaxLength = 9;
            this.kppTextBox.Name = "kppTextBox";
            this.kppTextBox.Reference = null;
            this.kppTextBox.Required = true;
            this.kppTextBox.ShowItemsToolTip = false;
            this.kppTextBox.Size = new System.Drawing.Size(87, 21);
            this.kppTextBox.TabIndex = 4;
            this.kppTextBox.ToolTipText = "КПП, по которому запрашивается услуга.\r\nОбязателен для НП ЮЛ, должен быть пустым " +
    "для ФЛ и при запросе в целом по организации!";
            this.kppTextBox.XmlTagName = "KPP";
            this.kppTextBox.DropDown += new System.EventHandler(this.kppTextBox_DropDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(46, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(25, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "НП";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(0, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Подписант";
            // 
            // signerComboBox
            // 
            this.signerComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.signerComboBox.BackColor = System.Drawing.Color.White;
            this.signerComboBox.CheckPattern = null;
            this.signerComboBox.Description = "Подписант (ответственное лицо)";
            this.signerComboBox.DontCheckEmpty = false;
            this.signerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.signerComboBox.ExternalXMLField = null;
            this.signerComboBox.ExternalXMLWriteEmpty = false;
            this.signerComboBox.form = null;
            this.signerComboBox.FormattingEnabled = true;
            this.signerComboBox.IsDocHeader = false;
            this.signerComboBox.IsExternalXMLAttr = false;
            this.signerComboBox.Items.AddRange(new object[] {
            "[Руководитель текущей организации]"});
            this.signerComboBox.ItemTextFormat = "${Val1} ${Val2} ${Val3}";
            this.signerComboBox.Location = new System.Drawing.Point(77, 46);
            this.signerComboBox.Name = "signerComboBox";
            this.signerComboBox.Reference = "Физлица";
            this.signerComboBox.Required = true;
            this.signerComboBox.ShowItemsToolTip = false;
            this.signerComboBox.Size = new System.Drawing.Size(533, 21);
            this.signerComboBox.TabIndex = 1;
            this.signerComboBox.ToolTipText = "Если список подписантов пуст - значит, Вы не заполнили справочник Физлиц (закрой" +
    "те эту форму и заполните справочник)";
            this.signerComboBox.XmlTagName = "Podpisant";
            // 
            // npComboBox
            // 
            this.npComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.npComboBox.BackColor = System.Drawing.Color.White;
            this.npComboBox.CheckPattern = null;
            this.npComboBox.Description = "Налогоплательщик";
            this.npComboBox.DontCheckEmpty = false;
            this.npComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.npComboBox.ExternalXMLField = null;
            this.npComboBox.ExternalXMLWriteEmpty = false;
            this.npComboBox.form = null;
            this.npComboBox.FormattingEnabled = true;
            this.npComboBox.IsDocHeader = false;
            this.npComboBox.IsExternalXMLAttr = false;
            this.npComboBox.Items.AddRange(new object[] {
            "[Текущая организация]"});
            this.npComboBox.ItemTextFormat = "${ABN_CODE} ${ABN_NAME}";
            this.npComboBox.KeyField = "ABN_ID";
            this.npComboBox.Location = new System.Drawing.Point(77, 19);
            this.npComboBox.Name = "npComboBox";
            this.npComboBox.Reference = null;
            this.npComboBox.Required = true;
            this.npComboBox.ShowItemsToolTip = false;
            this.npComboBox.Size = new System.Drawing.Size(533, 21);
            this.npComboBox.SQLQuery = "SELECT * FROM ABONENTS WHERE ABN_DELETED=0 AND ABN_BLOCKED=0 AND ABN_TYPE =\'ПредстЛ" +
    "ицо\' ORDER BY ABN_CODE";
            this.npComboBox.TabIndex = 0;
            this.npComboBox.ToolTipText = "Организация или ИЧП, от имени которого делается запрос";
            this.npComboBox.XmlTagName = "NP";
            this.npComboBox.SelectedIndexChanged += new System.EventHandler(this.npComboBox_SelectedIndexChanged);
            // 
            // addPairButton
            // 
            this.addPairButton.BackColor = System.Drawing.Color.Transparent;
            this.addPairButton.Location = new System.Drawing.Point(12, 12);
            this.addPairButton.Name = "addPairButton";
            this.addPairButton.Size = new System.Drawing.Size(101, 23);
            this.addPairButton.TabIndex = 2;
            this.addPairButton.Text = "Добавить КБК";
            this.addPairButton.UseVisualStyleBackColor = true;
            this.addPairButton.Click += new System.EventHandler(this.addPairButton_Click);
            // 
            // removePairButton
            // 
            this.removePairButton.BackColor = System.Drawing.Color.Transparent;
            this.removePairButton.Location = new System.Drawing.Point(119, 12);
            this.removePairButton.Name = "removePairButton";
            this.removePairButton.Size = new System.Drawing.Size(95, 23);
            this.removePairButton.TabIndex = 3;
            this.removePairButton.Text = "Удалить КБК";
            this.removePairButton.UseVisualStyleBackColor = true;
            this.removePairButton.Click += new System.EventHandler(this.removePairButton_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.linkLabel1.Location = new System.Drawing.Point(0, 348);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(748, 13);
            this.linkLabel1.TabIndex = 10;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Возникли вопросы? Воспользуйтесь Online-справкой!";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // KBKCheckBox
            // 
            this.KBKCheckBox.AutoSize = true;
            this.KBKCheckBox.CheckPattern = null;
            this.KBKCheckBox.Description = null;
            this.KBKCheckBox.DontCheckEmpty = false;
            this.KBKCheckBox.ExternalXMLField = null;
            this.KBKCheckBox.ExternalXMLWriteEmpty = false;
            this.KBKCheckBox.form = null;
            this.KBKCheckBox.IsDocHeader = false;
            this.KBKCheckBox.IsExternalXMLAttr = false;
            this.KBKCheckBox.Location = new System.Drawing.Point(234, 17);
            this.KBKCheckBox.Name = "KBKCheckBox";
            this.KBKCheckBox.Required = false;
            this.KBKCheckBox.Size = new System.Drawing.Size(15, 14);
            this.KBKCheckBox.TabIndex = 4;
            this.KBKCheckBox.ToolTipText = null;
            this.KBKCheckBox.UseVisualStyleBackColor = true;
            this.KBKCheckBox.XmlTagName = "KBKCheckBox";
            // 
            // mode0000Label
            // 
            this.mode0000Label.GlowSize = 5;
            this.mode0000Label.Location = new System.Drawing.Point(253, 17);
            this.mode0000Label.Name = "mode0000Label";
            this.mode0000Label.Size = new System.Drawing.Size(147, 14);
            this.mode0000Label.TabIndex = 9;
            this.mode0000Label.Text = " Запрос по всем КБК";
            this.mode0000Label.TextAlignVertical = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
            // 
            // CreateInfoRequest505Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(748, 449);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.KBKList);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.NonReqHintLabel);
            this.Description = "Запрос на ИОН 5.01";
            this.HelpPageURL = "help_no5.htm";
            this.Name = "CreateInfoRequest505Form";
            this.RememberForAccount = true;
            this.RememberLastContent = true;
            this.Text = "Запрос на информационное обслуживание (версия 5.05)";
            this.Shown += new System.EventHandler(this.CreateInfoRequest5Form_Shown);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.NonReqHintLabel, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox4, 0);
            this.Controls.SetChildIndex(this.KBKList, 0);
            this.Controls.SetChildIndex(this.linkLabel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.KBKList)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
