/*
 * Import plugin that brings АДВ-3 files in as СведПФР_ЭДО documents in ЭДО mode. It parses them
 * with PFREDOAdv3ParsingFilter and gives each one a fixed description.
 */
using CourierPluginNalogPFR.standard_plugins.pfr.edo.filters;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using Courier.NET.engine;
using System;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.import
{
    [CourierDocPluginAttribute]
    public class ImportPfrEDOAdv3Plugin : ImportPFRSvedOneFilePlugin
    {
        protected override void init()
        {
            base.init();
            docType = "СведПФР_ЭДО" ;
            version = "АДВ-3";
            description = "АДВ-3";
            isPFREDOMode = true;
        }

        public override string getFileDialogFilter()
        {
            // Three patterns joined by ';'. The first two embed getPFRCode(); the third puts six
            // '?' wildcards in its place, each matching exactly one character.
            return "Файлы СФР|ПФР_" + getPFRCode() + "_АДВ-3_*.xml;ПФР_" + getPFRCode() + "_??????_АДВ-3_*.xml;ПФР_??????_АДВ-3_*.xml";
        }
        public override Type getFileParsingFilterType()
        {
            var filter = new PFREDOAdv3ParsingFilter();
            return filter.GetType();
        }
        protected override string generateDescription(string firstDocType)
        {
            // This is the same fixed text the АДВ-2 plugin uses.
            return "Заявление об изменении анкетных данных зарегистрированного лица, содержащихся на индивидуальном лицевом счете";
        }
    }
}
