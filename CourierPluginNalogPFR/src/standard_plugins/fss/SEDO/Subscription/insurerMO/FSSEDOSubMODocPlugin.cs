/*
 * Declares the ПодпСтрМО document kind, which keeps all behaviour of the SEDO base plugin and only
 * replaces the code after base initialisation.
 */
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using CourierNETLib.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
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
