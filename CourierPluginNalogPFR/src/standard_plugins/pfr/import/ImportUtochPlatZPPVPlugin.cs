/*
 * Imports ЗППВ payment clarification files on top of ImportUtochPlatDocPlugin, using
 * PFRZPPVParsingFilter's type as the parser.
 */
using System;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    public class ImportUtochPlatZPPVPlugin : ImportUtochPlatDocPlugin
    {

        protected override void init()
        {
            base.init();
            // This plugin sets code, not version as the sibling imports do, after the base setup
            // has run.
            code = "ЗППВ";
        }

        public override String getFileDialogFilter()
        {
            return "Файлы СФР|ПФР_" + getPFRCode() + "_??????_ЗППВ_*.xml;";
        }

        public override Type getFileParsingFilterType()
        {
            PFRZPPVParsingFilter p = new PFRZPPVParsingFilter();
            return p.GetType();
        }

    }
}
