/*
 * Registers the Form 4 check under code "Форма_4", reusing every CheckFSSForm4DocPlugin rule with
 * the F4REPORT lifespan key.
 */
using MelveLin.mns;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]    
    public class CheckFSSF4DocPlugin : CheckFSSForm4DocPlugin
    {
        override protected void init()
        {
            base.init();
            code = "Форма_4";
            LifeSpanCode = F4REPORT;
        }
    }
}
