/*
 * Handles an incoming извещениеОПолучении (code 07) for a ZIV request under code 99999_03. It is a
 * service message validated against IP_OTCH_XSD that needs no confirmation of its own, and
 * receiving it marks the original request DELIVERED.
 */
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин отправки извещения о получении отчета Плательщика.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVNoConfirmation : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_03";
            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "07";
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }

        protected override void updateOriginalDocState()
        {
            // Sets DELIVERED, logs a MAIL history entry linked to this notice's Id, then persists
            // the original document.
            originalDocument.updateDocExtState("DELIVERED");
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Запрос доставлен в НО (получено извещение)", document.Id);
            originalDocument.update();
        }
    }
}
