/*
 * Handles documents that report package processing errors; init sets their document type, and
 * signature checking is disabled for them.
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Плагин документа с ошибками, возвращаемыми ПФР.
    /// </summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class PFRErrorDocPlugin : Courier.NET.standard_plugins.pfr.PfrDocPlugin
    {
        protected override void init()
        {
            docType = "ОшибкаОбработкиПакета";
        }

        public override bool isActionEnabled(string actionName)
        {
            // Only CHECK_SIGNATURES is turned off; every other action is left to the base plugin.
            if (actionName == "CHECK_SIGNATURES")
                return false;

            return base.isActionEnabled(actionName);
        }
    }
}
