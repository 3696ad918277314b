/*
 * Collects the parameters of an information-service request to a tax office, keeps the form's
 * control state as XML, and turns that state into an IONRequest507 generator. The constructor
 * builds the controls and then runs init2, which fills the service list, defaults and database
 * filters. The Shown handler and the checkbox handlers keep the period, appendix and tax-list
 * controls enabled to match the chosen service code. edit restores saved state, shows the dialog
 * modally and writes the state back only on OK; customCheck refuses bad input with a message.
 * fillGeneratorData reads both values and Enabled states into the generator, and generateXml
 * serializes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using WindowsFormsAero.ThemeText;
using MelveLin.GUI;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

using MelveLin.util;

namespace CourierPluginNalogPFR
{
	/// <summary>
	/// Форма создания ИОН-запроса.
	/// </summary>
	[Courier.NET.engine.CourierDocFormAttribute]
	public class CreateInfoRequest507Form : CourierDocumentBaseForm
	{
		/// <summary>
		/// Set from the payer's code length by npChangePressed and isKppEnable, and read only to
		/// decide whether the registration-code field is enabled.
		/// </summary>
		public bool IsSenderUL {get; set; }

		// //FIAS состояние нажатия кнопки поиска в ФИАС
		public ToolStripButton FIASBtn;
		/// <summary>
		/// Form code assigned to DocCode in the constructor.
		/// </summary>
		public const String knd = "1166101";

		/// <summary>
		/// Written as a side effect of fillGeneratorData, so it holds the result of the last
		/// generation rather than a live value.
		/// </summary>
		public bool IsWarrantNeeded;

		public GroupBox groupBox4;

		/// <summary>
		/// Доступ к комбобоксу "Предпочтительный формат ответа"
		/// </summary>
		public CourierComboBox responseType;

		/// <summary>
		/// Доступ к комбобоксу "Вид запроса"
		/// </summary>
		public CourierComboBox requestType;

		/// <summary>
		/// Доступ к контролу ввода даты окончания справки
		/// </summary>
		public CourierDatePicker endDate;

		/// <summary>
		/// Доступ к контролу ввода даты начала справки
		/// </summary>
		public CourierDatePicker startDate;


		/// <summary>
		/// Доступ к контролу выбора НО
		/// </summary>
		public ReferencePickerWithDropdown taxAgency;
		private Label label20;
		private Label label22;
		/// <summary>
		/// Budget-code grid. fillGrid adds its rows from the reference picker, and
		/// fillGeneratorData reads the first cell of each row.
		/// </summary>
		public CourierGridView KBKList;
		private Label NonReqHintLabel;
		private GroupBox groupBox1;
		public Button addPairButton;
		public Button removePairButton;
		private Label label2;
		private Label label1;
		public CourierComboBox signerComboBox;
		/// <summary>
		/// Item 0 stands for the current organisation. Every other item comes from SQLQuery, with
		/// ABN_ID as its value and "code name" as its text.
		/// </summary>
		public CourierDBListComboBox npComboBox;
		private Label label3;
		/// <summary>
		/// Editable combo whose drop-down list is rebuilt from the payer's extended info each time
		/// it opens.
		/// </summary>
		public CourierComboBox kppTextBox;
		private LinkLabel linkLabel1;
		protected Label EndPeriodLabel;
		protected Label StartPeriodLabel;
		public Label label21;
		/// <summary>
		/// The selected taxpayer record, refreshed whenever the taxpayer selection is evaluated.
		/// kppTextBox_DropDown reads it and shows an empty list while it is null.
		/// </summary>
		public CourierAbonent payerAbn = null;
		/// <summary>
		/// Read once in init2 and used as the text of signer item 0.
		/// </summary>
		protected string currentOrgDirectorFIO = "";
		private System.ComponentModel.IContainer components = null;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		/// <summary>
		/// Its Checked state goes straight to PrKBK, independent of how many rows the budget-code
		/// grid holds.
		/// </summary>
		private CourierCheckBox KBKCheckBox;
		private ThemedLabel mode0000Label;
		/// <summary>
		/// Its Enabled state, not a checkbox, sets DetalSpr in the generator.
		/// </summary>
		private CourierGroupBox DetalSprGroupBox;
		private CourierCheckBox DetalSvedCheckBox;
		private CourierCheckBox DetalSprCheckBox;
		private CourierCheckBox InfPrNachCheckBox;
		private CourierCheckBox RaschSummPeniCheckBox;
		private CourierCheckBox DetalNachSummCheckBox;
		private CourierGroupBox SvDetalSumGroupBox;
		public CourierComboBox PrPredDetalComboBox;
		public Label label4;
		public CourierComboBox KvartalComboBox;
		public Label label5;
		/// <summary>
		/// Text checked against a four-digit pattern; it becomes the generator's Year.
		/// </summary>
		private CourierLabeledEdit YearEdit;
		/// <summary>
		/// Holds the three list tabs. Its Enabled state sets PrNalogi and decides whether the three
		/// grids are read at all.
		/// </summary>
		private CourierGroupBox nalogiGroupBox;
		private CourierTabControl courierTabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		/// <summary>
		/// Registration-code grid, filled by fillGrid1 from the third value of each reference
		/// entry.
		/// </summary>
		public CourierGridView KPPList;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private ThemedLabel themedLabel1;
		private CourierCheckBox KPPCheckBox;
		public Button button1;
		public Button button2;
		private ThemedLabel themedLabel2;
		private CourierCheckBox OKTMOCheckBox;
		public Button button3;
		public Button button4;
		/// <summary>
		/// Territory-code grid, filled by fillGrid2 from reference keys.
		/// </summary>
		public CourierGridView OKTMOList;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

		public CreateInfoRequest507Form()
		{
			DocType = "ION-REQUEST5";
			DocCode = knd;
			DocVersion = "5.07";

			// While plugins are still loading the form is only registered, with its document type,
			// code and version set; controls are not built.
			if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress)
				return;

			// Must run before init2, because init2 writes to the controls created here.
			InitializeComponent();
			try
			{
				// Any exception thrown part-way through init2 is discarded, so controls after the
				// failing step keep their designer values.
				init2();
			}
			catch
			{	// В дизайнере вызов метода может быть проблематичным - поэтому подавляем исключение
			}
		}

		/// <summary>
		/// Установить инициализацию формы после init-а базового движка
		/// </summary>
		protected virtual void init2()
		{
			try
			{
				setFormsStateDir();
			}
			catch
			{
				// Подавляем исключение, так как в дизайнере этот метод может вызвать проблемы
			}
			// Everything below reads the running engine and database, so the designer skips it.
			if (!DesignMode)
			{
				// Runs first so the service combo has its items before any saved content selects
				// one.
				fillServicesBox();

				currentOrgDirectorFIO = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
				// An empty criteria removes the filter on the office picker.
				if (CourierEngine.isOneWindowMode())
				{
					taxAgency.SelectCriteria = "";
				}
				else
				{
					{
						// Keeps the part from the '@' onward for the domain match. An address with
						// no '@', or one that starts with it, is used whole.
						string email = Engine.LocalOrganization.email;
						if (email.IndexOf("@") > 0)
							email = email.Substring(email.IndexOf("@"));
						// In one-window mode any tax office may be picked; otherwise only active,
						// unblocked offices, optionally limited to the sender's mail domain.
						taxAgency.SelectCriteria = "REF_KEY IN (SELECT ABN_CODE FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 " + (DefaultCreateDocPlugin.isCheckRcptByDomainNeeded() ? "AND ABN_EMAIL LIKE '%" + email + "'" : "") + ")";
					}
				}
				// The query set here applies to users who are not accounting representatives;
				// otherwise the designer query for representative records stays.
				if (!CourierAbonentNP.isAccRepresantative(Engine.LocalOrganization))
					npComboBox.SQLQuery = "SELECT * FROM ABONENTS WHERE ABN_TYPE='...'";

				// Gives the hint label the same background as optional fields, so the hint shows
				// what that colour means.
				NonReqHintLabel.BackColor = CourierTextBox.NOT_REQUIRED_BGCOLOR;
				// Item 0 is relabelled with the current organisation's code and name after
				// selection, so code that reads index 0 must not rely on its text.
				npComboBox.SelectedIndex = 0;
				npComboBox.Items[0] = Engine.LocalOrganization.code + " " + Engine.LocalOrganization.Name
					+ " (текущая организация)";
				// Unlike the taxpayer combo, the text is replaced first and item 0 is selected
				// afterward.
				signerComboBox.Items[0] = currentOrgDirectorFIO + " (руководитель текущей организации)";
				signerComboBox.SelectedIndex = 0;
				// Index 0 is the "XML|2" item, so answer format XML, value 2, is the default.
				responseType.SelectedIndex = 0;
				// The default period is the last fourteen days, e.g. opened on the 20th it runs
				// from the 6th to the 20th.
				startDate.Value = DateTime.Now.AddDays(-14);
				endDate.Value = DateTime.Now;
			}
		}

		/// <summary>
		/// Rebuilds the service list from scratch, so repeated calls do not duplicate items.
		/// </summary>
		protected virtual void fillServicesBox()
		{
        requestType.Items.Clear();
            // Service codes 3 to 9 are added in order, so the combo index equals code minus 3;
            // checks against SelectedIndex 4 therefore mean code 7.
            for (int i = 3; i < 10; i++)
            {
                var serviceCode = i.ToString();
            
                // Each item uses the same text|value form as the designer items such as "XML|2".
                // Elsewhere the value is read back as the service code, so the item for code 7
                // carries "7".
                requestType.Items.Add(IONRequest507.getServiceName(serviceCode) + "|" + serviceCode);
            }
        }
		/// <summary>
		/// Adds nothing to the base initialisation; form setup happens in init2, called from the
		/// constructor.
		/// </summary>
		public override void init(CourierEngine engine)
		{
			base.init(engine);
		}

		/// <summary>
		/// Always returns false. getTargetTaxcode therefore always gives the selected office, and
		/// performKppUsing always applies the four-digit pattern.
		/// </summary>
		protected bool isMode0000()
		{
			return false;

		}
		/// <summary>
		/// Builds Description from the service name and, when the period pickers are enabled, " с "
		/// start " по " end in the pickers' inner date format. An exception leaves whatever was set
		/// before it.
		/// </summary>
		protected virtual void updateDescription()
		{
			try
			{
                // No selection gives an empty service name instead of throwing.
                string description = (requestType.SelectedItem as TextAndValueItem)?.text ?? "";

				Description = description;
				if (startDate.Enabled)
				{
					Description += " с " + startDate.dateToInnerFormat(startDate.Value) + " по " + endDate.dateToInnerFormat(endDate.Value);
				}

			}
			catch (Exception)
			{
			}
		}




		#region ICreateDocumentForm Members

		/// <summary>
		/// Delegates to fillGeneratorData and serializes the resulting XmlDocument to a string.
		/// </summary>
		public virtual string generateXml()
		{
			IONRequest507 generator = fillGeneratorData(this);
			XmlDocument retValue = generator.generateXml();

			return XmlUtil.serializeToXmlString(retValue);
		}

		/// <summary>
		/// Static and takes the form explicitly. Besides filling the generator, it writes
		/// IsWarrantNeeded back into that form.
		/// </summary>
		public static IONRequest507 fillGeneratorData(CreateInfoRequest507Form frm)
		{
			IONRequest507 generator = new IONRequest507();

			//Формирование заголовочной части
			generator.idFile = Path.GetFileNameWithoutExtension(frm.Document.filename);
			// Both dates are always copied; AddPeriod below says whether they apply.
			generator.StartDate = frm.startDate.Value;
			generator.EndDate = frm.endDate.Value;

            // The period is sent only when the date pickers are enabled, so the enabled state set
            // by the service-type handler decides whether AddPeriod is written.
            generator.AddPeriod = frm.startDate.Enabled;

            // Appendix and detail sections are taken from the Enabled state of their groups, not
            // from a checkbox, so they follow the service-type and appendix rules in the UI.
            generator.DetalSpr = frm.DetalSprGroupBox.Enabled;

            // Appendix flags are copied from their boxes whether or not their group is enabled;
            // DetalSpr, set above, carries the group state.
            generator.DetalSved = frm.DetalSvedCheckBox.Checked;
            generator.InfPrNach = frm.InfPrNachCheckBox.Checked;
            generator.RaschSummPeni = frm.RaschSummPeniCheckBox.Checked;
            generator.DetalNachSumm = frm.DetalNachSummCheckBox.Checked;

            generator.SvDetalSum = frm.SvDetalSumGroupBox.Enabled;

            generator.PrPredDetalCode = frm.PrPredDetalComboBox.getValue();
            generator.KvartalCode = frm.KvartalComboBox.getValue();
            generator.Year = frm.YearEdit.getValue();

            // Only the checkbox state is sent; an empty grid does not set this flag.
            generator.PrKBK = frm.KBKCheckBox.Checked;

            generator.PrNalogi = frm.nalogiGroupBox.Enabled;

            generator.PrKPP = frm.KPPCheckBox.Checked;
            generator.PrOKTMO = frm.OKTMOCheckBox.Checked;

            // Sent whether or not the registration-code field is enabled.
            generator.KPPText = frm.kppTextBox.getValue();
            generator.RequestServiceCode = frm.requestType.getValue();
			// getValue gives the value part of the item, e.g. XLS gives "3" and PDF gives "4",
			// which is what customCheck compares against.
			generator.AnswerFormat = frm.responseType.getValue();


			#region Данные по НП, подписанту и налоговому органу
			//Данные по НП (информация о субъекте персональных данных)
			CourierAbonent payer = CourierEngine.Instance.LocalOrganization;
			
			// Index 0 is always the current organisation; any other item carries the abonent ID as
			// its value and is loaded from the database.
			if (frm.npComboBox.SelectedIndex > 0)
			{
				// The item value is the ABN_ID. int.Parse throws if it is not numeric.
				int key = int.Parse((frm.npComboBox.SelectedItem as TextAndValueItem).value);
				payer = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", key);            
			}
			#region Данные об отправителе и подписанте
			// The sender is the local organisation even when another taxpayer is chosen.
			CourierAbonent sender = CourierEngine.Instance.LocalOrganization;

			string signerName = "";
			string signerMcd = "";
			string signerPosition = "";
			// The signer INN is always sent as twelve zeros and the position as empty; only the
			// name and warrant come from the selection.
			string signerINN = "000000000000";
			// For item 0 the director's name is used and no warrant value is taken, so signerMcd
			// stays empty.
			if (frm.signerComboBox.SelectedIndex == 0)
			{
				signerName = CourierAbonentNP.getDirectorFIO(CourierEngine.Instance.LocalOrganization);
			}
			else
			{
				// Signer entries come from the "Физлица" reference; if the key is not found, name
				// and warrant stay empty.
				CourierRefEntry signerEntry = 
						CourierEngine.Instance.Reference.get((frm.signerComboBox.SelectedItem as TextAndValueItem).value, "Физлица");
				if (signerEntry != null)
				{
					// Joins the three name parts with spaces. The outer Trim drops the spaces left
					// by empty parts, e.g. "A", "B", "" gives "A B".
					signerName = (signerEntry.Value.Trim() + " " + signerEntry.Val2.Trim()
							+ " " + signerEntry.Val3.Trim()).Trim();
					// The warrant value is read from the entry's "МЧД" column.
					signerMcd = signerEntry.getColumnValue("МЧД");
				}
			}

			bool isAddOwnWarrant = CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, signerName, "1");
			// A warrant is needed whenever the taxpayer is not the current organisation, or when
			// the signer check reports an own warrant is required. With a warrant the sign type
			// becomes 2, otherwise 1.
			bool isWarrantNeeded = (frm.npComboBox.SelectedIndex > 0) | isAddOwnWarrant;
			frm.IsWarrantNeeded = isWarrantNeeded;
			generator.mchd = signerMcd;
			// The third argument is empty; the name and the fixed INN are the only identity data
			// for the signer.
			generator.signerInfo = new AbonentInfo(signerName, signerINN, "");
			generator.signerInfo.signerExtraInfo = new AbonentInfo.SignerExtraInfo();
			generator.signerInfo.signerExtraInfo.position = signerPosition;
			generator.signerInfo.signerExtraInfo.signType = isWarrantNeeded ? 2 : 1;

			// Both records supply their own AbonentInfo; the payer is the local organisation
			// unless another item was chosen.
			generator.senderInfo = sender.getAbonentInfo();
			generator.payerInfo = payer.getAbonentInfo();
			#endregion

			//Данные по ИФНС
			generator.TaxCode = frm.taxAgency.getValue();
			#endregion

			#region Заполнение разделов запроса
			//Формирование информационных блоков раздела: "Список КБК"
			if (frm.KBKList.Enabled)
			{
                // In WinForms, Enabled also reads false when a parent is disabled, so these grids
                // are read only while nalogiGroupBox is enabled: code 4, or code 7 with appendix 2
                // or 4.
                foreach (DataGridViewRow row in frm.KBKList.Rows)
                {
                    if (row.IsNewRow)
                        continue;
                    // Null and empty cells are skipped, so a row with no code adds nothing.
                    string kbk = row.Cells[0].Value?.ToString();
                    if (!string.IsNullOrEmpty(kbk))
                        generator.KBKList.Add(kbk);
                }
			}
			//Формирование информационных блоков раздела: "Список КПП"
			if (frm.KPPList.Enabled)
			{
                // Same parent-enabled rule as the budget-code grid; only the first cell, the
                // registration code, is sent.
                foreach (DataGridViewRow row in frm.KPPList.Rows)
                {
                    if (row.IsNewRow)
                        continue;
                    string kpp = row.Cells[0].Value?.ToString();
                    if (!string.IsNullOrEmpty(kpp))
                        generator.KPPList.Add(kpp);
                }
            }

			//Формирование информационных блоков раздела: "Список ОКТМО"
			if (frm.OKTMOList.Enabled)
			{
                // Same rule again; only the first cell of each row is sent.
                foreach (DataGridViewRow row in frm.OKTMOList.Rows)
                {
                    if (row.IsNewRow)
                        continue;
                    string oktmo = row.Cells[0].Value?.ToString();
                    if (!string.IsNullOrEmpty(oktmo))
                        generator.OKTMOList.Add(oktmo);
                }
            }
            
			#endregion
			return generator;
		}

		private void CreateInfoRequest5Form_Shown(object sender, EventArgs e)
		{
			// With no engine instance the handler would have nothing to work with, so it stops.
			if (DesignMode || CourierEngine.Instance == null)
				return;

			// Runs the service-type rules once on show, because loading saved content may set the
			// selection before the handler can adjust dependent controls.
			requestType_SelectedIndexChanged(requestType, null);
		}
        protected virtual void requestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A missing or empty selection parses as "0", which matches no case below, so the
            // period and appendix controls end up disabled rather than throwing.
            int intValue = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");
            // Short aliases for the two pickers used in the period assignment below.
            CourierDatePicker sd = startDate;
            CourierDatePicker ed = endDate;

            bool periodEnabled = false;
            // Codes 3, 4, 6, 8 and 9 take a period; 5 and 7 do not. Every code outside these lists
            // also leaves the period disabled.
            switch (intValue)
            {
                case 3:
                case 4:
                case 6:
                case 8:
                case 9:
                    periodEnabled = true;
                    break;
                default:
                    break;
            }
            ed.Enabled = periodEnabled;
            sd.Enabled = periodEnabled;

            if ((intValue == 5) || (intValue == 7))
            {
                startDate.Enabled = false;
                endDate.Enabled = false;
            }

            // Setting Enabled does not fire CheckedChanged, so the group state is set here
            // directly.
            DetalSprCheckBox.Enabled = intValue == 7;
            // Ticking appendices only opens their group when code 7 is selected; switching away
            // from 7 closes the group even if the box stays ticked.
            DetalSprGroupBox.Enabled = DetalSprCheckBox.Enabled && DetalSprCheckBox.Checked;

            // The tax lists (budget, registration and territory codes) are enabled for code 4
            // always, and for code 7 only when appendix 2 or appendix 4 is ticked. The same
            // expression is repeated in both checkbox handlers, so a change here must be copied
            // there.
            nalogiGroupBox.Enabled = (intValue == 4) || (intValue == 7 && InfPrNachCheckBox.Checked) || (intValue == 7 && DetalNachSummCheckBox.Checked);
        }

		/// <summary>
		/// Opens the "KBK" reference in multi-select mode. A cancelled or empty selection leaves
		/// the grid unchanged.
		/// </summary>
		private void addPairButton_Click(object sender, EventArgs e)
		{
			using (ReferenceForm frm = new ReferenceForm())
			{
				frm.CategoryName = "KBK";
				List<CourierRefEntry> res = frm.showSelectMiltipleDialog(null);
				if (res == null)
					return;
				if (res.Count == 0)
					return;
				fillGrid(res);
			}
        }
        /// <summary>
        /// Puts each entry's key and value in the two columns and colours the row by its budget
        /// code.
        /// </summary>
        public virtual void fillGrid(List<CourierRefEntry> kbkList)
        {
            foreach (CourierRefEntry entry in kbkList)
            {
                // Rows are appended without removing duplicates, so picking the same code twice
                // lists it twice.
                int index = KBKList.Rows.Add(new object[] { entry.Key, entry.Value });
                // Rows.Add returns the new row's index, which is used to reach the row just added.
                KBKList.Rows[index].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(entry.Key);
            }
        }
        public virtual void fillGrid1(List<CourierRefEntry> kppList)
        {
            foreach (CourierRefEntry entry in kppList)
            {
                    // The registration code column is filled from the entry's third value, not its
                    // key.
                    int index = KPPList.Rows.Add(new object[] { entry.Val3, entry.Value });
            }
        }
        /// <summary>
        /// Same as the budget-code fill but without row colouring.
        /// </summary>
        public virtual void fillGrid2(List<CourierRefEntry> oktmoList)
        {
            foreach (CourierRefEntry entry in oktmoList)
            {
                    int index = OKTMOList.Rows.Add(new object[] { entry.Key, entry.Value });
            }
        }
        public override bool edit(XmlNode node)
        {
            // With remembered content and an empty node, the last saved state for this type, code
            // and version is restored from the forms-state directory; a missing or bad file is
            // ignored and the form opens empty.
            if (RememberLastContent && node.ChildNodes.Count == 0)
            {
                try
                {
                    // The state file name joins the document's type, code and version with
                    // underscores, so each form version keeps its own saved state.
                    string fileName = Document.docType + "_" + Document.Code + "_" + Document.version;
                    // Clears the node, attributes included, before the saved inner XML is
                    // inserted.
                    node.RemoveAll();
                    node.InnerXml = File.ReadAllText(Path.Combine(formsStateDir, fileName));
                    loadFromXML(node);
                }
                catch
                {
                }
            }
            else
                loadFromXML(node);
            if (KBKList.Rows.Count > 0)
            {
                for (int i = 0; i < KBKList.Rows.Count; i++)
                {
                    // Row colours are not stored, so they are rebuilt from each budget code after
                    // loading. A row whose first cell is null would throw here.
                    KBKList.Rows[i].DefaultCellStyle.BackColor = ReferenceKBKPlugin.getKBKItemColor(KBKList.Rows[i].Cells[0].Value.ToString());
                }
            }
            // Modal, so the following lines run only after the dialog closes.
            ShowDialog();
           
            // Only OK writes the form back. On cancel false is returned, but a node filled from
            // the saved file keeps that content.
            if (DialogResult == DialogResult.OK)
            {
                saveToXML(node);
                return true;
            }
            return false;
        }

		private void removePairButton_Click(object sender, EventArgs e)
		{
            // Rows are removed one by one while iterating the selection.
            foreach (DataGridViewRow selectedRow in KBKList.SelectedRows)
                KBKList.Rows.Remove(selectedRow);
        }

		private void npComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Both this handler and isKppEnable derive the payer and legal-entity flag from the
			// selected item.
			npChangePressed(sender);
		}

		protected virtual void npChangePressed(object sender)
		{
			CourierDBListComboBox comboBox = sender as CourierDBListComboBox;
			if (comboBox == null)
				return;
			// Item 0 carries no database key, so the local organisation is used directly.
			if (comboBox.SelectedIndex == 0)
			{
				payerAbn = CourierEngine.Instance.LocalOrganization;
				// A ten-character code is treated as a legal entity, which is the only case where
				// a registration code may be entered.
				IsSenderUL = payerAbn.code.Length == 10;
			}
			else
			{
				TextAndValueItem item = comboBox.SelectedItem as TextAndValueItem;
				// Splits "code name" on spaces; e.g. "1234567890 Name" gives a ten-character first
				// word, so the payer counts as a legal entity.
				string[] code_name = item.text.Split(
					new string[] { " " },
					StringSplitOptions.RemoveEmptyEntries);

				// Loads the full record by the item value, so drop-down suggestions come from this
				// taxpayer.
				payerAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", item.value);
				// For other taxpayers the code is taken from the first word of the item text,
				// formatted as code then name.
				IsSenderUL = code_name[0].Length == 10;
			}

			// SelectedIndex 4 is service code 7 (index = code − 3), so the field is also disabled
			// for code 7.
			bool isKppEnable = IsSenderUL && !isMode0000() && (requestType.SelectedIndex != 4);
			kppTextBox.Enabled = isKppEnable;

			// После смены НП сбрасываем ХД выбора КПП на значение из его допполей
			if (!IsFormLoading)
				kppTextBox.Text = payerAbn.getExtProperty("КПП");

		}


        protected override void onOKPressed()
		{
			updateDescription();
		}

		/// <summary>
		/// Checks run in order and the first failure shows its message and returns false; true
		/// means every check passed.
		/// </summary>
		protected override bool customCheck()
		{
            // Same parse as the service handler; no selection gives 0.
            int intValue = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");

            if (String.IsNullOrEmpty(responseType.Text))
			{
				GenericArmGUI.getInstance().showErrorMessage("Не выбран тип ответа!");
				return false;
			}
            // When the dates are optional, either both ends or neither must be given.
            if (!startDate.Required && (startDate.Checked != endDate.Checked))
            {
                GenericArmGUI.getInstance().showErrorMessage( "Вы должны указать начало и конец периода " +
                                                            "или вообще не указывать период.");
                return false;
            }

			// Dates are compared only when both pickers are enabled, so services without a period
			// skip this and the next check.
			if (startDate.Enabled && endDate.Enabled && startDate.Value > endDate.Value)
			{
				GenericArmGUI.getInstance().showErrorMessage("Дата окончания периода не может быть меньше даты начала!");
				return false;
			}

			// Both dates must fall in the same calendar year, e.g. 01.12 to 15.01 of the next year
			// is refused.
			if (startDate.Enabled && endDate.Enabled && (startDate.Value.Year != endDate.Value.Year))
			{
				GenericArmGUI.getInstance().showErrorMessage("Даты начала и окончания периода " +
															"должны быть в рамках одного календарного года!");
				return false;
			}

			// Code 8 asks for a single day, so start and end must match.
			if (intValue == 8 && startDate.getValue() != endDate.getValue())
			{
				GenericArmGUI.getInstance().showErrorMessage("Даты начала и окончания периода " +
															"должны совпадать!");
				return false;
			}

			// Codes 6 and 9 refuse a start before this fixed limit; only the date part of the
			// start is compared.
			DateTime limit = new DateTime(2023, 1, 1);
            if ((intValue == 6 || intValue == 9) && startDate.Value.Date < limit)
            {
                GenericArmGUI.getInstance().showErrorMessage("Даты начала не может быть меньше 01.01.2023!");
                return false;
            }


			// Если запрос подлежит автоотправке на пост-ый сервер - его можно послать только в PDF (т.к. XLS не принимается по сети)
			if ((intValue == 3 ||intValue == 5 || intValue == 8)
					&& (responseType.getValue() == "3"))
			{
				GenericArmGUI.getInstance().showErrorMessage("Формат представления ответа" +
							" в виде XLS доступен только для 4 | 6 | 7 | 9 кода запроса!");
				return false;
			}

			// В-1.66>=5.1: В моде 1166201.82 НО не контролируем (поэтому сервер може выдать сбивающий с толку
			// ответ "По указанному идентификатору ИФНС (УФНС) определен неверный код!"
			if ((!CourierEngine.isOneWindowMode()) && (!isMode0000()) && (requestType.SelectedIndex != 4))
			{
				{
					// Same domain trimming as init2, keeping the part from the '@' onward.
					string email = CourierEngine.Instance.LocalOrganization.email;
					if (email.IndexOf("@") > 0)
						email = email.Substring(email.IndexOf("@"));

					// The domain clause is added only when the domain check is on; the second
					// parameter is passed either way.
					string clause="";
					if (DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
						clause = " AND ABN_EMAIL LIKE @param2 ";

					List<Dictionary<string, Object>> recs = MelveLin.util.DBHelper.executeQuery(

						"SELECT ABN_ID FROM ABONENTS WHERE ABN_TYPE='НО' AND ABN_DELETED=0 AND ABN_BLOCKED=0 " +
						"AND ABN_CODE=@param1 " + clause,
						taxAgency.getValue(),
						"%" + email
						);
					// No active, unblocked office row with this code, within the domain when
					// required, refuses the form.
					if (recs.Count == 0)
					{
						GenericArmGUI.getInstance().showErrorMessage("Не обнаружен НО с кодом " + taxAgency.getValue() +
							" - возможно, он расположен в другом регионе или не существует!");
						return false;
					}
				}
			}

			// E.g. registration code "772501001" with office "7725" passes; "771301001" asks the
			// user, and refusal returns false.
			if ((requestType.SelectedIndex != 4) && !isMode0000() && kppTextBox.Visible)
            {
                String kppStr = kppTextBox.getValue();
                // A registration code not starting with the office code only warns; the user may
                // confirm and continue.
                if (!String.IsNullOrEmpty(kppStr) && !kppStr.StartsWith(taxAgency.getValue()) 
					&& kppTextBox.Enabled && !GenericArmGUI.getInstance().showWarningDlg("КПП НП " + kppStr + " не начинается с кода выбранного НО " + 
									taxAgency.getValue() + "\r\nИногда это допустимо (например, при объединении инспекций), но обычно является ошибкой."+
                                                                                    "\r\nИгнорировать предупреждение?")) return false;
            }
            
			return true;
		}

		/// <summary>
		/// Returns "0000" in 0000 mode, otherwise the selected office code.
		/// </summary>
		public string getTargetTaxcode()
		{
			return (isMode0000()) ? "0000" : taxAgency.getValue();
		}

		/// <summary>
		/// Switches office and answer-format editing by mode, sets the office pattern and then
		/// re-evaluates the registration-code field.
		/// </summary>
		public virtual void performKppUsing()
		{
			bool r = isMode0000();

			// Outside 0000 mode the office must be four digits; in that mode the answer format is
			// reset to the first entry.
			responseType.Enabled = taxAgency.Enabled = !isMode0000();

			if (r)
			{
				taxAgency.CheckPattern = "";
				// В режиме '0000' (когда запрашиваем только по НО) - поскольку ответ выдается автоматически - он м.б. только в PDF
				responseType.SelectedIndex = 0;
			}
			else
			{
				taxAgency.CheckPattern = @"\d{4}";
			}

			// isKppEnable also refreshes payerAbn and IsSenderUL as a side effect.
			kppTextBox.Enabled = isKppEnable();
		}

		/// <summary>
		/// Repeats the payer lookup of npChangePressed but leaves the registration-code text
		/// untouched.
		/// </summary>
		protected virtual bool isKppEnable()
		{
			if (npComboBox != null)
			{
				if (npComboBox.SelectedIndex == 0)
				{
					payerAbn = CourierEngine.Instance.LocalOrganization;
					IsSenderUL = payerAbn.code.Length == 10;
				}
				else
				{
					TextAndValueItem item = npComboBox.SelectedItem as TextAndValueItem;
					string[] code_name = item.text.Split(
						new string[] { " " },
						StringSplitOptions.RemoveEmptyEntries);

					payerAbn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", item.value);
					IsSenderUL = code_name[0].Length == 10;
				}
			}

			// Compares the answer-format index with 4, while the similar check in npChangePressed
			// uses the service index.
			return (responseType.SelectedIndex != 4) && !isMode0000() && IsSenderUL;
		}

		private void courierCheckBox1_CheckedChanged(object sender, EventArgs e)
		{
			performKppUsing();
		}

		/// <summary>
		/// The list is cleared and rebuilt on every drop-down, so it always follows the current
		/// payerAbn.
		/// </summary>
		private void kppTextBox_DropDown(object sender, EventArgs e)
		{
			kppTextBox.Items.Clear();
			if ((payerAbn == null) || (payerAbn.getExtInfoXml() == null))
				return;

			XmlDocument doc = payerAbn.getExtInfoXml();
			// Each Row under /extInfo/МаршрутыПредставления gives at most one suggestion.
			XmlNodeList list = doc.SelectNodes("/extInfo/МаршрутыПредставления/Row");
			foreach (XmlNode item in list)
			{
				try
				{
					//Данные в теге <Param id="1">
					string kppValue = item.ChildNodes[1].InnerText ?? "";
					// Empty values are skipped, and a row too short for the second child throws
					// and is skipped by the catch.
					if (String.IsNullOrEmpty(kppValue))
						continue;
					kppTextBox.Items.Add(kppValue);
				}
				catch
				{
				}
			}
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens the online help page for this form through the engine action.
			CourierEngine.Instance.performAction("HELP ONLINE help_no5.htm");
		}

        private void DetalSprCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only the tick is tested. The checkbox can be toggled only while code 7 is selected,
            // and the Shown handler reapplies the full rule after loading.
            DetalSprGroupBox.Enabled = DetalSprCheckBox.Checked;
        }

        private void DetalNachSummCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Appendix 4 also opens the detail-sum group, then the tax group is recomputed with
            // the same expression as the service handler.
            SvDetalSumGroupBox.Enabled = DetalNachSummCheckBox.Checked;

            int intValue = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");
            nalogiGroupBox.Enabled = (intValue == 4) || (intValue == 7 && InfPrNachCheckBox.Checked) || (intValue == 7 && DetalNachSummCheckBox.Checked);

        }

        private void InfPrNachCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Appendix 2 affects only the tax group, using that same expression.
            int intValue = int.Parse((requestType.SelectedItem as TextAndValueItem)?.value ?? "0");
            nalogiGroupBox.Enabled = (intValue == 4) || (intValue == 7 && InfPrNachCheckBox.Checked) || (intValue == 7 && DetalNachSummCheckBox.Checked);
        }

        /// <summary>
        /// Opens the "SvedOp" reference; selected entries go to the registration-code grid via
        /// fillGrid1.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            using (ReferenceForm frm = new ReferenceForm())
            {
                frm.CategoryName = "SvedOp";
                List<CourierRefEntry> res = frm.showSelectMiltipleDialog(null);
                if (res == null)
                    return;
                if (res.Count == 0)
                    return;
                fillGrid1(res);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Removes every selected registration-code row.
            foreach (DataGridViewRow selectedRow in KPPList.SelectedRows)
                KPPList.Rows.Remove(selectedRow);
        }

        /// <summary>
        /// Opens the "OKTMO" reference; selected entries go to the territory-code grid via
        /// fillGrid2.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            using (ReferenceForm frm = new ReferenceForm())
            {
                frm.CategoryName = "OKTMO";
                List<CourierRefEntry> res = frm.showSelectMiltipleDialog(null);
                if (res == null)
                    return;
                if (res.Count == 0)
                    return;
                fillGrid2(res);
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Removes every selected territory-code row.
            foreach (DataGridViewRow selectedRow in OKTMOList.SelectedRows)
                OKTMOList.Rows.Remove(selectedRow);
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only when called from Dispose, then lets the base
			// form release the rest.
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
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.DetalSprCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.DetalSprGroupBox = new Courier.NET.VisualComponents.CourierGroupBox();
			this.SvDetalSumGroupBox = new Courier.NET.VisualComponents.CourierGroupBox();
			this.YearEdit = new Courier.NET.VisualComponents.CourierLabeledEdit();
			this.KvartalComboBox = new Courier.NET.VisualComponents.CourierComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.PrPredDetalComboBox = new Courier.NET.VisualComponents.CourierComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.DetalNachSummCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.RaschSummPeniCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.InfPrNachCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.DetalSvedCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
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
			this.nalogiGroupBox = new Courier.NET.VisualComponents.CourierGroupBox();
			this.courierTabControl1 = new Courier.NET.VisualComponents.CourierTabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.themedLabel1 = new WindowsFormsAero.ThemeText.ThemedLabel();
			this.KPPCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.KPPList = new Courier.NET.VisualComponents.CourierGridView();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.themedLabel2 = new WindowsFormsAero.ThemeText.ThemedLabel();
			this.OKTMOCheckBox = new Courier.NET.VisualComponents.CourierCheckBox();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.OKTMOList = new Courier.NET.VisualComponents.CourierGridView();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.panel1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.DetalSprGroupBox.SuspendLayout();
			this.SvDetalSumGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.KBKList)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.nalogiGroupBox.SuspendLayout();
			this.courierTabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.KPPList)).BeginInit();
			this.tabPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.OKTMOList)).BeginInit();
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
			this.panel1.ForeColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(0, 617);
			this.panel1.Size = new System.Drawing.Size(748, 69);
			// 
			// F12HintLabel
			// 
			this.F12HintLabel.ForeColor = System.Drawing.Color.FloralWhite;
			this.F12HintLabel.Location = new System.Drawing.Point(243, 46);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.DetalSprCheckBox);
			this.groupBox4.Controls.Add(this.DetalSprGroupBox);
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
			this.groupBox4.Size = new System.Drawing.Size(748, 175);
			this.groupBox4.TabIndex = 4;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Параметры запроса";
			// 
			// DetalSprCheckBox
			// 
			this.DetalSprCheckBox.AutoSize = true;
			this.DetalSprCheckBox.CheckPattern = null;
			this.DetalSprCheckBox.Description = "Запрос отдельных приложений к справке КНД 1160082";
			this.DetalSprCheckBox.DontCheckEmpty = false;
			this.DetalSprCheckBox.Enabled = false;
			this.DetalSprCheckBox.ExternalXMLField = "";
			this.DetalSprCheckBox.ExternalXMLWriteEmpty = false;
			this.DetalSprCheckBox.form = null;
			this.DetalSprCheckBox.IsDocHeader = false;
			this.DetalSprCheckBox.IsExternalXMLAttr = false;
			this.DetalSprCheckBox.Location = new System.Drawing.Point(92, 77);
			this.DetalSprCheckBox.Name = "DetalSprCheckBox";
			this.DetalSprCheckBox.Required = true;
			this.DetalSprCheckBox.Size = new System.Drawing.Size(311, 17);
			this.DetalSprCheckBox.TabIndex = 52;
			this.DetalSprCheckBox.Text = "Запрос отдельных приложений к справке КНД 1160082";
			this.DetalSprCheckBox.ToolTipText = null;
			this.DetalSprCheckBox.UseVisualStyleBackColor = true;
			this.DetalSprCheckBox.XmlTagName = "DetalSprCheckBox";
			this.DetalSprCheckBox.CheckedChanged += new System.EventHandler(this.DetalSprCheckBox_CheckedChanged);
			// 
			// DetalSprGroupBox
			// 
			this.DetalSprGroupBox.Controls.Add(this.SvDetalSumGroupBox);
			this.DetalSprGroupBox.Controls.Add(this.DetalNachSummCheckBox);
			this.DetalSprGroupBox.Controls.Add(this.RaschSummPeniCheckBox);
			this.DetalSprGroupBox.Controls.Add(this.InfPrNachCheckBox);
			this.DetalSprGroupBox.Controls.Add(this.DetalSvedCheckBox);
			this.DetalSprGroupBox.Description = null;
			this.DetalSprGroupBox.Enabled = false;
			this.DetalSprGroupBox.ExternalXMLField = "";
			this.DetalSprGroupBox.Location = new System.Drawing.Point(3, 100);
			this.DetalSprGroupBox.Name = "DetalSprGroupBox";
			this.DetalSprGroupBox.Size = new System.Drawing.Size(733, 69);
			this.DetalSprGroupBox.TabIndex = 6;
			this.DetalSprGroupBox.TabStop = false;
			this.DetalSprGroupBox.Text = "Приложения к справке";
			this.DetalSprGroupBox.ToolTipText = null;
			// 
			// SvDetalSumGroupBox
			// 
			this.SvDetalSumGroupBox.Controls.Add(this.YearEdit);
			this.SvDetalSumGroupBox.Controls.Add(this.KvartalComboBox);
			this.SvDetalSumGroupBox.Controls.Add(this.label5);
			this.SvDetalSumGroupBox.Controls.Add(this.PrPredDetalComboBox);
			this.SvDetalSumGroupBox.Controls.Add(this.label4);
			this.SvDetalSumGroupBox.Description = "Сведения о предоставлении детализации сумм совокупной обязанности по налогам, авансовым платежам по налогам, сборам, страховым взносам ";
			this.SvDetalSumGroupBox.Enabled = false;
			this.SvDetalSumGroupBox.ExternalXMLField = null;
			this.SvDetalSumGroupBox.Location = new System.Drawing.Point(243, 8);
			this.SvDetalSumGroupBox.Name = "SvDetalSumGroupBox";
			this.SvDetalSumGroupBox.Size = new System.Drawing.Size(484, 55);
			this.SvDetalSumGroupBox.TabIndex = 55;
			this.SvDetalSumGroupBox.TabStop = false;
			this.SvDetalSumGroupBox.Text = "Сведения о предоставлении детализации сумм";
			this.SvDetalSumGroupBox.ToolTipText = null;
			// 
			// YearEdit
			// 
			this.YearEdit.CheckPattern = "^([0-9]{4})$";
			this.YearEdit.Description = "Год";
			this.YearEdit.DontCheckEmpty = false;
			this.YearEdit.ExternalXMLField = "";
			this.YearEdit.ExternalXMLWriteEmpty = false;
			this.YearEdit.form = null;
			this.YearEdit.IsDocHeader = false;
			this.YearEdit.IsExternalXMLAttr = false;
			this.YearEdit.LabelColor = System.Drawing.SystemColors.WindowText;
			this.YearEdit.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.YearEdit.LabelText = "Год";
			this.YearEdit.Location = new System.Drawing.Point(385, 22);
			this.YearEdit.MaxTextLength = 12;
			this.YearEdit.Name = "YearEdit";
			this.YearEdit.Orientation = Courier.NET.VisualComponents.CourierLabeledEdit.ControlsOrientation.LeftRight;
			this.YearEdit.ReadOnly = false;
			this.YearEdit.Required = false;
			this.YearEdit.Size = new System.Drawing.Size(88, 20);
			this.YearEdit.TabIndex = 57;
			this.YearEdit.ToolTipText = null;
			this.YearEdit.TrimTextValue = false;
			this.YearEdit.XmlTagName = "YearEdit";
			// 
			// KvartalComboBox
			// 
			this.KvartalComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.KvartalComboBox.BackColor = System.Drawing.Color.AntiqueWhite;
			this.KvartalComboBox.CheckPattern = null;
			this.KvartalComboBox.Description = "Квартал";
			this.KvartalComboBox.DontCheckEmpty = false;
			this.KvartalComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.KvartalComboBox.ExternalXMLField = null;
			this.KvartalComboBox.ExternalXMLWriteEmpty = false;
			this.KvartalComboBox.form = null;
			this.KvartalComboBox.FormattingEnabled = true;
			this.KvartalComboBox.IsDocHeader = false;
			this.KvartalComboBox.IsExternalXMLAttr = false;
			this.KvartalComboBox.Items.AddRange(new object[] {
            "1|1",
            "2|2",
            "3|3",
            "4|4"});
			this.KvartalComboBox.ItemTextFormat = null;
			this.KvartalComboBox.Location = new System.Drawing.Point(311, 21);
			this.KvartalComboBox.Name = "KvartalComboBox";
			this.KvartalComboBox.Reference = null;
			this.KvartalComboBox.Required = false;
			this.KvartalComboBox.ShowItemsToolTip = false;
			this.KvartalComboBox.Size = new System.Drawing.Size(54, 21);
			this.KvartalComboBox.TabIndex = 56;
			this.KvartalComboBox.ToolTipText = null;
			this.KvartalComboBox.XmlTagName = "KvartalComboBox";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label5.Location = new System.Drawing.Point(253, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(52, 13);
			this.label5.TabIndex = 55;
			this.label5.Text = "Квартал:";
			// 
			// PrPredDetalComboBox
			// 
			this.PrPredDetalComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.PrPredDetalComboBox.BackColor = System.Drawing.Color.AntiqueWhite;
			this.PrPredDetalComboBox.CheckPattern = null;
			this.PrPredDetalComboBox.Description = "Признак предоставления детализации сумм совокупной обязанности по налогам, авансо" +
    "вым платежам по налогам, сборам, страховым взносам";
			this.PrPredDetalComboBox.DontCheckEmpty = false;
			this.PrPredDetalComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PrPredDetalComboBox.ExternalXMLField = null;
			this.PrPredDetalComboBox.ExternalXMLWriteEmpty = false;
			this.PrPredDetalComboBox.form = null;
			this.PrPredDetalComboBox.FormattingEnabled = true;
			this.PrPredDetalComboBox.IsDocHeader = false;
			this.PrPredDetalComboBox.IsExternalXMLAttr = false;
			this.PrPredDetalComboBox.Items.AddRange(new object[] {
            "по срокам уплаты |1",
            "по дате учета налоговым органом |2"});
			this.PrPredDetalComboBox.ItemTextFormat = null;
			this.PrPredDetalComboBox.Location = new System.Drawing.Point(63, 21);
			this.PrPredDetalComboBox.Name = "PrPredDetalComboBox";
			this.PrPredDetalComboBox.Reference = null;
			this.PrPredDetalComboBox.Required = false;
			this.PrPredDetalComboBox.ShowItemsToolTip = false;
			this.PrPredDetalComboBox.Size = new System.Drawing.Size(184, 21);
			this.PrPredDetalComboBox.TabIndex = 54;
			this.PrPredDetalComboBox.ToolTipText = null;
			this.PrPredDetalComboBox.XmlTagName = "PrPredDetalComboBox";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label4.Location = new System.Drawing.Point(7, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(54, 13);
			this.label4.TabIndex = 53;
			this.label4.Text = "Признак:";
			// 
			// DetalNachSummCheckBox
			// 
			this.DetalNachSummCheckBox.AutoSize = true;
			this.DetalNachSummCheckBox.CheckPattern = null;
			this.DetalNachSummCheckBox.Description = "Детализация сумм совокупной обязанности по налогам, авансовым платежам по налогам" +
    ", сборам, страховым взносам";
			this.DetalNachSummCheckBox.DontCheckEmpty = false;
			this.DetalNachSummCheckBox.ExternalXMLField = "ИнфПрНач";
			this.DetalNachSummCheckBox.ExternalXMLWriteEmpty = false;
			this.DetalNachSummCheckBox.form = null;
			this.DetalNachSummCheckBox.IsDocHeader = false;
			this.DetalNachSummCheckBox.IsExternalXMLAttr = false;
			this.DetalNachSummCheckBox.Location = new System.Drawing.Point(116, 40);
			this.DetalNachSummCheckBox.Name = "DetalNachSummCheckBox";
			this.DetalNachSummCheckBox.Required = true;
			this.DetalNachSummCheckBox.Size = new System.Drawing.Size(102, 17);
			this.DetalNachSummCheckBox.TabIndex = 54;
			this.DetalNachSummCheckBox.Text = "Приложение 4 ";
			this.DetalNachSummCheckBox.ToolTipText = null;
			this.DetalNachSummCheckBox.UseVisualStyleBackColor = true;
			this.DetalNachSummCheckBox.XmlTagName = "ДеталНачСумм";
			this.DetalNachSummCheckBox.CheckedChanged += new System.EventHandler(this.DetalNachSummCheckBox_CheckedChanged);
			// 
			// RaschSummPeniCheckBox
			// 
			this.RaschSummPeniCheckBox.AutoSize = true;
			this.RaschSummPeniCheckBox.CheckPattern = null;
			this.RaschSummPeniCheckBox.Description = "Расчет сумм пени, учитываемой на едином налоговом счете";
			this.RaschSummPeniCheckBox.DontCheckEmpty = false;
			this.RaschSummPeniCheckBox.ExternalXMLField = "ИнфПрНач";
			this.RaschSummPeniCheckBox.ExternalXMLWriteEmpty = false;
			this.RaschSummPeniCheckBox.form = null;
			this.RaschSummPeniCheckBox.IsDocHeader = false;
			this.RaschSummPeniCheckBox.IsExternalXMLAttr = false;
			this.RaschSummPeniCheckBox.Location = new System.Drawing.Point(8, 40);
			this.RaschSummPeniCheckBox.Name = "RaschSummPeniCheckBox";
			this.RaschSummPeniCheckBox.Required = true;
			this.RaschSummPeniCheckBox.Size = new System.Drawing.Size(102, 17);
			this.RaschSummPeniCheckBox.TabIndex = 53;
			this.RaschSummPeniCheckBox.Text = "Приложение 3 ";
			this.RaschSummPeniCheckBox.ToolTipText = null;
			this.RaschSummPeniCheckBox.UseVisualStyleBackColor = true;
			this.RaschSummPeniCheckBox.XmlTagName = "РасчСуммПени";
			// 
			// InfPrNachCheckBox
			// 
			this.InfPrNachCheckBox.AutoSize = true;
			this.InfPrNachCheckBox.CheckPattern = null;
			this.InfPrNachCheckBox.Description = "Информация о суммах формирования предстоящей обязанности и суммах, зачтенных в с" +
    "чет исполнения предстоящей обязанности";
			this.InfPrNachCheckBox.DontCheckEmpty = false;
			this.InfPrNachCheckBox.ExternalXMLField = "ИнфПрНач";
			this.InfPrNachCheckBox.ExternalXMLWriteEmpty = false;
			this.InfPrNachCheckBox.form = null;
			this.InfPrNachCheckBox.IsDocHeader = false;
			this.InfPrNachCheckBox.IsExternalXMLAttr = false;
			this.InfPrNachCheckBox.Location = new System.Drawing.Point(116, 17);
			this.InfPrNachCheckBox.Name = "InfPrNachCheckBox";
			this.InfPrNachCheckBox.Required = true;
			this.InfPrNachCheckBox.Size = new System.Drawing.Size(102, 17);
			this.InfPrNachCheckBox.TabIndex = 52;
			this.InfPrNachCheckBox.Text = "Приложение 2 ";
			this.InfPrNachCheckBox.ToolTipText = null;
			this.InfPrNachCheckBox.UseVisualStyleBackColor = true;
			this.InfPrNachCheckBox.XmlTagName = "ИнфПрНач";
			this.InfPrNachCheckBox.CheckedChanged += new System.EventHandler(this.InfPrNachCheckBox_CheckedChanged);
			// 
			// DetalSvedCheckBox
			// 
			this.DetalSvedCheckBox.AutoSize = true;
			this.DetalSvedCheckBox.CheckPattern = null;
			this.DetalSvedCheckBox.Description = "Детализация отрицательного сальдо единого налогового счета налогоплательщика, пл" +
    "ательщика сбора, плательщика страховых взносов или налогового агента";
			this.DetalSvedCheckBox.DontCheckEmpty = false;
			this.DetalSvedCheckBox.ExternalXMLField = "ДеталСвед";
			this.DetalSvedCheckBox.ExternalXMLWriteEmpty = false;
			this.DetalSvedCheckBox.form = null;
			this.DetalSvedCheckBox.IsDocHeader = false;
			this.DetalSvedCheckBox.IsExternalXMLAttr = false;
			this.DetalSvedCheckBox.Location = new System.Drawing.Point(8, 17);
			this.DetalSvedCheckBox.Name = "DetalSvedCheckBox";
			this.DetalSvedCheckBox.Required = true;
			this.DetalSvedCheckBox.Size = new System.Drawing.Size(102, 17);
			this.DetalSvedCheckBox.TabIndex = 51;
			this.DetalSvedCheckBox.Text = "Приложение 1 ";
			this.DetalSvedCheckBox.ToolTipText = null;
			this.DetalSvedCheckBox.UseVisualStyleBackColor = true;
			this.DetalSvedCheckBox.XmlTagName = "ДеталСвед";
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
            "XLS|3",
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
			this.requestType.Location = new System.Drawing.Point(92, 49);
			this.requestType.Name = "requestType";
			this.requestType.Reference = null;
			this.requestType.Required = true;
			this.requestType.ShowItemsToolTip = false;
			this.requestType.Size = new System.Drawing.Size(518, 21);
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
			this.endDate.Location = new System.Drawing.Point(482, 23);
			this.endDate.Name = "endDate";
			this.endDate.Required = true;
			this.endDate.Size = new System.Drawing.Size(127, 20);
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
			this.startDate.Location = new System.Drawing.Point(320, 23);
			this.startDate.Name = "startDate";
			this.startDate.Required = true;
			this.startDate.Size = new System.Drawing.Size(127, 20);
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
			this.taxAgency.Location = new System.Drawing.Point(89, 19);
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
			this.EndPeriodLabel.Location = new System.Drawing.Point(455, 27);
			this.EndPeriodLabel.Name = "EndPeriodLabel";
			this.EndPeriodLabel.Size = new System.Drawing.Size(21, 13);
			this.EndPeriodLabel.TabIndex = 1;
			this.EndPeriodLabel.Text = "по";
			// 
			// StartPeriodLabel
			// 
			this.StartPeriodLabel.AutoSize = true;
			this.StartPeriodLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.StartPeriodLabel.Location = new System.Drawing.Point(231, 25);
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
			this.label20.Location = new System.Drawing.Point(37, 52);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(53, 13);
			this.label20.TabIndex = 1;
			this.label20.Text = "Услуга:";
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label22.Location = new System.Drawing.Point(1, 26);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(91, 13);
			this.label22.TabIndex = 1;
			this.label22.Text = "Конечный НО:";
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
			this.KBKList.DontCheckEmpty = false;
			this.KBKList.ExternalColumnAttrs = null;
			this.KBKList.ExternalXMLField = null;
			this.KBKList.ExternalXMLWriteEmpty = false;
			this.KBKList.form = null;
			this.KBKList.GridControls = null;
			this.KBKList.IsDocHeader = false;
			this.KBKList.Location = new System.Drawing.Point(0, 0);
			this.KBKList.Name = "KBKList";
			this.KBKList.ReadOnly = true;
			this.KBKList.RefCategory = null;
			this.KBKList.RefColumns = null;
			this.KBKList.Required = false;
			this.KBKList.RowHeadersVisible = false;
			this.KBKList.RowHeadersWidth = 40;
			this.KBKList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.KBKList.Size = new System.Drawing.Size(715, 145);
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
			this.NonReqHintLabel.Location = new System.Drawing.Point(0, 598);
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
			this.kppTextBox.XmlTagName = "kppTextBox";
			this.kppTextBox.DropDown += new System.EventHandler(this.kppTextBox_DropDown);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label2.Location = new System.Drawing.Point(64, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(25, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "НП";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.Location = new System.Drawing.Point(18, 49);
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
			this.signerComboBox.ItemTextFormat = "${Val1} ${Val2} ${Val3} ${МЧД} ${Организация}";
			this.signerComboBox.Location = new System.Drawing.Point(92, 46);
			this.signerComboBox.Name = "signerComboBox";
			this.signerComboBox.Reference = "Физлица";
			this.signerComboBox.Required = true;
			this.signerComboBox.ShowItemsToolTip = false;
			this.signerComboBox.Size = new System.Drawing.Size(518, 21);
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
			this.npComboBox.Location = new System.Drawing.Point(92, 19);
			this.npComboBox.Name = "npComboBox";
			this.npComboBox.Reference = null;
			this.npComboBox.Required = true;
			this.npComboBox.ShowItemsToolTip = false;
			this.npComboBox.Size = new System.Drawing.Size(518, 21);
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
			this.addPairButton.Location = new System.Drawing.Point(15, 160);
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
			this.removePairButton.Location = new System.Drawing.Point(122, 160);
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
			this.linkLabel1.Location = new System.Drawing.Point(0, 585);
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
			this.KBKCheckBox.Location = new System.Drawing.Point(235, 165);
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
			this.mode0000Label.BackColor = System.Drawing.SystemColors.Control;
			this.mode0000Label.GlowSize = 5;
			this.mode0000Label.Location = new System.Drawing.Point(254, 165);
			this.mode0000Label.Name = "mode0000Label";
			this.mode0000Label.Size = new System.Drawing.Size(147, 14);
			this.mode0000Label.TabIndex = 9;
			this.mode0000Label.Text = " Запрос по всем КБК";
			this.mode0000Label.TextAlignVertical = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
			// 
			// nalogiGroupBox
			// 
			this.nalogiGroupBox.Controls.Add(this.courierTabControl1);
			this.nalogiGroupBox.Description = null;
			this.nalogiGroupBox.Enabled = false;
			this.nalogiGroupBox.ExternalXMLField = null;
			this.nalogiGroupBox.Location = new System.Drawing.Point(3, 319);
			this.nalogiGroupBox.Name = "nalogiGroupBox";
			this.nalogiGroupBox.Size = new System.Drawing.Size(739, 250);
			this.nalogiGroupBox.TabIndex = 11;
			this.nalogiGroupBox.TabStop = false;
			this.nalogiGroupBox.Text = "Налоги";
			this.nalogiGroupBox.ToolTipText = null;
			// 
			// courierTabControl1
			// 
			this.courierTabControl1.Controls.Add(this.tabPage1);
			this.courierTabControl1.Controls.Add(this.tabPage2);
			this.courierTabControl1.Controls.Add(this.tabPage3);
			this.courierTabControl1.Description = null;
			this.courierTabControl1.Location = new System.Drawing.Point(10, 20);
			this.courierTabControl1.Name = "courierTabControl1";
			this.courierTabControl1.SelectedIndex = 0;
			this.courierTabControl1.Size = new System.Drawing.Size(723, 224);
			this.courierTabControl1.TabIndex = 0;
			this.courierTabControl1.ToolTipText = null;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.mode0000Label);
			this.tabPage1.Controls.Add(this.KBKCheckBox);
			this.tabPage1.Controls.Add(this.addPairButton);
			this.tabPage1.Controls.Add(this.KBKList);
			this.tabPage1.Controls.Add(this.removePairButton);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(715, 198);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Запрос по КБК";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.themedLabel1);
			this.tabPage2.Controls.Add(this.KPPCheckBox);
			this.tabPage2.Controls.Add(this.button1);
			this.tabPage2.Controls.Add(this.button2);
			this.tabPage2.Controls.Add(this.KPPList);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(715, 198);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Запрос по КПП";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// themedLabel1
			// 
			this.themedLabel1.BackColor = System.Drawing.SystemColors.Control;
			this.themedLabel1.GlowSize = 5;
			this.themedLabel1.Location = new System.Drawing.Point(254, 165);
			this.themedLabel1.Name = "themedLabel1";
			this.themedLabel1.Size = new System.Drawing.Size(147, 14);
			this.themedLabel1.TabIndex = 13;
			this.themedLabel1.Text = " Запрос по всем КПП";
			this.themedLabel1.TextAlignVertical = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
			// 
			// KPPCheckBox
			// 
			this.KPPCheckBox.AutoSize = true;
			this.KPPCheckBox.CheckPattern = null;
			this.KPPCheckBox.Description = null;
			this.KPPCheckBox.DontCheckEmpty = false;
			this.KPPCheckBox.ExternalXMLField = null;
			this.KPPCheckBox.ExternalXMLWriteEmpty = false;
			this.KPPCheckBox.form = null;
			this.KPPCheckBox.IsDocHeader = false;
			this.KPPCheckBox.IsExternalXMLAttr = false;
			this.KPPCheckBox.Location = new System.Drawing.Point(235, 165);
			this.KPPCheckBox.Name = "KPPCheckBox";
			this.KPPCheckBox.Required = false;
			this.KPPCheckBox.Size = new System.Drawing.Size(15, 14);
			this.KPPCheckBox.TabIndex = 12;
			this.KPPCheckBox.ToolTipText = null;
			this.KPPCheckBox.UseVisualStyleBackColor = true;
			this.KPPCheckBox.XmlTagName = "KPPCheckBox";
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Transparent;
			this.button1.Location = new System.Drawing.Point(15, 160);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(101, 23);
			this.button1.TabIndex = 10;
			this.button1.Text = "Добавить КПП";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.Transparent;
			this.button2.Location = new System.Drawing.Point(122, 160);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(95, 23);
			this.button2.TabIndex = 11;
			this.button2.Text = "Удалить КПП";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// KPPList
			// 
			this.KPPList.AllowUserToAddRows = false;
			this.KPPList.AllowUserToResizeRows = false;
			this.KPPList.CheckPattern = "^(\\d{9})$\r\n*\r\n*\r\n*";
			this.KPPList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.KPPList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
			this.KPPList.Description = "Список КПП";
			this.KPPList.DontCheckEmpty = false;
			this.KPPList.ExternalColumnAttrs = null;
			this.KPPList.ExternalXMLField = null;
			this.KPPList.ExternalXMLWriteEmpty = false;
			this.KPPList.form = null;
			this.KPPList.GridControls = null;
			this.KPPList.IsDocHeader = false;
			this.KPPList.Location = new System.Drawing.Point(0, 0);
			this.KPPList.Name = "KPPList";
			this.KPPList.ReadOnly = true;
			this.KPPList.RefCategory = null;
			this.KPPList.RefColumns = null;
			this.KPPList.Required = false;
			this.KPPList.RowHeadersVisible = false;
			this.KPPList.RowHeadersWidth = 40;
			this.KPPList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.KPPList.Size = new System.Drawing.Size(715, 145);
			this.KPPList.TabIndex = 6;
			this.KPPList.ToolTipText = "КПП для запроса";
			this.KPPList.TotalNumField = null;
			this.KPPList.TrimTextValue = false;
			this.KPPList.XmlTagName = "KPP";
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.FillWeight = 40F;
			this.dataGridViewTextBoxColumn1.HeaderText = "КПП";
			this.dataGridViewTextBoxColumn1.MinimumWidth = 150;
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.Width = 150;
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.dataGridViewTextBoxColumn2.FillWeight = 60F;
			this.dataGridViewTextBoxColumn2.HeaderText = "Описание";
			this.dataGridViewTextBoxColumn2.MinimumWidth = 500;
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.ReadOnly = true;
			this.dataGridViewTextBoxColumn2.Width = 500;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.themedLabel2);
			this.tabPage3.Controls.Add(this.OKTMOCheckBox);
			this.tabPage3.Controls.Add(this.button3);
			this.tabPage3.Controls.Add(this.button4);
			this.tabPage3.Controls.Add(this.OKTMOList);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(715, 198);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Запрос по ОКТМО";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// themedLabel2
			// 
			this.themedLabel2.BackColor = System.Drawing.SystemColors.Control;
			this.themedLabel2.GlowSize = 5;
			this.themedLabel2.Location = new System.Drawing.Point(276, 165);
			this.themedLabel2.Name = "themedLabel2";
			this.themedLabel2.Size = new System.Drawing.Size(147, 14);
			this.themedLabel2.TabIndex = 18;
			this.themedLabel2.Text = " Запрос по всем ОКТМО";
			this.themedLabel2.TextAlignVertical = System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom;
			// 
			// OKTMOCheckBox
			// 
			this.OKTMOCheckBox.AutoSize = true;
			this.OKTMOCheckBox.CheckPattern = null;
			this.OKTMOCheckBox.Description = null;
			this.OKTMOCheckBox.DontCheckEmpty = false;
			this.OKTMOCheckBox.ExternalXMLField = null;
			this.OKTMOCheckBox.ExternalXMLWriteEmpty = false;
			this.OKTMOCheckBox.form = null;
			this.OKTMOCheckBox.IsDocHeader = false;
			this.OKTMOCheckBox.IsExternalXMLAttr = false;
			this.OKTMOCheckBox.Location = new System.Drawing.Point(257, 165);
			this.OKTMOCheckBox.Name = "OKTMOCheckBox";
			this.OKTMOCheckBox.Required = false;
			this.OKTMOCheckBox.Size = new System.Drawing.Size(15, 14);
			this.OKTMOCheckBox.TabIndex = 17;
			this.OKTMOCheckBox.ToolTipText = null;
			this.OKTMOCheckBox.UseVisualStyleBackColor = true;
			this.OKTMOCheckBox.XmlTagName = "OKTMOCheckBox";
			// 
			// button3
			// 
			this.button3.BackColor = System.Drawing.Color.Transparent;
			this.button3.Location = new System.Drawing.Point(15, 160);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(108, 23);
			this.button3.TabIndex = 15;
			this.button3.Text = "Добавить ОКТМО";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			this.button4.BackColor = System.Drawing.Color.Transparent;
			this.button4.Location = new System.Drawing.Point(130, 160);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(109, 23);
			this.button4.TabIndex = 16;
			this.button4.Text = "Удалить ОКТМО";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// OKTMOList
			// 
			this.OKTMOList.AllowUserToAddRows = false;
			this.OKTMOList.AllowUserToResizeRows = false;
			this.OKTMOList.CheckPattern = "";
			this.OKTMOList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.OKTMOList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4});
			this.OKTMOList.Description = "Список ОКТМО";
			this.OKTMOList.DontCheckEmpty = false;
			this.OKTMOList.ExternalColumnAttrs = null;
			this.OKTMOList.ExternalXMLField = null;
			this.OKTMOList.ExternalXMLWriteEmpty = false;
			this.OKTMOList.form = null;
			this.OKTMOList.GridControls = null;
			this.OKTMOList.IsDocHeader = false;
			this.OKTMOList.Location = new System.Drawing.Point(0, 0);
			this.OKTMOList.Name = "OKTMOList";
			this.OKTMOList.ReadOnly = true;
			this.OKTMOList.RefCategory = null;
			this.OKTMOList.RefColumns = null;
			this.OKTMOList.Required = false;
			this.OKTMOList.RowHeadersVisible = false;
			this.OKTMOList.RowHeadersWidth = 40;
			this.OKTMOList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.OKTMOList.Size = new System.Drawing.Size(715, 145);
			this.OKTMOList.TabIndex = 14;
			this.OKTMOList.ToolTipText = "ОКТМО для запроса";
			this.OKTMOList.TotalNumField = null;
			this.OKTMOList.TrimTextValue = false;
			this.OKTMOList.XmlTagName = "OKTMO";
			// 
			// dataGridViewTextBoxColumn3
			// 
			this.dataGridViewTextBoxColumn3.FillWeight = 40F;
			this.dataGridViewTextBoxColumn3.HeaderText = "ОКТМО";
			this.dataGridViewTextBoxColumn3.MinimumWidth = 150;
			this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
			this.dataGridViewTextBoxColumn3.ReadOnly = true;
			this.dataGridViewTextBoxColumn3.Width = 150;
			// 
			// dataGridViewTextBoxColumn4
			// 
			this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.dataGridViewTextBoxColumn4.FillWeight = 60F;
			this.dataGridViewTextBoxColumn4.HeaderText = "Описание";
			this.dataGridViewTextBoxColumn4.MinimumWidth = 500;
			this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
			this.dataGridViewTextBoxColumn4.ReadOnly = true;
			this.dataGridViewTextBoxColumn4.Width = 500;
			// 
			// CreateInfoRequest507Form
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(748, 686);
			this.Controls.Add(this.nalogiGroupBox);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.NonReqHintLabel);
			this.Description = "Запрос на ИОН 5.01";
			this.HelpPageURL = "help_no5.htm";
			this.Name = "CreateInfoRequest507Form";
			this.RememberForAccount = true;
			this.RememberLastContent = true;
			this.Text = "Запрос на информационное обслуживание (версия 5.07)";
			this.Shown += new System.EventHandler(this.CreateInfoRequest5Form_Shown);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.NonReqHintLabel, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.groupBox4, 0);
			this.Controls.SetChildIndex(this.linkLabel1, 0);
			this.Controls.SetChildIndex(this.nalogiGroupBox, 0);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.DetalSprGroupBox.ResumeLayout(false);
			this.DetalSprGroupBox.PerformLayout();
			this.SvDetalSumGroupBox.ResumeLayout(false);
			this.SvDetalSumGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.KBKList)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.nalogiGroupBox.ResumeLayout(false);
			this.courierTabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.KPPList)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.OKTMOList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
