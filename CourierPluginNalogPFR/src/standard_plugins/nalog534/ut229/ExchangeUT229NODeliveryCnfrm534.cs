/*
 * Handles the tax office's notice of receipt for a sent UT229 document, under code 12_02, checked
 * against IZ_ON_XSD.
 */
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.engine;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]

    public class ExchangeUT229NODeliveryCnfrm534 : ExchangeUT229IncomingDocPlugin534
    {

        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;

            mainDocType = "извещениеОПолучении";    
            transactionType = "ИзвещениеПредставлениеНО";
            transactionTypeCode = "02";

            code = "12_" + transactionTypeCode;

            isServiceMsg = true;

            mainIncomingDocXsdFileName = IZ_ON_XSD;
        }

        override protected void updateOriginalDocState()
        {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ доставлен в НО (пришло извещение о получении)", document.Id);
            // A history entry is always added, but the state moves to DELIVERED only from empty or
            // CONFIRMED, so states such as ACCEPTED or REJECTED are kept.
            if (string.IsNullOrEmpty(originalDocument.extState) || originalDocument.extState == "CONFIRMED")
            {
                originalDocument.updateDocExtState("DELIVERED");
            }
        }
    }
}
