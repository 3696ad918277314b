/*
 * Shared base for the sverka XML documents: subclasses set knd, format version, sverka node name,
 * file id prefix and isPeriodNeeded in their constructors, then override fillSverkaNode and
 * parseSverkaNode to add their own content. On write, the root fill builds idFile, and the
 * document fill appends the party blocks in order and then the named sverka node before calling
 * fillSverkaNode. On read, parseDocNode restores the parties, locates the sverka node and calls
 * parseSverkaNode. addXmlHeaders copies the same values into header entries of a CourierDocument.
 */
using System;
using System.Collections.Generic;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;
using CourierPluginSverka.util;
using System.Xml;
using Courier.NET.DB;

namespace CourierPluginSverka.documents {
    public class SverkaXmlDocBase : Document534Base {
        /// <summary>
        /// Sender and Recipient must be set before writing, since both are dereferenced
        /// unconditionally in the document fill and in the file id.
        /// </summary>
        public AbonentInfo Sender;
        public AbonentInfo Recipient;
        /// <summary>
        /// Optional on write: a null Buyer or Vendor omits its XML block and its headers.
        /// </summary>
        public AbonentInfo Buyer;
        public AbonentInfo Vendor;
        /// <summary>
        /// Filled only on parse, from the Квартал attribute; on write the quarter is derived from
        /// periodEnd instead.
        /// </summary>
        public string quater;
        /// <summary>
        /// A null value omits НачалоПериода, while periodEnd is written whenever isPeriodNeeded is
        /// set.
        /// </summary>
        public DateTime? periodStart = null;
        public DateTime periodEnd = DateTime.Now;
        public List<String> OperationCodes = new List<string>();
        protected string sverkaNodeName;
        /// <summary>
        /// Assigned in fillDocumentNode or parseDocNode; the subclass sverka overrides read and
        /// write it, so they must not run before it is set.
        /// </summary>
        public XmlNode sverkaNode;
        public string Comment;

        protected String prefix = "SVERKA";
        /// <summary>
        /// Used when parsing dates and numbers and when formatting amounts, so decimals use a
        /// point: 1234.5m is written as 1234.50.
        /// </summary>
        protected System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        /// <summary>
        /// Subclasses without a reporting period turn this off to skip period and quarter in both
        /// the XML and the headers.
        /// </summary>
        protected bool isPeriodNeeded = true;
        protected override void fillDocumentNode(XmlElement docNode)
        {
            // Party blocks go in a fixed order: sender, optional buyer, optional vendor,
            // recipient, then the sverka node.
            XmlElement ps = XmlUtil.AppendNode(docNode, "СведОтпр");
            Sender.appendAbonentInfoXML(ps, "ЮЛ", "ФЛ", true, false);
            if (Buyer != null) {
                ps = XmlUtil.AppendNode(docNode, "СведПокуп");
                Buyer.appendAbonentInfoXML(ps, "ЮЛ", "ФЛ", true, false);
            }
            if (Vendor != null) {
                ps = XmlUtil.AppendNode(docNode, "СведПрод");
                Vendor.appendAbonentInfoXML(ps, "ЮЛ", "ФЛ", true, false);
            }

            ps = XmlUtil.AppendNode(docNode, "СведПолуч");
            Recipient.appendAbonentInfoXML(ps, "ЮЛ", "ФЛ", true, false);

            // sverkaNode is assigned before fillSverkaNode runs, because the overrides append to
            // it.
            sverkaNode = XmlUtil.AppendNode(docNode, sverkaNodeName);
            XmlUtil.setAttrValue(docNode, "ДатаДок", DocDate.ToString("dd.MM.yyyy"));
            fillSverkaNode();
        }
        public XmlNode getSverkaNode()
        {
            return sverkaNode;
        }
        protected virtual void fillSverkaNode() {
            if (isPeriodNeeded)
            {
                if (periodStart != null) XmlUtil.setAttrValue(sverkaNode, "НачалоПериода", ((DateTime)periodStart).Date.ToString("dd.MM.yyyy"));
                XmlUtil.setAttrValue(sverkaNode, "КонецПериода", periodEnd.Date.ToString("dd.MM.yyyy"));
                XmlUtil.setAttrValue(sverkaNode, "Квартал", VypiskaComparer.getQuater(periodEnd.Date));
            }

            // A null or empty list writes no КодыОпераций element.
            if (OperationCodes != null && OperationCodes.Count > 0) {
                XmlElement opcNode = XmlUtil.AppendNode(sverkaNode, "КодыОпераций");
                // Sorts the caller's list in place, so codes appear in order in the XML and the
                // field stays sorted afterwards.
                OperationCodes.Sort();
                foreach (string code in OperationCodes) {
                    XmlUtil.AppendNode(opcNode, "Код", code);
                }
            }
            if (!String.IsNullOrEmpty(Comment)) XmlUtil.AppendNode(sverkaNode, "Примечание", Comment);
        }
        protected override void fillRootNode() {
            // Joins prefix, sender INN and KPP, recipient INN and KPP, today as yyyyMMdd and a
            // dash-free GUID with underscores, so each call yields a new id.
            idFile = prefix + "_" + Sender.inn + Sender.kpp + "_" + Recipient.inn + Recipient.kpp + "_" + System.DateTime.Now.ToString("yyyyMMdd") + "_" + TextUtils.getGUIDNoDashes();
            base.fillRootNode();
        }
        protected override void parseDocNode(XmlNode docNode)
        {
            Sender = new AbonentInfo();
            // Takes the first child of each party block as the party element; the null checks
            // below show that a missing tag yields null, so a missing СведОтпр or СведПолуч throws
            // here.
            Sender.parse(XmlUtil.getFirstSubnodeByTag(docNode, "СведОтпр").ChildNodes[0]);
            Recipient = new AbonentInfo();
            Recipient.parse(XmlUtil.getFirstSubnodeByTag(docNode, "СведПолуч").ChildNodes[0]);
            Buyer = new AbonentInfo();
            XmlNode node = XmlUtil.getFirstSubnodeByTag(docNode, "СведПокуп");
            if (node != null) Buyer.parse(node.ChildNodes[0]);
            Vendor = new AbonentInfo();
            node = XmlUtil.getFirstSubnodeByTag(docNode, "СведПрод");
            if (node != null) Vendor.parse(node.ChildNodes[0]);
            // Searches the whole document and takes the first element with this subclass's node
            // name.
            sverkaNode = xml.GetElementsByTagName(sverkaNodeName)[0];
            parseSverkaNode();
        }
        protected virtual void parseSverkaNode() {
            if (isPeriodNeeded)
            {
                string start = XmlUtil.getAttrValue(sverkaNode, "НачалоПериода");
                periodStart = (!String.IsNullOrEmpty(start)) ? (DateTime?)DateTime.ParseExact(start, "dd.MM.yyyy", provider) : null;
                // With isPeriodNeeded set, КонецПериода is required and must match dd.MM.yyyy
                // exactly, while НачалоПериода may be absent or empty.
                periodEnd = DateTime.ParseExact(XmlUtil.getAttrValue(sverkaNode, "КонецПериода"), 
                    "dd.MM.yyyy",  provider);
                quater = XmlUtil.getAttrValue(sverkaNode, "Квартал");
            }
            // Codes are reset on each parse and sorted the same way the fill sorts them.
            OperationCodes = new List<string>();
            XmlNode opcNode = XmlUtil.getFirstSubnodeByTag(sverkaNode, "КодыОпераций");
            if (opcNode != null)
            {
                List<XmlNode> codes = XmlUtil.getSubnodesByTag(opcNode, "Код");
                foreach (XmlNode codeNode in codes) OperationCodes.Add(codeNode.InnerText);
                OperationCodes.Sort();
            }
            XmlNode commNode = XmlUtil.getFirstSubnodeByTag(sverkaNode, "Примечание");
            // A missing Примечание leaves Comment as an empty string rather than null.
            Comment = commNode == null ? "" : commNode.InnerText;
        }
        /// <summary>
        /// Writes header entries that mirror the XML content; subclasses call this first and then
        /// add their own.
        /// </summary>
        public virtual void addXmlHeaders(CourierDocument doc, XmlNode docnode)
        {
            if (Vendor != null) {
                doc.addXmlDocHeader(docnode, "ИННПрод", Vendor.inn);
                doc.addXmlDocHeader(docnode, "НаимПрод", Vendor.name);
                if (!String.IsNullOrEmpty(Vendor.kpp)) doc.addXmlDocHeader(docnode, "КПППрод", Vendor.kpp);
            }
            if (Buyer != null) {
                doc.addXmlDocHeader(docnode, "ИННПокуп", Buyer.inn);
                doc.addXmlDocHeader(docnode, "НаимПокуп", Buyer.name);
                if (!String.IsNullOrEmpty(Buyer.kpp)) doc.addXmlDocHeader(docnode, "КПППокуп", Buyer.kpp);
            }
            if (isPeriodNeeded)
            {
                if (periodStart != null) doc.addXmlDocHeader(docnode, "Начало", ((DateTime)periodStart).Date.ToString("dd.MM.yyyy"));
                doc.addXmlDocHeader(docnode, "Конец", periodEnd.Date.ToString("dd.MM.yyyy"));
                // The quarter header is derived from periodEnd, as in fillSverkaNode, not taken
                // from quater.
                doc.addXmlDocHeader(docnode, "Квартал", VypiskaComparer.getQuater(periodEnd.Date));
            }
            if (OperationCodes != null && OperationCodes.Count > 0) {
                // Codes are joined into a single comma-separated header value.
                doc.addXmlDocHeader(docnode, "КодыОпераций", TextUtils.getCommaSeparatedList(OperationCodes));
            }
            if (!String.IsNullOrEmpty(Comment)) doc.addXmlDocHeader(docnode, "Примечание", Comment, false);
        }
    }
}
