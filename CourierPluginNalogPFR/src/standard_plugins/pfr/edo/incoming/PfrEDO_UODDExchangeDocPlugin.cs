using System.Globalization;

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
    /// Обработка на основе УОД (уведомление о доставке сообщения ЭДО).
    /// 
    /// Особенности:
    /// - считать вложения служебными
    /// - указать по-умолчанию описание и содержание
    /// - записать сведения об обработке в связанный документ 
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDO_UODDExchangeDocPlugin : PfrEDOExchangeDocPlugin
    {
        #region Конфигурация плагина

        /// <summary>
        /// This timestamp format is not used in this class.
        /// </summary>
        public const string TIMESTAMP_FORMAT = "yyyy-MM-ddTHH:mm:sszzz";

        protected override void init()
        {
            base.init();

            this.code = DOCCODE_UOD;
        }

        protected override string generateDescriptionForIncoming(PFREDOContainer container)
        {
            return "Уведомление о доставке (из ЭДО)";
        }
        /// <summary>
        /// Every attachment of a delivery notice is treated as a service attachment.
        /// </summary>
        protected override bool isServiceMessage(PFREDOContainer container)
        {
            return true; // в ЭДО возможны вложения в ответном сообщении
        }

        /// <summary>
        /// A delivery notice moves the original document to DELIVERED, but only if that state has
        /// priority over the current one.
        /// </summary>
        protected override void updateOriginalDocState()
        {
            // If the package could not be linked to an original document, nothing is written.
            if (this.originalDocument == null) return; // защита на случай некорректного пакета

            // параметры и комментарий
            this.originalDocument.addDocHistoryItem(GenericPlugInDocuments.LVL_INFO, GenericPlugInDocuments.W_MAIL, 
                "Получено ответное сообщение: " + this.document.description,
                this.document.Id);
            this.originalDocument.updateExtStateByPriority(DocState.DELIVERED, 
                PfrEDOExchangeDocPlugin.getStatePriority);

            // Saves the history entry and the state.
            this.originalDocument.update();
        }

        // формат дат для разбора timestamp
        private static CultureInfo nfi = CultureInfo.GetCultureInfo("ru-RU");

        #endregion
    }
}
