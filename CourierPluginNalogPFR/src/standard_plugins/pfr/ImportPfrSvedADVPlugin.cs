/*
 * Import plugin for АДВ files: after the base init it sets version to "АДВ" and names
 * PFRАDVParsingFilter as the filter type.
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
    public class ImportPfrSvedADVPlugin : ImportPFRSvedPlugin
    {
        protected override void init()
        {
            base.init();
            version = "АДВ";
        }
        public override System.Type getFileParsingFilterType()
        {
            // The instance exists only so its runtime type can be returned.
            PFRParsingFilterPlugin fpfp = new PFRАDVParsingFilter();
            return fpfp.GetType();
        }
    }
}
