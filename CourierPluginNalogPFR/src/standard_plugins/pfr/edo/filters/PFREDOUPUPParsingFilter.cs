/*
 * Default file parsing filter whose only change is a dialog title asking for a notification file.
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.filters
{
    public class PFREDOUPUPParsingFilter : DefaultFileParsingFilter
    {
        public override string getFileDialogTitle()
        {
            return "Выберите файл уведомления:";
        }

        // параметры и методы по-умолчанию
    }
}
