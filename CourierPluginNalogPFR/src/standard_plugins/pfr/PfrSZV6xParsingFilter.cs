/*
 * Parsing filter that passes forms СЗВ-6-1 to СЗВ-6-4 and the "пачкаСВВ" and "СЗВ-М" document
 * types on to the base check, with no reporting-year limit.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;


namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PfrSZV6xParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            // Forms are matched on docForm and the last two on docType; any other file is
            // rejected.
            if (header.docForm.Equals("СЗВ-6-1") || header.docForm.Equals("СЗВ-6-2") || header.docForm.Equals("СЗВ-6-3") 
                || header.docForm.Equals("СЗВ-6-4") || header.docType.Equals("пачкаСВВ") || header.docType.Equals("СЗВ-М"))
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файлы СЗВ(М) или раздел 6 РСВ:";
        }
    }
}
