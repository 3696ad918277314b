/*
 * Single-file import plugin for ДСВ-1: after the base init it sets version to "ДСВ-1" and returns
 * PFRDSV1ParsingFilter as the parsing filter type.
 */
using System;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.standard_plugins;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class ImportPfrSvedDSV1Plugin : ImportPFRSvedOneFilePlugin
    {
        protected override void init()
        {
            base.init();
            version = "ДСВ-1";
        }
        public override System.Type getFileParsingFilterType()
        {
            // Only the runtime type of this instance is used.
            PFRParsingFilterPlugin fpfp = new PFRDSV1ParsingFilter();
            return fpfp.GetType();
        }
    }
}
