using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using CourierPluginNalogPFR.standard_plugins.pfr.import;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.import
{
    /// <summary>
    /// Плагин типа 1 для импорта исходящих документов типа "СведПФР с версией СЗВ-М" из ЭДО.
    /// Особенности:
    /// - описание для создаваемого сообщения берётся из файла, описание з/п предоставляется в фиксированном виде
    /// - признак добавления коробок не устанавливается
    /// </summary>
    public class ImportPfrEDOSzvMPlugin : ImportPfrSZVMPlugin
    {
        #region Конфигурация

        protected override void init()
        {
            // Only docType and the description are replaced; the base plugin's version stays in
            // effect.
            base.init();

            this.docType = PfrEDODocPlugin.DOCTYPE_SVED_PFR_EDO; // "СведПФР_ЭДО";
            this.description = "СЗВ-М";
            isPFREDOMode = true;
        }

        /// <summary>
        /// Returns the fixed description set in init().
        /// </summary>
        protected override string generateDescription(string firstDocType)
        {
            return description;
        }

        #endregion
    }
}
