using Courier.NET.exchange;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using MelveLin.crypto;
using Courier.NET.auth;
using CourierNETLib.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.exchange;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    /// <summary>
    /// Document plugin for employer subscription. Only the document code differs from the base.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOSubMODocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ПодпСтрМО";
        }
    }
    
}
