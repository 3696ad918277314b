/*
 * Date field of a document form whose value crosses three boundaries: the document node (saveToXML
 * and loadFromXML via VisualComponentUtils), the checks (check) and the transport XML
 * (writeXMLForTransport). getValue is the single source for all three, so an unchecked date reads
 * as an empty string everywhere.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Поле даты формы. В узле документа дата хранится как "dd.MM.yyyy" (пустая строка, если
	/// флажок ShowCheckBox снят); во внешний XML выводится в формате ExternalXMLDateFormat.
	/// </summary>
	public class CourierDatePicker : DateTimePicker, ICourierVisualComponent
	{
		/// <summary>
		/// Used both to write and to parse the value first, so a saved value reads back exactly.
		/// </summary>
		public const string INNER_FORMAT = "dd.MM.yyyy";

		public delegate XmlNode GenerateXMLEventHandler(object sender, XmlNode parent);

		/// <summary>Собственный вывод поля во внешний XML вместо стандартного</summary>
		public event GenerateXMLEventHandler GenerateExternalXml;
		public event CheckFieldEventHandler CustomCheck;

		private bool required;
		private ToolTip toolTip;
		private string toolTipText;

		public string XmlTagName { get; set; }
		public string CheckPattern { get; set; }
		public string Description { get; set; }
		public bool DontCheckEmpty { get; set; }
		public string ExternalXMLField { get; set; }
		public bool ExternalXMLWriteEmpty { get; set; }
		public bool IsDocHeader { get; set; }
		public bool IsExternalXMLAttr { get; set; }
		public string ExternalXMLDateFormat { get; set; }
		/// <summary>Надпись поля (для сообщений об ошибках)</summary>
		public Control TitleLabel { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		public CourierDatePicker()
		{
			Format = DateTimePickerFormat.Short;
		}

		public bool Required {
			get { return required; }
			// Setting Required also recolours the field to the required or not-required
			// background.
			set { required = value; BackColor = VisualComponentUtils.getBackColor(value); }
		}

		public string ToolTipText {
			get { return toolTipText; }
			set {
				toolTipText = value;
				// One ToolTip is created on first use and reused on later changes.
				if (toolTip == null) toolTip = new ToolTip();
				toolTip.SetToolTip(this, value);
			}
		}

		public string dateToInnerFormat(DateTime date)
		{
			return date.ToString(INNER_FORMAT, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Выбранная дата во внутреннем формате; пусто, если дата не отмечена
		/// </summary>
		public string getValue()
		{
			// Returns "" when the checkbox is off; check then treats the field as empty, and
			// writeExternalValue skips it unless ExternalXMLWriteEmpty is set.
			if (ShowCheckBox && !Checked) return "";
			return dateToInnerFormat(Value);
		}

		public void setValue(string value)
		{
			DateTime d;
			// Tries the exact inner format, then falls back to a general invariant-culture parse.
			if (!String.IsNullOrEmpty(value) && (DateTime.TryParseExact(value, INNER_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
			    || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))) {
				// Clamped because assigning a Value outside MinDate..MaxDate makes DateTimePicker
				// throw.
				if (d < MinDate) d = MinDate;
				if (d > MaxDate) d = MaxDate;
				Value = d;
				if (ShowCheckBox) Checked = true;
			} else if (ShowCheckBox) {
				Checked = false;
			}
		}

		public bool check(out string errorMessage)
		{
			string name = String.IsNullOrEmpty(Description) ? (TitleLabel != null ? TitleLabel.Text : XmlTagName) : Description;
			errorMessage = "";
			// CheckPattern is not applied here. Only emptiness is tested, then the CustomCheck
			// handlers run and stop at the first failure.
			if (Required && !DontCheckEmpty && getValue() == "") {
				errorMessage = "Не заполнено обязательное поле \"" + name + "\"";
				return false;
			}
			return VisualComponentUtils.runCustomCheck(CustomCheck, this, out errorMessage);
		}

		public void loadFromXML(XmlNode docNode)
		{
			VisualComponentUtils.loadValue(this, docNode);
		}

		public void saveToXML(XmlNode docNode)
		{
			VisualComponentUtils.writeField(docNode, XmlTagName, getValue());
		}

		/// <summary>
		/// Вывод во внешний XML: обработчиком GenerateExternalXml, если он задан, иначе значением
		/// в формате ExternalXMLDateFormat (по умолчанию внутренний формат)
		/// </summary>
		public bool writeXMLForTransport(XmlNode parent)
		{
			// The handler replaces the standard output completely. Returning true tells
			// VisualComponentUtils.writeXMLForTransport not to write the field again.
			if (GenerateExternalXml != null) {
				GenerateExternalXml(this, parent);
				return true;
			}
			string v = getValue();
			// Reformatted from Value only when non-empty, so an unchecked date stays empty.
			if (v != "" && !String.IsNullOrEmpty(ExternalXMLDateFormat)) v = Value.ToString(ExternalXMLDateFormat, CultureInfo.InvariantCulture);
			VisualComponentUtils.writeExternalValue(this, parent, v);
			return true;
		}
	}
}
