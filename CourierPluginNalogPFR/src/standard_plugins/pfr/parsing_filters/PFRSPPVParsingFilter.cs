/*
 * Accepts a file for import only when its parsed header's document type is exactly СППВ, then lets
 * the base filter run its remaining checks. Any other type is rejected at once. It also supplies
 * the import dialog caption.
 */
using System;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.util;
using MelveLin.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters
{
    class PFRSPPVParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();
            if (header.docType.Equals("СППВ"))
                return base.isContentSuitable();

            return false;
        }

        public override string getFileDialogTitle()
        {
            return "Импорт файлов СППВ";
        }
    }
}
