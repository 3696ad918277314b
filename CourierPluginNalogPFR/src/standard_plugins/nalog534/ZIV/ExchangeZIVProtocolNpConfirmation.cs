/*
 * Sends the извещениеОПолучении (07) that confirms receipt of a протокол, under code 99999_06 and
 * transaction ИзвещениеПротоколНП/06. It is a service message checked against IP_OTCH_XSD and
 * needs no confirmation back.
 */
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин отправки извещения о получении итогового протокола НО по запросу.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVProtocolNpConfirmation : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_06";
            transactionType = "ИзвещениеПротоколНП";
            transactionTypeCode = "06";
            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "07";
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }
    }
}
