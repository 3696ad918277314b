using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using CourierPluginNalogPFR.standard_plugins.pfr.import;


namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.import
{
    /// <summary>
    /// Плагин типа 1 для импорта исходящих документов типа "СведПФР с версией СЗВ-ДСО" из ЭДО.
    /// Особенности:
    /// - описание для создаваемого сообщения предоставляется в фиксированном виде
    /// - признак добавления коробок не устанавливается
    /// </summary>
    public class ImportPfrEDOSzvDsoPlugin : ImportPfrSzvDsoPlugin
    {
        #region Конфигурация

        /// <summary>Инициализация плагина.
        /// Установите здесь все необходимые настройки и параметры плагина.</summary>
        protected override void init()
        {
            // Only docType is replaced; the version and the description come from the base plugin.
            base.init();

            this.docType = PfrEDODocPlugin.DOCTYPE_SVED_PFR_EDO; // "СведПФР_ЭДО";
            this.isPFREDOMode = true;
        }

        /// <summary>
        /// Returns a fixed description and ignores firstDocType.
        /// </summary>
        protected override string generateDescription(string firstDocType)
        {
           return "Сведения о периодах работы, дающей право на доплату к пенсии, и сумме заработка, из которого исчисляется размер доплаты к пенсии застрахованного лица";
        }

        #endregion
    }
}
