/*
 * Accepts parsed individual-record files of three header types with report years 2002 to 2010 and
 * supplies their dialog title.
 */
using System;

using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRIszl2002ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();

            // Years are checked inclusive on both ends: 2002 and 2010 pass, while 2001 and 2011
            // fail, whatever the type.
            if ((header.docType.Equals("ВЕДОМОСТЬ_УПЛАТЫ")
                || header.docType.Equals("ИС_СЗВ-4-1")
                || header.docType.Equals("ИС_СЗВ-4-2")
                ) && year>2001 && year<=2010)
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений ИС ЗЛ 2002-2009гг";
        }
    }
}
