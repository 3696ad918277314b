/*
 * Sets the inherited PFR request document plugin to the ЗППВ code and turns off editing for it.
 */
using System.Windows.Forms;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr.utochplat
{
    public class PfrZPPVDocPlugin : PfrZaprosDocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "ЗППВ";
            isEditApplicable = false;
        }
    }
}
