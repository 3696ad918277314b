/*
 * Handles the delivery notice for a TC application (code 09_02). It logs that the document reached
 * the tax authority and moves the original document to DELIVERED. No confirmation is sent, because
 * isConfirmationNeeded stays false from the incoming base init.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.transport;
    using Courier.NET.DB;
    using Courier.NET.engine;

    [CourierDocPlugin]
    public class ExchangeTCNODeliveryCnfrm534 : ExchangeTCIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            this.code = "09_02";
            this.mainDocType = "извещениеОПолучении";
            this.transactionType = "ИзвещениеЗаявлениеНО";
            this.transactionTypeCode = "02";
            this.isServiceMsg = true;
            this.mainIncomingDocXsdFileName = IZ_ON_XSD;
        }

        protected override void updateOriginalDocState()
        {
            base.originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ доставлен в НО (пришло извещение о получении)", base.document.Id);
            // Only an empty state or CONFIRMED (set by ExchangeTCSOSDeliveryCnfrm534) advances to
            // DELIVERED. A notice that arrives after ACCEPTED or a result keeps the later state.
            if (string.IsNullOrEmpty(base.originalDocument.extState) || (base.originalDocument.extState == "CONFIRMED"))
            {
                base.originalDocument.updateDocExtState("DELIVERED");
            }
        }
    }
}
