using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport.pfredo;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming
{
    /// <summary>
    /// Плагин типа 1 для ответных документов на создание заявления на регистрацию.
    ///
    /// Обработка на основе АДИ-РЕГ (получение кода регистрации).
    /// 
    /// Особенности:
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ
    /// </summary>
    public class PfrEDO_EDIREGExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// The code is assigned after base.init() so that this plugin is bound to ADI-REG
        /// responses.
        /// </summary>
        protected override void init()
        {
            base.init();

            this.code = DOCCODE_ADIREG;
        }

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Уведомление о регистрации в системе индивидуального (персонифицированного) учета";
        }

        /// <summary>
        /// A registration notice always marks the original document as accepted and writes an
        /// info-level entry to its history.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_INFO, GenericPlugInDocuments.W_MAIL,
                "Получено уведомление о регистрации в системе индивидуального (персонифицированного) учета",
                this.document.Id);
            // The state changes only if ACCEPTED has priority over the current state, under the
            // getStatePriority ranking.
            this.originalDocument.updateExtStateByPriority(DocState.ACCEPTED,
                PfrEDOExchangeDocPlugin.getStatePriority);

            // Saves the history entry and the state together.
            this.originalDocument.update();
        }

        #endregion
    }
}
