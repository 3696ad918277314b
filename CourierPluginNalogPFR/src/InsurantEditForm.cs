/*
 * Edits one abonent record of a fixed type, built on EditAbonentForm. The constructor creates the
 * controls and sets the KPP pattern. Text typed into the card field decides whether the KPP field
 * takes part at all. validateForm then checks the code, the target code and the KPP together and
 * reports every failure in one message. The change handlers only recolour a field or label as live
 * feedback, so validateForm is the only check that can stop a save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using MelveLin.util;
using MelveLin.GUI;
using System.Text.RegularExpressions;
using MelveLin.engine;

namespace CourierPluginNalogPFR
{
    [CourierAbnFormAttribute]
    public partial class InsurantEditForm : EditAbonentForm
    {
        public const string TARGET_PFR_CODE = "КодУчасткаПФР";

        public InsurantEditForm()
        {
            // While plugins are still loading, the form is built without controls; every later
            // member assumes InitializeComponent has run.
            if (GenericPluginsManager.pluginsLoadingInProgress) return;
            InitializeComponent();
            TargetPFRCodeEdit.init(null);
            KPPTextBox.CheckPattern = @"^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$";
            // The registration checkbox is visible only in developer mode; otherwise it stays
            // hidden as set in InitializeComponent.
            EDPFRRegBox.Visible = MelveLin.engine.GenericArmEngine.devMode;
        }

        public override void init(CourierEngine engine)
        {
            base.init(engine);                    
        }
        
        public override string AbnType
        {
            // The getter always returns the fixed type name, so a value passed to the setter
            // reaches the base but is never read back here.
            get
            { 
                return "Страхователь"; 
            }
            set
            {
                base.AbnType = value;
            }
        }

        protected override bool validateForm()
        {
            // The identifier is copied from the code before base validation, so the base checks
            // see the two fields equal.
            this.identifierTextBox.Text = this.codeTextBox.Text;
            bool ok = base.validateForm();
            if (!ok)
                return false;
            string errorMsg = "";
            string code = this.codeTextBox.Text;
            // Accepts three digits, dash, three digits, dash, six digits, e.g. 123-456-789012: 14
            // characters, which matches codeTextBox.MaxLength.
            ok = Regex.IsMatch(code, @"^\d{3}-\d{3}-\d{6}$", RegexOptions.Singleline);
            if (!ok) errorMsg += "Ошибка в поле Код СФР\r\n";
            // The pattern accepts 123-456 alone or with a 2–5 digit suffix, e.g. 123-456-78.
            ok = Regex.IsMatch(this.TargetPFRCodeEdit.Text, this.TargetPFRCodeEdit.CheckPattern, RegexOptions.Singleline);
            if (!ok) errorMsg += "Ошибка в поле Код отделения СФР\r\n";
            // A disabled KPP is blanked so no stale text is saved, and it is only validated while
            // enabled.
            if (!KPPTextBox.Enabled) KPPTextBox.Text = "";
            if ((KPPTextBox.Enabled) && (!RegExHelper.isValidKPP(KPPTextBox.Text)))
            {
                errorMsg += "Ошибка в поле КПП\r\n";
            }
            // Errors are collected so the user sees all of them at once; an empty message means
            // every check passed.
            if (string.IsNullOrEmpty(errorMsg))
                return true;
            else
            {
                this.Engine.getGUI().showErrorMessage("Обнаружены следующие ошибки:\r\n" + errorMsg);
                return false;
            }

        }

        private void codeTextBox_TextChanged(object sender, EventArgs e)
        {
            // Uses the same pattern as validateForm, but only recolours the text and never blocks
            // input.
            codeTextBox.ForeColor = Regex.IsMatch(codeTextBox.Text, @"^\d{3}-\d{3}-\d{6}$", RegexOptions.Singleline) ?
                CustomColorPalette.MainForeColor : Color.Red;
        }

        #region Controls
        private CourierTextBox TargetPFRCodeEdit;
        private PropertyLabel propertyLabel1;
        private Label label1;
        private CourierTextBox cscspPwdBox;

        #endregion

        private Label label3;
        public CourierCheckBox AutocheckMailBox;

        private void AbnCardTextEdit_TextChanged(object sender, EventArgs e)
        {
            // The KPP field is shown, required and enabled only when the card text is exactly 10
            // characters; with 12 characters it is hidden and disabled, and validateForm then
            // clears it.
            KPPTextBox.Visible = KPPTextBox.Required = KPPTextBox.Enabled
                = KPPLabel.Visible = AbnCardTextEdit.Text.Length == 10;
        }
        private CourierTextBox KPPTextBox;
        private PropertyLabel KPPLabel;

        private void EDPFRRegBox_CheckedChanged(object sender, EventArgs e)
        {
            if (EDPFRRegBox.Checked)
            {
                EDPFRRegLabel.ForeColor = Color.SteelBlue;
                EDPFRRegLabel.Text = "Вы успешно зарегистрированы в системе ЭДПФР";
            }
            else
            {
                EDPFRRegLabel.ForeColor = Color.Red;
                EDPFRRegLabel.Text = "Вы не зарегистрированы в системе ЭДПФР!";
            }
        }


        public CourierCheckBox EDPFRRegBox;
        private Label EDPFRRegLabel;

        private void EDPFRRegBox_Click(object sender, EventArgs e)
        {
            // The warning appears on every click, including when the box is unchecked, and it does
            // not cancel the change.
            CourierGUI.Instance.showWarningMessage(@"Внимание! Ставьте этот флажок вручную только в том случае, если Вы *уже* зарегистрированы в данной системе (например, путем личного посещения СФР).");
        }
    }
}
