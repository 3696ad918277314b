/*
 * Import plugin that brings ЕФС-1 files in as СведПФР_ЭДО documents in ЭДО mode, parsing them
 * through PFREFS1ParsingFilter.
 */
using System;

using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;
using CourierPluginNalogPFR.standard_plugins.pfr.edo.filters;


namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.import
{     [CourierDocPluginAttribute]
    public class ImportPfrEDOEfs1DocPlugin : ImportPFRSvedOneFilePlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "СведПФР_ЭДО";
            this.version = "ЕФС-1";
            this.description = "ЕФС-1";
            this.isPFREDOMode = true;
        }

        public override string getFileDialogFilter()
        {
            // Unlike the АДВ plugins, every pattern here embeds getPFRCode(), so only files
            // carrying that code are offered. The '??????' part matches exactly six characters.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_ЕФС-1_*.xml;ПФР_" + getPFRCode() + "_??????_ЕФС-1_*.xml;";
        }
        public override Type getFileParsingFilterType()
        {
            var filter = new PFREFS1ParsingFilter();
            return filter.GetType();
        }
        protected override string generateDescription(string firstDocType)
        {
            // Returns the value init set, "ЕФС-1", unless description is changed afterwards.
            return this.description;
        }
    }
}
