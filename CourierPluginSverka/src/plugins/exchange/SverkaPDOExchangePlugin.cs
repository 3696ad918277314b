/*
 * Handles an incoming send-date confirmation. It recognises the main document by its DocType
 * instead of setting mainDocType, and marks the original document CONFIRMED. processMainDoc only
 * logs and does not parse the content, and critical error replies are replaced by a log line.
 */
using MelveLin.util;
using Courier.NET.engine;
using MelveLin.transport;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.plugins.exchange {
    [CourierDocPluginAttribute]
    public class SverkaPDOExchangePlugin: SverkaExchangeIncomingDocPlugin {
        #region implementation
        protected override void init() {
            base.init();
            code = "ПДО";
            isServiceMsg = true;
            transactionType = "ПодтверждениеПриглашениеСОС";
            transactionTypeCode = "02";
            mainDocTypeCode = "04";
        }

        /// <summary>
        /// Matches this exact DocType string; any other type is not treated as the main document.
        /// </summary>
        protected override bool isMainDoc(UniFormDocument uniDoc) {
            return uniDoc.DocType == "подтверждениеДатыОтправки";
        }
        protected override void updateOriginalDocState() {
            originalDocument.updateExtStateByPriority("CONFIRMED", SverkaDocPlugin.getStatePriority, true);
        }

        protected override void processMainDoc(UniFormDocument uniDoc) {
            base.processMainDoc(uniDoc);

            RennefenLogger.info("Обрабатываем подтверждение даты отправки...");
        }
        protected override void createCriticalErrorAnswer(string errorMsg, string extraMsg, string ErrCode) {
            RennefenLogger.info("Для извещения сообщение о критической ошибке НЕ ГЕНЕРИРУЕМ!");
        }
        #endregion
    }
}
