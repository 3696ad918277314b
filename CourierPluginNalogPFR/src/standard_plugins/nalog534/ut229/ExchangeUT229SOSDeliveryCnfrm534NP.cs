/*
 * Incoming plugin for the 12_08 notice, the type ExchangeUT229SOSDeliveryCnfrm534 gives to its
 * confirmations. It is a service message with извещениеОПолучении (08) as its main document and
 * needs no confirmation of its own.
 */
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.engine;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]
    public class ExchangeUT229SOSDeliveryCnfrm534NP : ExchangeUT229IncomingDocPlugin534
    {


        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;

            //по извещению о доставке выставляем этот код
            transactionType = "ИзвещениеПодтверждениеНП";
            transactionTypeCode = "08";
            code = "12_" + transactionTypeCode;
            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "08";
            
            
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "08";

        }
     }
}
