/*
 * Registers the ФССЭДО document plugin for subscription code ПодпСтр, inheriting all behavior from
 * FSSEDODocPlugin except the code.
 */
namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurer
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOSubDocPlugin : FSSEDODocPlugin
    {
        /// <summary>
        /// Метод, вызываемый при инициализации плагина
        /// </summary>
        protected override void init()
        {
            base.init();

            code = "ПодпСтр";
        }
    }
}
