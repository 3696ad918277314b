/*
 * Default file parsing filter whose only change is a dialog title asking for an ЭДО registration
 * file.
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.filters
{
    public class PFREDOZPEDParsingFilter : DefaultFileParsingFilter
    {
        public override string getFileDialogTitle()
        {
            return "Выберите файл регистрации в системе ЭДО:";
        }

        // параметры и методы по-умолчанию
    }
}
