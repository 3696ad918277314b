/*
 * Receives the подтверждениеДатыОтправки for a ZIV request under code 99999_10. After base
 * processing succeeds, it copies the confirmation date onto the original request and marks it
 * CONFIRMED. It then answers with a 99999_11 confirmation in transaction
 * ИзвещениеПодтверждениеНП/11, which matches the code and transaction that
 * ExchangeZIVSosConfirmationNp declares.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ZIV
{
    /// <summary>
    /// Плагин получения подтверждения о датах отправки по запросу.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeZIVSosConfirmation : ExchangeZIVPlugin
    {
        protected override void init()
        {
            base.init();

            docType = DOCTYPE534_IN_OUT;
            code = "99999_10";
            isServiceMsg = true;
            isConfirmationNeeded = true;

            mainDocType = "подтверждениеДатыОтправки";
            mainIncomingDocXsdFileName = PD_OTCH_XSD;
        }

        public override bool processIncoming(UniFormatContainer container)
        {
            bool ret = base.processIncoming(container);
            // The date is set only when base.processIncoming returned true; on false, the original
            // request is left without it.
            if (ret) { setOriginDocConfirmationDate (container, mainDocType); }
            return ret;
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "99999_11");
        }

        protected override void updateOriginalDocState()
        {
            // Here the state is assigned to the field and saved with update(), and no history
            // entry is added.
            originalDocument.extState = "CONFIRMED";
            originalDocument.update();
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "ЗапросНаВыписку";
            container.ExchangeTypeCode = "99999";
            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "11";
        }
    }
}
