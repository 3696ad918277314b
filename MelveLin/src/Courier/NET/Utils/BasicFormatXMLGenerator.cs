using System.Xml;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Генератор XML-файла документа для передачи (транспортного файла формата); наследники
    /// строят документ своего формата.
    /// </summary>
    public class BasicFormatXMLGenerator
    {
        public BasicFormatXMLGenerator()
        {
        }

        public virtual XmlDocument generateXMLForTransport()
        {
            return new XmlDocument();
        }
    }
}
