/*
 * Imports СЗВ-СТАЖ files as a single-file PFR information import: after the base setup it sets
 * version "СЗВ-СТАЖ", and it reports PFRSZVStazhParsingFilter's type from a new instance as the
 * parser to use.
 */
using System;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    public class ImportPfrSZVStazhPlugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            version = "СЗВ-СТАЖ";
        }

        public override string getFileDialogFilter()
        {
            // The six "?" wildcards match exactly six characters between the PFR code and the form
            // name.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_??????_СЗВ-СТАЖ_*.xml;";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin p = new PFRSZVStazhParsingFilter();
            return p.GetType();
        }

    }
}
