/*
 * Reads the list of sent documents for the layout that has ДокПредстНО/ДокТабл rows. Each row
 * becomes one entry with its КНД, number, date and the trimmed texts of its non-blank ИмяФайл
 * children. When Документ has no such rows, the attribute-scanning reader of the base class runs
 * instead, so messages without the table still fill InfoSoobDataList.
 */
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229
{
    /// <summary>
    /// Документы налогового органа, направляемые налогоплательщику (ON_DOCNPNO, 5.01 и позже):
    /// сведения о документах - в таблицах ДокПредстНО/ДокТабл с именами файлов ИмяФайл.
    /// </summary>
    public class FZ229DOCNPNO_501Document : FZ229InfSoobDoc
    {
        protected override void parseDocsInfo(XmlNode docNode)
        {
            // The path is relative and has no "//", so only ДокТабл rows under direct ДокПредстНО
            // children of Документ are found.
            XmlNodeList tables = docNode.SelectNodes("ДокПредстНО/ДокТабл");
            if (tables.Count == 0)
            {
                base.parseDocsInfo(docNode);
                return;
            }
            // The list is cleared only on this branch, because the base reader clears it on its
            // own.
            InfoSoobDataList.Clear();
            foreach (XmlNode t in tables)
            {
                InfSoobData d = new InfSoobData();
                d.DocKND = XmlUtil.getAttrValue(t, "КНД");
                d.DocNumber = XmlUtil.getAttrValue(t, "НомДок");
                // parseDate returns DateTime.MinValue for a missing or malformed date.
                d.DocDate = parseDate(XmlUtil.getAttrValue(t, "ДатаДок"));
                foreach (XmlNode f in t.SelectNodes("ИмяФайл"))
                    if (!string.IsNullOrWhiteSpace(f.InnerText)) d.Filenames.Add(f.InnerText.Trim());
                InfoSoobDataList.Add(d);
            }
        }
    }
}
