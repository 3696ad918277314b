/*
 * Imports СППВ payment clarification files through the single-file PFR import, with
 * PFRSPPVParsingFilter's type as the parser and a dialog pattern built around the PFR code.
 */
using System;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;

namespace CourierPluginNalogPFR.standard_plugins.pfr.import
{
    [CourierDocPlugin]
    public class ImportUtochPlatSPPVPlugin : ImportPFRSvedOneFilePlugin
    {

        protected override void init()
        {
            base.init();
            // docType is overwritten after base.init as well as version, so these files are filed
            // under УточнениеПлатежей instead of the base's document type.
            docType = "УточнениеПлатежей";
            version = "СППВ";
        }

        public override String getFileDialogFilter()
        {
            return "Файлы СФР|ПФР_" + getPFRCode() + "_??????_СППВ_*.xml;";
        }

        public override Type getFileParsingFilterType()
        {
            PFRSPPVParsingFilter p = new PFRSPPVParsingFilter();
            return p.GetType();
        }

    }
}
