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
    /// Плагин типа 1 для импорта исходящих документов типа "СведПФР с версией ЗПЭД" из ЭДО.
    /// </summary>
    [CourierDocPluginAttribute]
    public class ImportPfrEDOZPEDPlugin: ImportPFRDocPlugin
    {
        #region Конфигурация

        /// <summary>
        /// Инициализация плагина. Установите здесь все необходимые настройки и параметры плагина.
        /// </summary>
        protected override void init()
        {
            // Version ZPED with code SVEDENIA is the pair the УОРР plugin checks before setting
            // the registered flag.
            base.init();

            this.docType = PfrEDODocPlugin.DOCTYPE_SVED_PFR_EDO; // "СведПФР_ЭДО";
            this.code = PfrDocPlugin.DOCCODE_SVEDENIA; // "сведения"
            this.version = PfrDocPlugin.VERSION_ZPED;
            this.AvailableRecipientType = PfrDocPlugin.RECIPIENT_TYPE_PFR;            
            this.isPFREDOMode = true; // тип ответа - обычный пакет ЭДО из СФР
        }
        /// <summary>
        /// Format checks are turned off for the registration request.
        /// </summary>
        protected override bool isFormatCheckEnabled()
        {
            return false; // только для ЭДО, без формальных проверок
        }

        public override string getFileDialogFilter()
        {
            // The asterisk after the fund code allows any segment before ЗПЭД in the file name.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_*_ЗПЭД_*.xml;";
        }
        public override Type getFileParsingFilterType()
        {
            var filter = new PFREDOZPEDParsingFilter();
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
            return "Заявление на регистрацию в системе ЭДОК СФР";
        }

        #endregion
    }
}
