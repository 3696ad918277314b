/*
 * Handles an incoming agreement reply. init sets the codes that identify its transaction and main
 * document, and processMainDoc parses the main document into a SverkaAgreementXmlDocument.
 * updateOriginalDocState then records the agreement on the original document and copies the
 * agreement's values into the incoming document's headers.
 */
using Courier.NET.engine;
using MelveLin.transport;
using CourierPluginSverka.documents;
using MelveLin.util;

namespace CourierPluginSverka.plugins.exchange {
    [CourierDocPluginAttribute]
    public class SverkaAgreementExchangePlugin : SverkaExchangeIncomingDocPlugin {
        protected SverkaAgreementXmlDocument agreement = null;

        #region implementation
        protected override void init() {
            base.init();
            code = "Согласие";
            transactionType = "РезультатПриемаПриглашениеУС";
            transactionTypeCode = "04";
            mainDocType = "уведомлениеОСогласии";
            mainDocTypeCode = "05";
        }

        protected override void processMainDoc(UniFormDocument uniDoc) {
            base.processMainDoc(uniDoc);
            agreement = new SverkaAgreementXmlDocument();

            RennefenLogger.info("Обрабатываем согласие на сверку...");
            // The parse fills Comment, the parties and the period, which updateOriginalDocState
            // later reads.
            agreement.parse(uniDoc.DocContent);
        }

        /// <summary>
        /// Relies on processMainDoc having run first, since agreement is still null until then.
        /// </summary>
        protected override void updateOriginalDocState() {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Получено согласие на сверку. " + agreement.Comment);
            // ACCEPTED is applied through SverkaDocPlugin's priority function.
            originalDocument.updateExtStateByPriority("ACCEPTED", SverkaDocPlugin.getStatePriority, true);

            // Headers are added to the incoming document's XML node, and the owning XmlDocument is
            // then stored back as that document's content.
            System.Xml.XmlNode docNode = document.getDocumentXmlNode();
            agreement.addXmlHeaders(document, docNode);
            document.updateDocContentXML(docNode.OwnerDocument);
        }
        #endregion
    }
}
