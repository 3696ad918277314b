using System;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.standard_plugins;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Imports applications about non-state pension funds, using the ZPF parsing filter to choose
    /// the files.
    /// </summary>
    [CourierDocPlugin]
    public class ImportPfrZPFPlugin : ImportPFRSvedPlugin
    {
        protected override void init()
        {
            base.init();
            version = "ЗПФ";
        }
        public override System.Type getFileParsingFilterType()
        {
            // The instance exists only to get its runtime type. The engine creates its own filter
            // from the returned type.
            PFRParsingFilterPlugin fpfp = new PFRZPFParsingFilter();
            return fpfp.GetType();
        }
    }
}
