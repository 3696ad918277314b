/*
 * Holds the common attributes of a notification or receipt, filled by parse from the attributes of
 * one XML node. Most values are kept as strings. Three dates are parsed exactly as dd.MM.yyyy
 * under the invariant culture, and the report year is parsed as an int.
 */
using MelveLin.util;
using System;
using System.Globalization;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents
{
    public class GenericNotificationInfo
    {
        public string fileName;
        public string idFile;
        public string idDoc;
        public DateTime sendDate;
        public string knd;
        public string reportName;
        public string corrNumber;
        public string period;
        public string periodName;
        public int reportYear;
        public DateTime recvDate;
        public DateTime acceptDate;
        public string regNumber;
        public string programName;
        /// <summary>
        /// Parsing is strict. A date with a one-digit day or month, or a non-numeric ОтчетГод,
        /// makes ParseExact or int.Parse throw. Fields assigned before the failing line keep their
        /// new values, and the later fields keep their old ones.
        /// </summary>
        public void parse(XmlNode quittanceNode)
        {
            acceptDate = DateTime.ParseExact(XmlUtil.getAttrValue(quittanceNode, "ДатаПрин"), "dd.MM.yyyy", CultureInfo.InvariantCulture);
            corrNumber = XmlUtil.getAttrValue(quittanceNode, "НомКорр");
            fileName = XmlUtil.getAttrValue(quittanceNode, "ИмяОбрабФайла");
            idDoc = XmlUtil.getAttrValue(quittanceNode, "ИдДок");
            idFile = XmlUtil.getAttrValue(quittanceNode, "ИдФайл");
            knd = XmlUtil.getAttrValue(quittanceNode, "КНД");
            period = XmlUtil.getAttrValue(quittanceNode, "Период");
            periodName = XmlUtil.getAttrValue(quittanceNode, "ПериодНаим");
            programName = XmlUtil.getAttrValue(quittanceNode, "ПрограмКомпл");
            recvDate = DateTime.ParseExact(XmlUtil.getAttrValue(quittanceNode, "ДатаПост"), "dd.MM.yyyy", CultureInfo.InvariantCulture);
            regNumber = XmlUtil.getAttrValue(quittanceNode, "РегНом");
            reportName = XmlUtil.getAttrValue(quittanceNode, "НаимОтч");
            // ОтчетГод must be a plain integer; a year such as "2019" parses to 2019.
            reportYear = int.Parse(XmlUtil.getAttrValue(quittanceNode, "ОтчетГод"));
            sendDate = DateTime.ParseExact(XmlUtil.getAttrValue(quittanceNode, "ДатаПредст"), "dd.MM.yyyy", CultureInfo.InvariantCulture);
        }        
    }
}
