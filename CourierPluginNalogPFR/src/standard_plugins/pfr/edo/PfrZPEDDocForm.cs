/*
 * Builds and checks a Windows Forms document form in which an organisation applies to join
 * electronic document exchange, showing its own account details and those of the exchange
 * operator. The constructor sets the document identifiers and, unless plugins are still loading,
 * builds the controls and wires their handlers. The Load handler reads the local account and the
 * operator settings into read-only labels, then uses the tax number length to decide which fields
 * are required or disabled. The customCheck override collects every problem with the operator
 * details and the tax numbers into a single error message. Separately, the pension number field is
 * reformatted and coloured as the user types, and the manager name fields become required once any
 * of them is filled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Courier.NET.VisualComponents;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo
{
    [CourierDocForm]
    public class PfrZPEDDocForm : CourierDocumentBaseForm
    {
        /// <summary>
        /// Set only by the Load handler and read by RukFIOTextChanged; until Load runs it stays
        /// false, so the form treats the account as a legal entity.
        /// </summary>
        private bool isIndividual;
        private CourierGroupBox InsurantGroupBox;
        private CourierGroupBox courierGroupBox1;
        public Label AbnKPPLabel;
        public Label AbnINNLabel;
        public Label AbnRegNumLabel;
        private Label label3;
        private Label label2;
        private Label label1;
        public Label OperatorKPPLabel;
        public Label OperatorINNLabel;
        public Label OperatorRegNumLabel;
        private Label label7;
        private Label label8;
        private Label label9;
        public CourierLabeledEdit AbnShortNameEdit;
        private CourierGroupBox FLGroup;
        public Label OperatorNameLabel;
        private Label label5;
        private CourierGroupBox RukFIOGroup;
        public CourierLabeledEdit RukSurnameEdit;
        public CourierLabeledEdit RukPositionEdit;
        public CourierLabeledEdit RukPatronymicEdit;
        public CourierLabeledEdit RukNameEdit;
        public CourierLabeledEdit AbnSnilsEdit;
        private TableLayoutPanel tableLayoutPanel1;
        public CourierLabeledEdit AbnEmailEdit;
        public CourierLabeledEdit AbnPhoneEdit;
        public CourierLabeledEdit AbnFullNameEdit;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// конструктор
        /// </summary>
        public PfrZPEDDocForm()
        {
            // InitializeComponent assigns these same three values again, so both places must be
            // changed together.
            DocType = "СведПФР_ЭДО";
            DocCode = "сведения";
            DocVersion = "ЗПЭД";

            // While plugins are being loaded, only the document identifiers set above are needed,
            // so the controls are not built.
            if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) { return; }

            // Besides creating the controls, this wires the Load, TextChanged and CustomCheck
            // handlers, so none of the logic below runs without it.
            InitializeComponent();
        }

        /// <summary>
        /// инициализация формы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PfrZPEDDocForm_Load(object sender, EventArgs e)
        {
            // Every value below comes from the current local account each time the form loads, so
            // earlier account changes are picked up here.
            CourierAbonent abn = CourierEngine.Instance.LocalOrganization;

            AbnINNLabel.Text = abn.CardId;
            AbnRegNumLabel.Text = abn.code;
            AbnKPPLabel.Text = abn.getExtProperty("КПП");
            // The operator name is the name of the account's mail server, not a value from the
            // operator settings section used on the next lines.
            OperatorNameLabel.Text = abn.getMailServer().Name;
            // Missing settings are not treated as an error here; they only show up as empty
            // labels, which customCheck then reports.
            OperatorRegNumLabel.Text = CourierEngine.Instance.getSetting("PFREDOOperReq", "RegNum");
            OperatorINNLabel.Text = CourierEngine.Instance.getSetting("PFREDOOperReq", "INN");
            OperatorKPPLabel.Text = CourierEngine.Instance.getSetting("PFREDOOperReq", "KPP");

            // A 12-character tax number marks a sole trader and a 10-character one a legal entity;
            // customCheck applies the same length rule to the tax registration code.
            isIndividual = (abn.CardId.Length == 12);

            // Legal entity: the sole-trader pension number group is disabled and both names are
            // prefilled from the account only when still empty, so values already entered are
            // kept.
            if (!isIndividual)
            {
                // Disabling the group also makes the pension number field inside it uneditable.
                FLGroup.Enabled = false;

                if (String.IsNullOrEmpty(AbnShortNameEdit.Text)) AbnShortNameEdit.Text = abn.Name;
                if (String.IsNullOrEmpty(AbnFullNameEdit.Text)) AbnFullNameEdit.Text = abn.Name;

                RukFIOGroup.Text = "Данные о представителе страхователя";
            }
            else
            {
                // A sole trader has no organisation names, so both name fields are turned off and
                // the required flags set in the designer are cleared.
                AbnShortNameEdit.Enabled = false;
                AbnShortNameEdit.Required = false;

                AbnFullNameEdit.Enabled = false;
                AbnFullNameEdit.Required = false;

                // The patronymic is left optional, in the same way as ChangeFioFiledsRequired does
                // for legal entities.
                RukSurnameEdit.Required = true;
                RukPositionEdit.Required = true;
                RukNameEdit.Required = true;

                // A sole trader has no tax registration code, so its caption is hidden along with
                // the empty value.
                label2.Visible = false;
                // Besides being required, the value still has to pass AbnSnilsEdit_CustomCheck.
                AbnSnilsEdit.Required = true;
            }
        }

        /// <summary>
        /// Кастомная проверка на не заполненный не обязательный к заполнению данные и их формат
        /// </summary>
        /// <returns>false - порверка провалена, true - все нормально</returns>
        protected override bool customCheck()
        {
            // Operator details come from settings and cannot be edited on this form, so gaps are
            // reported here rather than through field required flags.
            StringBuilder errors = new StringBuilder();
            // These labels are filled from settings on load, so an empty label means the setting
            // was empty.
            if (String.IsNullOrEmpty(OperatorRegNumLabel.Text))
            {
                errors.AppendLine("Не заполнен рег. номер оператора!");
            }
            if (String.IsNullOrEmpty(OperatorINNLabel.Text))
            {
                errors.AppendLine("Не заполнен ИНН оператора!");
            }
            if (String.IsNullOrEmpty(OperatorKPPLabel.Text))
            {
                errors.AppendLine("Не заполнен КПП оператора!");
            }
            if (String.IsNullOrEmpty(OperatorNameLabel.Text))
            {
                errors.AppendLine("Не заполнено наименование оператора!");
            }

            String abnInn = AbnINNLabel.Text;
            String abnKpp = AbnKPPLabel.Text;

            // Any non-empty result counts as a failure; the checker's own text is not shown, only
            // a fixed message telling the user to fix the account settings.
            String innCheck = TaxHelper.checkINN(abnInn);
            if (!String.IsNullOrEmpty(innCheck))
            {
                errors.AppendLine("Ошибка в ИНН страхователя (изменяется в настройках учетной записи)!");
            }

            // A 12-digit tax number must come with an empty registration code; a 10-digit one must
            // pass the registration code check. Other lengths are already reported by the tax
            // number check.
            if (abnInn.Length == 12 && !String.IsNullOrEmpty(abnKpp))
            {
                errors.AppendLine("Ошибка в КПП страхователя, при ИНН 12 знаков заполняться не должен (изменяется в настройках учетной записи)!");
            }
            else if (abnInn.Length == 10 && !String.IsNullOrEmpty(TaxHelper.checkKPP(abnKpp, false)))
            {
                errors.AppendLine("Ошибка в КПП страхователя (изменяется в настройках учетной записи)!");
            }

            // All problems are gathered first so the user sees them in one message rather than one
            // per attempt.
            if (!String.IsNullOrWhiteSpace(errors.ToString()))
            {
                // Returning false after the message keeps the form from being accepted.
                GenericArmGUI.getInstance().showErrorMessage(errors.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wired to the field's CustomCheck event; returns true with an empty message when the
        /// checker finds no problem.
        /// </summary>
        private bool AbnSnilsEdit_CustomCheck(object sender, out string errorMessage)
        {
            // An empty message from the checker means the value is valid.
            errorMessage = TaxHelper.checkSnils(AbnSnilsEdit.Text);

            return String.IsNullOrEmpty(errorMessage);
        }

        private void AbnSnilsEdit_TextChanged(object sender, EventArgs e)
        {
            formatSnils(AbnSnilsEdit);
        }

        /// <summary>
        /// Public and static, so any form with a CourierLabeledEdit can reuse it. Example:
        /// "12345678901" (11 digits) becomes "123-456-789 01", and "123-456-789-01" (14 characters,
        /// dash at index 11) becomes "123-456-789 01". If assigning Text raises TextChanged again,
        /// the next pass finds a space at index 11 and no longer 11 digits, so nothing changes and
        /// the calls stop.
        /// </summary>
        public static void formatSnils(CourierLabeledEdit snilsField)
        {
            String currValue = snilsField.Text.Trim();
            bool changed = false;

            // Only used to test whether the 11 characters parse as a number; the parsed value is
            // discarded.
            long _dummy;
            if (currValue.Length == 14 && currValue[11] == '-')
            {
                snilsField.Text = currValue.Substring(0, 11) + " " + currValue.Substring(12);

                changed = true;
            }
            else if (currValue.Length == 11 && Int64.TryParse(currValue, out _dummy))
            {
                snilsField.Text = currValue.Substring(0, 3) + "-" + currValue.Substring(3, 3) + "-" + currValue.Substring(6, 3) + " " + currValue.Substring(9);

                changed = true;
            }

            if (changed)
            {
                // Shown after every automatic reformat, so the user is told each time the text is
                // rewritten.
                GenericArmGUI.getInstance().showMessage("СНИЛС был автоматически переформатирован - проверьте его корректность!");
                // Clears the selection left on the text box after Text is replaced
                // programmatically.
                snilsField.textBox.SelectionLength = 0;
            }

            // Validity is only shown by colour here; blocking an invalid value is left to
            // AbnSnilsEdit_CustomCheck.
            String snilsCheckError = TaxHelper.checkSnils(snilsField.Text);

            if (!String.IsNullOrEmpty(snilsCheckError))
            {
                // Red marks a value that fails the pension number check; otherwise the palette's
                // normal colour is restored so an earlier red does not stay.
                snilsField.ForeColor = Color.Red;
            }
            else
            {
                snilsField.ForeColor = CustomColorPalette.MainForeColor;
            }
        }

        /// <summary>
        /// Sets the required flags on surname, name and position together; the patronymic is never
        /// made required here.
        /// </summary>
        private void ChangeFioFiledsRequired(bool isRequired)
        {
            RukSurnameEdit.Required = isRequired;
            RukNameEdit.Required = isRequired;
            RukPositionEdit.Required = isRequired;
        }

        private void RukFIOTextChanged(object sender, EventArgs e)
        {
            // For sole traders the manager fields stay required as set on load and are never
            // relaxed here.
            if (!isIndividual)
            {
                // Фамилию, имя и должность надо заполнять (соответственно загорается звездочка), если заполнено хотя бы одно из полей ФИО
                if (!(String.IsNullOrEmpty(RukNameEdit.Text) && String.IsNullOrEmpty(RukSurnameEdit.Text)) || !String.IsNullOrEmpty(RukPatronymicEdit.Text))
                    ChangeFioFiledsRequired(true);
                else
                    ChangeFioFiledsRequired(false);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds non-control components, so the check
            // avoids a null dereference.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class must still release the controls even when components is null.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.InsurantGroupBox = new Courier.NET.VisualComponents.CourierGroupBox();
            this.AbnFullNameEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.AbnEmailEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.AbnPhoneEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.RukFIOGroup = new Courier.NET.VisualComponents.CourierGroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.RukSurnameEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.RukPositionEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.RukNameEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.RukPatronymicEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.FLGroup = new Courier.NET.VisualComponents.CourierGroupBox();
            this.AbnSnilsEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.AbnShortNameEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.AbnKPPLabel = new System.Windows.Forms.Label();
            this.AbnINNLabel = new System.Windows.Forms.Label();
            this.AbnRegNumLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.courierGroupBox1 = new Courier.NET.VisualComponents.CourierGroupBox();
            this.OperatorNameLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.OperatorKPPLabel = new System.Windows.Forms.Label();
            this.OperatorINNLabel = new System.Windows.Forms.Label();
            this.OperatorRegNumLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.InsurantGroupBox.SuspendLayout();
            this.RukFIOGroup.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.FLGroup.SuspendLayout();
            this.courierGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.cancelButton.Location = new System.Drawing.Point(90, 10);
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(1)))));
            this.okButton.Location = new System.Drawing.Point(9, 10);
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 503);
            this.panel1.Size = new System.Drawing.Size(1008, 43);
            // 
            // F12HintLabel
            // 
            this.F12HintLabel.ForeColor = System.Drawing.Color.FloralWhite;
            this.F12HintLabel.Location = new System.Drawing.Point(272, 15);
            // 
            // InsurantGroupBox
            // 
            this.InsurantGroupBox.Controls.Add(this.AbnFullNameEdit);
            this.InsurantGroupBox.Controls.Add(this.AbnEmailEdit);
            this.InsurantGroupBox.Controls.Add(this.AbnPhoneEdit);
            this.InsurantGroupBox.Controls.Add(this.RukFIOGroup);
            this.InsurantGroupBox.Controls.Add(this.FLGroup);
            this.InsurantGroupBox.Controls.Add(this.AbnShortNameEdit);
            this.InsurantGroupBox.Controls.Add(this.AbnKPPLabel);
            this.InsurantGroupBox.Controls.Add(this.AbnINNLabel);
            this.InsurantGroupBox.Controls.Add(this.AbnRegNumLabel);
            this.InsurantGroupBox.Controls.Add(this.label3);
            this.InsurantGroupBox.Controls.Add(this.label2);
            this.InsurantGroupBox.Controls.Add(this.label1);
            this.InsurantGroupBox.Description = null;
            this.InsurantGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.InsurantGroupBox.ExternalXMLField = null;
            this.InsurantGroupBox.Location = new System.Drawing.Point(0, 62);
            this.InsurantGroupBox.Name = "InsurantGroupBox";
            this.InsurantGroupBox.Size = new System.Drawing.Size(1008, 378);
            this.InsurantGroupBox.TabIndex = 5;
            this.InsurantGroupBox.TabStop = false;
            this.InsurantGroupBox.Text = "Данные страхователя";
            this.InsurantGroupBox.ToolTipText = null;
            // 
            // AbnFullNameEdit
            // 
            this.AbnFullNameEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AbnFullNameEdit.CheckPattern = null;
            this.AbnFullNameEdit.Description = null;
            this.AbnFullNameEdit.DontCheckEmpty = false;
            this.AbnFullNameEdit.ExternalXMLField = null;
            this.AbnFullNameEdit.ExternalXMLWriteEmpty = false;
            this.AbnFullNameEdit.form = null;
            this.AbnFullNameEdit.IsDocHeader = false;
            this.AbnFullNameEdit.IsExternalXMLAttr = false;
            this.AbnFullNameEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.AbnFullNameEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnFullNameEdit.LabelText = "Наименование ЮЛ (полное)";
            this.AbnFullNameEdit.Location = new System.Drawing.Point(8, 78);
            this.AbnFullNameEdit.MaxTextLength = 510;
            this.AbnFullNameEdit.Name = "AbnFullNameEdit";
            this.AbnFullNameEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.AbnFullNameEdit.ReadOnly = false;
            this.AbnFullNameEdit.Required = true;
            this.AbnFullNameEdit.Size = new System.Drawing.Size(992, 38);
            this.AbnFullNameEdit.TabIndex = 20;
            this.AbnFullNameEdit.ToolTipText = null;
            this.AbnFullNameEdit.TrimTextValue = true;
            this.AbnFullNameEdit.XmlTagName = "AbnFullName";
            // 
            // AbnEmailEdit
            // 
            this.AbnEmailEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.AbnEmailEdit.CheckPattern = "^[_A-Za-z0-9-]+(\\.[_A-Za-z0-9-]+)*@[A-Za-z0-9-]+(\\.[A-Za-z0-9-]+)*(\\.[A-Za-z]{2," +
    "5})$";
            this.AbnEmailEdit.Description = null;
            this.AbnEmailEdit.DontCheckEmpty = false;
            this.AbnEmailEdit.ExternalXMLField = null;
            this.AbnEmailEdit.ExternalXMLWriteEmpty = false;
            this.AbnEmailEdit.form = null;
            this.AbnEmailEdit.IsDocHeader = false;
            this.AbnEmailEdit.IsExternalXMLAttr = false;
            this.AbnEmailEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.AbnEmailEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnEmailEdit.LabelText = "E-mail";
            this.AbnEmailEdit.Location = new System.Drawing.Point(509, 121);
            this.AbnEmailEdit.MaxTextLength = 255;
            this.AbnEmailEdit.Name = "AbnEmailEdit";
            this.AbnEmailEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.AbnEmailEdit.ReadOnly = false;
            this.AbnEmailEdit.Required = false;
            this.AbnEmailEdit.Size = new System.Drawing.Size(490, 38);
            this.AbnEmailEdit.TabIndex = 19;
            this.AbnEmailEdit.ToolTipText = null;
            this.AbnEmailEdit.TrimTextValue = false;
            this.AbnEmailEdit.XmlTagName = "AbnEmail";
            // 
            // AbnPhoneEdit
            // 
            this.AbnPhoneEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.AbnPhoneEdit.CheckPattern = "^\\d*$";
            this.AbnPhoneEdit.Description = "Телефон (только цифры)";
            this.AbnPhoneEdit.DontCheckEmpty = false;
            this.AbnPhoneEdit.ExternalXMLField = null;
            this.AbnPhoneEdit.ExternalXMLWriteEmpty = false;
            this.AbnPhoneEdit.form = null;
            this.AbnPhoneEdit.IsDocHeader = false;
            this.AbnPhoneEdit.IsExternalXMLAttr = false;
            this.AbnPhoneEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.AbnPhoneEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnPhoneEdit.LabelText = "Телефон (только цифры)";
            this.AbnPhoneEdit.Location = new System.Drawing.Point(7, 121);
            this.AbnPhoneEdit.MaxTextLength = 15;
            this.AbnPhoneEdit.Name = "AbnPhoneEdit";
            this.AbnPhoneEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.AbnPhoneEdit.ReadOnly = false;
            this.AbnPhoneEdit.Required = false;
            this.AbnPhoneEdit.Size = new System.Drawing.Size(490, 38);
            this.AbnPhoneEdit.TabIndex = 18;
            this.AbnPhoneEdit.ToolTipText = "Заполняется только цифрами";
            this.AbnPhoneEdit.TrimTextValue = false;
            this.AbnPhoneEdit.XmlTagName = "AbnPhone";
            // 
            // RukFIOGroup
            // 
            this.RukFIOGroup.Controls.Add(this.tableLayoutPanel1);
            this.RukFIOGroup.Description = null;
            this.RukFIOGroup.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RukFIOGroup.ExternalXMLField = null;
            this.RukFIOGroup.Location = new System.Drawing.Point(3, 176);
            this.RukFIOGroup.Name = "RukFIOGroup";
            this.RukFIOGroup.Size = new System.Drawing.Size(1002, 113);
            this.RukFIOGroup.TabIndex = 12;
            this.RukFIOGroup.TabStop = false;
            this.RukFIOGroup.Text = "Данные о руководителе";
            this.RukFIOGroup.ToolTipText = null;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel1.Controls.Add(this.RukSurnameEdit, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.RukPositionEdit, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.RukNameEdit, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.RukPatronymicEdit, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(996, 94);
            this.tableLayoutPanel1.TabIndex = 17;
            // 
            // RukSurnameEdit
            // 
            this.RukSurnameEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RukSurnameEdit.CheckPattern = null;
            this.RukSurnameEdit.Description = null;
            this.RukSurnameEdit.DontCheckEmpty = false;
            this.RukSurnameEdit.ExternalXMLField = null;
            this.RukSurnameEdit.ExternalXMLWriteEmpty = false;
            this.RukSurnameEdit.form = null;
            this.RukSurnameEdit.IsDocHeader = false;
            this.RukSurnameEdit.IsExternalXMLAttr = false;
            this.RukSurnameEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.RukSurnameEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RukSurnameEdit.LabelText = "Фамилия";
            this.RukSurnameEdit.Location = new System.Drawing.Point(3, 4);
            this.RukSurnameEdit.MaxTextLength = 255;
            this.RukSurnameEdit.Name = "RukSurnameEdit";
            this.RukSurnameEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.RukSurnameEdit.ReadOnly = false;
            this.RukSurnameEdit.Required = false;
            this.RukSurnameEdit.Size = new System.Drawing.Size(326, 38);
            this.RukSurnameEdit.TabIndex = 13;
            this.RukSurnameEdit.ToolTipText = null;
            this.RukSurnameEdit.TrimTextValue = false;
            this.RukSurnameEdit.XmlTagName = "SurnameRuk";
            this.RukSurnameEdit.TextChanged += new System.EventHandler(this.RukFIOTextChanged);
            // 
            // RukPositionEdit
            // 
            this.RukPositionEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RukPositionEdit.CheckPattern = null;
            this.RukPositionEdit.Description = null;
            this.RukPositionEdit.DontCheckEmpty = false;
            this.RukPositionEdit.ExternalXMLField = null;
            this.RukPositionEdit.ExternalXMLWriteEmpty = false;
            this.RukPositionEdit.form = null;
            this.RukPositionEdit.IsDocHeader = false;
            this.RukPositionEdit.IsExternalXMLAttr = false;
            this.RukPositionEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.RukPositionEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RukPositionEdit.LabelText = "Должность";
            this.RukPositionEdit.Location = new System.Drawing.Point(3, 51);
            this.RukPositionEdit.MaxTextLength = 255;
            this.RukPositionEdit.Name = "RukPositionEdit";
            this.RukPositionEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.RukPositionEdit.ReadOnly = false;
            this.RukPositionEdit.Required = false;
            this.RukPositionEdit.Size = new System.Drawing.Size(326, 38);
            this.RukPositionEdit.TabIndex = 16;
            this.RukPositionEdit.ToolTipText = null;
            this.RukPositionEdit.TrimTextValue = false;
            this.RukPositionEdit.XmlTagName = "PositionRuk";
            // 
            // RukNameEdit
            // 
            this.RukNameEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RukNameEdit.CheckPattern = null;
            this.RukNameEdit.Description = null;
            this.RukNameEdit.DontCheckEmpty = false;
            this.RukNameEdit.ExternalXMLField = null;
            this.RukNameEdit.ExternalXMLWriteEmpty = false;
            this.RukNameEdit.form = null;
            this.RukNameEdit.IsDocHeader = false;
            this.RukNameEdit.IsExternalXMLAttr = false;
            this.RukNameEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.RukNameEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RukNameEdit.LabelText = "Имя";
            this.RukNameEdit.Location = new System.Drawing.Point(335, 4);
            this.RukNameEdit.MaxTextLength = 255;
            this.RukNameEdit.Name = "RukNameEdit";
            this.RukNameEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.RukNameEdit.ReadOnly = false;
            this.RukNameEdit.Required = false;
            this.RukNameEdit.Size = new System.Drawing.Size(326, 38);
            this.RukNameEdit.TabIndex = 14;
            this.RukNameEdit.ToolTipText = null;
            this.RukNameEdit.TrimTextValue = false;
            this.RukNameEdit.XmlTagName = "NameRuk";
            this.RukNameEdit.TextChanged += new System.EventHandler(this.RukFIOTextChanged);
            // 
            // RukPatronymicEdit
            // 
            this.RukPatronymicEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RukPatronymicEdit.CheckPattern = null;
            this.RukPatronymicEdit.Description = null;
            this.RukPatronymicEdit.DontCheckEmpty = false;
            this.RukPatronymicEdit.ExternalXMLField = null;
            this.RukPatronymicEdit.ExternalXMLWriteEmpty = false;
            this.RukPatronymicEdit.form = null;
            this.RukPatronymicEdit.IsDocHeader = false;
            this.RukPatronymicEdit.IsExternalXMLAttr = false;
            this.RukPatronymicEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.RukPatronymicEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RukPatronymicEdit.LabelText = "Отчество";
            this.RukPatronymicEdit.Location = new System.Drawing.Point(667, 4);
            this.RukPatronymicEdit.MaxTextLength = 255;
            this.RukPatronymicEdit.Name = "RukPatronymicEdit";
            this.RukPatronymicEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.RukPatronymicEdit.ReadOnly = false;
            this.RukPatronymicEdit.Required = false;
            this.RukPatronymicEdit.Size = new System.Drawing.Size(326, 38);
            this.RukPatronymicEdit.TabIndex = 15;
            this.RukPatronymicEdit.ToolTipText = null;
            this.RukPatronymicEdit.TrimTextValue = false;
            this.RukPatronymicEdit.XmlTagName = "PatronymicRuk";
            this.RukPatronymicEdit.TextChanged += new System.EventHandler(this.RukFIOTextChanged);
            // 
            // FLGroup
            // 
            this.FLGroup.Controls.Add(this.AbnSnilsEdit);
            this.FLGroup.Description = null;
            this.FLGroup.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.FLGroup.ExternalXMLField = null;
            this.FLGroup.Location = new System.Drawing.Point(3, 289);
            this.FLGroup.Name = "FLGroup";
            this.FLGroup.Size = new System.Drawing.Size(1002, 86);
            this.FLGroup.TabIndex = 16;
            this.FLGroup.TabStop = false;
            this.FLGroup.Text = "Данные ИП (для ЮЛ не заполняются)";
            this.FLGroup.ToolTipText = null;
            // 
            // AbnSnilsEdit
            // 
            this.AbnSnilsEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AbnSnilsEdit.CheckPattern = null;
            this.AbnSnilsEdit.Description = null;
            this.AbnSnilsEdit.DontCheckEmpty = false;
            this.AbnSnilsEdit.ExternalXMLField = null;
            this.AbnSnilsEdit.ExternalXMLWriteEmpty = false;
            this.AbnSnilsEdit.form = null;
            this.AbnSnilsEdit.IsDocHeader = false;
            this.AbnSnilsEdit.IsExternalXMLAttr = false;
            this.AbnSnilsEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.AbnSnilsEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnSnilsEdit.LabelText = "CНИЛС";
            this.AbnSnilsEdit.Location = new System.Drawing.Point(6, 31);
            this.AbnSnilsEdit.MaxTextLength = 32767;
            this.AbnSnilsEdit.Name = "AbnSnilsEdit";
            this.AbnSnilsEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.AbnSnilsEdit.ReadOnly = false;
            this.AbnSnilsEdit.Required = false;
            this.AbnSnilsEdit.Size = new System.Drawing.Size(992, 38);
            this.AbnSnilsEdit.TabIndex = 17;
            this.AbnSnilsEdit.ToolTipText = null;
            this.AbnSnilsEdit.TrimTextValue = false;
            this.AbnSnilsEdit.XmlTagName = "Snils";
            this.AbnSnilsEdit.TextChanged += new System.EventHandler(this.AbnSnilsEdit_TextChanged);
            this.AbnSnilsEdit.CustomCheck += new Courier.NET.VisualComponents.CheckFieldEventHandler(this.AbnSnilsEdit_CustomCheck);
            // 
            // AbnShortNameEdit
            // 
            this.AbnShortNameEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AbnShortNameEdit.CheckPattern = null;
            this.AbnShortNameEdit.Description = null;
            this.AbnShortNameEdit.DontCheckEmpty = false;
            this.AbnShortNameEdit.ExternalXMLField = null;
            this.AbnShortNameEdit.ExternalXMLWriteEmpty = false;
            this.AbnShortNameEdit.form = null;
            this.AbnShortNameEdit.IsDocHeader = false;
            this.AbnShortNameEdit.IsExternalXMLAttr = false;
            this.AbnShortNameEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.AbnShortNameEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnShortNameEdit.LabelText = "Наименование ЮЛ (краткое)";
            this.AbnShortNameEdit.Location = new System.Drawing.Point(9, 38);
            this.AbnShortNameEdit.MaxTextLength = 510;
            this.AbnShortNameEdit.Name = "AbnShortNameEdit";
            this.AbnShortNameEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Vertical;
            this.AbnShortNameEdit.ReadOnly = false;
            this.AbnShortNameEdit.Required = true;
            this.AbnShortNameEdit.Size = new System.Drawing.Size(992, 38);
            this.AbnShortNameEdit.TabIndex = 7;
            this.AbnShortNameEdit.ToolTipText = null;
            this.AbnShortNameEdit.TrimTextValue = false;
            this.AbnShortNameEdit.XmlTagName = "AbnName";
            // 
            // AbnKPPLabel
            // 
            this.AbnKPPLabel.AutoSize = true;
            this.AbnKPPLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnKPPLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.AbnKPPLabel.Location = new System.Drawing.Point(404, 16);
            this.AbnKPPLabel.Name = "AbnKPPLabel";
            this.AbnKPPLabel.Size = new System.Drawing.Size(19, 13);
            this.AbnKPPLabel.TabIndex = 5;
            this.AbnKPPLabel.Text = "...";
            // 
            // AbnINNLabel
            // 
            this.AbnINNLabel.AutoSize = true;
            this.AbnINNLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnINNLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.AbnINNLabel.Location = new System.Drawing.Point(254, 16);
            this.AbnINNLabel.Name = "AbnINNLabel";
            this.AbnINNLabel.Size = new System.Drawing.Size(19, 13);
            this.AbnINNLabel.TabIndex = 4;
            this.AbnINNLabel.Text = "...";
            // 
            // AbnRegNumLabel
            // 
            this.AbnRegNumLabel.AutoSize = true;
            this.AbnRegNumLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.AbnRegNumLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.AbnRegNumLabel.Location = new System.Drawing.Point(83, 16);
            this.AbnRegNumLabel.Name = "AbnRegNumLabel";
            this.AbnRegNumLabel.Size = new System.Drawing.Size(19, 13);
            this.AbnRegNumLabel.TabIndex = 3;
            this.AbnRegNumLabel.Text = "...";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(214, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "ИНН:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(365, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "КПП:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Рег.Номер:";
            // 
            // courierGroupBox1
            // 
            this.courierGroupBox1.Controls.Add(this.OperatorNameLabel);
            this.courierGroupBox1.Controls.Add(this.label5);
            this.courierGroupBox1.Controls.Add(this.OperatorKPPLabel);
            this.courierGroupBox1.Controls.Add(this.OperatorINNLabel);
            this.courierGroupBox1.Controls.Add(this.OperatorRegNumLabel);
            this.courierGroupBox1.Controls.Add(this.label7);
            this.courierGroupBox1.Controls.Add(this.label8);
            this.courierGroupBox1.Controls.Add(this.label9);
            this.courierGroupBox1.Description = null;
            this.courierGroupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.courierGroupBox1.ExternalXMLField = null;
            this.courierGroupBox1.Location = new System.Drawing.Point(0, 440);
            this.courierGroupBox1.Name = "courierGroupBox1";
            this.courierGroupBox1.Size = new System.Drawing.Size(1008, 67);
            this.courierGroupBox1.TabIndex = 6;
            this.courierGroupBox1.TabStop = false;
            this.courierGroupBox1.Text = "Данные спецоператора";
            this.courierGroupBox1.ToolTipText = null;
            // 
            // OperatorNameLabel
            // 
            this.OperatorNameLabel.AutoSize = true;
            this.OperatorNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.OperatorNameLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.OperatorNameLabel.Location = new System.Drawing.Point(104, 39);
            this.OperatorNameLabel.Name = "OperatorNameLabel";
            this.OperatorNameLabel.Size = new System.Drawing.Size(19, 13);
            this.OperatorNameLabel.TabIndex = 13;
            this.OperatorNameLabel.Text = "...";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 39);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(86, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Наименование:";
            // 
            // OperatorKPPLabel
            // 
            this.OperatorKPPLabel.AutoSize = true;
            this.OperatorKPPLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.OperatorKPPLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.OperatorKPPLabel.Location = new System.Drawing.Point(404, 16);
            this.OperatorKPPLabel.Name = "OperatorKPPLabel";
            this.OperatorKPPLabel.Size = new System.Drawing.Size(19, 13);
            this.OperatorKPPLabel.TabIndex = 11;
            this.OperatorKPPLabel.Text = "...";
            // 
            // OperatorINNLabel
            // 
            this.OperatorINNLabel.AutoSize = true;
            this.OperatorINNLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.OperatorINNLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.OperatorINNLabel.Location = new System.Drawing.Point(254, 16);
            this.OperatorINNLabel.Name = "OperatorINNLabel";
            this.OperatorINNLabel.Size = new System.Drawing.Size(19, 13);
            this.OperatorINNLabel.TabIndex = 10;
            this.OperatorINNLabel.Text = "...";
            // 
            // OperatorRegNumLabel
            // 
            this.OperatorRegNumLabel.AutoSize = true;
            this.OperatorRegNumLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.OperatorRegNumLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.OperatorRegNumLabel.Location = new System.Drawing.Point(83, 16);
            this.OperatorRegNumLabel.Name = "OperatorRegNumLabel";
            this.OperatorRegNumLabel.Size = new System.Drawing.Size(19, 13);
            this.OperatorRegNumLabel.TabIndex = 9;
            this.OperatorRegNumLabel.Text = "...";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(214, 16);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(34, 13);
            this.label7.TabIndex = 8;
            this.label7.Text = "ИНН:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(365, 16);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(33, 13);
            this.label8.TabIndex = 7;
            this.label8.Text = "КПП:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(12, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 13);
            this.label9.TabIndex = 6;
            this.label9.Text = "Рег.Номер:";
            // 
            // PfrZPEDDocForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 546);
            this.Controls.Add(this.courierGroupBox1);
            this.Controls.Add(this.InsurantGroupBox);
            this.Description = "Заявление на регистрацию в системе ЭДО";
            this.DocCode = "сведения";
            this.DocType = "СведПФР_ЭДО";
            this.DocVersion = "ЗПЭД";
            this.Name = "PfrZPEDDocForm";
            this.Text = "Заявление на подключение страхователя к электронному документообороту";
            this.Load += new System.EventHandler(this.PfrZPEDDocForm_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.InsurantGroupBox, 0);
            this.Controls.SetChildIndex(this.courierGroupBox1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.InsurantGroupBox.ResumeLayout(false);
            this.InsurantGroupBox.PerformLayout();
            this.RukFIOGroup.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.FLGroup.ResumeLayout(false);
            this.courierGroupBox1.ResumeLayout(false);
            this.courierGroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
