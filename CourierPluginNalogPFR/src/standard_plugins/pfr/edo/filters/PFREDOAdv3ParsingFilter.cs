/*
 * Parsing filter for АДВ-3 import. Content is suitable only when the parsed header's doc type
 * equals "АДВ-3" and the base class checks also pass. Any other doc type is rejected without
 * running those checks.
 */
using System;

using CourierPluginNalogPFR.standard_plugins.pfr.edo.import;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.filters
{
    public class PFREDOAdv3ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            var year = getReportYear();

            if (this.header.docType.Equals("АДВ-3"))
            {
                return base.isContentSuitable();
            }
            else
            {
                return false;
            }
        }

        public override string getFileDialogTitle()
        {
            return "Импорт файлов АДВ-3";
        }
    }
}
