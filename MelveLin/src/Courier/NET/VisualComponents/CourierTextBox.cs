/*
 * Single-line text field of a document form. Its value is the text, trimmed when TrimTextValue is
 * set. Checking, loading and saving go through shared VisualComponentUtils helpers, and all of
 * these members are virtual for subclasses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Текстовое поле формы; значение хранится в подузле XmlTagName узла документа
	/// </summary>
	public class CourierTextBox : TextBox, ICourierVisualComponent
	{
		/// <summary>
		/// Public static fields, so a change affects every instance created afterwards.
		/// </summary>
		public static Color NOT_REQUIRED_BGCOLOR = Color.AntiqueWhite;
		public static Color REQUIRED_BGCOLOR = Color.White;

		private bool required;
		private ToolTip toolTip;
		private string toolTipText;

		public event CheckFieldEventHandler CustomCheck;

		public string XmlTagName { get; set; }
		public string CheckPattern { get; set; }
		public string Description { get; set; }
		public bool DontCheckEmpty { get; set; }
		public string ExternalXMLField { get; set; }
		public bool ExternalXMLWriteEmpty { get; set; }
		public bool IsDocHeader { get; set; }
		public bool IsExternalXMLAttr { get; set; }
		public bool TrimTextValue { get; set; }
		/// <summary>Имя свойства (поля справочника), подставляемого по умолчанию</summary>
		public string DefaultProperty { get; set; }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get; set; }

		public bool Required {
			get { return required; }
			// Setting Required also recolours the field through getBackColor.
			set { required = value; BackColor = VisualComponentUtils.getBackColor(value); }
		}

		public string ToolTipText {
			get { return toolTipText; }
			set {
				toolTipText = value;
				// A single ToolTip is created on first use and reused by later assignments.
				if (toolTip == null) toolTip = new ToolTip();
				toolTip.SetToolTip(this, value);
			}
		}

		public void init(Form form)
		{
			this.form = form;
		}

		public virtual string getValue()
		{
			// saveToXML writes this value, so TrimTextValue also applies to what is saved.
			return TrimTextValue ? Text.Trim() : Text;
		}

		public virtual void setValue(string value)
		{
			// A null value clears the field.
			Text = value ?? "";
		}

		public virtual bool check(out string errorMessage)
		{
			return VisualComponentUtils.check(this, CustomCheck, out errorMessage);
		}

		public virtual void loadFromXML(XmlNode docNode)
		{
			VisualComponentUtils.loadValue(this, docNode);
		}

		public virtual void saveToXML(XmlNode docNode)
		{
			VisualComponentUtils.writeField(docNode, XmlTagName, getValue());
		}
	}
}
