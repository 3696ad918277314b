/*
 * Edit form for a ZIV request. The constructor stacks labelled edits, a date picker and a
 * two-column KBK grid top to bottom in one scrolling panel, each bound to an XML tag through
 * XmlTagName. init then prefills the payer and tax-office fields from the local organisation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
	/// <summary>
	/// Запрос на информационную выписку (ЗИВ). Узел документа: TaxCode, INN, KPP, AbonentName,
	/// Position, LastName, FirstName, MiddleName, Phone, Date и таблица KBK (строки: КБК, наименование
	/// налога) — их читают CreateZIVPlugin/EditZIVPlugin (выгрузка в формат 2.3, получатель по TaxCode).
	/// </summary>
	[CourierDocForm]
	public class RequestDocForm : CourierDocumentBaseForm
	{
		protected FlowLayoutPanel fieldsPanel;
		protected CourierLabeledEdit taxCodeEdit, innEdit, kppEdit, payerNameEdit;
		protected CourierLabeledEdit courierLabeledEdit3, courierLabeledEdit4, courierLabeledEdit5, courierLabeledEdit6, courierLabeledEdit7;
		protected CourierDatePicker datePicker;
		protected CourierGridView kbkGrid;

		public RequestDocForm()
		{
			// DocType is set before the early return, so it is known even when the form is created
			// during plugin loading, when no controls are built.
			DocType = "NALOG534ZIV";
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			Text = "Запрос на информационную выписку";
			Size = new Size(700, 600);
			fieldsPanel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(8) };
			// The tax-office code must be exactly four digits ("1234" passes, "12345" fails). INN
			// must be 10 or 12 digits, and the optional group lets КПП be empty or exactly nine
			// digits.
			taxCodeEdit = addEdit("TaxCode", "Код налогового органа", "^\\d{4}$", true);
			innEdit = addEdit("INN", "ИНН", "^(\\d{10}|\\d{12})$", true);
			kppEdit = addEdit("KPP", "КПП", "^(\\d{9})?$", false);
			payerNameEdit = addEdit("AbonentName", "Наименование плательщика", "", true);
			courierLabeledEdit3 = addEdit("Position", "Должность", "", false);
			courierLabeledEdit4 = addEdit("LastName", "Фамилия", "", true);
			courierLabeledEdit5 = addEdit("FirstName", "Имя", "", true);
			courierLabeledEdit6 = addEdit("MiddleName", "Отчество", "", false);
			courierLabeledEdit7 = addEdit("Phone", "Телефон", "", false);
			// Controls appear in the order they are added, since the panel flows top-down without
			// wrapping.
			fieldsPanel.Controls.Add(new Label() { Text = "Выписка на дату:", AutoSize = true });
			datePicker = new CourierDatePicker() { XmlTagName = "Date", Description = "Выписка на дату", Width = 150 };
			fieldsPanel.Controls.Add(datePicker);
			kbkGrid = new CourierGridView() { XmlTagName = "KBK", Description = "КБК", Size = new Size(640, 120) };
			kbkGrid.Columns.Add("KBK", "КБК");
			kbkGrid.Columns.Add("Name", "Наименование налога");
			// Column 1 holds the tax name and is widened for long names.
			kbkGrid.Columns[1].Width = 400;
			fieldsPanel.Controls.Add(kbkGrid);
			Controls.Add(fieldsPanel);
			// Brought to the front so that, as the Fill-docked control, it takes only the space
			// left by other docked controls.
			fieldsPanel.BringToFront();
		}

		private CourierLabeledEdit addEdit(string tag, string label, string pattern, bool required)
		{
			CourierLabeledEdit e = new CourierLabeledEdit() { LabelText = label, Size = new Size(640, 40) };
			e.XmlTagName = tag;
			e.Description = label;
			e.CheckPattern = pattern;
			e.Required = required;
			fieldsPanel.Controls.Add(e);
			return e;
		}

		/// <summary>
		/// Новый запрос заполняется данными своей организации и ее налогового органа
		/// </summary>
		public override void init(CourierEngine engine)
		{
			base.init(engine);
			CourierAbonent org = Engine.LocalOrganization;
			// Without a local organisation the fields keep their empty defaults.
			if (org == null) return;
			innEdit.Text = org.code;
			// A missing extended property becomes empty text instead of null.
			kppEdit.Text = org.getExtProperty("КПП") ?? "";
			payerNameEdit.Text = org.Name;
			taxCodeEdit.Text = org.getExtProperty("КодНО") ?? "";
		}
	}
}
