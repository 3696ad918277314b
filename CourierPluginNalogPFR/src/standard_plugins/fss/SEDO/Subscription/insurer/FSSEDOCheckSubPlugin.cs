/*
 * Check plugin for ФССЭДО subscription documents with code ПодпСтр. The parameterless check always
 * returns true, while checking raw content is left to CheckFSSDocPlugin.
 */
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurer
{
    [CourierDocPlugin]
    public class FSSEDOCheckSubPlugin : CheckFSSDocPlugin
    {
        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ПодпСтр";
        }

        public override bool check()
        {
            return true;
        }

        public override bool check(byte[] content)
        {
            return base.check(content);
        }
    }
}
