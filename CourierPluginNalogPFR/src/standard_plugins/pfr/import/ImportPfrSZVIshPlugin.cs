/*
 * Imports СЗВ-ИСХ files as a single-file PFR information import: sets that version, reports
 * PFRSZVIshParsingFilter's type from a new instance, and filters the dialog to ПФР_<code>_<six
 * characters>_СЗВ-ИСХ_*.xml.
 */
using System;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{

    [CourierDocPlugin]
    public class ImportPfrSZVIshPlugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            version = "СЗВ-ИСХ";
        }

        public override string getFileDialogFilter()
        {
            return "Файлы СФР|ПФР_" + getPFRCode() + "_??????_СЗВ-ИСХ_*.xml;";
        }

        public override Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin p = new PFRSZVIshParsingFilter();
            return p.GetType();
        }

    }

}
