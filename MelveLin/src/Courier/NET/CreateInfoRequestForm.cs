/*
 * Builds and edits an information-service request document on a scrolling panel of grouped fields,
 * then turns the entered values into an XML request file. The lifecycle runs in order: the
 * constructor lays out controls, and init fills taxpayer and address fields from the local
 * organization unless editing. loadFromXML remembers the saved request-type index, and OnShown
 * fills the drop-down lists once and selects that index, which triggers onRequestTypeChanged to
 * enable the fields that type uses. saveToXML stores the index and a description, and generateXml
 * reads the same controls, so layout and XML branches must stay in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using MelveLin.util;

namespace Courier.NET
{
	/// <summary>
	/// Форма запроса на информационное обслуживание налогоплательщика (ИОН): налогоплательщик и его
	/// адрес, вид запроса и его условия, ответственное лицо; generateXml строит файл запроса
	/// (версия формы - DocVersion, по умолчанию 1.01). Наследники (CreateInfoRequest4Form) строят
	/// файл своей версии формата.
	/// </summary>
	public class CreateInfoRequestForm : CourierDocumentBaseForm
	{
		/// <summary>
		/// Элемент выпадающего списка: текст и значение (код)
		/// </summary>
		public class ListItem
		{
			/// <summary>
			/// Shown in the list through ToString; value is the code that requestTypeValue compares
			/// and generateXml writes.
			/// </summary>
			public string text;
			public string value;
			public override string ToString() { return text; }
		}

		/// <summary>
		/// When true, init leaves the fields as loaded instead of refilling them from the
		/// organization card.
		/// </summary>
		public bool editMode = false;

		public ReferencePickerWithDropdown taxAgency;
		public CourierTextBox TaxCodeEdit, INNEdit, KPPEdit, NameEdit, FLLastNameEdit, FLFirstNameEdit, FLMiddleNameEdit;
		public CourierTextBox index, region, district, city, city2, street, house, corps, flat;
		public CourierTextBox lastName, firstName, middleName, position, phone, email, year;
		public ComboBox requestType, requestParam2, requestParam3, requestParam5, responseType;
		public CourierDatePicker startDate, endDate;
		public DataGridView grid;
		protected GroupBox groupBox1, FLFio, addressGroup, groupBox4, groupBox6;
		protected Panel panel1;

		public CreateInfoRequestForm()
		{
			// DocType and DocVersion are set before the plugin-loading check, so they are set even
			// when the early return skips building controls. In that case every control field
			// stays null, which init and OnShown test for.
			DocType = "ION-REQUEST";
			DocVersion = "1.01";
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			Text = "Запрос на информационное обслуживание";
			Size = new Size(840, 600);
			panel1 = new Panel() { Dock = DockStyle.Fill, AutoScroll = true };

			groupBox1 = new GroupBox() { Text = "Налогоплательщик", Location = new Point(4, 4), Size = new Size(800, 96) };
			// The agency code is picked from the AGENCIES reference, must match a four-digit
			// pattern, and is the only field marked Required; its key is shown as the value text.
			taxAgency = new ReferencePickerWithDropdown() { Name = "taxAgency", ReferenceCategory = "AGENCIES", UseKeyAsValueText = true, CheckPattern = "\\d{4}",
				Description = "Налоговый орган", Required = true, XmlTagName = "TaxAgency", Location = new Point(110, 16), Size = new Size(94, 26) };
			// Every text box comes from edit, which uses the tag as both Name and XmlTagName and
			// turns off the empty-value check.
			TaxCodeEdit = edit("TaxCode", "НО по месту учета", 300, 18, 60);
			INNEdit = edit("INN", "ИНН", 110, 44, 120);
			KPPEdit = edit("KPP", "КПП", 300, 44, 90);
			NameEdit = edit("Name", "Наименование", 110, 70, 670);
			addControls(groupBox1, label("Налог. орган:", 8, 20), taxAgency, label("НО учета:", 230, 20), TaxCodeEdit,
				label("ИНН:", 8, 46), INNEdit, label("КПП:", 260, 46), KPPEdit, label("Наименование:", 8, 72), NameEdit);

			FLFio = new GroupBox() { Text = "ФИО (для физического лица)", Location = new Point(4, 102), Size = new Size(800, 46) };
			FLLastNameEdit = edit("FLLastName", "Фамилия", 70, 16, 200);
			FLFirstNameEdit = edit("FLFirstName", "Имя", 320, 16, 180);
			FLMiddleNameEdit = edit("FLMiddleName", "Отчество", 580, 16, 200);
			addControls(FLFio, label("Фамилия:", 8, 18), FLLastNameEdit, label("Имя:", 280, 18), FLFirstNameEdit, label("Отчество:", 510, 18), FLMiddleNameEdit);

			addressGroup = new GroupBox() { Text = "Адрес", Location = new Point(4, 150), Size = new Size(800, 72) };
			index = edit("Index", "Индекс", 70, 16, 60); region = edit("Region", "Код региона", 190, 16, 30);
			district = edit("District", "Район", 270, 16, 150); city = edit("City", "Город", 470, 16, 150);
			city2 = edit("City2", "Населенный пункт", 660, 16, 130);
			street = edit("Street", "Улица", 70, 42, 250); house = edit("House", "Дом", 370, 42, 50);
			corps = edit("Corps", "Корпус", 480, 42, 50); flat = edit("Flat", "Квартира", 590, 42, 50);
			addControls(addressGroup, label("Индекс:", 8, 18), index, label("Регион:", 140, 18), region, label("Район:", 226, 18), district,
				label("Город:", 428, 18), city, label("Н.п.:", 626, 18), city2, label("Улица:", 8, 44), street, label("Дом:", 330, 44), house,
				label("Корпус:", 430, 44), corps, label("Кв.:", 550, 44), flat);

			groupBox4 = new GroupBox() { Text = "Запрос", Location = new Point(4, 224), Size = new Size(800, 200) };
			requestType = combo(110, 16, 670);
			requestParam2 = combo(110, 42, 300); requestParam3 = combo(480, 42, 300); requestParam5 = combo(110, 68, 300);
			responseType = combo(480, 68, 100);
			startDate = new CourierDatePicker() { Name = "startDate", XmlTagName = "StartDate", Location = new Point(110, 94), Size = new Size(120, 21) };
			endDate = new CourierDatePicker() { Name = "endDate", XmlTagName = "EndDate", Location = new Point(300, 94), Size = new Size(120, 21) };
			year = edit("Year", "Год", 480, 94, 60);
			// The year defaults to the current year at construction.
			year.Text = DateTime.Now.Year.ToString();
			// With AllowUserToAddRows off there is no blank placeholder row, so every row
			// generateXml walks is a real one. The name column is shown but never written to the
			// file.
			grid = new DataGridView() { Location = new Point(8, 120), Size = new Size(780, 74), AllowUserToAddRows = false };
			grid.Columns.Add("КБК", "КБК");
			grid.Columns.Add("Наим", "Наименование");
			grid.Columns.Add("ОКАТО", "ОКАТО (ОКТМО)");
			addControls(groupBox4, label("Вид запроса:", 8, 18), requestType, label("Условия:", 8, 44), requestParam2, requestParam3,
				requestParam5, label("Формат ответа:", 420, 70), responseType, label("Период с:", 8, 96), startDate, label("по:", 270, 96), endDate,
				label("Год:", 440, 96), year, grid);
			// Attached before OnShown fills the combo, so the first selection made there also sets
			// the field states.
			requestType.SelectedIndexChanged += (s, e) => onRequestTypeChanged();

			groupBox6 = new GroupBox() { Text = "Ответственное лицо", Location = new Point(4, 426), Size = new Size(800, 72) };
			lastName = edit("RespLastName", "Фамилия ответственного", 70, 16, 200);
			firstName = edit("RespFirstName", "Имя ответственного", 320, 16, 180);
			middleName = edit("RespMiddleName", "Отчество ответственного", 580, 16, 200);
			position = edit("RespPosition", "Должность", 70, 42, 200);
			phone = edit("RespPhone", "Телефон", 320, 42, 180);
			email = edit("RespEmail", "E-mail", 580, 42, 200);
			addControls(groupBox6, label("Фамилия:", 8, 18), lastName, label("Имя:", 280, 18), firstName, label("Отчество:", 510, 18), middleName,
				label("Должность:", 8, 44), position, label("Телефон:", 280, 44), phone, label("E-mail:", 510, 44), email);

			addControls(panel1, groupBox1, FLFio, addressGroup, groupBox4, groupBox6);
			Controls.Add(panel1);
			// BringToFront puts the fill-docked panel last in docking order, so it takes only the
			// space left by the form's other docked controls.
			panel1.BringToFront();
		}

		private static CourierTextBox edit(string tag, string desc, int x, int y, int w)
		{
			return new CourierTextBox() { Name = tag, XmlTagName = tag, Description = desc, DontCheckEmpty = true, Location = new Point(x, y), Size = new Size(w, 21) };
		}

		private static Label label(string text, int x, int y)
		{
			return new Label() { Text = text, Location = new Point(x, y), AutoSize = true };
		}

		private static ComboBox combo(int x, int y, int w)
		{
			return new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, y), Size = new Size(w, 21) };
		}

		private static void addControls(Control parent, params Control[] controls)
		{
			parent.Controls.AddRange(controls);
		}

		/// <summary>
		/// Реквизиты налогоплательщика, адрес и НО - из карточки текущей организации
		/// </summary>
		public override void init(CourierEngine engine)
		{
			base.init(engine);
			// Returns early when the controls were never built, when there is no local
			// organization, or in edit mode, so loaded values are kept.
			if (INNEdit == null || Engine == null || Engine.LocalOrganization == null || editMode) return;
			CourierAbonent me = Engine.LocalOrganization;
			INNEdit.Text = me.code;
			// A 10-character code is treated as an organization and gets its КПП; any other length
			// leaves КПП empty. This matches the branch generateXml chooses by INN length.
			KPPEdit.Text = me.code.Length == 10 ? me.getExtProperty("КПП") : "";
			NameEdit.Text = me.Name;
			TaxCodeEdit.Text = me.getExtProperty("КодНО");
			// The same КодНО value fills both the text box and the agency picker.
			taxAgency.setValue(me.getExtProperty("КодНО"));
			FLLastNameEdit.Text = me.getExtProperty("ExtInfo/LastName1");
			FLFirstNameEdit.Text = me.getExtProperty("ExtInfo/FirstName1");
			FLMiddleNameEdit.Text = me.getExtProperty("ExtInfo/MiddleName1");
			index.Text = me.getExtProperty("ExtInfo/Address/Index");
			region.Text = me.getExtProperty("ExtInfo/Address/RegionCode");
			district.Text = me.getExtProperty("ExtInfo/Address/District");
			// The card's Locality goes into city2; city is not filled here.
			city2.Text = me.getExtProperty("ExtInfo/Address/Locality");
			street.Text = me.getExtProperty("ExtInfo/Address/Street");
			house.Text = me.getExtProperty("ExtInfo/Address/House");
			corps.Text = me.getExtProperty("ExtInfo/Address/Corp");
			flat.Text = me.getExtProperty("ExtInfo/Address/Apartment");
			email.Text = me.email;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Lists are filled only once. A second show finds items already present and returns,
			// as does a form whose controls were never built.
			if (DesignMode || requestType == null || requestType.Items.Count > 0) return;
			// The response format defaults to RTF, the first entry.
			responseType.Items.AddRange(new object[] { "RTF", "XML", "XLS" });
			responseType.SelectedIndex = 0;
			requestType.Items.Add(new ListItem() { text = "1. Предоставление справки о состоянии расчетов с бюджетом", value = "1" });
			requestType.Items.Add(new ListItem() { text = "2. Предоставление выписки операций из карточки \"Расчеты с бюджетом\"", value = "2" });
			requestType.Items.Add(new ListItem() { text = "3. Предоставление перечня бухгалтерской и налоговой отчетности", value = "3" });
			requestType.Items.Add(new ListItem() { text = "4. Предоставление акта сверки расчетов НП по налогам, сборам и взносам", value = "4" });
			requestParam3.Items.Add(new ListItem() { text = "Все виды деклараций", value = "1" });
			requestParam3.Items.Add(new ListItem() { text = "Первичные", value = "2" });
			requestParam3.Items.Add(new ListItem() { text = "Корректирующие", value = "3" });
			requestParam3.SelectedIndex = 0;
			// requestParam2 and requestParam5 are never filled and stay hidden.
			requestParam2.Visible = requestParam5.Visible = false;
			// Example: no saved index (-1) selects item 0, a saved 2 selects item 2, and a saved 7
			// with four items falls back to 0. Setting SelectedIndex fires onRequestTypeChanged.
			int sel = Math.Max(0, savedRequestIndex);
			requestType.SelectedIndex = sel < requestType.Items.Count ? sel : 0;
		}

		protected virtual void onRequestTypeChanged()
		{
			// Type 3 uses the end date and the report-condition list. Types 2 and 4 use the tax
			// grid and year. Type 1, or no selection, disables all of these and leaves only
			// startDate.
			string t = requestTypeValue();
			requestParam3.Visible = t == "3";
			endDate.Enabled = t == "3";
			grid.Enabled = t == "2" || t == "4";
			year.Enabled = t == "2" || t == "4";
		}

		private string requestTypeValue()
		{
			ListItem li = requestType.SelectedItem as ListItem;
			// Returns an empty string when nothing is selected, so every type comparison fails and
			// generateXml falls back to the certificate branch.
			return li == null ? "" : li.value;
		}

		/// <summary>
		/// -1 means no saved index. loadFromXML sets it and OnShown consumes it, so loading must
		/// happen before the form is shown.
		/// </summary>
		private int savedRequestIndex = -1;

		public override void loadFromXML(XmlNode docNode)
		{
			base.loadFromXML(docNode);
			int i;
			// A missing or non-numeric attribute leaves the previous value.
			if (Int32.TryParse(XmlUtil.getAttrValue(docNode, "ВидУслИнд"), out i)) savedRequestIndex = i;
		}

		public override void saveToXML(XmlNode docNode)
		{
			base.saveToXML(docNode);
			// Stores the list index, not the code, so the item order in OnShown decides what a
			// saved document reopens with; with no selection it writes -1.
			XmlUtil.setAttrValue(docNode, "ВидУслИнд", requestType.SelectedIndex.ToString());
			// Refreshed on every save so the description names the current request type.
			Description = generateDescription();
		}

		public virtual string generateDescription()
		{
			ListItem li = requestType.SelectedItem as ListItem;
			// Example: with type 1 selected this gives "Запрос ИОН: 1. Предоставление справки…";
			// with no selection it gives just "Запрос ИОН".
			return "Запрос ИОН" + (li == null ? "" : ": " + li.text);
		}

		public string getTaxCode()
		{
			// The same value is written as ИФНС in generateXml.
			return taxAgency.getValue();
		}

		/// <summary>
		/// Файл запроса ИОН (Файл/ИдПодп, Документ/СвНал, СвОтпр, СвЗапр)
		/// </summary>
		public virtual string generateXml()
		{
			// Builds the tree top-down: file attributes, the signer block, then taxpayer, sender
			// and request parts under Документ.
			XmlDocument xml = new XmlDocument();
			// The declaration names windows-1251, but OuterXml returns a string; the bytes depend
			// on how the caller writes it.
			xml.AppendChild(xml.CreateXmlDeclaration("1.0", "windows-1251", null));
			XmlElement file = xml.CreateElement("Файл");
			xml.AppendChild(file);
			// ИдФайл is the document's file name without extension, so Document must already have
			// a filename.
			XmlUtil.setAttrValue(file, "ИдФайл", System.IO.Path.GetFileNameWithoutExtension(Document.filename));
			// An empty DocVersion falls back to 1.01.
			XmlUtil.setAttrValue(file, "ВерсФорм", String.IsNullOrEmpty(DocVersion) ? "1.01" : DocVersion);
			XmlUtil.setAttrValue(file, "ТипИнф", "ЗАПРОСИНФУСЛ");
			XmlUtil.setAttrValue(file, "ВерсПрог", GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion);
			XmlUtil.setAttrValue(file, "КолДок", "1");

			XmlElement podp = XmlUtil.AppendNode(file, "ИдПодп", null);
			attrIfNotEmpty(podp, "ДолжОтв", position.Text);
			attrIfNotEmpty(podp, "Тел", phone.Text);
			attrIfNotEmpty(podp, "Email", email.Text);
			fio(podp, "ФИООтв", lastName.Text, firstName.Text, middleName.Text);

			XmlElement doc = XmlUtil.AppendNode(file, "Документ", null);
			XmlUtil.setAttrValue(doc, "ИдДок", Document.GUID);
			XmlUtil.setAttrValue(doc, "ИФНС", taxAgency.getValue());
			// The taxpayer branch is chosen by entered INN length. Ten characters gives НПЮЛ with
			// name, INN and КПП; any other length gives НПИП with INN and the person's name.
			XmlElement np = XmlUtil.AppendNode(XmlUtil.AppendNode(doc, "СвНал", null), INNEdit.Text.Length == 10 ? "НПЮЛ" : "НПИП", null);
			if (INNEdit.Text.Length == 10)
			{
				XmlUtil.setAttrValue(np, "НаимОрг", NameEdit.Text);
				XmlUtil.setAttrValue(np, "ИННЮЛ", INNEdit.Text);
				XmlUtil.setAttrValue(np, "КПП", KPPEdit.Text);
			}
			else
			{
				XmlUtil.setAttrValue(np, "ИННФЛ", INNEdit.Text);
				fio(np, "ФИОФЛ", FLLastNameEdit.Text, FLFirstNameEdit.Text, FLMiddleNameEdit.Text);
			}
			XmlElement adr = XmlUtil.AppendNode(np, "АдрНП", null);
			attrIfNotEmpty(adr, "Индекс", index.Text);
			// КодРегион is always written, even when empty; the other address parts appear only
			// when filled.
			XmlUtil.setAttrValue(adr, "КодРегион", region.Text);
			attrIfNotEmpty(adr, "Район", district.Text);
			attrIfNotEmpty(adr, "Город", city.Text);
			attrIfNotEmpty(adr, "НаселПункт", city2.Text);
			attrIfNotEmpty(adr, "Улица", street.Text);
			attrIfNotEmpty(adr, "Дом", house.Text);
			attrIfNotEmpty(adr, "Корпус", corps.Text);
			attrIfNotEmpty(adr, "Кварт", flat.Text);

			CourierAbonent me = Engine.LocalOrganization;
			// The sender is always the local organization. It picks its branch by its own code
			// length, independently of the taxpayer entered above.
			XmlElement sender = XmlUtil.AppendNode(XmlUtil.AppendNode(doc, "СвОтпр", null), me.code.Length == 10 ? "ОтпрЮЛ" : "ОтпрФЛ", null);
			if (me.code.Length == 10)
			{
				XmlUtil.setAttrValue(sender, "НаимОрг", me.Name);
				XmlUtil.setAttrValue(sender, "ИННЮЛ", me.code);
				XmlUtil.setAttrValue(sender, "КПП", me.getExtProperty("КПП"));
			}
			else
			{
				XmlUtil.setAttrValue(sender, "ИННФЛ", me.code);
				fio(sender, "ФИОФЛ", me.getExtProperty("ExtInfo/LastName1"), me.getExtProperty("ExtInfo/FirstName1"), me.getExtProperty("ExtInfo/MiddleName1"));
			}

			XmlElement zapr = XmlUtil.AppendNode(doc, "СвЗапр", null);
			string t = requestTypeValue();
			// Without a response selection, RTF is written.
			string formOtv = responseType.SelectedItem == null ? "RTF" : responseType.SelectedItem.ToString();
			XmlElement item;
			if (t == "3")
			{
				// Type 3 writes the period start and end as zero-padded day.month.year, plus the
				// report-condition code, which defaults to 1.
				item = XmlUtil.AppendNode(zapr, "ПеречНалДекл", null);
				XmlUtil.setAttrValue(item, "ДатаНач", startDate.Value.ToString("dd.MM.yyyy"));
				XmlUtil.setAttrValue(item, "ДатаКон", endDate.Value.ToString("dd.MM.yyyy"));
				XmlUtil.setAttrValue(item, "УслВыбОтч", requestParam3.SelectedItem is ListItem ? ((ListItem)requestParam3.SelectedItem).value : "1");
			}
			else if (t == "2" || t == "4")
			{
				// Types 2 and 4 share the year and one СвНалог per grid row, with column 0 as КБК
				// and column 2 as ОКАТО. Only type 4 adds НаДату from startDate.
				item = XmlUtil.AppendNode(zapr, t == "2" ? "ВыпОперРас" : "АктСвер", null);
				XmlUtil.setAttrValue(item, "Год", year.Text);
				if (t == "4") XmlUtil.setAttrValue(item, "НаДату", startDate.Value.ToString("dd.MM.yyyy"));
				foreach (DataGridViewRow row in grid.Rows)
				{
					XmlElement nal = XmlUtil.AppendNode(item, "СвНалог", null);
					XmlUtil.setAttrValue(nal, "КБК", Convert.ToString(row.Cells[0].Value));
					XmlUtil.setAttrValue(nal, "ОКАТО", Convert.ToString(row.Cells[2].Value));
				}
			}
			else
			{
				// Type 1, and any unknown or empty type, produces the certificate element dated
				// from startDate.
				item = XmlUtil.AppendNode(zapr, "СпрРасБюд", null);
				XmlUtil.setAttrValue(item, "НаДату", startDate.Value.ToString("dd.MM.yyyy"));
			}
			// ФормОтв goes on whichever request element was created.
			XmlUtil.setAttrValue(item, "ФормОтв", formOtv);
			return xml.OuterXml;
		}

		private static void attrIfNotEmpty(XmlNode node, string name, string value)
		{
			// Null and empty values are both skipped, so an unfilled field leaves no attribute
			// rather than an empty one.
			if (!String.IsNullOrEmpty(value)) XmlUtil.setAttrValue(node, name, value);
		}

		private static void fio(XmlNode parent, string tag, string last, string first, string middle)
		{
			XmlElement n = XmlUtil.AppendNode(parent, tag, null);
			// Last and first names are always written, even if empty; the middle name is written
			// only when present.
			XmlUtil.setAttrValue(n, "Фамилия", last);
			XmlUtil.setAttrValue(n, "Имя", first);
			attrIfNotEmpty(n, "Отчество", middle);
		}
	}
}
