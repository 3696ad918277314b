/*
 * Reads bank guarantee details from XML into public fields. The bytes overload loads an
 * XmlDocument and passes it to the XML overload, which first requires /Файл/Документ. The taxpayer
 * comes from the first element under Документ that has an ИННЮЛ or ИННФЛ attribute. The guarantee
 * number, sum, issue date and currency each come from the first attribute at or below Документ
 * whose name starts with a given prefix. Every field is reassigned on each parse, so an instance
 * can be reused for another file.
 */
using System;
using System.Globalization;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229
{
    /// <summary>
    /// Сведения о банковской гарантии (ON_SVBANKGAR, КНД 1114319): налогоплательщик (принципал),
    /// номер, сумма, дата выдачи и валюта гарантии.
    /// </summary>
    public class BankGarantDocument
    {
        public string idFile;
        public AbonentInfo senderInfo = new AbonentInfo();
        public string BankGarantNum = "";
        public decimal BankGarantSum;
        public DateTime BankGarantIssueDate;
        public string BankGarantCurrency = "";

        public void parse(byte[] content)
        {
            parse(XmlUtil.loadFromBytes(content));
        }

        /// <summary>
        /// Налогоплательщик - первый узел с ИННЮЛ/ИННФЛ; реквизиты гарантии - первые атрибуты с
        /// именами НомГар…/СумГар…/ДатаВыд…/Вал… в любом узле документа.
        /// </summary>
        public void parse(XmlDocument xml)
        {
            XmlNode docNode = xml.SelectSingleNode("/Файл/Документ");
            if (docNode == null)
                throw new Exception("Файл не является сведениями о банковской гарантии (нет узлов Файл/Документ)");
            idFile = XmlUtil.getAttrValue(xml.DocumentElement, "ИдФайл");

            // The first matching element in document order wins. If none is found, senderInfo
            // stays a fresh empty AbonentInfo.
            XmlNode np = docNode.SelectSingleNode(".//*[@ИННЮЛ or @ИННФЛ]");
            senderInfo = new AbonentInfo();
            if (np != null)
            {
                senderInfo.inn = XmlUtil.getAttrValue(np, "ИННЮЛ");
                // ИННЮЛ is preferred. ИННФЛ is used only when ИННЮЛ is absent or empty.
                if (String.IsNullOrEmpty(senderInfo.inn)) senderInfo.inn = XmlUtil.getAttrValue(np, "ИННФЛ");
                senderInfo.kpp = XmlUtil.getAttrValue(np, "КПП");
                senderInfo.name = XmlUtil.getAttrValue(np, "НаимОрг");
            }

            BankGarantNum = findAttr(docNode, "НомГар");
            // Commas become dots, so "1500,50" parses as 1500.50 under the invariant culture. A
            // missing or unparseable value leaves BankGarantSum at 0.
            decimal.TryParse(findAttr(docNode, "СумГар").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out BankGarantSum);
            // Only the dd.MM.yyyy form is accepted. Anything else, including an empty string,
            // leaves DateTime.MinValue.
            DateTime.TryParseExact(findAttr(docNode, "ДатаВыд"), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out BankGarantIssueDate);
            BankGarantCurrency = findAttr(docNode, "Вал");
        }

        private static string findAttr(XmlNode node, string prefix)
        {
            // The axis covers the node itself and all its descendants, and the first match in
            // document order is taken. Because it is a starts-with test, longer attribute names
            // that share the prefix also match. A miss returns "", so callers never get null.
            XmlNode a = node.SelectSingleNode("descendant-or-self::*/@*[starts-with(local-name(), '" + prefix + "')]");
            return a == null ? "" : a.Value;
        }
    }
}
