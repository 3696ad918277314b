using System;
using System.Globalization;
using System.Xml;

namespace MelveLin.pfr
{
    /// <summary>
    /// Описание пакета ПФР: описание сведений (описаниеСведений: пачки и приложения) или
    /// сопроводительное письмо (описаниеПисьма: приложения) - имена файлов документов пакета
    /// по их идентификаторам и дата-время отправки.
    /// </summary>
    public class PFRDescParser
    {
        public enum Doc_Types { ОписаниеСведений, СопроводПисьмо }

        private XmlDocument xml;

        public Doc_Types DocType { get; private set; }

        public PFRDescParser(XmlDocument xml, Doc_Types type)
        {
            if (xml == null || xml.DocumentElement == null)
                throw new ArgumentException("Пустое описание пакета");
            this.xml = xml;
            DocType = type;
        }

        /// <summary>
        /// Имя файла документа с идентификатором docGuid; defaultName, если документа в описании нет
        /// </summary>
        public string getName(string docGuid, string defaultName)
        {
            if (String.IsNullOrEmpty(docGuid)) return defaultName;
            foreach (XmlNode id in xml.DocumentElement.SelectNodes("//идентификаторДокумента"))
            {
                if (id.InnerText.Trim() != docGuid) continue;
                XmlNode name = id.ParentNode.SelectSingleNode("имяФайла");
                if (name != null && name.InnerText.Trim().Length > 0)
                    return name.InnerText.Trim();
            }
            return defaultName;
        }

        /// <summary>
        /// Дата-время отправки (датаВремяОтправки, вида 2024-03-01T09:05:00)
        /// </summary>
        public DateTime getSendDate()
        {
            XmlNode n = xml.DocumentElement.SelectSingleNode("датаВремяОтправки");
            if (n == null)
                throw new FormatException("В описании пакета нет даты отправки");
            return DateTime.Parse(n.InnerText.Trim(), CultureInfo.InvariantCulture);
        }
    }
}
