/*
 * Parsing filter that passes only "ЗАЯВЛЕНИЕ_О_ВЫБОРЕ_УК" documents on to the base check and
 * rejects everything else.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRZVUKParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int reportYear = getReportYear();
            // Only the document type is compared; the reporting year plays no part in the
            // decision.
            if (header.docType.Equals("ЗАЯВЛЕНИЕ_О_ВЫБОРЕ_УК"))
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Импорт заявления о выборе УК";
        }
    }
}
