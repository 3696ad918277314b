/*
 * Accepts parsed 2001-year individual-record files of two header types and gives their dialog
 * title.
 */
using System;

using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRIszl2001ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();

            // Both the type and a report year of exactly 2001 must match. For example, an
            // СВОДНАЯ_ВЕДОМОСТЬ from 2002 is rejected here.
            if ((header.docType.Equals("СВОДНАЯ_ВЕДОМОСТЬ") 
                || header.docType.Equals("СТАРЫЕ_ИС_СЗВ-3")
                ) && year == 2001)
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений ИСЗЛ2001г:";
        }
    }
}
