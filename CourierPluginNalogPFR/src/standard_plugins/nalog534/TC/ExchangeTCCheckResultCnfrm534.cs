/*
 * Configures the 09_06 receipt notice for TC documents. code is joined from the exchange and
 * transaction codes as 09_06, and the main document is the извещениеОПолучении notice typed with
 * the confirmation type code.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

using MelveLin.util;
using MelveLin.transport;
using MelveLin.mns;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    //ЭОД-ЭОД ИзвещениеРезультатПриема.xml
    [CourierDocPlugin]
    public class ExchangeTCCheckResultCnfrm534 : ExchangeTCDocPlugin534
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            exchangeTypeCode = "09";
            transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";

            code = exchangeTypeCode + "_" + transactionTypeCode;

            mainDocTypeCode = confirmationDocTypeCode;
            mainDocType = "извещениеОПолучении";
        }
    }
}
