/*
 * Provides two incoming-message plugins for bank-guarantee exchange. ExchangeBGSOSDeliveryCnfrm534
 * handles the send-date confirmation (11_07): after base processing succeeds, it stores the
 * confirmation date on the original document, marks that document CONFIRMED if it has no state
 * yet, and requests a reply receipt notice typed 11_08. ExchangeBGSOSDeliveryCnfrm534NP handles
 * such 11_08 notices and requests no further confirmation.
 */
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using MelveLin.mns;
using Courier.NET.engine;
using MelveLin.transport;
using Courier.NET.DB;
using MelveLin.util;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    [CourierDocPlugin]
    public class ExchangeBGSOSDeliveryCnfrm534 : ExchangeBGIncomingDocPlugin534
    {
        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "11_07";

            isServiceMsg = true;
            isConfirmationNeeded = true;
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";

            mainDocType = "подтверждениеДатыОтправки";

            mainIncomingDocXsdFileName = PD_OTCH_XSD_NEW;
        }

        override public bool processIncoming(UniFormatContainer container)
        {
            bool result = false;
            // The confirmation date is written only when base processing succeeded.
            result = base.processIncoming(container);
            if (result)
            {
                setOriginDocConfirmationDate(container, mainDocType);
            }
            return result;
        }

        protected override void updateOriginalDocState()
        {
            // Only an empty state is set, so a DELIVERED state already set by a receipt notice is
            // kept.
            if (string.IsNullOrEmpty(originalDocument.extState))
            {
                originalDocument.updateDocExtState("CONFIRMED");
            }
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // The reply is typed 11_08, the code that ExchangeBGSOSDeliveryCnfrm534NP handles.
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "11_08");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Уведомление";
            container.ExchangeTypeCode = "11";
            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "08";
        }

    }

    [CourierDocPlugin]
    public class ExchangeBGSOSDeliveryCnfrm534NP : ExchangeBGIncomingDocPlugin534
    {
        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            transactionType = "ИзвещениеПодтверждениеНП";
            transactionTypeCode = "08";
            code = "11_" + transactionTypeCode;

            isServiceMsg = true;
            isConfirmationNeeded = false;
            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "06";
        }
    }
}
