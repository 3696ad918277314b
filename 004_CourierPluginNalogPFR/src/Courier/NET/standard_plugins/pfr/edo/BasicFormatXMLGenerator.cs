using System.Xml;

namespace Courier.NET.standard_plugins.pfr.edo
{
	/// <summary>
	/// Построитель транспортного XML документа ЭДО. Наследник формирует содержимое.
	/// </summary>
	public class BasicFormatXMLGenerator
	{
		public virtual XmlDocument generateXMLForTransport()
		{
			return new XmlDocument();
		}
	}
}
