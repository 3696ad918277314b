/*
 * Shows a document field value in a read-only label and takes part in the same checks and XML
 * save/restore as the editable fields, through VisualComponentUtils.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Надпись, показывающая значение поля документа (хранится в подузле XmlTagName)
	/// </summary>
	public class CourierLabel : Label, ICourierVisualComponent
	{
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
		public string ToolTipText { get; set; }
		public bool TrimTextValue { get; set; }
		public string DefaultProperty { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		/// <summary>
		/// TrimTextValue affects only the stored value; the displayed text is not changed.
		/// </summary>
		public string getValue() { return TrimTextValue ? Text.Trim() : Text; }
		/// <summary>
		/// null becomes an empty string, so Text is never set to null here.
		/// </summary>
		public void setValue(string value) { Text = value ?? ""; }

		public bool check(out string errorMessage)
		{
			return VisualComponentUtils.check(this, CustomCheck, out errorMessage);
		}

		public void loadFromXML(XmlNode docNode)
		{
			VisualComponentUtils.loadValue(this, docNode);
		}

		public void saveToXML(XmlNode docNode)
		{
			// Writes the possibly trimmed value rather than the raw Text.
			VisualComponentUtils.writeField(docNode, XmlTagName, getValue());
		}
	}
}
