/*
 * Edits an FSS client abonent in a dialog built on EditAbonentForm. As the user types, it checks
 * the ИНН, КПП, СНИЛС and ОГРН, turning bad fields red, and it builds the identifier and email
 * from the registration code. On save it collects every error into one message. A
 * power-of-attorney list is stored as XML in the abonent's extended info: edit reads it into
 * powerOfAttorneyXml, setAbonentParams writes it back, and a file import changes it and updates
 * the abonent at once. The HttpPortal setting is read on Load into isHttpPortal, which controls
 * both the password controls and the portal update after a save.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using MelveLin.GUI;
using static MelveLin.GUI.CustomDialogBox;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr;

namespace CourierPluginNalogPFR
{
    /// <summary>
    /// Form for the "КлиентФСС" abonent type; it overrides the base editor's validation, parameter
    /// writing and post-update hooks, and keeps only the power-of-attorney XML and the portal flag
    /// as its own state.
    /// </summary>
    public class FSSClientEditForm : EditAbonentForm
	{
        private CourierCheckBox UPModeBox;
        public CourierCheckBox AutocheckMailBox;
        private CourierTextBox CodePodchBox;
        private Label CodePodchLabel;
        private CourierLabeledEdit FIOBuhEdit;
        private CourierLabeledEdit FIORukEdit;
        public CourierTextBox KPPEditBox;
        public Label label8;
        public Label label2;
        public CourierTextBox OGRNEdit;
        private CourierLabeledEdit RegAddrEdit;
        private CourierLabeledEdit UrAddrEdit;
        public Label PwdLabel;
        public CourierTextBox PwdEdit;
        public Button GeneratePwdBtn;
        private LinkLabel DoverLinkLabel;
        public CourierTextBox snilsTextBox;
        public Label label3;
        private Label label4;
        public CourierTextBox RegNumSFREdit;
        private Button LoadWarrantsListBtn;
        private CourierDatePicker RukBirthDate;
        private Label label5;

        /// <summary>
        /// Stays false until Load reads the FSS HttpPortal setting; both the password controls and
        /// afterAbonentUpdated depend on it.
        /// </summary>
        bool isHttpPortal = false;
        /// <summary>
        /// XML of the power-of-attorney list, set from the abonent in edit or from the node after
        /// an import; an empty value means setAbonentParams leaves the stored list alone.
        /// </summary>
        string powerOfAttorneyXml = "";

        /// <summary>
        /// Released in Dispose when it is not null.
        /// </summary>
        private IContainer components = null;

		public FSSClientEditForm() : base()
        {
            // While plugins are loading, the form is only instantiated, and the controls are never
            // created.
            if (GenericPluginsManager.pluginsLoadingInProgress) return;
			InitializeComponent();
            // The import button is shown only in developer mode, so LoadWarrantsList_Click can be
            // reached only there.
            LoadWarrantsListBtn.Visible = GenericArmEngine.devMode;
        }

        /// <summary>
        /// Base validation runs first and its failure ends the check. After that, every message is
        /// appended to one string so the user sees all problems in a single dialog. For example, a
        /// 12-digit ИНН with a КПП filled in gives "КПП должен быть пуст для ИП", plus any format
        /// errors.
        /// </summary>
        protected override bool validateForm()
		{
			bool result = base.validateForm();
			if (!result)
				return false;

			var abnCard = AbnCardTextEdit.Text;
			string errors = "";

			string code_err = MelveLin.util.TaxHelper.checkINN(abnCard);
			if (!string.IsNullOrEmpty(code_err))
				errors += "Ошибка в ИНН: " + code_err + "\r\n";

			var kpp = KPPEditBox.Text;
			var snils = snilsTextBox.Text;
			// Both checks go through virtual methods, so a derived form can change the КПП and
			// СНИЛС rules without touching validateForm.
			var snilsErr = checkSNILS(abnCard, snils);
			var kppErr = checkKPP(abnCard, kpp);
			if (!string.IsNullOrEmpty(snilsErr))
				errors += "Ошибка в СНИЛС: " + snilsErr + "\r\n";

			if (!string.IsNullOrEmpty(kppErr))
				errors += "Ошибка в КПП: " + kppErr + "\r\n";

			// Length picks the entity type: 12 digits is an individual entrepreneur (ИП), who has
			// no КПП, and 10 digits is a legal entity (ЮЛ), which has no СНИЛС.
			if (kpp.Length > 0 && abnCard.Length == 12)
				errors += "КПП должен быть пуст для ИП\r\n";
			if (snils.Length > 0 && abnCard.Length == 10)
				errors += "СНИЛС должен быть пуст для ЮЛ\r\n";

			string ogrnErr = MelveLin.util.TaxHelper.checkOGRN(OGRNEdit.Text, true, true);
			if (!string.IsNullOrEmpty(ogrnErr))
				errors += "Ошибка в ОГРН: " + ogrnErr + "\r\n"; 

			var gui = CourierEngine.Instance.getGUI();
			if (!string.IsNullOrEmpty(errors))
			{
				((GenericArmGUI)gui).showErrorMessage("Устраните следующие ошибки:\r\n" + errors);
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// A null or empty result means the КПП is valid, because validateForm and the TextChanged
		/// handler test the result with IsNullOrEmpty.
		/// </summary>
		protected virtual string checkKPP(string inn, string kpp)
		{
			var error = MelveLin.util.TaxHelper.checkKPP(kpp, true);
			return error;
		}

		/// <summary>
		/// Only an ИП, with a 12-digit ИНН, has its СНИЛС validated; for any other length an empty
		/// result means no error.
		/// </summary>
		protected virtual string checkSNILS(string inn, string snils)
		{
			if (inn.Length == 12)
			{
				var error = MelveLin.util.TaxHelper.checkSnils(snils);
				return error;
			}
			else
				return "";
		}
        #region GenericAbonentEditForm

        public override void init(CourierEngine engine)
		{
			base.init(engine);
			// Reapplied after base.init, in case the base resets the pattern set in the designer.
			KPPEditBox.CheckPattern = "^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$";
		}

		/// <summary>
		/// The getter always returns "КлиентФСС" whatever was assigned; the setter still passes the
		/// value to the base, so the base can hold a different value from the one reported here.
		/// </summary>
		public override string AbnType
		{
			get
			{
				return "КлиентФСС";
			}
			set
			{
				base.AbnType = value;
			}
		}

		/// <summary>
		/// Recolors the КПП on each change with the same TaxHelper check that validateForm uses.
		/// </summary>
		private void KPPEditBox_TextChanged(object sender, System.EventArgs e)
		{
			KPPEditBox.ForeColor = String.IsNullOrEmpty(TaxHelper.checkKPP(KPPEditBox.Text, true)) ? CustomColorPalette.MainForeColor : Color.Red;
			
		}
		/// <summary>
		/// Runs on every ИНН edit and derives from its length which companion fields are required
		/// and which ОГРН length is accepted.
		/// </summary>
		private void AbnCardTextEdit_TextChanged(object sender, System.EventArgs e)
		{
			AbnCardTextEdit.ForeColor = String.IsNullOrEmpty(TaxHelper.checkINN(AbnCardTextEdit.Text)) ? CustomColorPalette.MainForeColor : Color.Red;
			bool fl = AbnCardTextEdit.Text.Length == 12;
			// The КПП is required for any length up to 10, including an empty or partial ИНН; only
			// a 12-digit ИНН makes it optional.
			KPPEditBox.Required = AbnCardTextEdit.Text.Length <= 10;
			snilsTextBox.Required = fl;
			// ОГРНИП has 15 digits and ОГРН has 13; this narrows the designer pattern of 13 to 15
			// digits to match the current ИНН.
			OGRNEdit.CheckPattern = fl ? "^[0-9]{15}$" : "^[0-9]{13}$";

		}
		/// <summary>
		/// Also wired to CodePodchBox, so editing either field rebuilds both the identifier and the
		/// email.
		/// </summary>
		private void codeTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// checkNum is called with allowEmpty false, so an empty code shows red; because
			// CodePodchBox shares this handler, editing it also recolors codeTextBox.
			codeTextBox.ForeColor = String.IsNullOrEmpty(checkNum(codeTextBox.Text,false)) ? CustomColorPalette.MainForeColor : Color.Red;
			generateIdentifier();
			generateEmail();
		}

		/// <summary>
		/// Example: "123" returns the length message without calling TaxHelper, while "1234567890"
		/// passes the length test and returns TaxHelper.checkNum's result.
		/// </summary>
		private string checkNum(string val,bool allowEmpty)
		{
			// Passes lengths 10 and 12, and 0 only when allowEmpty is set. Non-short-circuit & is
			// harmless here because both operands are plain bools.
			if (val.Length != 10 && val.Length != 12 && !(val.Length == 0 & allowEmpty))
			{
				return "Неверная длина поля";

			}
			return TaxHelper.checkNum(val);
		}
		/// <summary>
		/// Uses the untrimmed code, unlike generateIdentifier; code 1234567890 gives "1234567890@"
		/// followed by the domain.
		/// </summary>
		private void generateEmail()
		{
			// The mail domain comes from the FSS setting PostServerDomain, with the built-in
			// default used when the setting is missing.
			emailTextBox.Text = codeTextBox.Text + "@" + CourierEngine.Instance.getSetting("FSS","PostServerDomain", "postserver.example");
		}
		/// <summary>
		/// Identifier is the trimmed code, followed by "." and the subordination code when one is
		/// given. For example, code 1234567890 and code 00123 give 1234567890.00123.
		/// </summary>
		private void generateIdentifier()
		{
			identifierTextBox.Text = codeTextBox.Text.Trim();
			string p = CodePodchBox.Text?.Trim();
			if (!string.IsNullOrEmpty(p))
				identifierTextBox.Text += ("." + p);
		}


        #endregion



        /// <summary>
        /// The URL comes from the FSS setting SOEDHTTPPortalURL, trimmed so surrounding whitespace
        /// does not reach the portal call.
        /// </summary>
        protected override string getRegPortalUrl()
        {
			return CourierEngine.Instance.
				getSetting("FSS", "SOEDHTTPPortalURL").Trim();
        }

        protected override void afterAbonentUpdated()
        {
            // The portal is updated only when the HttpPortal setting was on when the form loaded.
            if (isHttpPortal)
                updateRegDataOnPortal();
        }

        /// <summary>
        /// PwdEdit is read-only from the designer, so this button is the form's way to fill it;
        /// each click replaces the value with a new 8-character password.
        /// </summary>
        private void GeneratePwdBtn_Click(object sender, EventArgs e)
        {
            PwdEdit.Text = MelveLin.util.TextUtils.generatePassword(8);
        }

        /// <summary>
        /// Visibility of the button and the enabled state of the field are set in one statement, so
        /// they always match the portal flag.
        /// </summary>
        private void FSSClientEditForm_Load(object sender, EventArgs e)
        {
            isHttpPortal = CourierEngine.Instance.getBoolSetting("FSS", "HttpPortal", false);
            // The password can be edited and generated only in HTTP portal mode.
            GeneratePwdBtn.Visible = PwdEdit.Enabled = isHttpPortal;
            
        }

        public override bool edit(CourierAbonent abn)
        {
            // Read before base.edit so the field holds the list when setAbonentParams later writes
            // the abonent back.
            powerOfAttorneyXml = abn.getExtPropertyXml("powerOfAttorneyList", false);
            DoverLinkLabel.Visible = !string.IsNullOrEmpty(powerOfAttorneyXml);
            // The base edit's result is returned unchanged; powerOfAttorneyXml and the link are
            // already set by then.
            return base.edit(abn);
        }

        protected override void setAbonentParams(XmlElement docElem, CourierAbonent abonent)
        {
            base.setAbonentParams(docElem, abonent);
            // The list is written only when it is non-empty, so an empty string never replaces the
            // stored list.
            bool fl = !string.IsNullOrEmpty(powerOfAttorneyXml);
            if (fl)
                abonent.setExtInfoPropertyXml("powerOfAttorneyList", powerOfAttorneyXml, true);
        }

        /// <summary>
        /// Reads the list from the abonent with the flag set to true, not from powerOfAttorneyXml,
        /// and renders it with the XSL stylesheet through showWithSaxon.
        /// </summary>
        private void DoverLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The stylesheet is read from the xml folder under the application startup path; a
            // missing file throws here, and no error is caught.
            var xml = File.ReadAllBytes(Application.StartupPath + "/xml/powerOfAttorneyList.xsl.saxon");
            var bytes = Encoding.UTF8.GetBytes( Abonent.getExtPropertyXml("powerOfAttorneyList",true) );
            // In developer mode the raw list is also written to poaList.xml in the temp path for
            // inspection.
            if (GenericArmEngine.devMode) File.WriteAllBytes(GenericArmEngine.TempPath + "/poaList.xml", bytes);
            GenericArmGUI.getInstance().showWithSaxon("1.xml", bytes, xml, true);
        }

        private void snilsTextBox_TextChanged(object sender, EventArgs e)
        {
            // Reformats the text in place; this changes Text, so this handler runs again for the
            // new value.
            EditPfrMsgMaketForm.formatSnils(sender as TextBox);
            var snils = MelveLin.util.TaxHelper.reformatSnils(snilsTextBox.Text);
            var error = MelveLin.util.TaxHelper.checkSnils(snilsTextBox.Text);
            if (!string.IsNullOrEmpty(error))
            {
                snilsTextBox.ForeColor = Color.Red;
            }else snilsTextBox.ForeColor = CustomColorPalette.MainForeColor;

        }

        /// <summary>
        /// Reformats again when focus leaves the field, so the text shown after editing is always
        /// in the formatted layout.
        /// </summary>
        private void snilsTextBox_Leave(object sender, EventArgs e)
        {
            EditPfrMsgMaketForm.formatSnils(sender as TextBox);
        }

        /// <summary>
        /// Cancelling the file dialog returns with nothing changed. Any exception from loading,
        /// parsing or updating is caught and shown as an import error; if it happens before update,
        /// nothing is stored.
        /// </summary>
        private void LoadWarrantsList_Click(object sender, EventArgs e)
        {
            try
            {
                string file = GenericArmGUI.showOpenFileDlg("Выберите файл доверенности или списка доверенностей", "Доверенности|*.xml");
                if (string.IsNullOrEmpty(file)) return;
                var xml = new XmlDocument();
                // Load throws on malformed XML, and the catch block below reports it.
                xml.Load(file);
                var ext = Abonent.getExtInfoXml();
                XmlNode dovNode = ext.DocumentElement.getFirstSubnodeByTagLocalName("powerOfAttorneyList");
                // Creates the container on first import so both branches can write into it.
                if (dovNode == null) dovNode = ext.DocumentElement.AppendNode("powerOfAttorneyList");
                if (xml.DocumentElement.LocalName == "powerOfAttorneyList")
                {
                    // просто заменяем
                    importPOAList(xml, dovNode);
                }
                else if (xml.DocumentElement.LocalName == "powerOfAttorney")
                {
                    // Разбираем на части и добавляем в список
                    importPOA(xml, dovNode);
                }
                else ((GenericArmGUI)CourierGUI.Instance).showErrorMessage("Данный файл не содержит доверенность или список доверенностей (должен иметь корневой тэг powerOfAttorneyList или powerOfAttorney)");

                // Taken after either import branch, and also when the root tag was rejected; in
                // that case the node is unchanged, or new and empty, and is still saved below.
                powerOfAttorneyXml = dovNode.OuterXml;

                // The changes were made on the copy returned by getExtInfoXml, so they are written
                // back to extendedInfo before update(), or the import would not be stored.
                Abonent.extendedInfo = ext.InnerXml;
                Abonent.update();
            }
            catch (Exception ex)
            {
                ((GenericArmGUI)CourierGUI.Instance).showErrorMessage("Ошибка импорта доверенности", ex);
            }

        }
        /// <summary>
        /// Checks ownership first and duplicate uuids second, and only then rebuilds dovNode;
        /// either failed check shows a warning and returns with dovNode untouched.
        /// </summary>
        private void importPOA(XmlDocument xml, XmlNode dovNode)
        {
            // The local organization's ОГРН extended property is compared against the owner from
            // the file.
            var org = CourierEngine.Instance.LocalOrganization;
            string uuid = getNodeValue(xml, "uuid");
            // Searches every uuid element in the whole extended-info document, not only those
            // under powerOfAttorneyList, so a matching uuid elsewhere also blocks the import.
            var uuidNodes = dovNode.OwnerDocument.GetElementsByTagName("uuid", "*");
            
            string owner = getNodeValue(xml, "ogrn");
            if (String.IsNullOrEmpty(owner))
                owner = getNodeValue(xml, "ogrnip");
            // The organization's own ОГРН must start with the file's ogrn, or ogrnip when ogrn is
            // absent. If both are missing, owner is empty, StartsWith("") is true, and the check
            // passes.
            if ( !org.getExtProperty("ОГРН").StartsWith(owner)  )
            {
                ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Доверенность принадлежит организации с ОГРН(ИП) " + owner + " (" + getNodeValue(xml,"fullName") +  ")!");
                return;

            }
            // The comparison is exact text equality, so a uuid that differs only in case or
            // whitespace is treated as new.
            foreach (XmlNode x in uuidNodes)
            {
                if (x.InnerText == uuid)
                {
                    ((GenericArmGUI)CourierGUI.Instance).showWarningMessage($"Доверенность с uuid {uuid} уже имеется в списке!");
                    return;
                }
            }
            var ownerNodeX = xml.GetElementsByTagName("owner", "*")[0];
            // Replaces everything already under powerOfAttorneyList with the file's owner element,
            // so a single import drops earlier entries instead of appending to them. Throws if the
            // file has no owner element.
            dovNode.InnerXml = ownerNodeX.OuterXml;
            // Only the list element is created with the integration namespace; the entry below is
            // then filled from fields of the imported document.
            var list = dovNode.AppendNodeWithNamespace("list", "urn:ru:fss:integration:types:mchd:v01");
            var ow = list.AppendNode("powerOfAttorney");
            // createDate is filled from the file's startDate, and paStatus is always set to
            // REGISTERED.
            ow.AppendNode("createDate", getNodeValue(xml, "startDate"));
            ow.AppendNode("uuid", uuid);
            ow.AppendNode("paStatus", "REGISTERED");
            ow.AppendNode("startDate", getNodeValue(xml, "startDate"));
            ow.AppendNode("endDate", getNodeValue(xml, "endDate"));

            // getFIO returns "" when the element or its person node is missing, so these nodes are
            // still appended, only empty.
            ow.AppendNode("principal", getFIO(xml, "principal"));
            ow.AppendNode("representative", getFIO(xml, "representative"));

            GenericArmGUI.getInstance().showMessage("Доверенность успешно импортирована.\r\nРекомендуем получить полный актуальный список доверенностей непосредственно с сервера СФР через соответствующий запрос!");
        }

        /// <summary>
        /// Returns the last, first and middle names joined by spaces; missing parts are skipped,
        /// and the result is "" when there is no principal or representative element or no person
        /// element inside it.
        /// </summary>
        string getFIO(XmlDocument xml, string localName)
        {
            // Example: lastName Иванов and firstName Иван with no middleName give "Иванов Иван "
            // before Trim and "Иванов Иван" after. A missing first name leaves two spaces inside,
            // because Trim only clears the ends.
            var nodes = xml.GetElementsByTagName(localName, "*");
            if (nodes.Count == 0) return "";
            var person = nodes[0].getFirstSubnodeByTagLocalName("person");
            if (person == null) return "";
            var fio = person.getFirstSubnodeByTagLocalName("lastName")?.InnerText + " "
                + person.getFirstSubnodeByTagLocalName("firstName")?.InnerText + " "
                + person.getFirstSubnodeByTagLocalName("middleName")?.InnerText + "";
            return fio.Trim();
        }

        /// <summary>
        /// Returns the text of the first element with this local name in any namespace, or "" when
        /// there is none.
        /// </summary>
        string getNodeValue(XmlDocument xml, string localName)
        {
            // The "*" namespace makes matching ignore prefixes and namespaces, and the first
            // element in document order wins, however deeply it is nested.
            var nodes = xml.GetElementsByTagName(localName, "*");
            if (nodes.Count == 0) return "";
            return nodes[0].InnerText;
        }

        /// <summary>
        /// Static because it uses only its arguments; the import handler saves the result to the
        /// abonent afterwards.
        /// </summary>
        private static void importPOAList(XmlDocument xml, XmlNode dovNode)
        {
            // Replaces the stored list with the file's contents as a whole; no merge or duplicate
            // check is done.
            dovNode.InnerXml = xml.DocumentElement.InnerXml;
            // Logs the resulting list only in developer mode.
            RennefenLogger.infoDevMode(dovNode.OuterXml);
            GenericArmGUI.getInstance().showMessage("Список доверенностей успешно импортирован.\r\nРекомендуем обновить его непосредственно с сервера СФР через соответствующий запрос!");
        }

        #region Windows Form Designer generated code


        /// <summary>
        /// Disposes the designer container first and then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
        }


        /// <summary>
        /// Designer layout for the added controls, plus changes to inherited ones: the type, email
        /// and identifier controls are hidden. It wires the TextChanged handlers for ИНН, КПП,
        /// code, subordination code and СНИЛС, the СНИЛС Leave handler, the button and link clicks,
        /// and Load. Each bound control gets an XmlTagName. The starting ОГРН pattern accepts 13 to
        /// 15 digits until the ИНН handler narrows it.
        /// </summary>
        private void InitializeComponent()
        {
            this.UPModeBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.AutocheckMailBox = new Courier.NET.VisualComponents.CourierCheckBox();
            this.CodePodchLabel = new System.Windows.Forms.Label();
            this.CodePodchBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.FIORukEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.FIOBuhEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.KPPEditBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.OGRNEdit = new Courier.NET.VisualComponents.CourierTextBox();
            this.UrAddrEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.RegAddrEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
            this.PwdLabel = new System.Windows.Forms.Label();
            this.PwdEdit = new Courier.NET.VisualComponents.CourierTextBox();
            this.GeneratePwdBtn = new System.Windows.Forms.Button();
            this.DoverLinkLabel = new System.Windows.Forms.LinkLabel();
            this.snilsTextBox = new Courier.NET.VisualComponents.CourierTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.RegNumSFREdit = new Courier.NET.VisualComponents.CourierTextBox();
            this.LoadWarrantsListBtn = new System.Windows.Forms.Button();
            this.RukBirthDate = new Courier.NET.VisualComponents.CourierDatePicker();
            this.label5 = new System.Windows.Forms.Label();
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
            this.tabPageMain.Controls.Add(this.label5);
            this.tabPageMain.Controls.Add(this.RukBirthDate);
            this.tabPageMain.Controls.Add(this.LoadWarrantsListBtn);
            this.tabPageMain.Controls.Add(this.RegNumSFREdit);
            this.tabPageMain.Controls.Add(this.label4);
            this.tabPageMain.Controls.Add(this.snilsTextBox);
            this.tabPageMain.Controls.Add(this.label3);
            this.tabPageMain.Controls.Add(this.DoverLinkLabel);
            this.tabPageMain.Controls.Add(this.GeneratePwdBtn);
            this.tabPageMain.Controls.Add(this.PwdLabel);
            this.tabPageMain.Controls.Add(this.PwdEdit);
            this.tabPageMain.Controls.Add(this.RegAddrEdit);
            this.tabPageMain.Controls.Add(this.UrAddrEdit);
            this.tabPageMain.Controls.Add(this.label2);
            this.tabPageMain.Controls.Add(this.OGRNEdit);
            this.tabPageMain.Controls.Add(this.KPPEditBox);
            this.tabPageMain.Controls.Add(this.label8);
            this.tabPageMain.Controls.Add(this.FIOBuhEdit);
            this.tabPageMain.Controls.Add(this.FIORukEdit);
            this.tabPageMain.Controls.Add(this.CodePodchBox);
            this.tabPageMain.Controls.Add(this.CodePodchLabel);
            this.tabPageMain.Controls.Add(this.AutocheckMailBox);
            this.tabPageMain.Controls.Add(this.UPModeBox);
            this.tabPageMain.ForeColor = System.Drawing.Color.Black;
            this.tabPageMain.Size = new System.Drawing.Size(501, 483);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnCardTextEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AbnNameLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.subjIdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.identifierTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.EmailLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.typeComboBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.nameErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.codeErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.emailErrorLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.blockedCheckBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.UPModeBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.AutocheckMailBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodePodchLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.CodePodchBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.FIORukEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.FIOBuhEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label8, 0);
            this.tabPageMain.Controls.SetChildIndex(this.KPPEditBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.OGRNEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label2, 0);
            this.tabPageMain.Controls.SetChildIndex(this.UrAddrEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RegAddrEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.PwdEdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.PwdLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.GeneratePwdBtn, 0);
            this.tabPageMain.Controls.SetChildIndex(this.DoverLinkLabel, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label3, 0);
            this.tabPageMain.Controls.SetChildIndex(this.snilsTextBox, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label4, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RegNumSFREdit, 0);
            this.tabPageMain.Controls.SetChildIndex(this.LoadWarrantsListBtn, 0);
            this.tabPageMain.Controls.SetChildIndex(this.RukBirthDate, 0);
            this.tabPageMain.Controls.SetChildIndex(this.label5, 0);
            // 
            // tabControl1
            // 
            this.tabControl1.ForeColor = System.Drawing.Color.Black;
            this.tabControl1.Size = new System.Drawing.Size(509, 509);
            // 
            // blockedCheckBox
            // 
            this.blockedCheckBox.ForeColor = System.Drawing.Color.Black;
            this.blockedCheckBox.Location = new System.Drawing.Point(396, 397);
            // 
            // emailErrorLabel
            // 
            this.emailErrorLabel.Location = new System.Drawing.Point(106, 266);
            // 
            // typeComboBox
            // 
            this.typeComboBox.ForeColor = System.Drawing.Color.Black;
            this.typeComboBox.Location = new System.Drawing.Point(350, 333);
            this.typeComboBox.Visible = false;
            // 
            // typeLabel
            // 
            this.typeLabel.ForeColor = System.Drawing.Color.Black;
            this.typeLabel.Location = new System.Drawing.Point(315, 341);
            this.typeLabel.Visible = false;
            // 
            // EmailLabel
            // 
            this.EmailLabel.ForeColor = System.Drawing.Color.Black;
            this.EmailLabel.Location = new System.Drawing.Point(400, 381);
            this.EmailLabel.Visible = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.ForeColor = System.Drawing.Color.Black;
            this.emailTextBox.Location = new System.Drawing.Point(406, 358);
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
            this.CodeLabel.Size = new System.Drawing.Size(65, 13);
            this.CodeLabel.Text = "Рег.Номер:";
            // 
            // AbnNameLabel
            // 
            this.AbnNameLabel.ForeColor = System.Drawing.Color.Black;
            // 
            // okButton
            // 
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.okButton.UseCompatibleTextRendering = true;
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.cancelButton.UseCompatibleTextRendering = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 509);
            // 
            // certs
            // 
            this.certs.ForeColor = System.Drawing.Color.Black;
            this.certs.Size = new System.Drawing.Size(501, 483);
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
            this.certListView.Size = new System.Drawing.Size(501, 438);
            // 
            // identifierTextBox
            // 
            this.identifierTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.identifierTextBox.ForeColor = System.Drawing.Color.Black;
            this.identifierTextBox.Location = new System.Drawing.Point(425, 150);
            this.identifierTextBox.Size = new System.Drawing.Size(64, 20);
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
            this.tabPageUsers.Size = new System.Drawing.Size(487, 451);
            // 
            // usersListView
            // 
            this.usersListView.ForeColor = System.Drawing.Color.Black;
            this.usersListView.Size = new System.Drawing.Size(481, 413);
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
            this.tabPageExtra.Size = new System.Drawing.Size(501, 483);
            // 
            // panelUsers
            // 
            this.panelUsers.ForeColor = System.Drawing.Color.Black;
            // 
            // AdditionalTabControl
            // 
            this.AdditionalTabControl.ForeColor = System.Drawing.Color.Black;
            this.AdditionalTabControl.Size = new System.Drawing.Size(495, 477);
            // 
            // panelCerts
            // 
            this.panelCerts.ForeColor = System.Drawing.Color.Black;
            // 
            // AbnCardTextEdit
            // 
            this.AbnCardTextEdit.ForeColor = System.Drawing.Color.Black;
            this.AbnCardTextEdit.Location = new System.Drawing.Point(167, 99);
            this.AbnCardTextEdit.TabIndex = 4;
            this.AbnCardTextEdit.Visible = true;
            this.AbnCardTextEdit.TextChanged += new System.EventHandler(this.AbnCardTextEdit_TextChanged);
            // 
            // AbnCardLabel
            // 
            this.AbnCardLabel.ForeColor = System.Drawing.Color.Black;
            this.AbnCardLabel.Location = new System.Drawing.Point(124, 102);
            this.AbnCardLabel.Visible = true;
            // 
            // editCurrUserBtn
            // 
            this.editCurrUserBtn.ForeColor = System.Drawing.Color.FromArgb(0, 0, 1);
            this.editCurrUserBtn.UseCompatibleTextRendering = true;
            // 
            // UPModeBox
            // 
            this.UPModeBox.CheckPattern = null;
            this.UPModeBox.Description = "Отключение проверки регистрационного номера";
            this.UPModeBox.DontCheckEmpty = false;
            this.UPModeBox.ExternalXMLField = null;
            this.UPModeBox.ExternalXMLWriteEmpty = false;
            this.UPModeBox.form = null;
            this.UPModeBox.IsDocHeader = false;
            this.UPModeBox.IsExternalXMLAttr = false;
            this.UPModeBox.Location = new System.Drawing.Point(12, 381);
            this.UPModeBox.Name = "UPModeBox";
            this.UPModeBox.Required = false;
            this.UPModeBox.Size = new System.Drawing.Size(251, 24);
            this.UPModeBox.TabIndex = 44;
            this.UPModeBox.Text = "Режим работы с подразделениями или УП";
            this.UPModeBox.ToolTipText = null;
            this.UPModeBox.UseVisualStyleBackColor = true;
            this.UPModeBox.XmlTagName = "РежимУП";
            // 
            // AutocheckMailBox
            // 
            this.AutocheckMailBox.AutoSize = true;
            this.AutocheckMailBox.Checked = true;
            this.AutocheckMailBox.CheckPattern = null;
            this.AutocheckMailBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutocheckMailBox.Description = "Сняв флажок, Вы можете отключить этот аккаунт ри автоматической проверке состояни" +
    "я почтового ящика либо при выборе опции обмена по всем учетным записям";
            this.AutocheckMailBox.DontCheckEmpty = false;
            this.AutocheckMailBox.ExternalXMLField = null;
            this.AutocheckMailBox.ExternalXMLWriteEmpty = false;
            this.AutocheckMailBox.form = null;
            this.AutocheckMailBox.IsDocHeader = false;
            this.AutocheckMailBox.IsExternalXMLAttr = false;
            this.AutocheckMailBox.Location = new System.Drawing.Point(13, 411);
            this.AutocheckMailBox.Name = "AutocheckMailBox";
            this.AutocheckMailBox.Required = false;
            this.AutocheckMailBox.Size = new System.Drawing.Size(402, 17);
            this.AutocheckMailBox.TabIndex = 67;
            this.AutocheckMailBox.Text = "Этот аккаунт активен при обмене по всем ящикам и автопроверке почты";
            this.AutocheckMailBox.ToolTipText = null;
            this.AutocheckMailBox.UseVisualStyleBackColor = true;
            this.AutocheckMailBox.XmlTagName = "AutoCheckMail";
            // 
            // CodePodchLabel
            // 
            this.CodePodchLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CodePodchLabel.AutoSize = true;
            this.CodePodchLabel.Location = new System.Drawing.Point(286, 49);
            this.CodePodchLabel.Name = "CodePodchLabel";
            this.CodePodchLabel.Size = new System.Drawing.Size(96, 13);
            this.CodePodchLabel.TabIndex = 68;
            this.CodePodchLabel.Text = "Код терр. органа ";
            // 
            // CodePodchBox
            // 
            this.CodePodchBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CodePodchBox.BackColor = System.Drawing.Color.AntiqueWhite;
            this.CodePodchBox.CheckPattern = "^(\\d+)$";
            this.CodePodchBox.DefaultProperty = null;
            this.CodePodchBox.Description = "Код подчиненности";
            this.CodePodchBox.DontCheckEmpty = false;
            this.CodePodchBox.ExternalXMLField = null;
            this.CodePodchBox.ExternalXMLWriteEmpty = false;
            this.CodePodchBox.ForeColor = System.Drawing.Color.Black;
            this.CodePodchBox.form = null;
            this.CodePodchBox.IsDocHeader = false;
            this.CodePodchBox.IsExternalXMLAttr = false;
            this.CodePodchBox.Location = new System.Drawing.Point(381, 46);
            this.CodePodchBox.MaxLength = 5;
            this.CodePodchBox.Name = "CodePodchBox";
            this.CodePodchBox.Required = false;
            this.CodePodchBox.Size = new System.Drawing.Size(108, 20);
            this.CodePodchBox.TabIndex = 2;
            this.CodePodchBox.ToolTipText = "Код подчиненности";
            this.CodePodchBox.TrimTextValue = false;
            this.CodePodchBox.XmlTagName = "КодПодч";
            this.CodePodchBox.TextChanged += new System.EventHandler(this.codeTextBox_TextChanged);
            // 
            // FIORukEdit
            // 
            this.FIORukEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.FIORukEdit.CheckPattern = null;
            this.FIORukEdit.Description = "ФИО Руководителя";
            this.FIORukEdit.DontCheckEmpty = false;
            this.FIORukEdit.ExternalXMLField = null;
            this.FIORukEdit.ExternalXMLWriteEmpty = false;
            this.FIORukEdit.form = null;
            this.FIORukEdit.IsDocHeader = false;
            this.FIORukEdit.IsExternalXMLAttr = false;
            this.FIORukEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.FIORukEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FIORukEdit.LabelText = "ФИО Руководителя";
            this.FIORukEdit.Location = new System.Drawing.Point(59, 248);
            this.FIORukEdit.MaxTextLength = 100;
            this.FIORukEdit.Name = "FIORukEdit";
            this.FIORukEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Horizontal;
            this.FIORukEdit.ReadOnly = false;
            this.FIORukEdit.Required = false;
            this.FIORukEdit.Size = new System.Drawing.Size(434, 26);
            this.FIORukEdit.TabIndex = 70;
            this.FIORukEdit.ToolTipText = null;
            this.FIORukEdit.TrimTextValue = false;
            this.FIORukEdit.XmlTagName = "ФИОРук";
            // 
            // FIOBuhEdit
            // 
            this.FIOBuhEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.FIOBuhEdit.CheckPattern = null;
            this.FIOBuhEdit.Description = "ФИО Гл. Бухгалтера";
            this.FIOBuhEdit.DontCheckEmpty = false;
            this.FIOBuhEdit.ExternalXMLField = null;
            this.FIOBuhEdit.ExternalXMLWriteEmpty = false;
            this.FIOBuhEdit.form = null;
            this.FIOBuhEdit.IsDocHeader = false;
            this.FIOBuhEdit.IsExternalXMLAttr = false;
            this.FIOBuhEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.FIOBuhEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FIOBuhEdit.LabelText = "ФИО Гл. Бухгалтера";
            this.FIOBuhEdit.Location = new System.Drawing.Point(54, 301);
            this.FIOBuhEdit.MaxTextLength = 100;
            this.FIOBuhEdit.Name = "FIOBuhEdit";
            this.FIOBuhEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Horizontal;
            this.FIOBuhEdit.ReadOnly = false;
            this.FIOBuhEdit.Required = false;
            this.FIOBuhEdit.Size = new System.Drawing.Size(439, 26);
            this.FIOBuhEdit.TabIndex = 71;
            this.FIOBuhEdit.ToolTipText = null;
            this.FIOBuhEdit.TrimTextValue = false;
            this.FIOBuhEdit.XmlTagName = "ФИОБух";
            // 
            // KPPEditBox
            // 
            this.KPPEditBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
            this.KPPEditBox.Location = new System.Drawing.Point(341, 99);
            this.KPPEditBox.MaxLength = 9;
            this.KPPEditBox.Name = "KPPEditBox";
            this.KPPEditBox.Required = false;
            this.KPPEditBox.Size = new System.Drawing.Size(148, 20);
            this.KPPEditBox.TabIndex = 5;
            this.KPPEditBox.ToolTipText = null;
            this.KPPEditBox.TrimTextValue = false;
            this.KPPEditBox.XmlTagName = "КПП";
            this.KPPEditBox.TextChanged += new System.EventHandler(this.KPPEditBox_TextChanged);
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(307, 102);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(33, 13);
            this.label8.TabIndex = 74;
            this.label8.Text = "КПП:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(100, 128);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 76;
            this.label2.Text = "ОГРН(ИП):";
            // 
            // OGRNEdit
            // 
            this.OGRNEdit.BackColor = System.Drawing.Color.White;
            this.OGRNEdit.CheckPattern = "^[0-9]{13,15}$";
            this.OGRNEdit.DefaultProperty = null;
            this.OGRNEdit.Description = "ОГРН(ИП)";
            this.OGRNEdit.DontCheckEmpty = true;
            this.OGRNEdit.ExternalXMLField = null;
            this.OGRNEdit.ExternalXMLWriteEmpty = false;
            this.OGRNEdit.ForeColor = System.Drawing.Color.Black;
            this.OGRNEdit.form = null;
            this.OGRNEdit.IsDocHeader = false;
            this.OGRNEdit.IsExternalXMLAttr = false;
            this.OGRNEdit.Location = new System.Drawing.Point(167, 125);
            this.OGRNEdit.MaxLength = 15;
            this.OGRNEdit.Name = "OGRNEdit";
            this.OGRNEdit.Required = true;
            this.OGRNEdit.Size = new System.Drawing.Size(113, 20);
            this.OGRNEdit.TabIndex = 6;
            this.OGRNEdit.ToolTipText = null;
            this.OGRNEdit.TrimTextValue = true;
            this.OGRNEdit.XmlTagName = "ОГРН";
            // 
            // UrAddrEdit
            // 
            this.UrAddrEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.UrAddrEdit.CheckPattern = null;
            this.UrAddrEdit.Description = "Юридический адрес организации";
            this.UrAddrEdit.DontCheckEmpty = false;
            this.UrAddrEdit.ExternalXMLField = null;
            this.UrAddrEdit.ExternalXMLWriteEmpty = false;
            this.UrAddrEdit.form = null;
            this.UrAddrEdit.IsDocHeader = false;
            this.UrAddrEdit.IsExternalXMLAttr = false;
            this.UrAddrEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.UrAddrEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.UrAddrEdit.LabelText = "Юр. адрес";
            this.UrAddrEdit.Location = new System.Drawing.Point(109, 177);
            this.UrAddrEdit.MaxTextLength = 100;
            this.UrAddrEdit.Name = "UrAddrEdit";
            this.UrAddrEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Horizontal;
            this.UrAddrEdit.ReadOnly = false;
            this.UrAddrEdit.Required = false;
            this.UrAddrEdit.Size = new System.Drawing.Size(384, 26);
            this.UrAddrEdit.TabIndex = 77;
            this.UrAddrEdit.ToolTipText = null;
            this.UrAddrEdit.TrimTextValue = false;
            this.UrAddrEdit.XmlTagName = "ЮрАдрес";
            // 
            // RegAddrEdit
            // 
            this.RegAddrEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RegAddrEdit.CheckPattern = null;
            this.RegAddrEdit.Description = "Адрес регистрации организации";
            this.RegAddrEdit.DontCheckEmpty = false;
            this.RegAddrEdit.ExternalXMLField = null;
            this.RegAddrEdit.ExternalXMLWriteEmpty = false;
            this.RegAddrEdit.form = null;
            this.RegAddrEdit.IsDocHeader = false;
            this.RegAddrEdit.IsExternalXMLAttr = false;
            this.RegAddrEdit.LabelColor = System.Drawing.SystemColors.WindowText;
            this.RegAddrEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RegAddrEdit.LabelText = "Адрес регистрации ";
            this.RegAddrEdit.Location = new System.Drawing.Point(59, 209);
            this.RegAddrEdit.MaxTextLength = 100;
            this.RegAddrEdit.Name = "RegAddrEdit";
            this.RegAddrEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.Horizontal;
            this.RegAddrEdit.ReadOnly = false;
            this.RegAddrEdit.Required = false;
            this.RegAddrEdit.Size = new System.Drawing.Size(434, 26);
            this.RegAddrEdit.TabIndex = 78;
            this.RegAddrEdit.ToolTipText = null;
            this.RegAddrEdit.TrimTextValue = false;
            this.RegAddrEdit.XmlTagName = "АдресРег";
            // 
            // PwdLabel
            // 
            this.PwdLabel.AutoSize = true;
            this.PwdLabel.Location = new System.Drawing.Point(54, 153);
            this.PwdLabel.Name = "PwdLabel";
            this.PwdLabel.Size = new System.Drawing.Size(107, 13);
            this.PwdLabel.TabIndex = 80;
            this.PwdLabel.Text = "Пароль на портале:";
            // 
            // PwdEdit
            // 
            this.PwdEdit.BackColor = System.Drawing.Color.White;
            this.PwdEdit.CheckPattern = "";
            this.PwdEdit.DefaultProperty = null;
            this.PwdEdit.Description = "ОГРН(ИП)";
            this.PwdEdit.DontCheckEmpty = true;
            this.PwdEdit.ExternalXMLField = null;
            this.PwdEdit.ExternalXMLWriteEmpty = false;
            this.PwdEdit.ForeColor = System.Drawing.Color.Black;
            this.PwdEdit.form = null;
            this.PwdEdit.IsDocHeader = false;
            this.PwdEdit.IsExternalXMLAttr = false;
            this.PwdEdit.Location = new System.Drawing.Point(167, 151);
            this.PwdEdit.MaxLength = 10;
            this.PwdEdit.Name = "PwdEdit";
            this.PwdEdit.ReadOnly = true;
            this.PwdEdit.Required = true;
            this.PwdEdit.Size = new System.Drawing.Size(127, 20);
            this.PwdEdit.TabIndex = 79;
            this.PwdEdit.ToolTipText = null;
            this.PwdEdit.TrimTextValue = true;
            this.PwdEdit.XmlTagName = "Пароль";
            // 
            // GeneratePwdBtn
            // 
            this.GeneratePwdBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.GeneratePwdBtn.Location = new System.Drawing.Point(300, 150);
            this.GeneratePwdBtn.Name = "GeneratePwdBtn";
            this.GeneratePwdBtn.Size = new System.Drawing.Size(98, 21);
            this.GeneratePwdBtn.TabIndex = 81;
            this.GeneratePwdBtn.Text = "Сгенерировать";
            this.GeneratePwdBtn.UseVisualStyleBackColor = true;
            this.GeneratePwdBtn.Click += new System.EventHandler(this.GeneratePwdBtn_Click);
            // 
            // DoverLinkLabel
            // 
            this.DoverLinkLabel.AutoSize = true;
            this.DoverLinkLabel.Location = new System.Drawing.Point(12, 431);
            this.DoverLinkLabel.Name = "DoverLinkLabel";
            this.DoverLinkLabel.Size = new System.Drawing.Size(239, 13);
            this.DoverLinkLabel.TabIndex = 82;
            this.DoverLinkLabel.TabStop = true;
            this.DoverLinkLabel.Text = "Имеются зарегистрированные доверенности";
            this.DoverLinkLabel.Visible = false;
            this.DoverLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.DoverLinkLabel_LinkClicked);
            // 
            // snilsTextBox
            // 
            this.snilsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.snilsTextBox.BackColor = System.Drawing.Color.AntiqueWhite;
            this.snilsTextBox.CheckPattern = "";
            this.snilsTextBox.DefaultProperty = null;
            this.snilsTextBox.Description = "СНИЛС ИП";
            this.snilsTextBox.DontCheckEmpty = false;
            this.snilsTextBox.ExternalXMLField = null;
            this.snilsTextBox.ExternalXMLWriteEmpty = false;
            this.snilsTextBox.ForeColor = System.Drawing.Color.Black;
            this.snilsTextBox.form = null;
            this.snilsTextBox.IsDocHeader = false;
            this.snilsTextBox.IsExternalXMLAttr = false;
            this.snilsTextBox.Location = new System.Drawing.Point(341, 124);
            this.snilsTextBox.MaxLength = 14;
            this.snilsTextBox.Name = "snilsTextBox";
            this.snilsTextBox.Required = false;
            this.snilsTextBox.Size = new System.Drawing.Size(148, 20);
            this.snilsTextBox.TabIndex = 7;
            this.snilsTextBox.ToolTipText = null;
            this.snilsTextBox.TrimTextValue = false;
            this.snilsTextBox.XmlTagName = "СНИЛС";
            this.snilsTextBox.TextChanged += new System.EventHandler(this.snilsTextBox_TextChanged);
            this.snilsTextBox.Leave += new System.EventHandler(this.snilsTextBox_Leave);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(292, 128);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 84;
            this.label3.Text = "СНИЛС:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(52, 73);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 85;
            this.label4.Text = "Рег. номер СФР:";
            // 
            // RegNumSFREdit
            // 
            this.RegNumSFREdit.BackColor = System.Drawing.Color.AntiqueWhite;
            this.RegNumSFREdit.CheckPattern = "^\\d{10}$";
            this.RegNumSFREdit.DefaultProperty = null;
            this.RegNumSFREdit.Description = "Рег. номер СФР";
            this.RegNumSFREdit.DontCheckEmpty = true;
            this.RegNumSFREdit.ExternalXMLField = null;
            this.RegNumSFREdit.ExternalXMLWriteEmpty = false;
            this.RegNumSFREdit.ForeColor = System.Drawing.Color.Black;
            this.RegNumSFREdit.form = null;
            this.RegNumSFREdit.IsDocHeader = false;
            this.RegNumSFREdit.IsExternalXMLAttr = false;
            this.RegNumSFREdit.Location = new System.Drawing.Point(167, 70);
            this.RegNumSFREdit.MaxLength = 12;
            this.RegNumSFREdit.Name = "RegNumSFREdit";
            this.RegNumSFREdit.Required = false;
            this.RegNumSFREdit.Size = new System.Drawing.Size(113, 20);
            this.RegNumSFREdit.TabIndex = 3;
            this.RegNumSFREdit.ToolTipText = null;
            this.RegNumSFREdit.TrimTextValue = true;
            this.RegNumSFREdit.XmlTagName = "РегНомерСФР";
            // 
            // LoadWarrantsListBtn
            // 
            this.LoadWarrantsListBtn.Location = new System.Drawing.Point(12, 447);
            this.LoadWarrantsListBtn.Name = "LoadWarrantsListBtn";
            this.LoadWarrantsListBtn.Size = new System.Drawing.Size(239, 23);
            this.LoadWarrantsListBtn.TabIndex = 86;
            this.LoadWarrantsListBtn.Text = "Загрузить доверенности из файла";
            this.LoadWarrantsListBtn.UseVisualStyleBackColor = true;
            this.LoadWarrantsListBtn.Click += new System.EventHandler(this.LoadWarrantsList_Click);
            // 
            // RukBirthDate
            // 
            this.RukBirthDate.Checked = false;
            this.RukBirthDate.CheckPattern = null;
            this.RukBirthDate.Description = null;
            this.RukBirthDate.DontCheckEmpty = false;
            this.RukBirthDate.ExternalXMLDateFormat = null;
            this.RukBirthDate.ExternalXMLField = null;
            this.RukBirthDate.ExternalXMLWriteEmpty = false;
            this.RukBirthDate.form = null;
            this.RukBirthDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.RukBirthDate.IsDocHeader = false;
            this.RukBirthDate.IsExternalXMLAttr = false;
            this.RukBirthDate.Location = new System.Drawing.Point(167, 275);
            this.RukBirthDate.Name = "RukBirthDate";
            this.RukBirthDate.Required = false;
            this.RukBirthDate.ShowCheckBox = true;
            this.RukBirthDate.Size = new System.Drawing.Size(96, 20);
            this.RukBirthDate.TabIndex = 87;
            this.RukBirthDate.TitleLabel = null;
            this.RukBirthDate.ToolTipText = "Дата рождения руководителя необходима для некоторых документов ИП";
            this.RukBirthDate.XmlTagName = "ДатаРождРук";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(75, 277);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(86, 13);
            this.label5.TabIndex = 88;
            this.label5.Text = "Дата рождения";
            // 
            // FSSClientEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 559);
            this.Name = "FSSClientEditForm";
            this.Text = "FSSClientEditForm";
            this.Load += new System.EventHandler(this.FSSClientEditForm_Load);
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
