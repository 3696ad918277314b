/*
 * Receipt notice that replaces the base sverka-node fill and parse entirely, so it writes only a
 * ДатаВремя attribute and one ИмяФайла child per received file name, with no period, operation
 * codes or comment. Its file id also carries OrigDocPrefix, and its headers add the receive time
 * to the base ones.
 */
using System;
using System.Collections.Generic;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;
using Courier.NET.DB;
using System.Xml;
using CourierPluginSverka.plugins;

namespace CourierPluginSverka.documents {
    public class SverkaIzvXmlDocument : SverkaXmlDocBase {
        public String OrigDocPrefix;
        /// <summary>
        /// Defaults to construction time and is overwritten on parse.
        /// </summary>
        public DateTime receiveDate = DateTime.Now;
        public List<string> ReceivedFileNames = new List<string>();

        public SverkaIzvXmlDocument()
            : base() {
            knd = "9000003";
            formatVersion = "1.00";
            sverkaNodeName = "ИзвещениеОПолучении";
            prefix = "IZ";
            isPeriodNeeded = false;
        }
        protected override void fillRootNode()
        {
            // Composes idFile from prefix, OrigDocPrefix, sender and recipient INN+KPP, today as
            // yyyyMMdd and a dash-free GUID, then defers to the base root fill.
            idFile = prefix + "_" + OrigDocPrefix + "_" + Sender.inn + Sender.kpp + "_" + Recipient.inn +
                Recipient.kpp + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + TextUtils.getGUIDNoDashes();
            base.fillRootNode();
        }
        #region implementation
        protected override void fillSverkaNode() {
            XmlUtil.setAttrValue(sverkaNode, "ДатаВремя", receiveDate.ToString("dd.MM.yyyy HH:mm:ss"));
            foreach(string item in ReceivedFileNames){
                XmlUtil.AppendNode(sverkaNode, "ИмяФайла", item);
            }
        }
        protected override void parseSverkaNode()
        {
            // The text must match dd.MM.yyyy HH:mm:ss exactly, or ParseExact throws.
            receiveDate = DateTime.ParseExact(XmlUtil.getAttrValue(sverkaNode, "ДатаВремя"), 
                "dd.MM.yyyy HH:mm:ss", provider);
            ReceivedFileNames = new List<string>();
            // Collects the text of every child node, not only ИмяФайла ones.
            foreach(XmlNode node in sverkaNode.ChildNodes){
                ReceivedFileNames.Add(node.InnerText);
            }
        }
        public override void addXmlHeaders(CourierDocument doc, XmlNode docnode)
        {
            base.addXmlHeaders(doc, docnode);
            doc.addXmlDocHeader(docnode, "ДатаВремя", receiveDate.ToString("dd.MM.yyyy HH:mm:ss"), false);
        }
        #endregion
    }
}
