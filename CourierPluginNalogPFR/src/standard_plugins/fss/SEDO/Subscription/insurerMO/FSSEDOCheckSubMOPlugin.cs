/*
 * Registers a document plugin for the ФССЭДО type and its code, where the parameterless check
 * always passes and the content check is left to the base class.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    [CourierDocPlugin]
    public class FSSEDOCheckSubMOPlugin : CheckFSSDocPlugin
    {

        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ПодпСтрМО";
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
