/*
 * Imports a payment status request from a file (message type 8410). After the base headers, it
 * stores batchNo, receiveId and which of the two the request is based on.
 */
using System.Xml;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.PaymentStatusRequest
{
    /// <summary>Импорт запроса о статусе выплаты (msgType 8410).</summary>
    [CourierDocPlugin]
    public class FSSEDOImportPaymentStatusRequestDocPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ЗапросСтатВыпл";
            messageType = "8410";
        }

        protected override bool customCheck(string filename) { return true; }
        protected override DefaultCheckDocPlugin getCheckPlugin() { return new FSSEDOCheckPaymentStatusRequestDocPlugin(); }
        public override string getFileDialogFilter() { return FSSEDOReference.getSubjectFSS(messageType) + "|paymentStatusRequest*.xml|Все XML-файлы|*.xml"; }

        protected override void addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);
            var docNode = document.getDocumentXmlNode(xml);
            var batchNo = FSSEDOVnimUtil.Value(loadedXml, "//*[local-name()='paymentStatusRequest']/*[local-name()='batchNo']");
            var receiveId = FSSEDOVnimUtil.Value(loadedXml, "//*[local-name()='paymentStatusRequest']/*[local-name()='receiveId']");
            FSSEDOVnimUtil.AddHeader(document, docNode, "BatchNum", batchNo);
            FSSEDOVnimUtil.AddHeader(document, docNode, "ReceiveId", receiveId);
            // batchNo takes precedence, so with both present the header says Номер строки реестра.
            // With only receiveId it says Идентификатор получения, and with neither the empty
            // value is skipped. Values are trimmed, so whitespace-only counts as absent.
            FSSEDOVnimUtil.AddHeader(document, docNode, "ЗапросПо", !string.IsNullOrEmpty(batchNo) ? "Номер строки реестра" : (!string.IsNullOrEmpty(receiveId) ? "Идентификатор получения" : ""));
        }
    }
}
