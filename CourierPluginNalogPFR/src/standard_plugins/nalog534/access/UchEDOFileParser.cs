/*
 * Reads a document exchange participant file. After the base header parse, it loads the same bytes
 * again as XML. Under /Файл/Документ it takes the first attribute whose name starts with ИдУчаст,
 * ИдОпер and ОГРН into the three properties. The ОГРН lookup first searches inside the element
 * that carries an ИдОпер… attribute, then the whole Документ. Any missing node or attribute gives
 * an empty string.
 */
using com.rennefen.mns.xmlchecker;
using MelveLin.mns;
using MelveLin.util;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.access
{
    /// <summary>
    /// Информация об участнике электронного документооборота (DP_INFSOOB): идентификаторы участника
    /// и оператора ЭДО, ОГРН оператора - по атрибутам ИдУчастЭДО / ИдОперЭДО / ОГРН… в документе.
    /// </summary>
    public class UchEDOFileParser : MNSXmlFileHeaderInfo
    {
        public string AbonentEDO { get; set; }
        public string OperatorEDO { get; set; }
        public string OperatorOGRN { get; set; }

        public UchEDOFileParser(string xDescFolder) : base(xDescFolder)
        {
        }

        public override MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            MNSXMLHeaderReader r = base.parse(filename, content);
            // The content is parsed a second time just for these lookups; the base result r is
            // returned unchanged.
            XmlNode doc = XmlUtil.loadFromBytes(content).SelectSingleNode("/Файл/Документ");
            AbonentEDO = find(doc, "ИдУчаст");
            OperatorEDO = find(doc, "ИдОпер");
            XmlNode oper = doc == null ? null : doc.SelectSingleNode(".//*[@*[starts-with(local-name(), 'ИдОпер')]]");
            // Without an element carrying an ИдОпер… attribute, the search falls back to the whole
            // Документ.
            OperatorOGRN = find(oper ?? doc, "ОГРН");
            return r;
        }

        private static string find(XmlNode node, string prefix)
        {
            if (node == null) return "";
            // The XPath uses descendant-or-self, so an attribute on node itself also counts; the
            // first match in document order wins.
            XmlNode a = node.SelectSingleNode("descendant-or-self::*/@*[starts-with(local-name(), '" + prefix + "')]");
            return a == null ? "" : a.Value;
        }
    }
}
