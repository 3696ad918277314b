/*
 * Sends the извещениеОПолучении (07) that acknowledges a date-of-sending confirmation, under code
 * 99999_11 and transaction ИзвещениеПодтверждениеНП/11. As a service message checked against
 * IP_OTCH_XSD, it asks for no confirmation of its own.
 */
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин отправки извещения о полчении подтверждения о датах отправки по запросу.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVSosConfirmationNp : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_11";
            transactionType = "ИзвещениеПодтверждениеНП";
            transactionTypeCode = "11";
            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "07";
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }
    }
}
