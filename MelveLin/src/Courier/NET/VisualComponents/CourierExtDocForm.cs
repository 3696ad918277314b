/*
 * Extends the base document form with a shared header that holds the tax agency, the payer, the
 * KPP and the signer, all built in code and docked at the top. init() fills the header from the
 * engine's local organization. If that organization acts as a representative, the payer list also
 * offers principal abonents from the database. Picking a payer calls onPayerChanged, which looks
 * up the payer record through payerAbn and fills in its KPP and tax agency, except while the form
 * is loading values. createGenerator and generateDescription expose the filled form to XML
 * generation and to the document list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Форма документа ФНС с общей шапкой: налоговый орган (taxAgency), налогоплательщик
	/// (npComboBox: текущая организация или доверитель представителя), КПП и подписант.
	/// Плагин создания/редактирования задает docPlugin и читает выбранного плательщика (payerAbn).
	/// </summary>
	public class CourierExtDocForm : CourierDocumentBaseForm
	{
		public CourierDocPlugin docPlugin;
		public ReferencePickerWithDropdown taxAgency;
		public CourierDBListComboBox npComboBox;
		public CourierComboBox kppTextBox;
		public CourierComboBox signerComboBox;
		protected GroupBox headerGroupBox;

		public CourierExtDocForm()
		{
			// While plugins are loading, the constructor returns early and every header field
			// stays null; init() and payerAbn check for that null.
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			// поля шапки привязаны к краям группы по ее ширине при добавлении (790): КПП справа не уходит за край
			ClientSize = new Size(790, ClientSize.Height);
			headerGroupBox = new GroupBox() { Text = "Реквизиты документа", Dock = DockStyle.Top, Height = 78, Width = 790 };
			taxAgency = new ReferencePickerWithDropdown() {
				Name = "taxAgency", ReferenceCategory = "AGENCIES", UseKeyAsValueText = true, CheckPattern = "\\d{4}",
				Description = "Налоговый орган", Required = true, XmlTagName = "TaxAgency", Location = new Point(110, 18), Size = new Size(94, 26)
			};
			npComboBox = new CourierDBListComboBox() {
				Name = "npComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Description = "Налогоплательщик", XmlTagName = "NP",
				KeyField = "ABN_ID", ItemTextFormat = "${ABN_CODE} ${ABN_NAME}", Location = new Point(300, 19), Size = new Size(330, 21),
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
			};
			// Item 0 always stands for the local organization; init() later replaces its text, and
			// payerAbn treats index 0 as the local organization.
			npComboBox.Items.Add("(текущая организация)");
			// The pattern has 2+2+2+3 = 9 characters, which matches MaxLength 9; DontCheckEmpty
			// lets an empty KPP pass the check.
			kppTextBox = new CourierComboBox() {
				Name = "kppTextBox", Description = "КПП", XmlTagName = "KPP", MaxLength = 9, DontCheckEmpty = true,
				CheckPattern = "^([0-9]{1}[1-9]{1}|[1-9]{1}[0-9]{1})([0-9]{2})([0-9A-Z]{2})([0-9]{3})$",
				Location = new Point(680, 19), Size = new Size(87, 21), Anchor = AnchorStyles.Top | AnchorStyles.Right
			};
			signerComboBox = new CourierComboBox() {
				Name = "signerComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Description = "Подписант", XmlTagName = "Signer",
				Location = new Point(110, 48), Size = new Size(520, 21), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
			};
			signerComboBox.Items.Add("(руководитель организации)");
			signerComboBox.Items.Add("(уполномоченный представитель)");
			headerGroupBox.Controls.AddRange(new Control[] {
				new Label() { Text = "Налог. орган:", Location = new Point(8, 22), AutoSize = true }, taxAgency,
				new Label() { Text = "НП:", Location = new Point(260, 22), AutoSize = true }, npComboBox,
				new Label() { Text = "КПП:", Location = new Point(640, 22), AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right }, kppTextBox,
				new Label() { Text = "Подписант:", Location = new Point(8, 51), AutoSize = true }, signerComboBox
			});
			Controls.Add(headerGroupBox);
			headerGroupBox.BringToFront();
			// Subscribed after the items are added, so adding the placeholder item does not
			// trigger payer logic during construction.
			npComboBox.SelectedIndexChanged += (s, e) => onPayerChanged();
		}

		public override void init(CourierEngine engine)
		{
			base.init(engine);
			if (npComboBox == null) return;
			CourierAbonent me = Engine.LocalOrganization;
			if (me == null) return;
			npComboBox.Items[0] = me.code + " " + me.Name + " (текущая организация)";
			// The database query is set only for a representative; otherwise the list holds just
			// the local organization item.
			if (CourierAbonentNP.isAccRepresantative(me))
				npComboBox.SQLQuery = "SELECT * FROM ABONENTS WHERE ABN_TYPE='Доверитель' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ORDER BY ABN_NAME";
			// Selecting index 0 can raise onPayerChanged, which fills in the local organization's
			// KPP and tax agency.
			if (npComboBox.SelectedIndex < 0) npComboBox.SelectedIndex = 0;
			if (signerComboBox.SelectedIndex < 0) signerComboBox.SelectedIndex = 0;
			// A tax agency that is already filled, for example loaded from the document, is kept.
			if (String.IsNullOrEmpty(taxAgency.getValue())) taxAgency.setValue(me.getExtProperty("КодНО"));
		}

		/// <summary>
		/// Выбранный налогоплательщик: текущая организация (элемент 0) или абонент-доверитель
		/// </summary>
		public CourierAbonent payerAbn {
			get {
				CourierEngine engine = Engine;
				// Index 0, no selection, or no header all resolve to the local organization, or to
				// null when there is no engine.
				if (npComboBox == null || npComboBox.SelectedIndex <= 0 || engine == null)
					return engine == null ? null : engine.LocalOrganization;
				string id = npComboBox.getValue();
				int abnId;
				// An id that does not parse, or a record that is not found, also falls back to the
				// local organization.
				if (!Int32.TryParse(id, out abnId)) return engine.LocalOrganization;
				CourierAbonent abn = AGenericDBRecord.get<CourierAbonent>("ABN_ID=@param1", abnId);
				return abn ?? engine.LocalOrganization;
			}
		}

		/// <summary>
		/// При смене плательщика подставляются его КПП и налоговый орган
		/// </summary>
		protected virtual void onPayerChanged()
		{
			if (IsFormLoading) return;
			CourierAbonent np = payerAbn;
			if (np == null) return;
			// A payer whose code has 12 characters gets an empty KPP; any other payer gets its
			// "КПП" extended property.
			kppTextBox.Text = np.code != null && np.code.Length == 12 ? "" : np.getExtProperty("КПП");
			string no = np.getExtProperty("КодНО");
			// An empty tax agency code keeps the current tax agency rather than clearing it.
			if (!String.IsNullOrEmpty(no)) taxAgency.setValue(no);
		}

		public virtual Courier.NET.settings.FNSFormatXMLGenerator createGenerator() { return new Courier.NET.settings.FNSFormatXMLGenerator(this, Document); }

		/// <summary>
		/// Описание документа для списка документов
		/// </summary>
		public virtual string generateDescription()
		{
			if (!String.IsNullOrEmpty(Description)) return Description;
			string s = Text;
			// Example: Text "Заявление" with tax agency 7701 gives "Заявление в НО 7701".
			if (taxAgency != null && !String.IsNullOrEmpty(taxAgency.getValue())) s += " в НО " + taxAgency.getValue();
			return s;
		}
	}
}
