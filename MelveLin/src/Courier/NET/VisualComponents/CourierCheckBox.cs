/*
 * A check box form field that stores "true" or "false" in the document node under XmlTagName.
 * Loading goes through VisualComponentUtils.loadValue and setValue, and saving writes getValue.
 * check enforces Required and then runs any CustomCheck handlers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Флажок формы; значение "true"/"false" хранится в подузле XmlTagName
	/// </summary>
	public class CourierCheckBox : CheckBox, ICourierVisualComponent
	{
		private ToolTip toolTip;
		private string toolTipText;

		public event CheckFieldEventHandler CustomCheck;

		public string XmlTagName { get; set; }
		public bool Required { get; set; }
		public string CheckPattern { get; set; }
		public string Description { get; set; }
		public bool DontCheckEmpty { get; set; }
		public string ExternalXMLField { get; set; }
		public bool ExternalXMLWriteEmpty { get; set; }
		public bool IsDocHeader { get; set; }
		public bool IsExternalXMLAttr { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		public string ToolTipText {
			get { return toolTipText; }
			set {
				toolTipText = value;
				// The tooltip object is created on the first assignment and reused after that.
				if (toolTip == null) toolTip = new ToolTip();
				toolTip.SetToolTip(this, value);
			}
		}

		public string getValue()
		{
			return Checked ? "true" : "false";
		}

		public void setValue(string value)
		{
			// Accepts "true" in any letter case, or "1". Any other value, including null, clears
			// the check mark.
			Checked = value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1");
		}

		/// <summary>
		/// Обязательный флажок должен быть отмечен
		/// </summary>
		public bool check(out string errorMessage)
		{
			errorMessage = "";
			// DontCheckEmpty turns the Required rule off. The message names the field by
			// Description, or by its Text when no description is set.
			if (Required && !DontCheckEmpty && !Checked) {
				errorMessage = "Не отмечено обязательное поле \"" + (String.IsNullOrEmpty(Description) ? Text : Description) + "\"";
				return false;
			}
			// Custom checks run only after the Required rule has passed.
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
	}
}
