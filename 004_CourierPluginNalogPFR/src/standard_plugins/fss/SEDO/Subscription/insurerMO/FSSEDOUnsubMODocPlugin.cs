using Courier.NET.exchange;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.crypto;
using Courier.NET.auth;
using Courier.NET.DB;
using Courier.NET.file;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using CourierNETLib.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.exchange;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    /// <summary>
    /// Document plugin for employer unsubscription. Only the document code differs from the base.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOUnsubMODocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ОтписСтрМО";
        }
    }
    
}
