using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport.pfredo;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming
{
    /// <summary>
    /// Плагин типа 1 для ответных документов на создание письма.
    ///
    /// Обработка на основе УОПП (уведомление об отказе в приеме пакета).
    /// 
    /// Особенности:
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ 
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_UOPPExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// The code is assigned after base.init() so that this plugin is bound to UOPP notices.
        /// </summary>
        protected override void init()
        {
            base.init();

            this.code = DOCCODE_UOPP;
        }

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Уведомление об отказе в приёме пакета";
        }
        /// <summary>
        /// A refusal to accept the package sets ERROR on the original document, not REJECTED, with
        /// a warning-level entry in its history.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_WARN, GenericPlugInDocuments.W_MAIL,
                "Получено ответное сообщение: " + this.document.description,
                this.document.Id);
            this.originalDocument.updateExtStateByPriority(DocState.ERROR, 
                PfrEDOExchangeDocPlugin.getStatePriority);

            // Saves the history entry and the state.
            this.originalDocument.update();
        }

        #endregion
    }
}
