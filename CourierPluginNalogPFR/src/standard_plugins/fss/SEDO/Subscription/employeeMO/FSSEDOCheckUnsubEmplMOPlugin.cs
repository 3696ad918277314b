using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    /// <summary>
    /// Reuses the employee subscription check under the unsubscription code.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOCheckUnsubEmplMOPlugin : FSSEDOCheckSubEmplMOPlugin
    {
        /// <summary>
        /// The parent's type (ФССЭДО) under the unsubscription code.
        /// </summary>
        protected override void init()
        {
            base.init();
            code = "ОтписЗастрМО";
        }
    }
}
