/*
 * Registers a document plugin that inherits all FSSEDODocPlugin behaviour and overrides only init,
 * where the code set after the base init replaces any code the base assigns.
 */
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.GUI;
using System.Windows.Forms;


namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    [CourierDocPlugin]
    public class FSSEDOUnsubEmplMODocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ОтписЗастрМО";
        }
    }
}
