/*
 * Edits a taxpayer abonent ("НП") on top of the base abonent editor, adding the КПП, tax office
 * code, server password, filing routes grid, representative mode and extended organization info.
 * As the user types, the TextChanged handlers turn the ИНН, КПП and Код НО boxes red when
 * TaxHelper rejects them. On save, validateForm runs the base checks, gathers every field error
 * into one message, then asks the user to confirm a mismatch between a 12-digit ИНН and the one in
 * the extended info. Before the extended-info subform opens, its required fields are adjusted to
 * the ИНН length. The Сверка account button is enabled from a database lookup that is redone after
 * every ИНН change and after each create request.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Courier.NET;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin;
using MelveLin.GUI;
using MelveLin.engine;
using MelveLin.util;
using CourierPluginNalogPFR;

namespace Courier.NET
{
	/// <summary>
	/// Отображение и редактирование данных налогоплательщика, а также, суб-пользователей (вышестоящих представителей ФЛ и НП)
	/// </summary>
	[global::Courier.NET.engine.CourierAbnForm]
	public partial class TaxpayerEditForm : global::Courier.NET.EditAbonentForm
	{

		/// <summary>
		/// The first three keys equal the XmlTagName values of KPPEditBox, PasswordBox and
		/// TaxCodeBox, so they name the same stored properties.
		/// </summary>
		public const string EXTPROP_KPP = "КПП";
		public const string EXTPROP_SOED_PWD = "ПарольСОЭД";
		public const string EXTPROP_TAXCODE = "КодНО";
		public const string EXTPROP_PFR_CODE = "КодПФР";

		/// <summary>
		/// When set before the form is shown, TaxpayerEditForm_Shown opens the extended-info
		/// subform at once.
		/// </summary>
		public bool ExtOrgInfoShow = false;

		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		public VisualComponents.CourierSubEdit AbnExtInfo;
		public VisualComponents.CourierCheckBox AccountRepresentativeBox;
		public VisualComponents.CourierTextBox TaxCodeBox;
		public System.Windows.Forms.Label label5;
		public VisualComponents.CourierTextBox KPPEditBox;
		public System.Windows.Forms.Label label8;
		public System.Windows.Forms.Label label7;
		public VisualComponents.CourierTextBox PasswordBox;
		protected System.Windows.Forms.GroupBox groupBox2;
		public VisualComponents.CourierCheckBox AutocheckMailBox;
		private System.Windows.Forms.Label label1;
		public VisualComponents.CourierGridView RoutesList;
		public System.Windows.Forms.Label RoutesTitleLabel;
		private CourierTextBox courierTextBox3;
		public System.Windows.Forms.Button CreateSverkaAccBtn;
		public VisualComponents.CourierComboBox AddWarrantToOwnNBO;
		public System.Windows.Forms.Label AddWarrantLabel;

		/// <summary>
		/// The getter always returns "НП", whatever is passed to the setter.
		/// </summary>
		public override string AbnType { get { return "НП"; } set { base.AbnType = value; } }

		public TaxpayerEditForm()
		{
            // While plugins are loading, the constructor returns before InitializeComponent, so
            // the instance has none of its controls.
            if(GenericPluginsManager.pluginsLoadingInProgress) 
                return;

			InitializeComponent();
			GenericArmGUI.setFormIconAsMainform(this);

			// Removing and re-adding the tab moves it to the last position.
			tabControl1.TabPages.Remove(tabPageExtra);
			tabControl1.TabPages.Add(tabPageExtra);
			// сведения об услуге ЕГРН - на вкладке ЕГРН, поля которой (EGRN_SOS, EGRNPWD) добавляет базовая карточка
			if (AbnType == "НП") {
				LinkLabel egrnSiteLabel = new LinkLabel { Name = "egrnSiteLabel", Text = "Сведения об услуге ЕГРН", Location = new Point(8, 70), AutoSize = true };
				egrnSiteLabel.LinkClicked += egrnSiteLabel_LinkClicked;
				tabPageEGRN.Controls.Add(egrnSiteLabel);
			}

			// Any exception from the icon cache or settings is swallowed; the button visibility
			// and duplicate check then keep their earlier values.
			try
			{
				if (!DesignMode && GenericArmGUI.iconsCache != null)
				    editCurrUserBtn.Image = (Image)GenericArmGUI.iconsCache.getIcon("configure.png", 16);
				// In multi-region mode the same ИНН may occur more than once, so the
				// duplicate-code check is turned off.
				isCheckForDuplicateCodeNeeded = !CourierEngine.Instance.getBoolSetting("GUI", "MultiRegionMode", false);
                // показывать пункт меню отправки запроса на создание СВЕРКИ только когда указан URL сервиса SOED-HTTP
                CreateSverkaAccBtn.Visible = !String.IsNullOrWhiteSpace(CourierEngine.Instance.getSetting("SverkaParams", "SOEDHTTPPortalURL", "")) && (AbnType == "НП");
			}
			catch
			{
			}
		}

		public override void init(CourierEngine engine)
		{
			// base.init runs first, then the КПП pattern is set: two digits not both zero, two
			// digits, two digits or capital letters, three digits. For example "770101001" matches
			// and "000101001" does not.
			base.init(engine);
			// Example: https://habrahabr.ru/post/185912/
			KPPEditBox.CheckPattern = @"^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$"; 
		}

		/// <summary>
		/// Requires AbnExtInfo.subEditForm to be an OrganizationEditForm. A 12-digit ИНН is treated
		/// as ИП: ОКПО of 10 digits, ОГРН of 15, and passport fields required. Otherwise ОКПО has 8
		/// or 14 digits and ОГРН 13. ОГРН stays optional only for a 10-digit ИНН starting with
		/// "9909".
		/// </summary>
		protected virtual OrganizationEditForm setExtInfoRequiredFields()
		{
			OrganizationEditForm subForm = AbnExtInfo.subEditForm as OrganizationEditForm;
			bool isIP = codeTextBox.Text.Length == 12;

			subForm.OKPOEdit.CheckPattern = isIP ? "^[0-9]{10}$" : "^([0-9]{8}|[0-9]{14})$";
			subForm.OKPOEdit.MaxLength = isIP ? 10 : 14;
			subForm.OGRNEdit.CheckPattern = isIP ? "^[0-9]{15}$" : "^[0-9]{13}$"; 
			subForm.OGRNEdit.MaxLength = isIP ? 15 : 13;
			subForm.OGRNEdit.Required = (!codeTextBox.Text.StartsWith("9909") || (codeTextBox.Text.Length != 10));

			if (isIP)
			{
				subForm.passportType.Required = subForm.passportNumEdit.Required = 
				subForm.passportDate.Required = subForm.fmsEdit.Required = true;
			}
			return subForm;
		}

		/// <summary>
		/// The base checks run first, and on failure none of the checks below run. The remaining
		/// errors are collected so the user sees them all in one message.
		/// </summary>
		protected override bool validateForm()
		{
			bool ret = base.validateForm();

			if (!ret) return false; // если уже есть ошибки

			string inn = codeTextBox.Text;
			string errsList = "";
			string error = TaxHelper.checkINN(inn); // возвращает "" если все хорошо
			if (!String.IsNullOrEmpty(error)) errsList += "Ошибка в ИНН: " + error + "\r\n";

			string kpp = this.KPPEditBox.Text;
			error = checkKPP(inn, kpp); // возвращает "" если все хорошо
			if (!String.IsNullOrEmpty(error)) errsList += "Ошибка в КПП: " + error + "\r\n";

			// A 12-digit ИНН with a non-empty КПП is rejected even if the КПП itself is well
			// formed.
			if ((kpp.Length > 0) && (inn.Length == 12))
				errsList += "КПП должен быть пуст для ИЧП\r\n";

			CourierGUI gui = CourierEngine.Instance.getGUI();

			// A hidden or disabled tax code box is not checked.
			if (TaxCodeBox.Enabled && TaxCodeBox.Visible)
			{
				string taxCode = TaxCodeBox.Text;
				error = TaxHelper.checkNum(taxCode, 4, false);
				if (!String.IsNullOrEmpty(error)) errsList += "Ошибка в Код НО:" + error + "\r\n";
			}

			string invalidControlName;
			if (!AbnExtInfo.check(out invalidControlName))
			{
				errsList += "\r\n" + invalidControlName;
			}

			if (!String.IsNullOrEmpty(errsList))
			{
				gui.showErrorMessage("Устраните следующие ошибки:\r\n" + errsList);
				return false;
			}

			// Компания, для ИЧП ИННЮЛ обычно совпадает с ИНННП
			bool retGUI = true;
			// The ИНН typed in the subform is compared, but the message shows the stored ИННФЛ
			// property. Declining the warning cancels the save.
			if ((inn.Length == 12) && (AbnExtInfo.subEditForm != null) && 
				(AbnExtInfo.subEditForm as OrganizationEditForm).inn.Text != inn)
			{ 
				retGUI = gui.showWarningDlg("Для ИЧП, ИНННП [" + inn + "] обычно совпадает с ИНН в сведениях о руководителе организации [" + 
					              Abonent.getExtProperty(AbnExtInfo.XmlTagName + "/" + "ИННФЛ") + "].\r\nВ Вашем случае они различаются. Игнорировать это расхождение?");
				if (!retGUI)
					return false;
			}

			return true;
		}

        /// <summary>
        /// The ИНН argument is not used here, but overrides receive it.
        /// </summary>
        protected virtual string checkKPP(string inn, string kpp)
		{
			string err = TaxHelper.checkKPP(kpp, true);

			return err;
		}
        
		private void codeTextBox_TextChanged(object sender, EventArgs e)
		{
			// The all-zero 12-digit ИНН is shown black instead of red.
			if (codeTextBox.Text == "000000000000")
				codeTextBox.ForeColor = System.Drawing.Color.Black;
			else
				codeTextBox.ForeColor = (String.IsNullOrEmpty(TaxHelper.checkINN(codeTextBox.Text))) 
				                           ? CustomColorPalette.MainForeColor : System.Drawing.Color.Red;
            // если это юрлицо - то КПП обязательный. Если ФЛ или ИП, то делаем его необязательным
			this.KPPEditBox.Required = codeTextBox.Text.Length <= 10;
            // КПП is required for lengths up to 10: a 10-digit ИНН or an empty box makes it
            // required, a 12-digit one does not.
            updateCreateSverkaButton();
		}

        private void updateCreateSverkaButton()
        {
            // Enabled only for an admin when no non-deleted 'СверкаКлиент' abonent has the same
            // trimmed ИНН. The database is queried on every call.
            CreateSverkaAccBtn.Enabled = Engine.User.isAdmin() && (AGenericDBRecord.get<CourierAbonent>("ABN_TYPE='СверкаКлиент' AND ABN_CODE=@param1 AND ABN_DELETED=0",codeTextBox.Text.Trim()) == null);
        }

		private void KPPEditBox_TextChanged(object sender, EventArgs e)
		{
			KPPEditBox.ForeColor = (String.IsNullOrEmpty(TaxHelper.checkKPP(KPPEditBox.Text, true))) 
				                       ? CustomColorPalette.MainForeColor : System.Drawing.Color.Red;
		}

		private void TaxCodeBox_TextChanged(object sender, EventArgs e)
		{
			TaxCodeBox.ForeColor = (String.IsNullOrEmpty(TaxHelper.checkNum(TaxCodeBox.Text, 4, false))) 
				                       ? CustomColorPalette.MainForeColor : System.Drawing.Color.Red;
		}

		protected override bool checkAbnCode(string val)
		{
			return String.IsNullOrEmpty(TaxHelper.checkINN(val));
		}

		/// <summary>
		/// An empty cell passes here, and RowValidating handles it. Setting e.Cancel keeps focus in
		/// the cell until the value is fixed.
		/// </summary>
		private void RoutesList_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				string val = e.FormattedValue.ToString();
				if (val=="") return;
				// A tax code in a route may have 4 or 2 digits.
				Match m = Regex.Match(val, @"^(\d{4}|\d{2})$");
				if (!m.Success)
				{ 
					MessageBox.Show("Введенный Код НО " + val + " не соответствует формату.", "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Error); 
					e.Cancel = true;     
				}
			}
			else if (e.ColumnIndex == 1)
			{
				string val = e.FormattedValue.ToString();
				if (val  == "") return;
				// Here the КПП must be exactly 9 digits with no letters, which is stricter than
				// KPPEditBox's pattern.
				Match m = Regex.Match(val, @"^\d{9}$");
				if (!m.Success)
				{ 
					MessageBox.Show("Введенный КПП " + val + " не соответствует формату.", "Ошибка ввода", MessageBoxButtons.OK, MessageBoxIcon.Error); 
					e.Cancel = true;     
				}
			}
		}

        /// <summary>
        /// A fully empty row is accepted, a КПП without a tax code is rejected, and for a 12-digit
        /// ИНН any КПП is rejected. A cell whose value is not a string counts as empty.
        /// </summary>
        private void RoutesList_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
			CourierGridView grid = (CourierGridView)sender;
			if (grid == null || e.RowIndex < 0) return;
			
			string taxCode = grid[0, e.RowIndex].Value as string;
			string kpp = grid[1, e.RowIndex].Value as string;
			bool taxCodeIsEmpty = string.IsNullOrEmpty(taxCode);
			bool kppIsEmpty = string.IsNullOrEmpty(kpp);
			
			if (taxCodeIsEmpty && kppIsEmpty)
			{
				e.Cancel = false; // пустая строка грида
			}
			else if (taxCodeIsEmpty)
			{
				MessageBox.Show("Код НО не может быть пустым", "Ошибка ввода маршрута", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				e.Cancel = true; 
            }
			else if ((codeTextBox.Text.Length == 12) && (!kppIsEmpty))
			{
				MessageBox.Show("Для ИЧП в маршруте не может содержаться КПП, поле должно быть пустым", "Ошибка ввода маршрута", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				e.Cancel = true; 
			}
		}
        
		private void AccountRepresentativeBox_CheckedChanged(object sender, System.EventArgs e) {
			// The sub-abonents panel can be edited only in representative mode.
			panelSubAbn.Enabled = AccountRepresentativeBox.Checked;
		}

		private void AbnExtInfo_BeforeFormShown(object sender, EventArgs e) {
			setExtInfoRequiredFields();
		}

		private void egrnSiteLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The default address is used when the EGRNFAQ setting is absent.
			string url = CourierEngine.Instance.getSetting("OnlineService", "EGRNFAQ", "http://operator.example/support/tax_reporting/");
			GenericArmEngine.viewInShell(url, false);
		}

		private void TaxpayerEditForm_Shown(object sender, EventArgs e)
		{
			if (ExtOrgInfoShow)
			{
				AbnExtInfo.EditSubForm();
			}
		}

		private void Create_Click(object sender, EventArgs e)
		{
            // The button is disabled first so repeated clicks do not send duplicate requests. The
            // finally block then rereads its state from the database even if performAction throws.
            CreateSverkaAccBtn.Enabled = false;
            try
            {
                // запрос на сервер. После ответа от сервера - message_bus должен обновить состояние кнопки (при успешном создании аккаунта)
                CourierEngine.Instance.performAction("SVERKA_CREATE_ACCOUNT " + Abonent.Id.ToString());
            }
            finally
            {
                updateCreateSverkaButton();
            }
		}

	} // TaxpayerEditelForm
} // namespace
