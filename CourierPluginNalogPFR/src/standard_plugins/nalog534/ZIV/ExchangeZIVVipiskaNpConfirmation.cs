/*
 * Sends the извещениеОПолучении (07) for a received информационнаяВыписка, under code 99999_09 and
 * transaction ИзвещениеВыпискаНП/09. Like the other notices, it is a service message validated
 * against IP_OTCH_XSD and needs no confirmation.
 */
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин отправки извещения о получении информационной выписки НО по запросу.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVVipiskaNpConfirmation : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_09";
            transactionType = "ИзвещениеВыпискаНП";
            transactionTypeCode = "09";
            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "07";
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }
    }
}
