using System;

using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using Courier.NET.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.edo.filters;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.import
{
    /// <summary>
    /// Плагин типа 1 для импорта исходящих документов типа "СведПФР с версией УПУП" из ЭДО.
    /// </summary>
    [CourierDocPluginAttribute]
    public class ImportPfrEDOUPUPPlugin: ImportPFRDocPlugin
    {
        #region Конфигурация

        /// <summary>
        /// Инициализация плагина. Установите здесь все необходимые настройки и параметры плагина.
        /// </summary>
        protected override void init()
        {
            // Code SVEDENIA with version UPUP are the same values PfrEDOUPUPDocPlugin sets.
            base.init();

            this.docType = PfrEDODocPlugin.DOCTYPE_SVED_PFR_EDO; // "СведПФР_ЭДО";
            this.code = PfrDocPlugin.DOCCODE_SVEDENIA; // "сведения"
            this.version = PfrDocPlugin.VERSION_UPUP;
            this.AvailableRecipientType = PfrDocPlugin.RECIPIENT_TYPE_PFR;            
            this.isPFREDOMode = true; // тип ответа - обычный пакет ЭДО из СФР
        }

        public override string getFileDialogFilter()
        {
            // The asterisk after the fund code allows any segment before УПУП in the file name.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_*_УПУП_*.xml;";
        }
        public override Type getFileParsingFilterType()
        {
            // An instance is created only to obtain its Type.
            var filter = new PFREDOUPUPParsingFilter();
            return filter.GetType();
        }

        /// <summary>
        /// Only one file is imported at a time.
        /// </summary>
        public override bool isMultiFile()
        {
            return false; // в ГОСТ'е не указано, только для маштабируемости
        }

        protected override string generateDescription(string firstDocType)
        {
            return "Уведомление о предоставлении полномочий представителю";
        }

        #endregion
    }
}
