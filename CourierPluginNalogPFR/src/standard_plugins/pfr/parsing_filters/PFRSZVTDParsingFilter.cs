/*
 * Accepts a file for import only when its parsed header's document type is exactly СЗВ-ТД and the
 * base filter's own checks also pass. Every other type is rejected without reaching them. It also
 * supplies the import dialog caption.
 */
using System;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters;

namespace CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters
{
    public class PFRSZVTDParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("СЗВ-ТД"))
                return base.isContentSuitable();

            return false;
        }

        public override string getFileDialogTitle()
        {
            return "Импорт файлов СЗВ-ТД";
        }
    }
}
