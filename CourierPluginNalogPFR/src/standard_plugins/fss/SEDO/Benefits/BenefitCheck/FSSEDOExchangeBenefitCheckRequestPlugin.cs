/*
 * Handles an incoming exchange document with message code "100". After the base class processes
 * it, the document is marked unread and pending, and benefit info headers from the message XML are
 * copied into the document's stored XML.
 */
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Courier.NET.DB;
using System.Xml;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck
{
    [CourierDocPlugin]
    public class FSSEDOExchangeBenefitCheckRequestPlugin : FSSEDOIncomingDocExchangePlugin {

        protected override void init() {
            base.init();

            code = "100";
        }

        public override bool processIncoming(byte[] content){
            bool res = base.processIncoming(content);

            if (res) {
                // The state changes only when base processing succeeds, so a failed import keeps
                // its state.
                document.updateDocExtState("UNREAD PENDING");
            }
            return res;
        }


        protected override void processMessageXml(XmlDocument xmlBody) {
            XmlNode docRoot = document.getDocumentXmlNode();

            FSSEDOBenefitApproveRequestDocPlugin.addBenefitInfoHeaders(xmlBody, document, docRoot);

            // Headers are added to docRoot in memory, so the owner document must be saved back for
            // them to persist.
            document.updateDocContentXML(docRoot.OwnerDocument);
        }
    }
}
