/*
 * Handles the sending-date confirmation (code 09_16). It validates against PD_OTCH_XSD_NEW and
 * answers with a 09_17 confirmation. It also stores the confirmation date on the original document
 * and moves it from an empty state to CONFIRMED. ExchangeTCNODeliveryCnfrm534 later advances
 * CONFIRMED to DELIVERED.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.transport;
    using MelveLin.util;
    using Courier.NET.DB;
    using Courier.NET.engine;

    [CourierDocPlugin]
    public class ExchangeTCSOSDeliveryCnfrm534 : ExchangeTCIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            this.code = "09_16";
            this.isServiceMsg = true;
            this.isConfirmationNeeded = true;
            this.confirmationDocType = "извещениеОПолучении";
            this.mainDocType = "подтверждениеДатыОтправки";
            this.mainIncomingDocXsdFileName = PD_OTCH_XSD_NEW;
        }

        public override bool processIncoming(UniFormatContainer container)
        {
            bool flag = false;
            // The confirmation date is stored only when the base processing returns true. A failed
            // message leaves the original document's date as it was.
            flag = base.processIncoming(container);
            if (flag)
            {
                this.setOriginDocConfirmationDate(container, this.mainDocType);
            }
            return flag;
        }

        protected override void updateOriginalDocState()
        {
            // Only a null or empty state becomes CONFIRMED. Later states such as DELIVERED or
            // ACCEPTED are kept if this message arrives late.
            if (string.IsNullOrEmpty(base.originalDocument.extState))
            {
                base.originalDocument.updateDocExtState("CONFIRMED");
            }
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Заявление";
            container.ExchangeTypeCode = "09";
            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "17";
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "09_17");
        }
    }
}
