/*
 * Receives the информационнаяВыписка for a ZIV request under code 99999_07 and sets the original
 * request's state to EOD_OK with a history entry. It answers with a 99999_09 confirmation in
 * transaction ИзвещениеВыпискаНП/09, the code and transaction that
 * ExchangeZIVVipiskaNpConfirmation declares.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин получения инфомационной выписки НО по запросу.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVVipiskaNO : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_07";
            isServiceMsg = false;
            isConfirmationNeeded = true;

            mainDocType = "информационнаяВыписка";
            mainIncomingDocXsdFileName = "";
        }

        protected override void updateOriginalDocState()
        {
            // The history entry points to this statement through document.Id.
            originalDocument.updateDocExtState("EOD_OK");
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Получена информационная выписка", document.Id);
            originalDocument.updateDocExtState(originalDocument.extState);
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "99999_09");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            // Only the transaction changes from the request's; the exchange type and code stay
            // ЗапросНаВыписку/99999.
            container.ExchangeType = "ЗапросНаВыписку";
            container.ExchangeTypeCode = "99999";
            container.TransactionType = "ИзвещениеВыпискаНП";
            container.TransactionTypeCode = "09";
        }
    }
}
