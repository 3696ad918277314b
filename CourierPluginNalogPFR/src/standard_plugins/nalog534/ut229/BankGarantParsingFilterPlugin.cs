using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    /// <summary>
    /// Фильтр импорта сведений о банковской гарантии: только файлы ON_SVBANKGAR_.
    /// </summary>
    public class BankGarantParsingFilterPlugin : UT229ParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            return Path.GetFileName(fullPath).ToUpper().StartsWith("ON_SVBANKGAR_");
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений о банковской гарантии:";
        }
    }
}
