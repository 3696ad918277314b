/*
 * Accepts the older individual-record files of two header types dated 1997 to 2001 and gives their
 * dialog title.
 */
using System;

using MelveLin.util;


namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRIszl97ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int year = getReportYear();

            // The range is 1997 to 2001 inclusive, so a 2001 СТАРЫЕ_ИС_СЗВ-1 matches here, while
            // the 2001 filter handles other types.
            if ((header.docType.Equals("СТАРЫЕ_ИС_СЗВ") 
                || header.docType.Equals("СТАРЫЕ_ИС_СЗВ-1")
                ) && year>1996 && year<2002)
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений ИСЗЛ1997-2000гг:";
        }
    }
}
