/*
 * Incoming plugin for the notice received in reply to a processing-result confirmation. It is
 * typed 12_06, with извещениеОПолучении (08) as its main document, and is marked as a service
 * message.
 */
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.engine;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]
    public class ExchangeUT229NOCheckResult534Cnfrm : ExchangeUT229IncomingDocPlugin534
    {


        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;

            exchangeType = "Представление";
            exchangeTypeCode = "12";
            transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";
            code = exchangeTypeCode + "_" + transactionTypeCode;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "08";
            isServiceMsg = true;         
        }
    }
}
