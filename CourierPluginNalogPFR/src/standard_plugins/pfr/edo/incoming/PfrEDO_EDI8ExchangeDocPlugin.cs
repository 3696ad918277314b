using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport.pfredo;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming
{
    /// <summary>
    /// Плагин типа 1 для ответных документов на создание заявления о полномочиях представителя.
    ///
    /// Обработка на основе АДИ-8 (получение документа на другой экземпляр).
    /// 
    /// Особенности:
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ
    /// </summary>
    public class PfrEDO_EDI8ExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// The code is assigned after base.init() so that this plugin is bound to ADI-8 responses.
        /// </summary>
        protected override void init()
        {
            base.init();

            this.code = DOCCODE_ADI8;
        }

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Отказ в выдаче документа";
        }

        /// <summary>
        /// An ADI-8 response always marks the original document as rejected and writes a
        /// warning-level entry to its history.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_WARN, GenericPlugInDocuments.W_MAIL,
                "Получен ОТКАЗ в выдаче документа", this.document.Id);
            // The state goes through the priority function, so a response that arrives later
            // cannot pull the document back below a state with higher priority.
            this.originalDocument.updateExtStateByPriority(DocState.REJECTED, PfrEDOExchangeDocPlugin.getStatePriority);

            // The history entry and the new state are saved only by this call.
            this.originalDocument.update();
        }

        #endregion
    }
}
