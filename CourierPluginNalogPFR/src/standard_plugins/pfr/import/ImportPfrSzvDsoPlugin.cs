/*
 * Imports СЗВ-ДСО files as a single-file PFR information import: sets that version and reports
 * PFRSZVDSOParsingFilter's type from a new instance as the parser.
 */
using System;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    public class ImportPfrSzvDsoPlugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            version = "СЗВ-ДСО";
        }

        public override string getFileDialogFilter()
        {
            // Two patterns are accepted, one with a six-character segment after the PFR code and
            // one without it.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_СЗВ-ДСО_*.xml;ПФР_" + getPFRCode() + "_??????_СЗВ-ДСО_*.xml";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin p = new PFRSZVDSOParsingFilter();
            return p.GetType();
        }

    }
}
