/*
 * Builds and reads back the letter part of a 534-format tax authority letter. fillDocumentNode
 * writes a ПисьмоНО element with the letter number, the optional letter date, the optional request
 * number and request date, and a ТекстПисьма child, then calls the appendSignerInfo hook, which is
 * empty here. parseDocNode reverses this by searching the whole document node, so a missing
 * attribute becomes "" and a missing or malformed date becomes null.
 */
using System;
using System.Globalization;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;

namespace MelveLin.mns.Format534
{
    /// <summary>
    /// Письмо налогового органа налогоплательщику (534-й формат): номер и дата письма, номер и
    /// дата обращения, на которое дан ответ, текст письма.
    /// Собирается проектом CourierPluginNalogPFR (наследует Document534Base).
    /// </summary>
    public class PismoNO534Doc : Document534Base
    {
        public string LocalTaxCode;
        public string LocalTaxAgencyName;

        public string LetterText;
        public string LetterNumber;
        public DateTime? LetterDate;
        public string LetterNumOriginal;
        public DateTime? LetterDateOriginal;

        public PismoNO534Doc()
        {
            knd = "1166102";
            formatVersion = "5.02";
        }

        protected override void fillDocumentNode(XmlElement docNode)
        {
            XmlDocument doc = docNode.OwnerDocument;
            XmlElement letterNode = doc.CreateElement("ПисьмоНО");
            XmlUtil.setAttrValue(letterNode, "НомПисьма", LetterNumber);
            // Dates are written as dd.MM.yyyy, the same pattern parseDate accepts, so a written
            // date reads back unchanged.
            if (LetterDate != null)
                XmlUtil.setAttrValue(letterNode, "ДатаПисьма", LetterDate.Value.ToString("dd.MM.yyyy"));
            if (!String.IsNullOrEmpty(LetterNumOriginal))
                XmlUtil.setAttrValue(letterNode, "НомОбращ", LetterNumOriginal);
            if (LetterDateOriginal != null)
                XmlUtil.setAttrValue(letterNode, "ДатаОбращ", LetterDateOriginal.Value.ToString("dd.MM.yyyy"));
            XmlElement textNode = doc.CreateElement("ТекстПисьма");
            // A null text still produces an empty ТекстПисьма element, so the element is present
            // in every written letter.
            textNode.InnerText = LetterText ?? "";
            letterNode.AppendChild(textNode);
            docNode.AppendChild(letterNode);
            // The hook runs after the letter node is appended, so any signer nodes a subclass adds
            // come after ПисьмоНО.
            appendSignerInfo(docNode);
        }

        /// <summary>
        /// Добавление в узел реквизитов создавшего письмо (в версиях формата, где они есть)
        /// </summary>
        protected virtual void appendSignerInfo(XmlElement docNode)
        {
        }

        /// <summary>
        /// Реквизиты ищутся в любом узле документа, текст - в первом узле, имя которого начинается
        /// с "Текст".
        /// </summary>
        protected override void parseDocNode(XmlNode docNode)
        {
            LetterNumber = findAttr(docNode, "НомПисьма");
            LetterDate = parseDate(findAttr(docNode, "ДатаПисьма"));
            LetterNumOriginal = findAttr(docNode, "НомОбращ");
            LetterDateOriginal = parseDate(findAttr(docNode, "ДатаОбращ"));
            XmlNode textNode = docNode.SelectSingleNode(".//*[starts-with(local-name(), 'Текст')]");
            LetterText = textNode == null ? "" : textNode.InnerText;
        }

        private static string findAttr(XmlNode node, string name)
        {
            // Takes the first attribute with this name in document order at or below the node, so
            // a nested element can supply it.
            XmlNode attr = node.SelectSingleNode("descendant-or-self::*/@" + name);
            return attr == null ? "" : attr.Value;
        }

        private static DateTime? parseDate(string s)
        {
            DateTime d;
            // Exact parsing rejects a one-digit day or month and an empty string, returning null
            // rather than throwing.
            if (DateTime.TryParseExact(s, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return null;
        }
    }
}
