using System;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
	/// <summary>
	/// Документ в ответ на требование налогового органа (229-ФЗ), создаваемый CreateUT229DocPlugin: вид
	/// документа (КНД, версия и префикс файла - по ответам FZ229DocPlugin534: опись CREATE_OPDOCNO,
	/// уведомление CREATE_UVNPDUS, пояснения CREATE_OTTRNDS), номер и дата требования (СвТреб). Ответ на
	/// требование получает его вид от действия, номер и дату - из заголовков требования.
	/// </summary>
	[CourierDocForm]
	public class UT229Form : Doc534Form
	{
		/// <summary>КНД, версия формата, префикс имени файла, название</summary>
		public static readonly string[,] Kinds = {
			{ "1165034", "5.03", "ON_OPDOCNO", "Опись документов, представляемых по требованию" },
			{ "1184002", "5.02", "ON_DOCNPNO", "Опись документов, представляемых по требованию (ON_DOCNPNO)" },
			{ "1125045", "5.02", "ON_UVNPDUS", "Уведомление о невозможности представления документов в срок" },
			{ "1160200", "5.02", "ON_OTTRNDS", "Пояснения к налоговой декларации по НДС" }
		};

		protected CourierComboBox kindComboBox;
		protected CourierLabeledEdit numberEdit;
		protected CourierDatePicker datePicker;

		public UT229Form()
		{
			DocType = "UT229";
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			Text = "Документ по требованию налогового органа";
			ContentTag = "СвТреб";
			fieldsPanel.Controls.Add(new Label() { Text = "Вид документа:", AutoSize = true });
			kindComboBox = new CourierComboBox() { Name = "kindComboBox", DropDownStyle = ComboBoxStyle.DropDownList, XmlTagName = "KND", Description = "Вид документа", Width = 560 };
			for (int i = 0; i < Kinds.GetLength(0); i++)
				kindComboBox.Items.Add(Kinds[i, 0] + " " + Kinds[i, 3]);
			kindComboBox.SelectedIndex = 0;
			fieldsPanel.Controls.Add(kindComboBox);
			numberEdit = addEdit("NomTreb", "НомТреб", "Номер требования", "^.{1,50}$", true);
			datePicker = addDate("DataTreb", "ДатаТреб", "Дата требования");
		}

		public override void init(CourierEngine engine)
		{
			base.init(engine);
			DefaultCreateDocPlugin creator = docPlugin as DefaultCreateDocPlugin;
			CourierDocument treb = creator == null ? null : creator.originalDocument;
			if (treb == null) return;
			numberEdit.Text = (treb.getHeader("НомФайлДок") ?? "").Split(',')[0];
			DateTime d;
			if (DateTime.TryParseExact((treb.getHeader("ДатаФайлДок") ?? "").Split(',')[0], "dd.MM.yyyy", null, System.Globalization.DateTimeStyles.None, out d))
				datePicker.Value = d;
		}

		/// <summary>
		/// Вид документа, заданный при создании (ответ на требование), в форме не меняется
		/// </summary>
		public override bool edit(XmlNode node)
		{
			if (Document != null && !String.IsNullOrEmpty(Document.Code))
			{
				for (int i = 0; i < Kinds.GetLength(0); i++)
					if (Kinds[i, 0] == Document.Code)
						kindComboBox.SelectedIndex = i;
				kindComboBox.Enabled = false;
			}
			return base.edit(node);
		}

		protected override void onOKPressed()
		{
			int k = Math.Max(kindComboBox.SelectedIndex, 0);
			DocCode = Kinds[k, 0];
			DocVersion = Document != null && Document.Code == DocCode && !String.IsNullOrEmpty(Document.version) ? Document.version : Kinds[k, 1];
			FilePrefix = Kinds[k, 2];
			base.onOKPressed();
			Description = Kinds[k, 3] + " (требование № " + numberEdit.Text.Trim() + " от " + datePicker.Value.ToString("dd.MM.yyyy") + ")";
		}
	}
}
