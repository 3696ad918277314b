/*
 * Header reader for bank guarantee notices. After the common parse it searches the document
 * element for the first attribute whose name starts with each given prefix. It stores those values
 * as the notice, guarantee and contract numbers.
 */
using System.Xml;
using com.rennefen.mns.xmlchecker;
using MelveLin.util;

namespace MelveLin.mns
{
    /// <summary>
    /// Заголовок уведомления о выдаче банковской гарантии: номера уведомления, гарантии и договора
    /// (первые атрибуты НомУвед…, НомГар…, НомДог… в документе).
    /// </summary>
    public class MNSBankGarantParser : MNSXmlFileHeaderInfo
    {
        public string UvedNumber { get; set; }
        public string GarantNumber { get; set; }
        public string GarantDogNumber { get; set; }

        public MNSBankGarantParser(string xDescFolder) : base(xDescFolder)
        {
        }

        public override MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            MNSXMLHeaderReader r = base.parse(filename, content);
            XmlNode doc = XmlUtil.loadFromBytes(content).SelectSingleNode("/Файл/Документ");
            UvedNumber = find(doc, "НомУвед");
            GarantNumber = find(doc, "НомГар");
            GarantDogNumber = find(doc, "НомДог");
            return r;
        }

        private static string find(XmlNode node, string prefix)
        {
            // A file without /Файл/Документ gives an empty string for all three numbers.
            if (node == null) return "";
            // The XPath walks the element and all its descendants in document order and takes the
            // first attribute whose local name starts with the prefix, whatever follows it. With
            // no match the result is an empty string.
            XmlNode a = node.SelectSingleNode("descendant-or-self::*/@*[starts-with(local-name(), '" + prefix + "')]");
            return a == null ? "" : a.Value;
        }
    }
}
