/*
 * Holds three document plugins for the notice-request exchange. The incoming request plugin (code
 * "32") copies fields from the message body into headers of the stored `document`, and marks it
 * "UNREAD PENDING" once base processing succeeds. The response plugin only sets its code. The
 * result plugin (code "34") first writes status, error and warning headers onto its own document.
 * If an `originalDocument` is available, it then records a history entry, updates that document's
 * state according to the reported status, and saves it.
 */
using System;
using System.Linq;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.NoticeRequest
{
    [CourierDocPlugin]
    public class FSSEDONoticeRequestExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        /// <summary>
        /// base.init() runs first, so the code assigned afterwards is the one that stays.
        /// </summary>
        protected override void init()
        {
            base.init();
            code = "32";
        }

        public override bool processIncoming(byte[] content)
        {
            bool result = base.processIncoming(content);
            // The state changes only when base processing returned true, so a failed message keeps
            // whatever state the base left.
            if (result)
                document.updateDocExtState("UNREAD PENDING");
            return result;
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            // The XML body is ignored. When the document has no GUID, a new dash-less GUID is
            // generated, and a different one on each call.
            return string.IsNullOrEmpty(document.GUID) ? TextUtils.getGUIDNoDashes() : document.GUID;
        }

        /// <summary>
        /// Base headers are added first. All lookups below match on local-name(), so namespace
        /// prefixes in the body do not matter.
        /// </summary>
        protected override void addExtraHeaders(XmlDocument xmlBody)
        {
            base.addExtraHeaders(xmlBody);
            XmlNode docNode = document.getDocumentXmlNode();
            XmlElement root = xmlBody.DocumentElement;
            // These section nodes are null when the body lacks the section; they are passed to
            // Value as they are.
            XmlNode insured = xmlBody.SelectSingleNode("//*[local-name()='insuredInfo']");
            XmlNode insurer = xmlBody.SelectSingleNode("//*[local-name()='insurerInfo']");
            XmlNode benefit = xmlBody.SelectSingleNode("//*[local-name()='benefitInfo']");

            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерЗапроса", FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='noticeNumber']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДатаЗапроса", FSSEDOVnimUtil.ConvertDateFromYMD(FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='noticeDate']")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДатаСообщения", FSSEDOVnimUtil.ConvertDateFromYMD(FSSEDOVnimUtil.Attr(root, "messageDateTime")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "tofCode", FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='tof']/*[local-name()='code']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерРеестра", FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='registryNum']"));
            // Prefers proactiveProcessNum under benefitInfo and falls back to processNum when the
            // first is empty.
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерПроц", FSSEDOVnimUtil.FirstNonEmpty(FSSEDOVnimUtil.Value(benefit, "*[local-name()='proactiveProcessNum']"), FSSEDOVnimUtil.Value(benefit, "*[local-name()='processNum']")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерЭЛН", FSSEDOVnimUtil.Value(benefit, "*[local-name()='lnNumber']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерСтрокиРеестра", FSSEDOVnimUtil.Value(benefit, "*[local-name()='rowNumber']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "РегНомерСФР", FSSEDOVnimUtil.Value(insurer, "*[local-name()='regNumSFR']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СНИЛС", FSSEDOVnimUtil.Value(insured, "*[local-name()='snils']"));
            // The null-conditional leaves fioNode null when insuredInfo is absent.
            var fioNode = insured?.SelectSingleNode("*[local-name()='fullName']");
            FSSEDOVnimUtil.AddHeader(document, docNode, "ФИО", FSSEDOVnimUtil.FioFromFullNameNode(fioNode));
            // The "*" namespace makes GetElementsByTagName gather every requestText element in
            // document order, so texts "A" and "B" become "A; B".
            string queries = FSSEDOVnimUtil.JoinNodeTexts(xmlBody.GetElementsByTagName("requestText", "*").Cast<XmlNode>(), "; ");
            FSSEDOVnimUtil.AddHeader(document, docNode, "ТекстЗапроса", FSSEDOVnimUtil.Truncate(queries, 1024));
            // Content XML is written once, after every header has been added to docNode.
            document.updateDocContentXML(docNode.OwnerDocument);
        }
    }

    [CourierDocPlugin]
    public class FSSEDONoticeResponseDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ОтветНаУточнСвед";
        }
    }

    [CourierDocPlugin]
    public class FSSEDONoticeResponseResultExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "34";
            originalDocNeeded = true;
        }

        /// <summary>
        /// Headers are written even when no original document was found; only the status handling
        /// below needs one.
        /// </summary>
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            addExtraHeaders(xmlBody);
            if (originalDocument == null)
                return;

            string status = FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='status']");
            // The combined error and warning text is appended to whichever history message the
            // status selects.
            string details = FSSEDOVnimUtil.CollectTexts(xmlBody, "errorInfo", "error", "warnInfo", "warn");
            // PROCESSED sets ACCEPTED outright, RECEIVED goes through the priority check, ERROR
            // sets EOD_ERROR without a confirm date, and any other status only adds a WARN entry
            // and a confirm date.
            switch (status)
            {
                case "PROCESSED":
                    originalDocument.addDocHistoryItem("INFO", "MAIL", appendDetails("Ответ на запрос уточненных сведений успешно обработан в СФР", details), document.Id);
                    originalDocument.updateDocExtState("ACCEPTED");
                    originalDocument.confirmDate = DateTime.Now;
                    break;
                case "RECEIVED":
                    originalDocument.addDocHistoryItem("INFO", "MAIL", appendDetails("Ответ на запрос уточненных сведений получен СФР", details), document.Id);
                    // Unlike PROCESSED, this branch goes through updateExtStateByPriority with
                    // getStatePriority instead of assigning the state directly.
                    originalDocument.updateExtStateByPriority("DELIVERED", getStatePriority, true);
                    originalDocument.confirmDate = DateTime.Now;
                    break;
                case "ERROR":
                    originalDocument.addDocHistoryItem("ERROR", "MAIL", appendDetails("Ответ на запрос уточненных сведений НЕ принят СФР", details), document.Id);
                    originalDocument.updateDocExtState("EOD_ERROR");
                    break;
                default:
                    originalDocument.addDocHistoryItem("WARN", "MAIL", appendDetails("Неизвестный статус обработки ответа на уточнение: " + status, details), document.Id);
                    originalDocument.confirmDate = DateTime.Now;
                    break;
            }
            // The original is saved once, after whichever branch ran.
            originalDocument.update();
        }

        protected override void addExtraHeaders(XmlDocument xmlBody)
        {
            base.addExtraHeaders(xmlBody);
            XmlNode docNode = document.getDocumentXmlNode();
            // responseOn is filled from the same lookup that identifies the original document.
            FSSEDOVnimUtil.AddHeader(document, docNode, "responseOn", getOrigDocUUID(xmlBody));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СтатусОтвета", FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='status']"));
            // Errors and warnings go into separate headers, each cut to 1024 characters.
            FSSEDOVnimUtil.AddHeader(document, docNode, "Ошибки", FSSEDOVnimUtil.Truncate(FSSEDOVnimUtil.CollectTexts(xmlBody, "errorInfo", "error"), 1024));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Предупреждения", FSSEDOVnimUtil.Truncate(FSSEDOVnimUtil.CollectTexts(xmlBody, "warnInfo", "warn"), 1024));
            document.updateDocContentXML(docNode.OwnerDocument);
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            // The root's responseOn attribute comes first. When it is empty, the responseOn
            // attribute of any noticeResponseResult element is used.
            string uuid = FSSEDOVnimUtil.Attr(xmlBody.DocumentElement, "responseOn");
            if (!string.IsNullOrEmpty(uuid))
                return uuid;
            return FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='noticeResponseResult']/@*[local-name()='responseOn']");
        }

        private string appendDetails(string message, string details)
        {
            // Null or whitespace details leave the message unchanged; otherwise "X" with details
            // "e1" becomes "X\r\ne1".
            if (string.IsNullOrWhiteSpace(details))
                return message;
            return message + "\r\n" + details;
        }
    }
}
