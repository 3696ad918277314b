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
    /// Обработка на основе УОНД (уведомление об отказе в доставке сообщения в адрес указанного получателя).
    /// 
    /// Особенности:
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ 
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_UONDExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// The code is assigned after base.init() so that this plugin is bound to UOND notices.
        /// </summary>
        protected override void init()
        {
            base.init();

            this.code = DOCCODE_UOND;
        }

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Уведомление о невозможности доставки документа через систему ЭДО";
        }

        /// <summary>
        /// A notice that the message could not be delivered always marks the original document as
        /// rejected, with a warning-level entry in its history.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_WARN, GenericPlugInDocuments.W_MAIL,
                "Получено ответное сообщение: " + this.document.description,
                this.document.Id);
            this.originalDocument.updateExtStateByPriority(DocState.REJECTED, 
                PfrEDOExchangeDocPlugin.getStatePriority);

            // Saves the history entry and the state.
            this.originalDocument.update();
        }

        #endregion
    }
}
