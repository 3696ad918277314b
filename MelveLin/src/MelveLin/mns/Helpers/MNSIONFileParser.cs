/*
 * Extends the common header reader for information-service requests. After the base parse it loads
 * the same bytes again and takes the first child of the request-details element. From that child
 * it derives a service code, the reply form, a date range and, when present, a year.
 */
using System.Xml;
using com.rennefen.mns.xmlchecker;
using MelveLin.util;

namespace MelveLin.mns.Helpers
{
    /// <summary>
    /// Заголовок запроса ИОН прежних версий (1.xx, 4.xx): код услуги - по виду сведений запроса
    /// (СвЗапр: СпрРасБюд=1, ВыпОперРас=2, ПеречНалДекл=3, АктСвер=4).
    /// </summary>
    public class MNSIONFileParser : MNSXmlFileHeaderInfo
    {
        public string ServiceCode { get; set; }
        public string ReplyType { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }

        public MNSIONFileParser(string xDescFolder) : base(xDescFolder)
        {
        }

        public override MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            MNSXMLHeaderReader r = base.parse(filename, content);
            XmlNode zapr = XmlUtil.loadFromBytes(content).SelectSingleNode("/Файл/Документ/СвЗапр");
            XmlNode inner = zapr == null ? null : XmlUtil.getFirstSubnode(zapr);
            ServiceCode = "";
            if (inner != null)
                ServiceCode = System.Array.IndexOf(new string[] { "СпрРасБюд", "ВыпОперРас", "ПеречНалДекл", "АктСвер" }, inner.LocalName) + 1 + "";
            if (ServiceCode == "0") ServiceCode = "";
            ReplyType = XmlUtil.getAttrValue(inner, "ФормОтв", "");
            DateFrom = XmlUtil.getAttrValue(inner, "ДатаНач", "");
            // If ДатаНач is missing or empty, the НаДату value is used as the start date.
            if (DateFrom == "") DateFrom = XmlUtil.getAttrValue(inner, "НаДату", "");
            DateTo = XmlUtil.getAttrValue(inner, "ДатаКон", "");
            string year = XmlUtil.getAttrValue(inner, "Год", "");
            // PeriodYear from the base parse is replaced only when a non-empty Год attribute is
            // present.
            if (year != "") PeriodYear = year;
            return r;
        }
    }
}
