/*
 * Declares the ОтписСтрМО document kind, the unsubscription counterpart, which keeps the base SEDO
 * behaviour and only replaces the code after base.init.
 */
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using CourierNETLib.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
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
