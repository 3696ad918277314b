/*
 * Provides an editor form for a request that lists insured persons (surname, first name,
 * patronymic, SNILS), and a document plugin that displays and saves such requests. The form's grid
 * is validated by a per-column regex pattern plus a custom check, and a GenerateExternalXml
 * handler turns it into XML. The grid is filled by hand through the grid's edit form, or by
 * importing persons from XML files the user picks. The plugin picks an XSL stylesheet by document
 * code or attachment type, and for some codes rewrites root attributes before rendering. After
 * editing, it writes the form panel's content as a windows-1251 "запрос" XML to the file store.
 */
namespace CourierPluginNalogPFR.standard_plugins.pfr.utochplat
{
	using System;
	using System.Windows.Forms;
	using System.Data;
	using Courier.NET;
	using Courier.NET.GUI;
	using Courier.NET.VisualComponents;
	using Courier.NET.engine;
	using Courier.NET.standard_plugins;
	using Courier.NET.DB;
	using System.Text;
	using System.Xml;
	using MelveLin;
	using MelveLin.util;
	using MelveLin.GUI;
	using MelveLin.engine;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using System.ComponentModel;
	using CourierPluginNalogPFR.standard_plugins.pfr;
	using Courier.NET.standard_plugins.pfr.sed;
	using Courier.NET.standard_plugins.pfr.sved;

/// <summary>
/// Request form whose main panel holds a four-column grid of insured persons, in the column order
/// surname, first name, patronymic, SNILS; every handler below indexes cells by that order.
/// </summary>
public class EditPfrZaprosFioSnilsForm : EditPfrZaprosRaschetForm {
	private CourierGridControls courierGridControls1;
	public CourierGridView courierGridView1;
	private DataGridViewTextBoxColumn Column1;
	private DataGridViewTextBoxColumn Column2;
	private DataGridViewTextBoxColumn Column3;
	private DataGridViewTextBoxColumn Column4;
	private CourierGroupBox courierGroupBox1;
	private Button ImportBtn;
	private IContainer components = null;

	protected struct FioAndSnils {
		public string LastName;
		public string FirstName;
		public string MiddleName;
		public string Snils;
	}
	/// <summary>
	/// DocType and DocCode are set before the early return, so they are filled even while plugins
	/// are loading; controls are only created outside loading, so they stay null during it.
	/// </summary>
	public EditPfrZaprosFioSnilsForm() {
		this.DocType = "УточнениеПлатежей";
		this.DocCode = "2";
		if (GenericPluginsManager.pluginsLoadingInProgress) return;
		InitializeComponent();
		// One regex line per column: surname and first name need at least two characters,
		// patronymic is free, and SNILS must look like "123-456-789 01". This overrides the empty
		// pattern set in InitializeComponent, so it must come after that call.
		courierGridView1.CheckPattern = "^(.{2,})$\r\n^(.{2,})$\r\n.*\r\n^([0-9]{3}[-][0-9]{3}[-][0-9]{3}\\s{1}[0-9]{2})$";
		ImportBtn.Image = GenericArmGUI.iconsCache.getIcon("fileopen.png", 16);
	}

	/// <summary>
	/// Appends the list element under parent with one person element per real row; names are
	/// upper-cased, SNILS is written as displayed.
	/// </summary>
	private XmlNode courierGridView1_GenerateExternalXml(object sender, XmlNode parent) {
		XmlElement root = XmlUtil.AppendNode(parent, "списокЗастрахованныхЛиц");
		foreach (DataGridViewRow row in courierGridView1.Rows) {
			if (row.IsNewRow) continue;
			XmlElement item = XmlUtil.AppendNode(root, "застрахованноеЛицо");
			XmlElement fio = XmlUtil.AppendNode(item, "ФИО");
			XmlUtil.AppendNode(fio, "Фамилия", row.Cells[0].FormattedValue.ToString().ToUpper());
			XmlUtil.AppendNode(fio, "Имя", row.Cells[1].FormattedValue.ToString().ToUpper());
			XmlUtil.AppendNode(fio, "Отчество", row.Cells[2].FormattedValue.ToString().ToUpper());
			XmlElement snils = XmlUtil.AppendNode(item, "страховойНомер", row.Cells[3].FormattedValue.ToString());
		}
		return root;
	}

	/// <summary>
	/// Gathers every error into one message instead of stopping at the first; row numbers are shown
	/// 1-based. Patronymic is not checked.
	/// </summary>
	private bool courierGridView1_CustomCheck(object sender, out string errorMessage) {
		bool result = true;
		errorMessage = "";
		int recordCount = 0;
		HashSet<string> sn = new HashSet<string>();
		foreach (DataGridViewRow row in courierGridView1.Rows) {
			if (row.IsNewRow) continue;
			recordCount++;
			string val = row.Cells[0].FormattedValue.ToString();
			if (string.IsNullOrEmpty(val)) {
				errorMessage += "Список застрахованных лиц, стр." + (row.Index + 1) + ": Неверно заполнен столбец Фамилия [" + val + "]\r\n";
				result = false;
			}
			val = row.Cells[1].FormattedValue.ToString();
			if (string.IsNullOrEmpty(val)) {
				errorMessage += "Список застрахованных лиц, стр." + (row.Index + 1) + ": Неверно заполнен столбец Имя [" + val + "]\r\n";
				result = false;
			}
			val = row.Cells[3].FormattedValue.ToString();
			string snilsCheckResult = TaxHelper.checkSnils(val);
			if (!string.IsNullOrEmpty(snilsCheckResult)) {
				errorMessage += "Список застрахованных лиц, стр." + (row.Index + 1) + ": Неверно заполнен столбец СНИЛС [" + val + "]: " + snilsCheckResult + "\r\n";
				result = false;
			}
			// The first row with a given SNILS is kept and later ones are flagged. Invalid or
			// empty values are also tracked, so two empty SNILS cells yield both an invalid and a
			// duplicate message.
			if (sn.Contains(val)) {
				errorMessage += "Список застрахованных лиц, стр." + (row.Index + 1) + ": дубликат СНИЛС [" + val +"]\r\n";
				result = false;
			} else
				sn.Add(val);
		}
		// A list with no real rows is rejected even if every other check passed.
		if (recordCount == 0) {
			errorMessage += "Список застрахованных лиц не должен быть пустым.\r\n";
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Import flow: pick files, collect unique persons from them, let the user choose some in a
	/// list, then update matching grid rows and append the rest.
	/// </summary>
	private void ImportBtn_Click(object sender, EventArgs e) {
		using (ExtChooseFileDlg dlg = new ExtChooseFileDlg()) {
			dlg.Text = "Выберите формы СЗВ для импорта";
			dlg.IsMultiSelect = false;
			// The filter matches two file-name patterns built around the local organization's
			// code.
			if (dlg.execute("Файлы СФР|PFR-*-" + CourierEngine.Instance.LocalOrganization.code + "-*.xml;ПФР_" + CourierEngine.Instance.LocalOrganization.code + "_*.xml;", (new PfrSZV6xParsingFilter()).GetType())) {
				string[] fn = dlg.FileNames.ToArray();
				// Shared across all files and all loadPersonsFromNodes calls, so each SNILS is
				// imported at most once per import.
				HashSet<string> sn = new HashSet<string>();
				List<FioAndSnils> fioAndSnilsList = new List<FioAndSnils>();
				GenericArmGUI.showProgressForm("Импорт застрахованных лиц", 0);
				foreach (string filename in fn) {
					XmlDocument doc = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by the file are not
					// fetched.
					doc.XmlResolver = null;
					GenericArmGUI.showProgressForm("Чтение файла " + Path.GetFileName(filename), 0);
					doc.Load(filename);
					// Three alternative section tags are tried in order; only the first one
					// present is used.
					XmlNodeList nodeList = doc.GetElementsByTagName("СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ");
					if (nodeList.Count == 0)
						nodeList = doc.GetElementsByTagName("СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ");
					if (nodeList.Count == 0)
						nodeList = doc.GetElementsByTagName("СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ");
					fioAndSnilsList.AddRange(loadPersonsFromNodes(nodeList, sn, "СтраховойНомер"));
					nodeList = doc.GetElementsByTagName("СВЕДЕНИЯ_О_СУММЕ_ВЫПЛАТ_И_ВОЗНАГРАЖДЕНИЙ");
					fioAndSnilsList.AddRange(loadPersonsFromNodes(nodeList, sn, "СтраховойНомер"));
					
					// The SZV-M fallback runs only while nothing has been collected yet, counting
					// earlier files. It reads SNILS from "СНИЛС" and names from "УТ:"-prefixed
					// tags.
					if (fioAndSnilsList.Count == 0 && doc.GetElementsByTagName("СЗВ-М").Count > 0) {
						nodeList = doc.GetElementsByTagName("ЗЛ");
						fioAndSnilsList.AddRange(loadPersonsFromNodes(nodeList, sn, "СНИЛС", "УТ"));
					}
				}
				GenericArmGUI.hideProgressForm();
				using (SelectListItemForm sf = new SelectListItemForm()) {
					sf.fillColumns(new string[] {
						"Фамилия",
						"Имя",
						"Отчество",
						"СНИЛС",
						"",
					});
					// Candidates are sorted by surname, first name, then patronymic. Those whose
					// SNILS is already in the grid are shown in blue and marked as added.
					foreach (FioAndSnils fio in fioAndSnilsList.OrderBy(p=>p.LastName).ThenBy(p=>p.FirstName).ThenBy(p=>p.MiddleName)) {
						ListViewItem item = new ListViewItem(fio.LastName);
						bool exists = false;
						foreach (DataGridViewRow row in courierGridView1.Rows)
							if (row.Cells[3].FormattedValue.ToString() == fio.Snils) {
								exists = true;
								item.ForeColor = Color.Blue;
								break;
							}
						item.SubItems.AddRange(new string[] {
							fio.FirstName,
							fio.MiddleName,
							fio.Snils,
							exists?"Добавлено":""
						});
						item.Tag = fio;
						sf.list.Items.Add(item);
					}
					List<FioAndSnils> selItems = sf.selectItems<FioAndSnils>();
					// A null result means the list was cancelled, so the grid is left unchanged.
					if (selItems == null) return;
					// For each existing row, a selected person with the same SNILS replaces the
					// names only after confirmation, and only if a name differs. The person is
					// then removed from the selection either way, so it is not appended again.
					for (int i=0; i<courierGridView1.Rows.Count; i++) {
						if (courierGridView1.Rows[i].IsNewRow) continue;
						DataGridViewRow row = courierGridView1.Rows[i];
						string snils = row.Cells[3].FormattedValue.ToString();
						List<FioAndSnils> selItemsWithSelSnils = selItems.Where(p=>p.Snils == snils).ToList();
						if (selItemsWithSelSnils.Count() > 0) {
							FioAndSnils a0 = selItemsWithSelSnils[0];
							if (getRowVal(row, 0) != a0.LastName || getRowVal(row, 1) != a0.FirstName || getRowVal(row, 2) != a0.MiddleName)
								if (((GenericArmGUI)CourierGUI.Instance).showConfirmDlg("Хотите перезаписать данные застрахованного лица [" + (a0.Snils + " " + a0.LastName + " " + a0.FirstName + " " + a0.MiddleName).Trim() + "], которые отличаются от уже имеющихся? ")) {
									fillSnilsRow(a0, row);
							}
							selItems.Remove(selItemsWithSelSnils[0]);
						}
					}
					// Whatever remains in the selection has no matching row and becomes a new row.
					foreach (FioAndSnils fio in selItems) {
						FioAndSnils f = fio;
						int idx = courierGridView1.Rows.Add();
						DataGridViewRow row = courierGridView1.Rows[idx];
						fillSnilsRow(f, row);
					}
				}
			}
		}
	}
	private static void fillSnilsRow(FioAndSnils fio, DataGridViewRow row) {
		row.Cells[0].Value = fio.LastName;
		row.Cells[1].Value = fio.FirstName;
		row.Cells[2].Value = fio.MiddleName;
		row.Cells[3].Value = fio.Snils;
	}
	/// <summary>
	/// Returns "" if reading the cell throws, so the name comparison treats such a cell as empty.
	/// </summary>
	private string getRowVal(DataGridViewRow row, int i) {
		try {
			return row.Cells[i].FormattedValue.ToString();
		} catch {
			return "";
		}
	}
	/// <summary>
	/// Returns persons from nodes that have both a SNILS subnode and an "ФИО" subnode, skipping
	/// empty or already-seen SNILS. Progress is reported before each node; with 4 nodes it shows 0,
	/// 25, 50, 75.
	/// </summary>
	protected IEnumerable<FioAndSnils> loadPersonsFromNodes(XmlNodeList nodes, HashSet<string> snils, string snilsTagName="СтраховойНомер", string fioTagPrefix="") {
		List<FioAndSnils> list = new List<FioAndSnils>();
		if (nodes == null) return list;
		int i = 0;
		// A prefix such as "УТ" becomes "УТ:", so tags are looked up as "УТ:Фамилия" and so on.
		if (!string.IsNullOrEmpty(fioTagPrefix)) fioTagPrefix += ":";
		foreach (XmlNode node in nodes) {
			GenericArmGUI.showProgressForm("Импорт застрахованных лиц", (100 * (i++)/nodes.Count));
			XmlNode snilsnode = XmlUtil.getFirstSubnodeByTag(node, snilsTagName);
			XmlNode fionode = XmlUtil.getFirstSubnodeByTag(node, "ФИО");
			if (snilsnode == null || fionode == null) continue;
			string personSnils = snilsnode.InnerText;
			if (string.IsNullOrEmpty(personSnils) || snils.Contains(personSnils)) continue;
			FioAndSnils fio = new FioAndSnils() { Snils = personSnils };
			try {
				// A missing surname or first-name tag throws on InnerText, and the catch skips the
				// person. The patronymic is optional and stays null when absent.
				fio.LastName = XmlUtil.getFirstSubnodeByTag(fionode, fioTagPrefix+"Фамилия").InnerText;
				fio.FirstName = XmlUtil.getFirstSubnodeByTag(fionode, fioTagPrefix+"Имя").InnerText;
				XmlNode n = XmlUtil.getFirstSubnodeByTag(fionode, fioTagPrefix+"Отчество");
				if (n != null) fio.MiddleName = n.InnerText;
				list.Add(fio);
				// The SNILS is recorded only after a successful parse, so a later node with the
				// same SNILS can still supply the person.
				snils.Add(personSnils);
			} catch {
				continue;
			}
		}
		return list;
	}

	/// <summary>
	/// True only when the cell's column header, trimmed, equals text ignoring case and the cell
	/// shows a non-blank value.
	/// </summary>
	private bool columnHeaderTextCompare(CourierGridView grid, DataGridViewCell e, string text) {
		return grid.Columns[e.ColumnIndex].HeaderText.Trim().Equals(text, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(e.FormattedValue.ToString());
	}

	/// <summary>
	/// Runs for the grid's edit form. It gives the fourth text box (SNILS) validation, a
	/// 14-character limit (the length of "123-456-789 01"), and reformatting on leave and on every
	/// change.
	/// </summary>
	private void courierGridControls1_EditFormExtraHandlers(object sender, EventArgs e) {
		if (!(sender is GridEditForm)) return;
		GridEditForm form = sender as GridEditForm;
		CourierTextBox fid = form.columnsTextBoxList[3] as CourierTextBox;
		fid.CustomCheck += new CheckFieldEventHandler(checkSnilsHandler);
		fid.MaxLength = 14;
		fid.Leave += (object sender1, EventArgs e1) => {
			EditPfrMsgMaketForm.formatSnils(sender1 as TextBox);
		};
		fid.TextChanged += (object sender1, EventArgs e1) => {
			EditPfrMsgMaketForm.formatSnils(sender1 as TextBox);
		};
		// Clearing and restoring the text forces TextChanged, so an existing value is reformatted
		// as soon as the form opens.
		string v = fid.Text;
		fid.Text ="";
		fid.Text = v;
	}
	/// <summary>
	/// Valid when TaxHelper.checkSnils returns null or an empty message; otherwise that message is
	/// the error.
	/// </summary>
	private bool checkSnilsHandler(object sender, out string errorMessage) {
		string val = (sender as CourierTextBox).Text;
		errorMessage = TaxHelper.checkSnils(val);
		return string.IsNullOrEmpty(errorMessage);
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The grid is edited only programmatically, and users cannot add or delete rows directly, so
	/// rows change through courierGridControls1 and the import button. The inherited date picker
	/// and its label are hidden.
	/// </summary>
	private void InitializeComponent() {
		courierGridView1 = new CourierGridView();
		Column1 = new DataGridViewTextBoxColumn();
		Column2 = new DataGridViewTextBoxColumn();
		Column3 = new DataGridViewTextBoxColumn();
		Column4 = new DataGridViewTextBoxColumn();
		courierGridControls1 = new CourierGridControls();
		courierGroupBox1 = new CourierGroupBox();
		ImportBtn = new Button();
		mainRequestPanel.SuspendLayout();
		panel1.SuspendLayout();
		((ISupportInitialize)courierGridView1).BeginInit();
		courierGroupBox1.SuspendLayout();
		SuspendLayout();
		// 
		// mainRequestPanel
		// 
		mainRequestPanel.Controls.Add(courierGroupBox1);
		mainRequestPanel.Location = new Point(0, 62);
		mainRequestPanel.Size = new Size(589, 324);
		mainRequestPanel.Controls.SetChildIndex(RegNumEdit, 0);
		mainRequestPanel.Controls.SetChildIndex(UPFRCodeEdit, 0);
		mainRequestPanel.Controls.SetChildIndex(label1, 0);
		mainRequestPanel.Controls.SetChildIndex(DatePicker, 0);
		mainRequestPanel.Controls.SetChildIndex(AnswerCodeEdit, 0);
		mainRequestPanel.Controls.SetChildIndex(courierGroupBox1, 0);
		// 
		// DatePicker
		// 
		DatePicker.Enabled = false;
		DatePicker.Visible = false;
		// 
		// label1
		// 
		label1.Enabled = false;
		label1.Visible = false;
		// 
		// panel1
		// 
		panel1.Location = new Point(0, 386);
		panel1.Size = new Size(589, 47);
		// 
		// F12HintLabel
		// 
		F12HintLabel.ForeColor = Color.FloralWhite;
		// 
		// courierGridView1
		// 
		courierGridView1.AllowUserToAddRows = false;
		courierGridView1.AllowUserToDeleteRows = false;
		courierGridView1.CheckPattern = "";
		courierGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		courierGridView1.Columns.AddRange(new DataGridViewColumn[] {
			Column1,
			Column2,
			Column3,
			Column4});
		courierGridView1.Description = null;
		courierGridView1.Dock = DockStyle.Fill;
		courierGridView1.DontCheckEmpty = false;
		courierGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
		courierGridView1.ExternalColumnAttrs = null;
		courierGridView1.ExternalXMLField = "списокЗастрахованныхЛиц";
		courierGridView1.ExternalXMLWriteEmpty = false;
		courierGridView1.form = null;
		courierGridView1.GridControls = courierGridControls1;
		courierGridView1.IsDocHeader = false;
		courierGridView1.Location = new Point(3, 53);
		courierGridView1.Name = "courierGridView1";
		courierGridView1.RefCategory = "Физлица";
		courierGridView1.RefColumns = "Фамилия;Имя;Отчество;Снилс";
		courierGridView1.Required = false;
		courierGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		courierGridView1.Size = new Size(572, 179);
		courierGridView1.TabIndex = 5;
		courierGridView1.ToolTipText = null;
		courierGridView1.TotalNumField = null;
		courierGridView1.XmlTagName = "списокЗастрахованныхЛиц";
		courierGridView1.GenerateExternalXml += new CourierGridView.GenerateXMLEventHandler(courierGridView1_GenerateExternalXml);
		courierGridView1.CustomCheck += new CheckFieldEventHandler(courierGridView1_CustomCheck);
		// 
		// Column1
		// 
		Column1.HeaderText = "Фамилия";
		Column1.Name = "Column1";
		// 
		// Column2
		// 
		Column2.HeaderText = "Имя";
		Column2.Name = "Column2";
		// 
		// Column3
		// 
		Column3.HeaderText = "Отчество";
		Column3.Name = "Column3";
		// 
		// Column4
		// 
		Column4.HeaderText = "Снилс";
		Column4.Name = "Column4";
		// 
		// courierGridControls1
		// 
		courierGridControls1.BorderStyle = BorderStyle.FixedSingle;
		courierGridControls1.Dock = DockStyle.Top;
		courierGridControls1.GridView = courierGridView1;
		courierGridControls1.Location = new Point(3, 16);
		courierGridControls1.Name = "courierGridControls1";
		courierGridControls1.Size = new Size(572, 37);
		courierGridControls1.SubEditForm = null;
		courierGridControls1.TabIndex = 6;
		courierGridControls1.EditFormExtraHandlers += new EventHandler(courierGridControls1_EditFormExtraHandlers);
		// 
		// courierGroupBox1
		// 
		courierGroupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		courierGroupBox1.Controls.Add(ImportBtn);
		courierGroupBox1.Controls.Add(courierGridView1);
		courierGroupBox1.Controls.Add(courierGridControls1);
		courierGroupBox1.Description = null;
		courierGroupBox1.ExternalXMLField = null;
		courierGroupBox1.Location = new Point(5, 83);
		courierGroupBox1.Name = "courierGroupBox1";
		courierGroupBox1.Size = new Size(578, 235);
		courierGroupBox1.TabIndex = 7;
		courierGroupBox1.TabStop = false;
		courierGroupBox1.Text = "Список застрахованных лиц";
		courierGroupBox1.ToolTipText = null;
		// 
		// ImportBtn
		// 
		ImportBtn.Location = new Point(325, 26);
		ImportBtn.Name = "ImportBtn";
		ImportBtn.Size = new Size(86, 23);
		ImportBtn.TabIndex = 7;
		ImportBtn.Text = "Импорт";
		ImportBtn.TextImageRelation = TextImageRelation.ImageBeforeText;
		ImportBtn.UseVisualStyleBackColor = true;
		ImportBtn.Click += new EventHandler(ImportBtn_Click);
		// 
		// EditPfrZaprosFioSnilsForm
		// 
		AutoScaleDimensions = new SizeF(6F, 13F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(589, 433);
		Description = "Запрос на сверку ФИО и СНИЛС";
		Name = "EditPfrZaprosFioSnilsForm";
		Text = "Запрос на сверку ФИО и СНИЛС";
		mainRequestPanel.ResumeLayout(false);
		mainRequestPanel.PerformLayout();
		panel1.ResumeLayout(false);
		panel1.PerformLayout();
		((ISupportInitialize)courierGridView1).EndInit();
		courierGroupBox1.ResumeLayout(false);
		ResumeLayout(false);
		PerformLayout();
	}

	private delegate void SnilsValidator(string text);
	public event CourierGridControls.RowAddedEventHandler RowAdded;
}

/// <summary>
/// Plugin for the "УточнениеПлатежей" document type and its alias; it renders documents and
/// attachments through XSL and stores the edited request.
/// </summary>
[CourierDocPluginAttribute]
public class EditPfrZaprosPlugin : PfrSvedEditPlugin {
	/// <summary>
	/// Picks a stylesheet by document code. Reply and receipt codes also get their XML amended
	/// first. Unknown codes fall back to getXslName, and base.view is used when that yields
	/// nothing.
	/// </summary>
	public override void view() {
		byte[] bb = document.getFile();
		string xslName = null;
		bool needChangeXml = false;
		if (document.Code == "1")
			xslName = "pfr_zapros.xsl";
		else if (document.Code == "2")
			xslName = "zapros.xsl";
		else if (document.Code == "ответ") {
			xslName = "pfr_zapros_otvet.xsl";
			needChangeXml = true;
		}else if (document.Code == "ответКвитанция") {
			xslName = "pfr_zapros_answerotvet.xsl";
			needChangeXml = true;
		}else if (document.Code == "запросКвитанция") {
			xslName = "pfr_zapros_answer.xsl";
			needChangeXml = true;
		} else if (document.Code == "транспортнаяКвитанция") 
			xslName = "sos_transportreceipt.xsl";
		else
			xslName = getXslName(bb);
		if (!string.IsNullOrEmpty(xslName)) {
			// Stylesheets are read from the "forms" folder under the application's startup path.
			byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);
			if (needChangeXml) {
				bb = amendXmlContent(bb);
			}
			GenericArmGUI.getInstance().showWithSaxon(document, bb, xsl);
		}
		else
			base.view();
	}

	/// <summary>
	/// Sets two root attributes from the parties' codes. For an incoming document, the sender's
	/// code fills "кодУПФР" and the recipient's fills "системноеИмяСтрахователя"; for an outgoing
	/// one they swap. The result is saved in windows-1251.
	/// </summary>
	protected override byte[] amendXmlContent(byte[] bb) {
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(new MemoryStream(bb));
		XmlUtil.setAttrValue(doc.DocumentElement, "кодУПФР", document.isIncoming?document.sender.code:document.recipient.code);	 
		XmlUtil.setAttrValue(doc.DocumentElement, "системноеИмяСтрахователя", document.isIncoming?document.recipient.code:document.sender.code);
		bb = XmlUtil.saveIn1251(doc);
		return bb;
	}

	protected override void init() {
		docType = "УточнениеПлатежей";
	}

	public override List<string> getPluginAliasTypes() {
		return new List<string> { "УточнениеПлат_ЭДО" };
	}
	
	/// <summary>
	/// Only "ответПриложение" attachments get a stylesheet here: a "сверка" root selects
	/// sverka.xsl, otherwise pfr_zapros_spravka.xsl. A file name starting with "ПФР" (any case)
	/// overrides both with getXslName. Other attachments go to the base viewer.
	/// </summary>
	public override void viewAttachment(CourierAttachment attachment, string parameter) {
		string xslName = "";
		byte[] bytes = attachment.getFile();
		if (attachment.attDocType == "ответПриложение") {
			XmlDocument d = new XmlDocument();
			d.XmlResolver = null;
			d.Load(new MemoryStream(bytes));
			xslName = "pfr_zapros_spravka.xsl";
			if (d.DocumentElement.Name == "сверка")
				xslName = "sverka.xsl";
			if (attachment.FileName.ToUpper().StartsWith("ПФР")) {
				xslName = getXslName(bytes);
			}
		}
		if (!string.IsNullOrEmpty(xslName)) {
			byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);
			GenericArmGUI.getInstance().showWithSaxon(document, bytes, xsl);
		}
		else
			base.viewAttachment(attachment, parameter);
	}

	/// <summary>
	/// Serializes the form's main request panel under a "запрос" root and writes it in
	/// windows-1251, indented with a space, to the file store under the document's id and file
	/// name. It then stamps the workflow identifier on docnode. For code "1", the description gets
	/// the picker's date appended.
	/// </summary>
	protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode) {
		XmlDocument rd = new XmlDocument();
		XmlElement soderzhimoe = XmlUtil.AppendNode(rd, "запрос");
		EditPfrZaprosRaschetForm rf = form as EditPfrZaprosRaschetForm;
		VisualComponentUtils.writeXMLForTransport(rf.mainRequestPanel, soderzhimoe);
		byte[] bytes = XmlUtil.getXmlByteArray(rd, Encoding.GetEncoding(1251), false, " ");
		engine.getFileStore().writeFile(document.Id, document.filename, bytes);
		XmlUtil.setAttrValue(docnode, "идентификаторДокументооборота", document.GUID);
		if (document.Code == "1") {
			document.description += " на " + rf.DatePicker.Value.ToShortDateString();
		}
	}
}
}
