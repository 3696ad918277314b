/*
 * Processes incoming exchange messages with code "10" by copying values from the message body into
 * headers of the stored document XML. It also normalizes the date, strips every file and
 * attachment element, and saves the updated XML as the document content.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.PVSO
{
    public class FSSEDOPVSOExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "10";
        }

        protected override void addExtraHeaders(XmlDocument xmlBody)
        {
            base.addExtraHeaders(xmlBody);
            string tofCode = getValue(xmlBody, "tofCode", "");
            XmlNode docNode = document.getDocumentXmlNode();
            document.addXmlDocHeader(docNode, "tofCode", tofCode, true);


            // Обработаем дату и удаляем все прикрепленные файлы
            string date = getValue(xmlBody, "date", "");
            try {
                // Converts the leading yyyy-MM-dd part to dd.MM.yyyy and drops any time part; if
                // the value is shorter than ten characters or does not match, the exception is
                // swallowed and the raw text is stored.
                date = DateTime.ParseExact(date.Substring(0, 10), "yyyy-MM-dd", nfi).ToString("dd.MM.yyyy");
            }
            catch{}

            // Nodes are collected before removal because GetElementsByTagName returns a live list,
            // and removing while iterating would skip entries.
            List<XmlNode> attachments = new List<XmlNode>();
            foreach (XmlNode file in docNode.OwnerDocument.GetElementsByTagName("file", "*"))
            {
                attachments.Add(file);
            }
            foreach (XmlNode att in docNode.OwnerDocument.GetElementsByTagName("attachment", "*"))
            {
                attachments.Add(att);
            }
            foreach (XmlNode tmp in attachments)
            {
                tmp.ParentNode.RemoveChild(tmp);
            }
            document.addXmlDocHeader(docNode, "date", date, true);
            string batchNum = getValue(xmlBody, "batchNum", "");
            document.addXmlDocHeader(docNode, "НомерСтрокиРеестра", batchNum, true);
            // Matches socialAssistNum by local name, ignoring its namespace.
            document.addXmlDocHeader(docNode, "НомерПроц", XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='socialAssistNum']"), true);
            RennefenLogger.info("tofCode: " + tofCode + ", date: " + date + ", batchNum: " + batchNum);
            document.updateDocContentXML(docNode.OwnerDocument);
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            return getValue(xmlBody, "uuid", "");
        }
    }
}
