/*
 * Import plugin for "ИСЗЛ2001" data: after the base init it sets that version and returns
 * PFRIszl2001ParsingFilter as the filter type.
 */
using System;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.standard_plugins;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class ImportPfrSvedISZL2001Plugin : ImportPFRSvedPlugin
    {
        protected override void init()
        {
            base.init();
            version = "ИСЗЛ2001";
        }
        public override System.Type getFileParsingFilterType()
        {
            // Only the runtime type of this instance is used.
            PFRParsingFilterPlugin fpfp = new PFRIszl2001ParsingFilter();
            return fpfp.GetType();
        }
    }
}
