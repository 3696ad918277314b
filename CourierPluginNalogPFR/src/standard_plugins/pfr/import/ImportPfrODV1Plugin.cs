/*
 * Imports ОДВ-1 files as a single-file PFR information import: sets version "ОДВ-1", reports the
 * parsing filter type from a fresh PFRODV1ParsingFilter, and limits the dialog to ПФР_<code>_<six
 * characters>_ОДВ-1_*.xml.
 */
using System;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{

    [CourierDocPlugin]
    public class ImportPfrODV1Plugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            version = "ОДВ-1";
        }

        public override string getFileDialogFilter()
        {
            return "Файлы СФР|ПФР_" + getPFRCode() + "_??????_ОДВ-1_*.xml;";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin p = new PFRODV1ParsingFilter();
            return p.GetType();
        }
    }
}
