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
        /// Like the parent, this sets only the type fields and does not call base.init.
        /// </summary>
        protected override void init()
        {
            code = "ОтписЗастрМО";
        }
    }
}
