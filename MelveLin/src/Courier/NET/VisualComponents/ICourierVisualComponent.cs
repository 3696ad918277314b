using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Поле формы документа или абонента: значение хранится в узле XmlTagName, проверяется по
	/// Required/CheckPattern и может выводиться во внешний (транспортный) XML под именем ExternalXMLField.
	/// </summary>
	public interface ICourierVisualComponent
	{
		string XmlTagName { get; set; }
		bool Required { get; set; }
		string CheckPattern { get; set; }
		string Description { get; set; }
		bool DontCheckEmpty { get; set; }
		string ExternalXMLField { get; set; }
		bool ExternalXMLWriteEmpty { get; set; }
		bool IsDocHeader { get; set; }
		bool IsExternalXMLAttr { get; set; }
		string ToolTipText { get; set; }
		Form form { get; set; }

		string getValue();
		void setValue(string value);
		bool check(out string errorMessage);
		void loadFromXML(XmlNode docNode);
		void saveToXML(XmlNode docNode);
	}
}
