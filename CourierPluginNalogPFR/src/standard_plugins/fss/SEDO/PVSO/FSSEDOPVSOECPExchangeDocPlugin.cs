/*
 * Handles incoming FSS message code 1010. addExtraHeaders copies the tof code, notice date,
 * registry row number and proactive process number into document headers when they are present. It
 * then strips every file and attachment element from the header XML before saving it, and logs the
 * values. getOrigDocUUID prefers the notice's messageUuid101 attribute and falls back to the base
 * lookup.
 */
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.PVSO
{
    public class FSSEDOPVSOECPExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "1010";
        }

        protected override void addExtraHeaders(XmlDocument xmlBody)
        {
            base.addExtraHeaders(xmlBody);
            XmlNode docHeadersNode = document.getDocumentXmlNode();


            String tofCode = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='tof']/*[local-name()='code']");

            if (!string.IsNullOrEmpty(tofCode))
                document.addXmlDocHeader(docHeadersNode, "tofCode", tofCode);

            string date = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='noticeDate']");
            if (!string.IsNullOrEmpty(date))
            {
                // формат на входе: 2019-01-11T10:25:19.5357121+03:00
                // формат на выходе: 11.01.2019

                try
                {
                    // Only the first ten characters are parsed. If the text is shorter or is not a
                    // date, the exception is swallowed and the raw value is stored unchanged.
                    date = DateTime.ParseExact(date.Substring(0, 10), @"yyyy-MM-dd", CultureInfo.InvariantCulture).ToString(@"dd.MM.yyyy");
                }
                catch
                {
                }

                document.addXmlDocHeader(docHeadersNode, "date", date);
            }

            string batchNumber = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='registryNum']");
            // When registryNum is empty, the rowNumber inside benefitInfo is used instead; either
            // value goes to the same header.
            if (string.IsNullOrEmpty(batchNumber))
            {
                batchNumber = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='benefitInfo']/*[local-name()='rowNumber']");
            }

            if (!string.IsNullOrEmpty(batchNumber))
                document.addXmlDocHeader(docHeadersNode, "НомерСтрокиРеестра", batchNumber);

            string proactiveNumber = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='proactiveProcessNum']");
            if (!string.IsNullOrEmpty(proactiveNumber))
                document.addXmlDocHeader(docHeadersNode, "НомерПроц", proactiveNumber);

            // The nodes are collected first because GetElementsByTagName returns a live list,
            // which would shift if nodes were removed while enumerating it.
            List<XmlNode> xmlLists = new List<XmlNode>();
            foreach (XmlNode f in docHeadersNode.OwnerDocument.GetElementsByTagName("file", "*"))
                xmlLists.Add(f);
            foreach (XmlNode a in docHeadersNode.OwnerDocument.GetElementsByTagName("attachment", "*"))
                xmlLists.Add(a);
            foreach (XmlNode n in xmlLists)
                n.ParentNode.RemoveChild(n);
            document.updateDocContentXML(docHeadersNode.OwnerDocument);
            RennefenLogger.info("tofCode: " + tofCode + ", date: " + date + ", batchNum: " + batchNumber +
                              ", proactiveNum: " + proactiveNumber);
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            // An empty or missing attribute value defers to the base class's way of finding the
            // original message.
            string residenceMessageUuid = XmlUtil.getXpathNodeTextValue(xmlBody, "//*[local-name()='notice']/@*[local-name()='messageUuid101']");
            if (!string.IsNullOrEmpty(residenceMessageUuid))
                return residenceMessageUuid;

            return base.getOrigDocUUID(xmlBody);
        }
    }
}
