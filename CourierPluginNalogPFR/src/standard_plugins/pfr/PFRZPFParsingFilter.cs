/*
 * Parsing filter for НПФ applications: the four listed transfer, change, notice and choice
 * document types reach the base check, and every other type is rejected.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRZPFParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int reportYear = getReportYear();
            string docType = header.docType;
            // Only the document type is compared; the reporting year plays no part in the
            // decision.
            if (docType.Equals("ЗАЯВЛЕНИЕ_О_ПЕРЕХОДЕ_ИЗ_НПФ") || docType.Equals("ЗАЯВЛЕНИЕ_О_СМЕНЕ_НПФ")
                || docType.Equals("УВЕДОМЛЕНИЕ_НПФ") || docType.Equals("ЗАЯВЛЕНИЕ_О_ВЫБОРЕ_НПФ"))
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений (Заявление НПФ):";
        }
    }
}
