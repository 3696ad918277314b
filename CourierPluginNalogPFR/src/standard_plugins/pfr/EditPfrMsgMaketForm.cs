/*
 * Provides the editor form for a pension-case layout message and the exchange plugin that checks
 * signing rights for it. The form builds its extra controls: SNILS, office code, pension date and
 * length-of-service type. Each of these controls, when it changes, calls updateSubjectField, which
 * rebuilds the read-only subject from the current values and the package GUID. Before sending,
 * extraCheck collects every validation error into one message. readDataFromXMLContent and
 * updateXMLContent copy the same fields from and to the nodes under /Сообщение/Документ.
 * ExchangePFRMaketPlugin rejects a signature unless bit 11 of its rights flags is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Courier.NET.standard_plugins.pfr;
using System.Windows.Forms;
using MelveLin.GUI;
using Courier.NET.GUI;
using Courier.NET.engine;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
/// Форма для макета ЭВД.
/// </summary>
    public class EditPfrMsgMaketForm : Courier.NET.standard_plugins.pfr.EditPfrMsgForm
    {
        /// <summary>
        /// Номер свидетельства.
        /// </summary>
        protected string regNumberStrahovatel;

        /// <summary>
        /// Generated once per form instance and used in the subject until a Document exists; from
        /// then on the document's GUID replaces it.
        /// </summary>
        protected string packageGuid = MelveLin.util.TextUtils.getGUIDNoDashes();
        /// <summary>
        /// Becomes the only item of categoryComboBox in initGUI.
        /// </summary>
        protected string category = "МакетЭВД";

        /// <summary>
        /// Ограничение на общий размер вложений (мегабайты).
        /// </summary>
        public int ATT_SIZE_LIMIT_MB = 2;

        /// <summary>
        /// When the early return below is taken, InitializeComponent never runs, so every control
        /// field of this form stays null.
        /// </summary>
        public EditPfrMsgMaketForm()
        {
            // Для предотвращения тормозов в дизайнере
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
                return;

            InitializeComponent();

            // Everything after this point reads CourierEngine.Instance (organization code,
            // reference data), so without an engine only the bare layout is built.
            if (DesignMode || CourierEngine.Instance == null)
                return;
            // The subject is generated from the other fields, so the user cannot edit it.
            SubjectBox.Enabled = false;
            SubjectBox.Text = "МакетПД_";
            //set attachment filter
            filenameFilter = "Сканы документов|*.jpg;*.jpeg;*.djvu";
            // Index 0 is "Общий", which updateSubjectField writes as "О"; the selection also
            // guarantees StazhBox.SelectedItem is non-null for updateXMLContent.
            StazhBox.SelectedIndex = 0;
            DatePravoPicker.Value = DateTime.Today;
            
            // Runs before regNumberStrahovatel is assigned, so the registration segment stays
            // empty until a later change handler rebuilds the subject.
            updateSubjectField();
            categoryComboBox.Items.Clear();
            categoryComboBox.Items.Add("МакетЭВД");
            categoryComboBox.SelectedIndex = 0;

            // Becomes the second segment of the subject.
            regNumberStrahovatel = CourierEngine.Instance.LocalOrganization.code;

            // Each edit of the office code rebuilds the subject and refreshes the office name
            // label.
            UPFRCodeEdit.textBox.TextChanged += (object sender, EventArgs e) =>
            {
                updateSubjectField();
            };

            FaqLink = "pfr_maket.htm";
        }

        /// <summary>
        /// Runs the base setup first; any exception during the extra layout work is swallowed so
        /// the form still opens.
        /// </summary>
        protected override void initGUI()
        {
            base.initGUI();

            try
            {
                VisualComponentUtils.initChildControls(null, this);

                // Stretches both boxes to the panel's right edge with a 10-pixel margin; for
                // example, a box at Left 80 in a 705-wide panel gets width 615.
                SubjectBox.Width = panel1.ClientSize.Width - SubjectBox.Left - 10;
                RcptBox.Width = panel1.ClientSize.Width - RcptBox.Left - 10;

                // Категория
                categoryComboBox.Items.Clear();
                categoryComboBox.Items.Add(category);
                categoryComboBox.SelectedIndex = 0;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// formatSnils may assign Text and raise this handler again; the reformatted "XXX-XXX-XXX
        /// XX" text matches neither rewrite rule, so the second pass only recolors.
        /// </summary>
        private void snilsField_TextChanged(object sender, EventArgs e)
        {
            formatSnils(snilsField);
            
            // Any non-empty text returned by checkSnils counts as an error and turns the field
            // red.
            var val = MelveLin.util.TaxHelper.checkSnils(snilsField.Text);
            if (!String.IsNullOrEmpty(val))
            {
                snilsField.ForeColor = System.Drawing.Color.Red;
            }
            else
            {
                snilsField.ForeColor = MelveLin.GUI.CustomColorPalette.MainForeColor;
            }

            updateSubjectField();
        }

        /// <summary>
        /// Builds the subject, for example "МакетПД_" + office code + "_" + reg number +
        /// "_123-456-789_" + date as yyyyMMdd + "_О_" + GUID. Any exception is swallowed and leaves
        /// the previous subject in place.
        /// </summary>
        protected virtual void updateSubjectField()
        {
            //строка макета = МакетПД_кодуспфр_рег.№страхователя_СНИЛС_датаназначенниапенсии(ГГГГММДД)_стаж_GUID пакета
            try
            {

                var packGuid = packageGuid;
                // After the form is bound to a document, the subject carries that document's GUID
                // so that both stay consistent.
                if (Document != null) packGuid = Document.GUID;

                // Only text longer than 12 characters contributes, and only its first 11 are kept:
                // "123-456-789 01" gives "123-456-789". Eleven bare digits give an empty segment.
                string snils = snilsField.Text.Length > 12 ? snilsField.Text.Substring(0,11) : "";

                // Index 0 ("Общий") is written as "О" and any other index as "Л".
                SubjectBox.Text = "МакетПД_" + UPFRCodeEdit.textBox.Text + "_" + regNumberStrahovatel + "_" + snils + "_" + DatePravoPicker.Value.ToString("yyyyMMdd") + "_" + ((StazhBox.SelectedIndex == 0) ? "О" : "Л") + "_" + packGuid;
                // Shows the "Наименование" column of the UPFR reference row that matches the
                // picked code.
                UPFRNameLabel.Text = CourierEngine.Instance.Reference.getColValueByCode(UPFRCodeEdit.ReferenceCategory, UPFRCodeEdit.getValue(), "Наименование");
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the subject first, then appends one line per problem: attachments, SNILS,
        /// office code and recipient. It passes only when no text was added.
        /// </summary>
        protected override bool extraCheck(out string err)
        {
            updateSubjectField();

            err = "";
            if (attList.Items.Count == 0)
                err = "Документ должен иметь по крайней мере 1 вложение!" + Environment.NewLine;
            if (String.IsNullOrWhiteSpace(snilsField.Text))
                err += "Не заполнен СНИЛС!" + Environment.NewLine;
            else
            {
                var valRes = MelveLin.util.TaxHelper.checkSnils(snilsField.Text);
                if (!String.IsNullOrWhiteSpace(valRes))
                    err += "Ошибка в СНИЛС: " + valRes + Environment.NewLine;
            }
            if (String.IsNullOrWhiteSpace(UPFRCodeEdit.textBox.Text))
                err += "Не выбран " + UPFRCodeEdit.Description + "!" + Environment.NewLine;
            if (RcptBox.SelectedItem == null)
                err += "Не выбран получатель (МЭВД)" + Environment.NewLine;

            return string.IsNullOrWhiteSpace(err);
        }

        /// <summary>
        /// Reformats when focus leaves the field as well, in case the text was set without a
        /// TextChanged pass.
        /// </summary>
        private void snilsField_Leave(object sender, EventArgs e)
        {
            formatSnils(snilsField);
        }

        /// <summary>
        /// Обработка СНИЛС при потере фокуса: переформатирование и разукрашивание.
        /// </summary>
        /// <param name="snilsField"></param>
        public static void formatSnils(TextBox snilsField)
        {
            // Handles two shapes. "123-456-789-01" (14 characters, hyphen at index 11) becomes
            // "123-456-789 01", and "12345678901" (11 characters that parse as a number) becomes
            // "123-456-789 01". Any other text is left as is.
            string txt = snilsField.Text.Trim();
            bool formatted = false;
            //обработка снилса без пробела и с дефисом перед последней цифрой
            if (txt.Length == 14 && txt[11] == '-')
            {
                snilsField.Text = txt.Substring(0, 11) + " " + txt.Substring(12);
                formatted = true;
            }
                //обработка снилса без каких либо разделителей (строка из 11-ти цифр)
            else
                if (txt.Length == 11 && Int64.TryParse(txt, out long tmp))
                {
                    snilsField.Text = txt.Substring(0, 3) + "-" + txt.Substring(3, 3) + "-" + txt.Substring(6, 3) + " " + txt.Substring(9);
                    formatted = true;
                }
            if (formatted)
            {
                // The notice appears only when the text was actually rewritten; clearing
                // SelectionLength leaves nothing selected.
                GenericArmGUI.getInstance().showMessage("СНИЛС был автоматически переформатирован - проверьте его корректность!");
                snilsField.SelectionLength = 0;
            }

            //разукрашиваем текст в зависимости от ошибки
            var val = MelveLin.util.TaxHelper.checkSnils(snilsField.Text);
            if (!String.IsNullOrEmpty(val))
            {
                snilsField.ForeColor = System.Drawing.Color.Red;
            }
            else
            {
                snilsField.ForeColor = MelveLin.GUI.CustomColorPalette.MainForeColor;
            }
        }

        /// <summary>
        /// Принудительный перевод снилса к формату ХХХ-ХХХ-ХХХ ХХ
        /// </summary>
        /// <param name="snils"></param>
        public static string formatSnils(string snils)
        {
            // Applies the same two rewrite rules as the TextBox overload, but shows no message,
            // sets no color and returns the input unchanged when neither rule matches.
            string result = "";
            bool formatted = false;
            //обработка снилса без пробела и с дефисом перед последней цифрой
            if (snils.Length == 14 && snils[11] == '-')
            {
                result = snils.Substring(0, 11) + " " + snils.Substring(12);
                formatted = true;
            }
            //обработка снилса без каких либо разделителей (строка из 11-ти цифр)
            else
                if (snils.Length == 11 && Int64.TryParse(snils, out long tmp))
                {
                    result = snils.Substring(0, 3) + "-" + snils.Substring(3, 3) + "-" + snils.Substring(6, 3) + " " + snils.Substring(9);
                    formatted = true;
                }

            return formatted ? result : snils;
        }

        /// <summary>
        /// Keeps only the digits: "123-456-789 01" gives "12345678901".
        /// </summary>
        private string trimSnils(string snilsString)
        {
            return new string(snilsString.Where(Char.IsDigit).ToArray());
        }

        private void snilsField_Enter(object sender, EventArgs e)
        {   // к сожалению поля из файла контрола управляющего ЭВД нельзя каждое поочередно перебрать и назначить обработчики, придется делать вручную
            // Records the SNILS box as the form's last active control when it gets focus.
            this.LastActiveControl = sender as Control;
        }


        /// <summary>
        /// Проверка размера вложения на допустимымость.
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        protected override bool extraCheckAttachment(System.IO.FileInfo fi)
        {
            // The limit in bytes is 2 * 1024 * 1024 = 2,097,152; a file of exactly that size
            // passes and one byte more is rejected with a message.
            if (fi.Length > ATT_SIZE_LIMIT_MB * 1024 * 1024)
            {
                // Если файл больше ограничения
                CourierGUI.Instance.showErrorMessage("Размер файла " + fi.Name + " больше разрешенного по форматам (" + ATT_SIZE_LIMIT_MB.ToString() + "МБ)!");
                return false;
            }
            return true;
        }

        private void DatePravoPicker_ValueChanged(object sender, EventArgs e)
        {
            updateSubjectField();
        }

        private void StazhBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateSubjectField();
        }

        /// <summary>
        /// The base call loads xmlHeaders, then each field is filled from its node. Every node must
        /// exist, because SelectSingleNode returns null for a missing one. Setting snilsField.Text
        /// raises TextChanged and so rebuilds the subject.
        /// </summary>
        protected override void readDataFromXMLContent()
        {
            base.readDataFromXMLContent();

            snilsField.Text = xmlHeaders.SelectSingleNode("/Сообщение/Документ/снилс").InnerText;
            UPFRCodeEdit.textBox.Text = xmlHeaders.SelectSingleNode("/Сообщение/Документ/упфрКод").InnerText;
            UPFRNameLabel.Text = xmlHeaders.SelectSingleNode("/Сообщение/Документ/упфрИмя").InnerText;
            // Parsed with the ru-RU format, which matches the "dd.MM.yyyy" text that
            // updateXMLContent writes.
            DatePravoPicker.Value = Convert.ToDateTime(xmlHeaders.SelectSingleNode("/Сообщение/Документ/датаПенсии").InnerText, System.Globalization.CultureInfo.GetCultureInfo("ru-RU").DateTimeFormat);
            // A stored "Общий" or "Льготный" selects the matching item; any other text matches no
            // item.
            StazhBox.SelectedItem = xmlHeaders.SelectSingleNode("/Сообщение/Документ/стаж").InnerText;
        }

        /// <summary>
        /// Writes the fields back into xmlHeaders after the base update, then hands xmlHeaders to
        /// Document, which must therefore be set.
        /// </summary>
        protected override void updateXMLContent()
        {
            base.updateXMLContent();

            xmlHeaders.SelectSingleNode("/Сообщение/Документ/снилс").InnerText = snilsField.Text.Trim();
            xmlHeaders.SelectSingleNode("/Сообщение/Документ/упфрКод").InnerText = UPFRCodeEdit.textBox.Text.Trim();
            // The office name is looked up again from the reference by the trimmed code rather
            // than copied from the label.
            xmlHeaders.SelectSingleNode("/Сообщение/Документ/упфрИмя").InnerText = CourierEngine.Instance.Reference.getColValueByCode(UPFRCodeEdit.ReferenceCategory, UPFRCodeEdit.textBox.Text.Trim(), "Наименование");
            xmlHeaders.SelectSingleNode("/Сообщение/Документ/датаПенсии").InnerText = DatePravoPicker.Value.ToString("dd.MM.yyyy");
            xmlHeaders.SelectSingleNode("/Сообщение/Документ/стаж").InnerText = StazhBox.SelectedItem.ToString();

            Document.updateDocContentXML(xmlHeaders);
        }

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.TextBox snilsField;
        public Courier.NET.VisualComponents.ReferencePickerWithDropdown UPFRCodeEdit;
        public System.Windows.Forms.DateTimePicker DatePravoPicker;
        public System.Windows.Forms.ComboBox StazhBox;
        public Courier.NET.VisualComponents.CourierLabel UPFRNameLabel;
        public System.Windows.Forms.Label label5;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the extra controls to panel1, which is inherited from the base form. It disables
        /// RcptBox, hides categoryComboBox and caps the SNILS box at 14 characters, the length of
        /// "XXX-XXX-XXX XX".
        /// </summary>
        private void InitializeComponent()
        {
            this.label5 = new System.Windows.Forms.Label();
            this.snilsField = new System.Windows.Forms.TextBox();
            this.UPFRCodeEdit = new Courier.NET.VisualComponents.ReferencePickerWithDropdown();
            this.UPFRNameLabel = new Courier.NET.VisualComponents.CourierLabel();
            this.label6 = new System.Windows.Forms.Label();
            this.DatePravoPicker = new System.Windows.Forms.DateTimePicker();
            this.label7 = new System.Windows.Forms.Label();
            this.StazhBox = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // SubjectBox
            // 
            this.SubjectBox.Size = new System.Drawing.Size(5140, 20);
            // 
            // MsgTextBox
            // 
            this.MsgTextBox.Size = new System.Drawing.Size(699, 164);
            // 
            // RcptBox
            // 
            this.RcptBox.Enabled = false;
            this.RcptBox.Size = new System.Drawing.Size(5140, 21);
            // 
            // categoryComboBox
            // 
            this.categoryComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.categoryComboBox.Size = new System.Drawing.Size(176, 21);
            this.categoryComboBox.Visible = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 69);
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.Text = "СНИЛС";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.StazhBox);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.DatePravoPicker);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.UPFRNameLabel);
            this.panel1.Controls.Add(this.UPFRCodeEdit);
            this.panel1.Controls.Add(this.snilsField);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Size = new System.Drawing.Size(705, 121);
            this.panel1.Controls.SetChildIndex(this.label5, 0);
            this.panel1.Controls.SetChildIndex(this.snilsField, 0);
            this.panel1.Controls.SetChildIndex(this.UPFRCodeEdit, 0);
            this.panel1.Controls.SetChildIndex(this.UPFRNameLabel, 0);
            this.panel1.Controls.SetChildIndex(this.label6, 0);
            this.panel1.Controls.SetChildIndex(this.DatePravoPicker, 0);
            this.panel1.Controls.SetChildIndex(this.label7, 0);
            this.panel1.Controls.SetChildIndex(this.StazhBox, 0);
            this.panel1.Controls.SetChildIndex(this.label2, 0);
            this.panel1.Controls.SetChildIndex(this.SubjectBox, 0);
            this.panel1.Controls.SetChildIndex(this.RcptBox, 0);
            this.panel1.Controls.SetChildIndex(this.categoryComboBox, 0);
            // 
            // attList
            // 
            this.attList.Size = new System.Drawing.Size(699, 152);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label5.Location = new System.Drawing.Point(4, 93);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(167, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "ОСФР по месту жительства";
            // 
            // snilsField
            // 
            this.snilsField.Location = new System.Drawing.Point(85, 64);
            this.snilsField.MaxLength = 14;
            this.snilsField.Name = "snilsField";
            this.snilsField.Size = new System.Drawing.Size(176, 20);
            this.snilsField.TabIndex = 6;
            this.snilsField.TextChanged += new System.EventHandler(this.snilsField_TextChanged);
            this.snilsField.Enter += new System.EventHandler(this.snilsField_Enter);
            this.snilsField.Leave += new System.EventHandler(this.snilsField_Leave);
            // 
            // UPFRCodeEdit
            // 
            this.UPFRCodeEdit.CheckPattern = null;
            this.UPFRCodeEdit.Description = "Код УПФР по месту жительства";
            this.UPFRCodeEdit.DontCheckEmpty = false;
            this.UPFRCodeEdit.ExternalXMLField = null;
            this.UPFRCodeEdit.ExternalXMLWriteEmpty = false;
            this.UPFRCodeEdit.form = null;
            this.UPFRCodeEdit.IsDocHeader = false;
            this.UPFRCodeEdit.IsExternalXMLAttr = false;
            this.UPFRCodeEdit.Location = new System.Drawing.Point(177, 88);
            this.UPFRCodeEdit.Name = "UPFRCodeEdit";
            this.UPFRCodeEdit.ReferenceCategory = "UPFR";
            this.UPFRCodeEdit.Required = true;
            this.UPFRCodeEdit.SelectCriteria = "";
            this.UPFRCodeEdit.Size = new System.Drawing.Size(146, 25);
            this.UPFRCodeEdit.TabIndex = 7;
            this.UPFRCodeEdit.ToolTipText = null;
            this.UPFRCodeEdit.UseKeyAsValueText = true;
            this.UPFRCodeEdit.XmlTagName = "ReferencePickerWithDropdown_";
            // 
            // UPFRNameLabel
            // 
            this.UPFRNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.UPFRNameLabel.AutoEllipsis = true;
            this.UPFRNameLabel.CheckPattern = null;
            this.UPFRNameLabel.DefaultProperty = null;
            this.UPFRNameLabel.Description = null;
            this.UPFRNameLabel.DontCheckEmpty = false;
            this.UPFRNameLabel.ExternalXMLField = null;
            this.UPFRNameLabel.ExternalXMLWriteEmpty = false;
            this.UPFRNameLabel.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.UPFRNameLabel.form = null;
            this.UPFRNameLabel.IsDocHeader = false;
            this.UPFRNameLabel.IsExternalXMLAttr = false;
            this.UPFRNameLabel.Location = new System.Drawing.Point(329, 93);
            this.UPFRNameLabel.Name = "UPFRNameLabel";
            this.UPFRNameLabel.Required = false;
            this.UPFRNameLabel.Size = new System.Drawing.Size(364, 18);
            this.UPFRNameLabel.TabIndex = 9;
            this.UPFRNameLabel.Text = "(не выбран)";
            this.UPFRNameLabel.ToolTipText = null;
            this.UPFRNameLabel.TrimTextValue = false;
            this.UPFRNameLabel.XmlTagName = "UPFRNameLabel_";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label6.Location = new System.Drawing.Point(267, 67);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(150, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Дата выхода на пенсию";
            // 
            // DatePravoPicker
            // 
            this.DatePravoPicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DatePravoPicker.Location = new System.Drawing.Point(423, 64);
            this.DatePravoPicker.Name = "DatePravoPicker";
            this.DatePravoPicker.Size = new System.Drawing.Size(78, 20);
            this.DatePravoPicker.TabIndex = 11;
            this.DatePravoPicker.ValueChanged += new System.EventHandler(this.DatePravoPicker_ValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label7.Location = new System.Drawing.Point(507, 69);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(37, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Стаж";
            // 
            // StazhBox
            // 
            this.StazhBox.BackColor = System.Drawing.SystemColors.Window;
            this.StazhBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StazhBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.StazhBox.FormattingEnabled = true;
            this.StazhBox.Items.AddRange(new object[] {
            "Общий",
            "Льготный"});
            this.StazhBox.Location = new System.Drawing.Point(550, 65);
            this.StazhBox.Name = "StazhBox";
            this.StazhBox.Size = new System.Drawing.Size(113, 21);
            this.StazhBox.TabIndex = 13;
            this.StazhBox.SelectedIndexChanged += new System.EventHandler(this.StazhBox_SelectedIndexChanged);
            // 
            // EditPfrMsgMaketForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(705, 578);
            this.Name = "EditPfrMsgMaketForm";
            this.Text = "Создание макета пенсионных дел";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


    /// <summary>
    /// Плагин экспорта макета ЭВД для ПФР. 
    /// </summary>
    [Courier.NET.engine.CourierPlugin]
    public class ExchangePFRMaketPlugin : PfrMsgExchangePlugin
    {
        /// <summary>
        /// Bit 11 has the value 2048. Flags of 2049 pass, while flags of 1 fail with an exception
        /// naming the flags, file and GUID.
        /// </summary>
        protected override void checkSignFlags(MelveLin.transport.UniFormDocument uniDoc, bool isMainDoc)
        {
            int flag = 1 << 11; // 2048
            if ((uniDoc.SignRightFlags & flag) != flag)
                throw new Exception("Полномочий ЭП (флаги " + uniDoc.SignRightFlags + ") под документом " + uniDoc.DocFileName + " GUID=" + uniDoc.DocGUID + " недостаточно!");
        }

        /// <summary>
        /// Sets only the plugin code and does not call base.init.
        /// </summary>
        protected override void init()
        {
            code = "макет";
        }
    }
}
