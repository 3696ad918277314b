/*
 * Extends the common header parse with the fields of an information-service request. The base
 * parse runs first and fills the shared header properties. The same bytes are then loaded again as
 * an XML document, and the ЗапрИнфУсл node under /Файл/Документ supplies the service code, the
 * reply format, the dates and the signer. PeriodYear and SignerFIO from the base parse are
 * replaced only when the request provides them, and dates count only in dd.MM.yyyy form.
 */
using System;
using System.Globalization;
using System.Xml;
using com.rennefen.mns.xmlchecker;
using MelveLin.util;

namespace MelveLin.mns
{
    /// <summary>
    /// Заголовок запроса на информационное обслуживание (ИОН, 5.0x): код услуги (ЗапрИнфУсл/@КодЗапр),
    /// формат ответа, период или дата запроса, подписант.
    /// </summary>
    public class MNSION5FileParser : MNSXmlFileHeaderInfo
    {
        public string ServiceCode { get; set; }
        public string ReplyType { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public DateTime FileDate { get; set; }

        public MNSION5FileParser(string xDescFolder) : base(xDescFolder)
        {
        }

        public override MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            MNSXMLHeaderReader r = base.parse(filename, content);
            XmlDocument xml = XmlUtil.loadFromBytes(content);
            XmlNode doc = xml.SelectSingleNode("/Файл/Документ");
            // If ДатаДок is missing or not in dd.MM.yyyy form, FileDate takes the DocDate that the
            // base parse has just filled.
            FileDate = parseDate(XmlUtil.getAttrValue(doc, "ДатаДок")) ?? DocDate;
            XmlNode req = doc == null ? null : doc.SelectSingleNode("ЗапрИнфУсл");
            ServiceCode = XmlUtil.getAttrValue(req, "КодЗапр");
            ReplyType = XmlUtil.getAttrValue(req, "ФормОтв");
            // The period sits on the first child of ЗапрИнфУсл. DateFrom takes ДатаНач when it
            // parses, otherwise НаДату, so for a request "on a date" DateFrom holds that single
            // date and DateTo stays null.
            XmlNode inner = req == null ? null : XmlUtil.getFirstSubnode(req);
            if (inner != null)
            {
                DateFrom = parseDate(XmlUtil.getAttrValue(inner, "ДатаНач")) ?? parseDate(XmlUtil.getAttrValue(inner, "НаДату"));
                DateTo = parseDate(XmlUtil.getAttrValue(inner, "ДатаКон"));
                string year = XmlUtil.getAttrValue(inner, "Год");
                // Only a non-empty Год replaces the ОтчетГод value that the base parse stored in
                // PeriodYear.
                if (!String.IsNullOrEmpty(year)) PeriodYear = year;
            }
            XmlNode fio = doc == null ? null : doc.SelectSingleNode("Подписант/ФИО");
            if (fio != null)
                SignerFIO = (XmlUtil.getAttrValue(fio, "Фамилия") + " " + XmlUtil.getAttrValue(fio, "Имя") + " " + XmlUtil.getAttrValue(fio, "Отчество")).Trim();
            return r;
        }

        /// <summary>
        /// Наименование информационной услуги по коду
        /// </summary>
        public string GetServiceName(string code)
        {
            // An unknown code comes back unchanged: "5" gives "5".
            switch (code)
            {
                case "1": return "Справка о состоянии расчетов с бюджетом";
                case "2": return "Выписка операций по расчетам с бюджетом";
                case "3": return "Перечень бухгалтерской и налоговой отчетности";
                case "4": return "Акт сверки расчетов";
                default: return code;
            }
        }

        private static DateTime? parseDate(string s)
        {
            DateTime d;
            // The match is exact, with the invariant culture. A null value, or a value in any
            // other layout such as year-month-day with dashes, gives null.
            if (DateTime.TryParseExact(s, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return null;
        }
    }
}
