/*
 * Imports СЗВ-М files as a single-file PFR information import: after the base setup it sets
 * version "СЗВ-М", reports PFRSZVMParsingFilter's type from a new instance, and filters the dialog
 * to ПФР_<code>_<six characters>_СЗВ-М_*.xml.
 */
using System;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    public class ImportPfrSZVMPlugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            version = "СЗВ-М";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin p = new PFRSZVMParsingFilter();
            return p.GetType();
        }

        public override string getFileDialogFilter()
        {
            return "Файлы СФР|ПФР_" + getPFRCode() + "_??????_СЗВ-М_*.xml;";
        }

    }
}
