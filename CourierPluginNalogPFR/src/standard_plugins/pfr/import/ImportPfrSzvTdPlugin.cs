/*
 * Imports СЗВ-ТД files as a single-file PFR information import: sets that version and reports
 * PFRSZVTDParsingFilter's type from a new instance as the parser.
 */
using System;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    public class ImportPfrSzvTdPlugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            version = "СЗВ-ТД";
        }

        public override string getFileDialogFilter()
        {
            // Unlike the other single-file imports here, this pattern has no six-character segment
            // after the PFR code.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_СЗВ-ТД_*.xml;";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin p = new PFRSZVTDParsingFilter();
            return p.GetType();
        }

    }
}
