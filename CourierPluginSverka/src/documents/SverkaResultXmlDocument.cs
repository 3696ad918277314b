/*
 * Writes and reads the reconciliation result node. fillSverkaNode sets both books' names and dates
 * as attributes and adds one Ошибка child per error. parseSverkaNode reads them back into the
 * fields, and addXmlHeaders turns the error list into a verdict and a text header. Each override
 * calls the base first, so period, operation codes and note are handled before these fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelveLin.util;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using CourierPluginSverka.util;
using CourierPluginSverka.plugins;

namespace CourierPluginSverka.documents {
    /// <summary>
    /// Reconciliation result; an empty error list means no discrepancies.
    /// </summary>
    public class SverkaResultXmlDocument : SverkaXmlDocBase {
        public string BookFileNameBuyer;
        public string BookFileNameVendor;
        /// <summary>
        /// Unless set, filling writes today's date as each book's date.
        /// </summary>
        public DateTime BookFileDateBuyer = DateTime.Now;
        public DateTime BookFileDateVendor = DateTime.Now;
        public List<string> errors = new List<string>();

        public SverkaResultXmlDocument()
            : base() {
            // The prefix opens the file id the base builds: SVERKA_RESULT, then the parties' INN
            // and KPP.
            knd = "9000006";
            formatVersion = "1.00";
            sverkaNodeName = "РезультатСверки";
            prefix = "SVERKA_RESULT";
        }
        #region implementation
        protected override void fillSverkaNode() {
            // Base output comes first, so Ошибка elements follow any КодыОпераций and Примечание
            // children.
            base.fillSverkaNode();
            XmlElement sverkaElement = (XmlElement)sverkaNode;
            // A null name is written as an empty attribute, so the attribute is always present.
            sverkaElement.SetAttribute("ИмяКнигиПокупателя", BookFileNameBuyer ?? string.Empty);
            sverkaElement.SetAttribute("ДатаКнигиПокупателя", BookFileDateBuyer.ToString("dd.MM.yyyy", provider));
            sverkaElement.SetAttribute("ИмяКнигиПродавца", BookFileNameVendor ?? string.Empty);
            sverkaElement.SetAttribute("ДатаКнигиПродавца", BookFileDateVendor.ToString("dd.MM.yyyy", provider));
            foreach (string error in errors) {
                XmlUtil.AppendNode(sverkaNode, "Ошибка", error);
            }
        }
        protected override void parseSverkaNode() {
            base.parseSverkaNode();

            BookFileNameBuyer = XmlUtil.getAttrValue(sverkaNode, "ИмяКнигиПокупателя");
            // A missing or bad book date keeps the default, the current time.
            try {
                BookFileDateBuyer = DateTime.ParseExact(XmlUtil.getAttrValue(sverkaNode, "ДатаКнигиПокупателя"),
                    "dd.MM.yyyy", provider);
            }
            catch { }
            BookFileNameVendor = XmlUtil.getAttrValue(sverkaNode, "ИмяКнигиПродавца");
            try {
                BookFileDateVendor = DateTime.ParseExact(XmlUtil.getAttrValue(sverkaNode, "ДатаКнигиПродавца"),
                    "dd.MM.yyyy", provider);
            }
            catch { }
            // A fresh list means reparsing replaces earlier errors rather than adding to them.
            errors = new List<string>();
            List<XmlNode> errs = XmlUtil.getSubnodesByTag(sverkaNode, "Ошибка");
            foreach(XmlNode node in errs){
                errors.Add(node.InnerText);
            }
        }
        public override void addXmlHeaders(CourierDocument doc, XmlNode docnode)
        {
            base.addXmlHeaders(doc, docnode);
            StringBuilder sb = new StringBuilder();
            // Each error ends with a line break, so errors "a" and "b" give "a", newline, "b",
            // newline, and no errors give an empty string.
            foreach (string error in errors) sb.AppendLine(error);
            // Any single error line marks the result as having discrepancies.
            doc.addXmlDocHeader(docnode, "результат", errors.Count == 0 ? "Нет расхождений" : "Есть расхождения", false);
            doc.addXmlDocHeader(docnode, "Ошибки", sb.ToString(), false);
        }
        #endregion
    }
}
