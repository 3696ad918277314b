/*
 * Shows the counterparties of a parsed purchase or sales book and returns the keys of those the
 * user picks for reconciliation invitations. The public selectINNs entry points store the parser,
 * build the period choices, fill the list and show the form modally. RefreshButton.Enabled also
 * serves as a flag: it stays false while the form is being filled, so the check and selection
 * handlers ignore the events that filling causes, and the Shown handler sets it back to true.
 * Counterparties are looked up in the local ABONENTS table, with a cached set of known INNs, and
 * can also be looked up on the SOED server. Selecting a row lists the invitations already
 * exchanged with that counterparty for the quarter and highlights those matching the current
 * period and codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Drawing;
using System.IO;
using CourierPluginSverka.util;
using System.Xml;
using MelveLin.network;
using Courier.NET.GUI;
using MelveLin.engine;
using System.Globalization;
using CourierPluginNalogPFR.standard_plugins;

namespace CourierPluginSverka.plugins {
	public partial class GenerateSverkaInvitationForm : SelectListItemForm {
		/// <summary>
		/// Null means the "all deals" choice (index 0). SetLimits still sets periodEnd to the
		/// quarter end in that case.
		/// </summary>
		protected DateTime? periodStart;
		protected DateTime periodStart0;
		protected DateTime periodEnd;
		/// <summary>
		/// Put in the name column when the server knows neither the INN_KPP key nor the zero-KPP
		/// key. Such rows are painted red, and updateTotalLabel shows the INN in their place.
		/// </summary>
		private const string NOT_ON_SERVER = "[ОТСУТСТВУЕТ]";

		public int PeriodYear;
		public bool IsQuaterPredefined = false;

		/// <summary>
		/// Numbers typed into the filters must use a dot as the decimal separator. Sums are also
		/// formatted with a dot.
		/// </summary>
		CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");
		/// <summary>
		/// Holds keys of the form INN+KPP+"_"+start+"_"+end. The start part is empty for "all
		/// deals". When null, no row is grayed.
		/// </summary>
		public HashSet<String> grayedContragents = null;
		/// <summary>
		/// Static, so INNs whose online lookup failed stay red in every later form instance.
		/// </summary>
		public static HashSet<string> absentContragents = new HashSet<string>();

		public CourierDocument document;
		private KnigaSaxParser parser;
		private Font boldFont;
		
		private static string[] quaters = new string[] { "I","II","III","IV" };

		public DateTime? PeriodStart { get { return periodStart; } }
		public DateTime PeriodEnd { get { return periodEnd; } }
		public int QuaterNum = 1;

		/// <summary>
		/// contragentNames caches names returned by the server, keyed by INN or INN_KPP, and keeps
		/// them between refreshes.
		/// </summary>
		private SOEDHttpPortalClient client = new SOEDHttpPortalClient();
		private Dictionary<string, string> contragentNames = new Dictionary<string, string>();
		/// <summary>
		/// Null until the first findRecipient call after each fillList. It is then loaded from the
		/// database once.
		/// </summary>
		private HashSet<string> knownINN = null;

		/// <summary>
		/// The layout moves only when a CourierGUI instance exists: list goes into the lower split
		/// panel and the codes panel is collapsed. Any exception is swallowed, so the form still
		/// builds without the GUI.
		/// </summary>
		public GenerateSverkaInvitationForm() {
			InitializeComponent();
			boldFont = new Font(list.Font, FontStyle.Bold);
			try {
				if (CourierGUI.Instance != null) {
					RefreshButton.Image = GenericArmGUI.iconsCache.getIcon("reload.png", 16);
					list.Parent = splitContainer1.Panel2;
					list.Dock = DockStyle.Fill;
					list.BringToFront();
					splitContainer1.Panel1Collapsed = true;
				}
			} catch {
			}
		}

		public List<string> selectINNs(string filename, Stream knigaStream) {
			KnigaSaxParser parser;
			// The check is case-insensitive because of ToUpper. A name starting "NO_NDS.8" selects
			// the purchase-book parser; any other name selects the sales-book parser. The book is
			// parsed with no code or period filters.
			if (!filename.ToUpper().StartsWith("NO_NDS.8"))
				parser = new KnigaProdazhSaxParser();
			else
				parser = new KnigaPokupokSaxParser();

			parser.parse(knigaStream, null, null, null, null);
			return selectINNs(parser);
		}

		private void initPeriods() {
			// For example, QuaterNum 3 gives periodStart0 on the first of month 7.
			if (IsQuaterPredefined) {
				//определились, будем выбирать кварталы
				periodStart0 = new DateTime(PeriodYear, (QuaterNum - 1) * 3 + 1, 1);
			} else {
				//пока что еще выбор можно использовать
				string[] ks = parser.contragentData.Keys.ToArray();
				if (ks.Length > 0) {
					KnigaDigestEntry de = parser.contragentData[ks[0]];
					periodStart0 = de.SFDate;
				}
			}
			// QuaterNum is recomputed from the month: month 8 gives (8-1)/3+1 = 3.
			QuaterNum = (periodStart0.Month - 1) / 3 + 1;
			PeriodYear = periodStart0.Year;

			PeriodBox.Items.Clear();
			// PeriodBox items are: index 0 for all deals, index 1 for the quarter, indexes 2 to 4
			// for its three months. SetLimits depends on this order.
			PeriodBox.Items.Add("Все сделки (включая выходящие за рамки квартала)");
			int start = (QuaterNum - 1) * 3 + 1;
			DateTime startDate = new DateTime(periodStart0.Year, start, 1);
			// The quarter ends on its start plus three months minus one day, which for quarter 3
			// is the last day of month 9.
			DateTime endDate = startDate.AddMonths(3).AddDays(-1);
			PeriodBox.Items.Add(quaters[QuaterNum - 1] + "-й квартал " + periodStart0.Year + "г. (" + startDate.ToString("dd.MM.yyyy") + " - " + endDate.ToString("dd.MM.yyyy") + ")");
			for (int i = 0; i < 3; i++) {
				start = i + (QuaterNum - 1) * 3 + 1;
				startDate = new DateTime(periodStart0.Year, start, 1);
				endDate = startDate.AddMonths(1).AddDays(-1);
				// The month number is one-based, so it is shifted to index TextUtils.Months.
				PeriodBox.Items.Add(TextUtils.Months[start - 1] + " (" + startDate.ToString("dd.MM.yyyy") + " - " + endDate.ToString("dd.MM.yyyy") + ")");
			}
			PeriodBox.SelectedIndex = 0;
			// The explicit call makes sure the limits are set whether or not the index change
			// above raised the event.
			SetLimits();

			//-- коды операций
			fillCodes();
		}
		/// <summary>
		/// Lists only those "КодВидОперСФ" reference codes that occur in the parsed book. Each item
		/// shows "key (value)" and keeps the key as the value that getOperCodes reads.
		/// </summary>
		private void fillCodes() {
			CodesList.Items.Clear();
			List<CourierRefEntry> codes = CourierEngine.Instance.Reference.getAllEntries("КодВидОперСФ", "", "REF_KEY");
			foreach (CourierRefEntry re in codes) {
				if (!parser.FoundOperationCodes.Contains(re.Key))
					continue;
				CodesList.Items.Add(new TextAndValueItem(re.Key + " (" + re.Value + ")", re.Key));
			}
		}


		public List<string> selectINNs(KnigaSaxParser parser) {
			// Turned off so the check and selection handlers do nothing while the list fills. The
			// Shown handler turns it on again. The parser must be stored before initPeriods and
			// fillCodes read it.
			RefreshButton.Enabled = false;
			this.parser = parser;
			List<string> selectedInns = new List<string>();
			initPeriods();
			fillList(parser.contragentData);
			// If the dialog is cancelled, the result is an empty list.
			if (ShowDialog() != DialogResult.OK) 
				return selectedInns;

			// Checked rows take priority; selected rows are used only when nothing is checked.
			// Both give the row tags, which are the contragentData keys.
			if (list.CheckedItems.Count > 0) {
				foreach (ListViewItem it in list.CheckedItems) {
					selectedInns.Add(it.Tag.ToString());
				}
			} else if (list.SelectedItems.Count > 0) {
				foreach (ListViewItem it in list.SelectedItems) {
					selectedInns.Add(it.Tag.ToString());
				}
			}
			return selectedInns;
		}
		
		/// <summary>
		/// For example, "1234567890" with KPP "123456789" gives "1234567890_123456789". An empty or
		/// null KPP gives the bare INN.
		/// </summary>
		private string getINNKPP(string inn, string kpp) {
			if (String.IsNullOrEmpty(kpp))
				return inn;
			else
				return inn + "_" + kpp;
		}
		private void fillList(Dictionary<string, KnigaDigestEntry> contragentsData) {

			//-- общие фильтры --
			int minDealsFilter = 0;
			// Text that does not parse leaves the threshold at 0. Rows with a negative Sum or NDS
			// are then still skipped, because the test is "less than".
			try {
				minDealsFilter = int.Parse(DealsEdit.Text);
			} catch {
			}
			decimal minSumFilter = 0;
			try {
				minSumFilter = decimal.Parse(SumEdit.Text, nfi);
			} catch {
			}
			decimal minNDSFilter = 0;
			try {
				minNDSFilter = decimal.Parse(NDSEdit.Text, nfi);
			} catch {
			}
			
			GenericArmGUI.showProgressForm("Заполнение списка...", 0);
			// Reset so the next findRecipient call reloads the known INNs from the database.
			knownINN = null;
			
			// Rows are added in key order. The final list.Sort then applies whatever sorter the
			// list has.
			var contragentIDsSorted = contragentsData.Keys.ToList();
			contragentIDsSorted.Sort();

			list.Items.Clear();
			list.BeginUpdate();
			//--- заполнение список а
			string startDateStr = periodStart == null ? "" : periodStart.Value.ToString("dd.MM.yyyy", nfi);
			string endDateStr = periodEnd.ToString("dd.MM.yyyy", nfi);
			int count = contragentIDsSorted.Count;
			try {
				int processed = 0;
				foreach (var avr in contragentIDsSorted) { 
					KnigaDigestEntry data = contragentsData[avr];
					//-- фильтры
					if (data.Count < minDealsFilter || data.Sum < minSumFilter || data.NDS < minNDSFilter) {
						continue;
					}
					// This is an offline lookup only. The name comes from the local abonent, else
					// from the server-name cache, else stays empty.
					CourierAbonent ca = findRecipient(data.INN, data.KPP, false, true);
					ListViewItem lvi = new ListViewItem(new string[] {
					data.INN, data.KPP, 
					ca == null ? (contragentNames.ContainsKey(avr) ? contragentNames[avr] : "") : ca.Name,
					data.Count + "",
					data.MinDate.ToString("dd.MM.yyyy"),
					data.MaxDate.ToString("dd.MM.yyyy"),
					formatSum(data.Sum),
					formatSum(data.NDS) }
					);
					lvi.Tag = avr;  //ИНН_КПП
					// Each sub-item tag keeps the raw number or date next to its formatted text.
					lvi.SubItems[3].Tag = data.Count;
					lvi.SubItems[4].Tag = data.MinDate;
					lvi.SubItems[5].Tag = data.MaxDate;
					lvi.SubItems[6].Tag = data.Sum;
					lvi.SubItems[7].Tag = data.NDS;
					list.Items.Add(lvi);
					if (grayedContragents != null) {
						// Two key forms mark a row gray: one with the row's own KPP, and one with
						// KPP 000000000. For example, "1234567890000000000__" plus the end date
						// matches an all-deals invitation under a zero KPP.
						if (grayedContragents.Contains(data.INN + data.KPP + "_" + startDateStr + "_" + endDateStr) || grayedContragents.Contains(data.INN + "000000000_" + startDateStr + "_" + endDateStr)) { //если уже есть приглашение
							lvi.ForeColor = Color.Gray;
						}
					}
					// Bold marks a counterparty known locally. The red for absent INNs is set
					// after the gray, so red wins.
					if (ca != null)
						lvi.Font = boldFont;
					if (GenerateSverkaInvitationForm.absentContragents.Contains(data.INN))
						lvi.ForeColor = Color.Red;
					processed++;
					// Progress is counted against all entries, including filtered ones. For
					// example, 250 processed out of 1000 shows 25%.
					if (processed % 100 == 0)
						GenericArmGUI.showProgressForm("Заполнение списка...", 100 *processed / count);
				}

			} finally {
				// The finally block ends the list update and hides the progress form even if
				// filling fails.
				list.EndUpdate();
				GenericArmGUI.hideProgressForm();
			}
			list.Sort();

			updateTotalLabel();
			// The invitations panel is collapsed to height 1 until a row is selected. This also
			// makes updateInvListHighlights skip its work.
			invPanel.Height = 1;
		}

		private void updateTotalLabel() {
			string extra = "";
			if (list.CheckedItems.Count > 0) {
				StringBuilder sb = new StringBuilder();
				foreach (ListViewItem it in list.CheckedItems) {
					if (sb.Length > 0)
						sb.Append(", ");
					// Each checked row shows its name, or its INN when the name is empty or the
					// NOT_ON_SERVER marker. The result is cut to 20 characters, giving e.g. "Всего
					// контрагентов: 5 Выбрано: 2(A, B)".
					extra = it.SubItems[2].Text;
					if (string.IsNullOrEmpty(extra) || extra == NOT_ON_SERVER) {
						extra = it.Text;
					}
					sb.Append(TextUtils.truncateWithEllipsis(extra, 20));
				}
				extra = "(" + sb.ToString() + ")";
			}
			TotalLabel.Text = "Всего контрагентов: " + list.Items.Count + " Выбрано: " + list.CheckedItems.Count + extra;
		}

		private CourierAbonent findRecipient(string inn, string kpp, bool searchOnline, bool silent) {
			if (knownINN == null) {
				knownINN = new HashSet<string>();

				//--логика для ускорения - сперва запросим все ИНН
				//-- чтобы сначала снчала дергать локальную БД, а уже только в случае отсутствия - выполнять поиск с СОЭДа
				List<Dictionary<string, object>> resList = DBHelper.executeQuery("SELECT ABN_CODE FROM ABONENTS WHERE " +
					"ABN_TYPE='СверкаКонтрагент' AND ABN_DELETED=0 AND ABN_BLOCKED=0");
				foreach (Dictionary<string, object> row in resList) {
					string code = row["ABN_CODE"] as string;
					if (String.IsNullOrEmpty(code) || knownINN.Contains(code))
						continue;
					knownINN.Add(code);
				}
				//--
			}

			//--
			if (!knownINN.Contains(inn) && !searchOnline)
				return null;
			//--
			List<CourierAbonent> candidates = CourierAbonent.getAll<CourierAbonent>("ABN_CODE=@param1 AND " +
				"ABN_TYPE='СверкаКонтрагент' AND ABN_DELETED=0 AND ABN_BLOCKED=0", "ABN_ID ASC", inn);
			CourierAbonent ret = null;
			CourierAbonent ca0 = null;
			// An exact KPP match wins and stops the loop. Otherwise the last candidate seen with
			// KPP 000000000, in ABN_ID order, is used.
			foreach (CourierAbonent ca in candidates) {
				string kpp2 = ca.getExtProperty("КПП");
				if (kpp2 == kpp) {
					ret = ca;
					break;
				} else if (kpp2 == "000000000") {
					ca0 = ca;
				}
			}
			if (ret == null && ca0 != null) {
				ret = ca0;
			}
			//--
			if (!searchOnline)
				return ret;

			//-- поиск контрагента с сервера
			string url = CourierEngine.Instance.getSetting("SverkaParams", "SOEDHTTPPortalURL").Trim();
			client.Url = url;
			// If no local abonent exists, the user is asked first; declining returns null.
			if (ret == null) {
				//-- если адреса нет - попытаемся найти
				if (!GenericArmGUI.getInstance().showWarningDlg("Не обнаружен контрагент с ИНН " + inn + (String.IsNullOrEmpty(kpp) ? "" : " и КПП " + kpp) +
					"\r\nПопытаться получить данные контрагента с сервера?")) {
					return null;
				}
				bool added = false;
				// The last argument is true only for a 10-character INN. If that call neither
				// finds nor adds an abonent, it is retried once with an empty KPP.
				ret = CourierAbonent.addOrUpdateContragent(client, inn, kpp, "УчастникСверки", "СверкаКонтрагент", out added, inn.Length == 10);
				if (ret == null && !added && inn.Length == 10) {
					//-- возможно, КПП указан и с КПП адреса нет - попробуем найти с кпп = 0
					RennefenLogger.info("Не нашли с указанным КПП, ищем с пустым КПП...");
					ret = CourierAbonent.addOrUpdateContragent(client, inn, "", "УчастникСверки", "СверкаКонтрагент", out added, false);
				}
			} else {
				bool updated;
				//-- обновим при необходимости (если наименование или адрес отсутствовали)
				ret = CourierAbonent.updateContragentInfoIfNecessary(client, ret, "УчастникСверки", out updated);
			}
			return ret;

		}
		private string formatSum(decimal d) {
			// For example, 1234.5 becomes "1234.50", with no thousands separator.
			return d.ToString("0.00", nfi);
		}
		/// <summary>
		/// This selects rows but does not check them, so the OK button still needs checked rows.
		/// </summary>
		private void SelectAllBtn_Click(object sender, EventArgs e) {
			foreach (ListViewItem lvi in list.Items) {
				lvi.Selected = true;
			}
		}

		private void DeselectAllBtn_Click(object sender, EventArgs e) {
			list.SelectedIndices.Clear();
		}

		private void PeriodBox_SelectedIndexChanged(object sender, EventArgs e) {
			SetLimits();
			updateInvListHighlights();
		}

		private void updateInvListHighlights() {
			// Skipped while the panel is collapsed. The placeholder strings must match those
			// written into invList rows so the comparisons can succeed.
			if (invPanel.Height < 10)
				return;
			string startDateStr = periodStart == null ? "[Все сделки]" : periodStart.Value.ToString("dd.MM.yyyy", nfi);
			string endDateStr = periodEnd.ToString("dd.MM.yyyy", nfi);
			string codes = TextUtils.getCommaSeparatedList(getOperCodes(), false);
			if (codes == "")
				codes = "[Все коды]";
			foreach (ListViewItem lvi in invList.Items) {
				highlightInvItem(lvi, startDateStr, endDateStr, codes);
			}
		}
		private void SetLimits() {
			if (PeriodBox.SelectedIndex < 0)
				return;
			// Indexes 0 and 1 give the whole quarter; index 0 then drops the start but keeps the
			// quarter end.
			if (PeriodBox.SelectedIndex < 2) { //квартал или все сделки
				periodStart = new DateTime(periodStart0.Year, (QuaterNum - 1) * 3 + 1, 1);
				periodEnd = periodStart.Value.AddMonths(3).AddDays(-1);
				if (PeriodBox.SelectedIndex == 0)
					periodStart = null;

			} else { //месяц
				// Month = (Q-1)*3 + index - 1. For example, Q=2 and index 3 gives month 5, ending
				// on its last day.
				periodStart = new DateTime(periodStart0.Year, (QuaterNum - 1) * 3 + PeriodBox.SelectedIndex - 1, 1);
				periodEnd = periodStart.Value.AddMonths(1).AddDays(-1);
			}
			RennefenLogger.info("Выбрали период " + periodStart + " " + periodEnd + "(номер из списка " + PeriodBox.SelectedIndex + ")");
		}

		public List<string> getOperCodes() {
			List<string> sl = new List<string>();
			// When code filtering is off, the list is empty, and it is shown as "[Все коды]" in
			// highlighting.
			if (!FilterByCodesBox.Checked) {
				return sl;
			}
			foreach (object it in CodesList.CheckedItems) {
				sl.Add((it as TextAndValueItem).value);
			}
			return sl;
		}

		private void RefreshButton_Click(object sender, EventArgs e) {
			try {
				RefreshButton.Enabled = false;
				// The book is parsed again from the document's stream with the current codes and
				// period, then the list is rebuilt.
				using (Stream sbInput = document.getStream()) {
					parser.parse(sbInput, null, new HashSet<string>(getOperCodes()), periodStart, periodEnd);
				}
				fillList(parser.contragentData);
			} catch (Exception ex) {
				CourierGUI.Instance.showErrorMessage("Ошибка разбора книги и заполнения списка", ex);
			} finally {
				RefreshButton.Enabled = true;
			}
		}

		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			// The menu opens only when exactly one row is selected.
			e.Cancel = list.SelectedIndices.Count != 1;
		}

		private void найтиИнформациюОКонтрагентеОнлайнToolStripMenuItem_Click(object sender, EventArgs e) {
			if (list.SelectedItems.Count == 0)
				return;
			ListViewItem lvi = list.SelectedItems[0];
			KnigaDigestEntry data = parser.contragentData[lvi.Tag as string];
			// This is an online, interactive lookup. On failure the INN goes into the static
			// absent set, so the row stays red after later refills.
			CourierAbonent ca = findRecipient(data.INN, data.KPP, true, false);
			if (ca != null) {
				lvi.SubItems[2].Text = ca.Name;
				lvi.Font = boldFont;
			} else {
				lvi.ForeColor = Color.Red;
				if (!absentContragents.Contains(data.INN))
					absentContragents.Add(data.INN);
			}
		}

		private void FilterByCodesBox_CheckedChanged(object sender, EventArgs e) {
			CodesList.Enabled = FilterByCodesBox.Checked;
			splitContainer1.Panel1Collapsed = !CodesList.Enabled;
			updateInvListHighlights();
		}

		private void list_ItemChecked(object sender, ItemCheckedEventArgs e) {
			// Skipped while filling (the button is off) or while the list is hidden.
			if (RefreshButton.Enabled && list.Visible)
				updateTotalLabel();
		}

		private void readNamesFromServer(List<string> inns) {
			CourierEngine eng = CourierEngine.Instance;
			string url = eng.getSetting("SverkaParams", "SOEDHTTPPortalURL").Trim();
			client.Url = url;
			// One request carries all the given INNs, comma-separated. A root element named ERROR
			// is shown to the user, and nothing is cached.
			XmlDocument xmlDoc = client.getContragentNames("УчастникСверки", TextUtils.getCommaSeparatedList(inns, false));
			if (xmlDoc.DocumentElement.Name == "ERROR") {
				CourierGUI.Instance.showErrorMessage("Ошибка получения данных с сервера: " + xmlDoc.DocumentElement.InnerText);
				return;
			}
			XmlNodeList nodes = xmlDoc.GetElementsByTagName("Абонент");
			foreach (XmlNode node in nodes) {
				string key = getINNKPP(XmlUtil.getAttrValue(node, "ИНН"), XmlUtil.getAttrValue(node, "КПП"));
				// When the server returns a key more than once, the first name is kept.
				if (!contragentNames.ContainsKey(key))
					contragentNames.Add(key, XmlUtil.getAttrValue(node, "Наим"));
				RennefenLogger.infoDevMode("Добавили " + key + " " + XmlUtil.getAttrValue(node, "Наим"));
			}
		}

		private void GenerateSverkaInvitationForm_Shown(object sender, EventArgs e) {
			RefreshButton.Enabled = true;
		}

		private void list_SelectedIndexChanged(object sender, EventArgs e) {
			if (!RefreshButton.Enabled || list.SelectedIndices.Count == 0)
				return; //не надо, инициализация списка
			// The tag is split at its first underscore into INN and KPP. A tag with no underscore
			// gives an empty KPP.
			string t = list.SelectedItems[0].Tag?.ToString() ?? "";
			string s = "";
			int i = t.IndexOf("_");
			if (i > 0) {
				s = t.Substring(i + 1);
				t = t.Substring(0, i);
			}
			invList.Items.Clear();
			CourierAbonent ca = findRecipient(t, s, false, true);
			if (ca == null) {
				invPanel.Height = 1;
				return;
			}
			invPanel.Height = 150;
			// Invitations are filtered by the quarter of periodEnd, so the all-deals choice still
			// uses its quarter.
			string quater = VypiskaComparer.getQuater(periodEnd);
			//--исходящие
			string out_q = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND " +
				"DOC_RECIPIENT_ABN_ID=@param2 AND DT_TYPE='Сверка' AND DT_CODE='Приглашение' " +
				"AND DOC_STATE<>'DELETED'";
			// The folder variable is replaced with the outgoing-documents view before the header
			// columns are joined.
			out_q = GenericArmFolders.resolveVariables(out_q);
			string headerAliases = "ИмяКниги,Начало,Конец,Квартал,КодыОпераций";
			out_q = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(out_q, headerAliases.Split(new char[] { ',' }));
			// The query is wrapped so it can filter on the joined [Квартал] header column. Only
			// the outgoing query leaves out DELETED documents.
			out_q = "SELECT * FROM(" + out_q + ") TT WHERE [Квартал]=@param3 order by DOC_ID DESC";
			List<CourierDocument> docsOut = CourierDocument.select<CourierDocument>(out_q, CourierEngine.Instance.LocalOrganization.Id, ca.Id, quater);
			//--входящие
			out_q = "SELECT * FROM ${V_IN_DOCS} WHERE DOC_RECIPIENT_ABN_ID=@param1 AND " +
				"DOC_SENDER_ABN_ID=@param2 AND DT_TYPE='Сверка' AND DT_CODE='Приглашение'";
			out_q = GenericArmFolders.resolveVariables(out_q);
			out_q = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(out_q, headerAliases.Split(new char[] { ',' }));
			out_q = "SELECT * FROM(" + out_q + ") TT WHERE [Квартал]=@param3 order by DOC_ID DESC";
			List<CourierDocument> docsIn = CourierDocument.select<CourierDocument>(out_q, CourierEngine.Instance.LocalOrganization.Id, ca.Id, quater);
			docsOut.AddRange(docsIn);
			// Both lists are merged and ordered newest first by document Id.
			docsOut = docsOut.OrderByDescending(p => p.Id).ToList();
			invList.BeginUpdate();
			VerboseDocStatePlugin vdsp = new VerboseDocStatePlugin();
			vdsp.init();
			VerboseExtDocStatePlugin vxdsp = new VerboseExtDocStatePlugin();
			vxdsp.init();
			string startDateStr = periodStart == null ? "[Все сделки]" : periodStart.Value.ToString("dd.MM.yyyy", nfi);
			string endDateStr = periodEnd.ToString("dd.MM.yyyy", nfi);
			string codes = TextUtils.getCommaSeparatedList(getOperCodes(), false);
			if (codes == "")
				codes = "[Все коды]";
			foreach (var cd in docsOut) {
				string start = cd.getDBField("Начало");
				// An empty Начало is shown as "[Все сделки]", the same text used for the current
				// selection, so the two can match.
				if (start == "")
					start = "[Все сделки]";
				string finish = cd.getDBField("Конец");
				string state = vdsp.formatLine(cd.state, cd) + " " + vxdsp.formatLine(cd.extState, cd);
				state = state.Trim();
				string codes2 = cd.getDBField("КодыОпераций");
				if (String.IsNullOrEmpty(codes2))
					codes2 = "[Все коды]";
				string bookname = cd.getDBField("ИмяКниги");
				try {
					// A document without a create date throws here. It is reported and left out of
					// the list.
					ListViewItem lvi = new ListViewItem(cd.createDate.Value.ToString("dd.MM.yyyy HH:mm:ss", nfi));
					lvi.SubItems.AddRange(new string[] { start, finish, codes2, state, cd.filename, bookname });
					// This must be false, or the per-sub-item colours and fonts set below are
					// ignored.
					lvi.UseItemStyleForSubItems = false;
					highlightInvItem(lvi, startDateStr, endDateStr, codes2);
					lvi.Tag = cd;
					invList.Items.Add(lvi);
				} catch (Exception ex) {
					CourierGUI.Instance.showErrorMessage("Ошибка добавления приглашения " + cd.filename + " (будет пропущено)", ex);
				}
			}
			invList.EndUpdate();
		}

		private void highlightInvItem(ListViewItem item, string startS, string endS, string codes) {
			// The book name (column 6) is bold when it equals the current document's file name,
			// ignoring case. Start, end and code cells turn blue when they equal the current
			// selection.
			if (document.filename.Equals(item.SubItems[6].Text, StringComparison.OrdinalIgnoreCase))
				item.SubItems[6].Font = boldFont;
			if (startS == item.SubItems[1].Text)
				item.SubItems[1].ForeColor = Color.Blue;
			if (endS == item.SubItems[2].Text)
				item.SubItems[2].ForeColor = Color.Blue;
			if (codes == item.SubItems[3].Text)
				item.SubItems[3].ForeColor = Color.Blue;
		}

		private void CodesList_MouseUp(object sender, MouseEventArgs e) {
			updateInvListHighlights();
		}

		private void CodesList_KeyUp(object sender, KeyEventArgs e) {
			updateInvListHighlights();
		}

		private void выделитьВсехКонтрагентовToolStripMenuItem_Click(object sender, EventArgs e) {
			list.BeginUpdate();
			// Turned off so list_ItemChecked does not rebuild the label for each row. The label is
			// updated once at the end.
			RefreshButton.Enabled = false;
			foreach (ListViewItem it in list.Items)
				it.Checked = true;
			list.EndUpdate();
			RefreshButton.Enabled = true;
			updateTotalLabel();
		}

		private void снятьВыделениеСоВсехКонтрагентовToolStripMenuItem_Click(object sender, EventArgs e) {
			list.BeginUpdate();
			RefreshButton.Enabled = false;
			foreach (ListViewItem it in list.Items)
				it.Checked = false;
			list.EndUpdate();
			RefreshButton.Enabled = true;
			updateTotalLabel();
		}

		private void ReadNamesButton_Click(object sender, EventArgs e) {
			//-- запрос имен контрагентов с сервера
			try {
				// The whole form is disabled during the server requests.
				Enabled = false;
				GenericArmGUI.showProgressForm("Получение данных...", -1);
				List<String> toReadINN = new List<string>();
				foreach (ListViewItem ti in list.Items) {
					// Only rows with an empty name are queried. ti.Text is the INN column.
					if (!String.IsNullOrEmpty(ti.SubItems[2].Text))
						continue;
					toReadINN.Add(ti.Text);
				}
				int maxReqNum = CourierEngine.Instance.getIntSetting("Debug", "AbnInfosPerRequest", 100);
				// Requests are sent in batches of maxReqNum, 100 by default. For example, 250 INNs
				// go out at offsets 0, 100 and 200.
				for (int i = 0; i < toReadINN.Count; i += maxReqNum) {
					GenericArmGUI.showProgressForm("Получение данных (" + i + ")...", -1);
					readNamesFromServer(toReadINN.Skip(i).Take(maxReqNum).ToList());
				}
				//--
				foreach (ListViewItem ti in list.Items) {
					if (String.IsNullOrEmpty(ti.SubItems[2].Text)) {
						string inn = ti.Text;
						string kpp = ti.SubItems[1].Text;
						string key = getINNKPP(inn, kpp);
						if (contragentNames.ContainsKey(key)) {
							ti.SubItems[2].Text = contragentNames[key];
						} else if (!String.IsNullOrEmpty(kpp)) {
							key = getINNKPP(ti.Text, "000000000");
							if (!contragentNames.ContainsKey(key)) {
								contragentNames.Add(key, NOT_ON_SERVER);
							}
							ti.SubItems[2].Text = contragentNames[key];
						} else {
							contragentNames.Add(key, NOT_ON_SERVER);
							ti.SubItems[2].Text = contragentNames[key];
						}
					}
					if (ti.SubItems[2].Text == NOT_ON_SERVER) {
						ti.ForeColor = Color.Red;
					}
				}
			} catch (Exception ex) {
				CourierGUI.Instance.showErrorMessage("Ошибка получения данных с сервера", ex);
			} finally {
				Enabled = true;
				GenericArmGUI.hideProgressForm();
			}
		}

		protected override void onOkButtonClick() {
			// Choosing OK requires at least one checked row.
			if (list.CheckedItems.Count == 0) {
				CourierEngine.Instance.getGUI().showErrorMessage("Не выбран ни один контрагент!");
			} else
				base.onOkButtonClick();
		}
	}
}
