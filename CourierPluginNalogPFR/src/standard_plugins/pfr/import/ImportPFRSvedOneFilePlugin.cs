/*
 * Marks a PFR information import as a single-file variant: after the base setup it sets version to
 * "ОДИНФАЙЛ", and isMultiFile always answers false.
 */
using Courier.NET.engine;
using System.Windows.Forms;
using Courier.NET.GUI;
using Courier.NET.DB;
using System.Resources;
using CourierPluginNalogPFR;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    public class ImportPFRSvedOneFilePlugin : ImportPFRSvedPlugin
    {

        protected override void init()
        {
            base.init();
            version = "ОДИНФАЙЛ";
        }

        public override bool isMultiFile()
        {
            return false;
        }

    }
}
