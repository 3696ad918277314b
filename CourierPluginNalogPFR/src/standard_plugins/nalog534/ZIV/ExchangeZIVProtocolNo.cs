/*
 * Receives the протокол (code 05) for a ZIV request under code 99999_04 and records PROTOCOL on
 * the original request. It answers with a confirmation document of code 99999_06 in transaction
 * ИзвещениеПротоколНП/06, the same code and transaction that ExchangeZIVProtocolNpConfirmation
 * declares.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин получения протокола контроля запроса в НО.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVProtocolNo : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_04";
            isServiceMsg = false;
            isConfirmationNeeded = true;

            mainDocType = "протокол";
            mainDocTypeCode = "05";
            mainIncomingDocXsdFileName = "";
        }

        protected override void updateOriginalDocState()
        {
            originalDocument.updateDocExtState("PROTOCOL");
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Получен протокол", document.Id);
            originalDocument.update();
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // 99999_06 is the code declared by ExchangeZIVProtocolNpConfirmation, which sends this
            // notice.
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "99999_06");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            // The container keeps the request's exchange type and code but switches to transaction
            // 06.
            container.ExchangeType = "ЗапросНаВыписку";
            container.ExchangeTypeCode = "99999";
            container.TransactionType = "ИзвещениеПротоколНП";
            container.TransactionTypeCode = "06";
        }
    }
}
