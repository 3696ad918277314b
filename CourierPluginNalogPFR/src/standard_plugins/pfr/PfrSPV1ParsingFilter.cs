/*
 * Parsing filter that passes СПВ-1 forms and pension-record documents of the СПВ-2 type to the
 * base check, with no limit on reporting year.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.VisualControls;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PfrSPV1ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int reportYear = getReportYear();
            // Form is tested first, then type, so a file matching either one is accepted.
            if (header.docForm.Equals("СПВ-1")
                || header.docType.Equals("СВЕДЕНИЯ_О_СТРАХОВОМ_СТАЖЕ_ЗЛ_ДЛЯ_УСТАНОВЛЕНИЯ_ПЕНСИИ"))
                return base.isContentSuitable();           
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений СПВ-1 или СПВ-2:";
        }

    }
}
