/*
 * After the base header parse, loads the XML again and takes the first element under Документ
 * whose local name starts with СвЗаяв or Заяв. That element's first attribute starting with Ном
 * becomes NumDocNP, and its first Дата… attribute that parses as dd.MM.yyyy becomes DocDateNP. An
 * empty string and DateTime.MinValue mean "not found", and both are reset on every parse.
 */
using System;
using System.Globalization;
using System.Xml;
using com.rennefen.mns.xmlchecker;
using MelveLin.util;

namespace MelveLin.mns
{
    /// <summary>
    /// Заголовок заявления о ввозе товаров и уплате косвенных налогов (ЕАЭС): кроме общих сведений -
    /// номер и дата заявления, присвоенные налогоплательщиком (атрибуты Ном…/Дата… узла заявления).
    /// </summary>
    public class MNSTCFileParser : MNSXmlFileHeaderInfo
    {
        public string NumDocNP { get; set; }
        public DateTime DocDateNP { get; set; }

        public MNSTCFileParser(string xDescFolder) : base(xDescFolder)
        {
        }

        public override MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            MNSXMLHeaderReader r = base.parse(filename, content);
            XmlNode doc = XmlUtil.loadFromBytes(content).SelectSingleNode("/Файл/Документ");
            // The search covers all depths, and the first match in document order wins.
            XmlNode zayav = doc == null ? null : doc.SelectSingleNode(".//*[starts-with(local-name(), 'СвЗаяв') or starts-with(local-name(), 'Заяв')]");
            NumDocNP = "";
            DocDateNP = DateTime.MinValue;
            if (zayav != null)
                foreach (XmlAttribute a in zayav.Attributes)
                {
                    // Each attribute sets a value only while that value is still unset, so later
                    // Ном… or Дата… attributes are ignored.
                    if (a.Name.StartsWith("Ном") && NumDocNP == "") NumDocNP = a.Value;
                    else if (a.Name.StartsWith("Дата") && DocDateNP == DateTime.MinValue)
                    {
                        DateTime d;
                        // A Дата… attribute that does not parse is skipped, so a later Дата…
                        // attribute can still set the date.
                        if (DateTime.TryParseExact(a.Value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) DocDateNP = d;
                    }
                }
            return r;
        }
    }
}
