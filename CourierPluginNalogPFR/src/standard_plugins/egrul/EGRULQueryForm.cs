/*
 * Builds a query form at run time from a table of fields, with one labelled text box per row
 * inside a top-down flow panel. Each row's code is used both as the box name and as its XML tag.
 * Before the query is sent, customCheck refuses a form in which every field is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
	/// <summary>
	/// Запрос сведений из ЕГРЮЛ (сервис ЕГРН): юрлицо ищется по ОГРН, ИНН, наименованию или адресу.
	/// Поля формы выгружаются в запрос под своими XmlTagName (CourierJEUtil.generateJEXml),
	/// описание содержит номер запроса после "№".
	/// </summary>
	public class EGRULQueryForm : CourierDocumentBaseForm
	{
		protected FlowLayoutPanel fieldsPanel;

		/// <summary>
		/// Each row holds a code for the name and XML tag, a label, and a check pattern. The OGRN
		/// and INN patterns accept either an empty value or exactly 13 or 10 digits. An empty
		/// pattern sets no format.
		/// </summary>
		public EGRULQueryForm() : this("Запрос сведений из ЕГРЮЛ", new string[,] {
			{ "OGRN", "ОГРН", "^(\\d{13})?$" }, { "INN", "ИНН", "^(\\d{10})?$" }, { "FULLNAME", "Полное наименование", "" },
			{ "SHORTNAME", "Сокращенное наименование", "" }, { "CITY", "Город", "" }, { "SETTLEMENT", "Населенный пункт", "" },
			{ "STREET", "Улица", "" }, { "NUMBER", "Дом", "" } })
		{
		}

		protected EGRULQueryForm(string title, string[,] fields)
		{
			// While plugins are loading, the constructor stops here, so the form has no fields, no
			// title and no fieldsPanel.
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			Text = title;
			// The height grows 28 pixels per field, so the 8 default fields give 120 + 224 = 344.
			Size = new Size(520, 120 + 28 * fields.GetLength(0));
			fieldsPanel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
			for (int i = 0; i < fields.GetLength(0); i++)
			{
				Panel row = new Panel() { Size = new Size(480, 24) };
				row.Controls.Add(new Label() { Text = fields[i, 1] + ":", Location = new Point(0, 4), Size = new Size(170, 18) });
				row.Controls.Add(new CourierTextBox() { Name = fields[i, 0], XmlTagName = fields[i, 0], Description = fields[i, 1], DontCheckEmpty = true,
					CheckPattern = fields[i, 2], Location = new Point(175, 0), Size = new Size(300, 21) });
				fieldsPanel.Controls.Add(row);
			}
			Controls.Add(fieldsPanel);
			// A Fill-docked control is laid out after the controls behind it, so bringing the
			// panel to the front lets it take only the space the base form's docked controls
			// leave.
			fieldsPanel.BringToFront();
			// Each new form gets a new GUID after "№", so two queries never share a description.
			Description = title + " №" + TextUtils.getGUIDNoDashes();
		}

		/// <summary>
		/// Запрос без единого заполненного поля не отправляется
		/// </summary>
		protected override bool customCheck()
		{
			// One non-empty value in any data field is enough to pass; otherwise the user is
			// warned and the check fails.
			foreach (ICourierVisualComponent vc in VisualComponentUtils.getAllDatafieldControls(this))
				if (!String.IsNullOrEmpty(vc.getValue()))
					return true;
			MessageBox.Show(this, "Заполните хотя бы одно поле запроса", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}
	}
}
