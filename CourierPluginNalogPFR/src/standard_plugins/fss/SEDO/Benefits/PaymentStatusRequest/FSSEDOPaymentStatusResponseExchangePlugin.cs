/*
 * Processes the reply to a payment status request (code 8510). It first copies the first
 * paymentStatusDetail and any error texts into headers, even when no original is found. Then it
 * records the outcome on the original request: any errorInfo or error text sets EOD_ERROR,
 * otherwise the state becomes ACCEPTED with a confirmation time.
 */
using System;
using System.Linq;
using System.Xml;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.PaymentStatusRequest
{
    [CourierDocPlugin]
    public class FSSEDOPaymentStatusResponseExchangePlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "8510";
            originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            addExtraHeaders(xmlBody);
            if (originalDocument == null) return;
            var details = getFirstPaymentStatusDetails(xmlBody);
            // Any errorInfo or error element in any namespace counts; whitespace-only text counts
            // as no error.
            var errors = FSSEDOVnimUtil.CollectTexts(xmlBody, "errorInfo", "error");
            if (!string.IsNullOrWhiteSpace(errors))
            {
                originalDocument.addDocHistoryItem("ERROR", "MAIL", "Запрос статуса выплаты НЕ принят СФР\r\n" + errors, document.Id);
                originalDocument.updateDocExtState("EOD_ERROR");
            }
            else
            {
                // The detail summary is added as a second line only when it is not blank.
                originalDocument.addDocHistoryItem("INFO", "MAIL", appendDetails("Получен результат обработки запроса статуса выплаты", details), document.Id);
                originalDocument.updateDocExtState("ACCEPTED");
                originalDocument.confirmDate = DateTime.Now;
            }
            originalDocument.update();
        }

        protected override void addExtraHeaders(XmlDocument xmlBody)
        {
            base.addExtraHeaders(xmlBody);
            var docNode = document.getDocumentXmlNode();
            // Only the first paymentStatusDetail feeds the headers. If it is missing, Value
            // returns empty and those headers are skipped.
            var detail = xmlBody.SelectSingleNode("//*[local-name()='paymentStatusDetail']");
            var paymentState = FSSEDOVnimUtil.Value(detail, "*[local-name()='paymentState']");
            // getNoticeState is called only for a non-empty paymentState. Its text fills both
            // СтатусВыплаты and ТипСообщ.
            var noticeState = string.IsNullOrEmpty(paymentState) ? "" : FSSEDOReference.getNoticeState(paymentState);
            FSSEDOVnimUtil.AddHeader(document, docNode, "responseOn", getOrigDocUUID(xmlBody));
            // Counts every paymentStatusDetail; "0" is not blank, so the header is added even when
            // there are none.
            FSSEDOVnimUtil.AddHeader(document, docNode, "КоличествоЗаписей", xmlBody.GetElementsByTagName("paymentStatusDetail", "*").Count.ToString());
            FSSEDOVnimUtil.AddHeader(document, docNode, "BatchNum", FSSEDOVnimUtil.Value(detail, "*[local-name()='batchNo']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерПроц", FSSEDOVnimUtil.Value(detail, "*[local-name()='processNum']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "НомерЭЛН", FSSEDOVnimUtil.Value(detail, "*[local-name()='lnNumber']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СНИЛС", FSSEDOVnimUtil.Value(detail, "*[local-name()='snils']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "СтатусВыплаты", noticeState);
            FSSEDOVnimUtil.AddHeader(document, docNode, "ТипСообщ", noticeState);
            FSSEDOVnimUtil.AddHeader(document, docNode, "ДатаВыплаты", FSSEDOVnimUtil.ConvertDateFromYMD(FSSEDOVnimUtil.Value(detail, "*[local-name()='paymentDate']")));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Назначено", FSSEDOVnimUtil.Value(detail, "*[local-name()='assignedSumm']"));
            FSSEDOVnimUtil.AddHeader(document, docNode, "Удержано", FSSEDOVnimUtil.Value(detail, "*[local-name()='dutySumm']"));
            // Error texts are joined with CRLF and cut when they exceed 1024 characters.
            FSSEDOVnimUtil.AddHeader(document, docNode, "Ошибки", FSSEDOVnimUtil.Truncate(FSSEDOVnimUtil.CollectTexts(xmlBody, "errorInfo", "error"), 1024));
            document.updateDocContentXML(docNode.OwnerDocument);
        }

        /// <summary>
        /// Prefers the root responseOn attribute, then responseOn on any paymentStatusResponse
        /// element, and otherwise returns empty.
        /// </summary>
        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            var attr = FSSEDOVnimUtil.Attr(xmlBody.DocumentElement, "responseOn");
            if (!string.IsNullOrEmpty(attr)) return attr;
            return FSSEDOVnimUtil.Value(xmlBody, "//*[local-name()='paymentStatusResponse']/@*[local-name()='responseOn']");
        }

        /// <summary>
        /// Joins batchNo, processNum and the mapped paymentState with "; ", dropping blank parts:
        /// batchNo 7 without processNum gives "7; " followed by the state text.
        /// </summary>
        private string getFirstPaymentStatusDetails(XmlDocument xmlBody)
        {
            var detail = xmlBody.SelectSingleNode("//*[local-name()='paymentStatusDetail']");
            if (detail == null) return "";
            var parts = new[] {
                FSSEDOVnimUtil.Value(detail, "*[local-name()='batchNo']"),
                FSSEDOVnimUtil.Value(detail, "*[local-name()='processNum']"),
                FSSEDOReference.getNoticeState(FSSEDOVnimUtil.Value(detail, "*[local-name()='paymentState']"))
            }.Where(s => !string.IsNullOrWhiteSpace(s));
            return string.Join("; ", parts);
        }

        private string appendDetails(string message, string details)
        {
            return string.IsNullOrWhiteSpace(details) ? message : message + "\r\n" + details;
        }
    }
}
