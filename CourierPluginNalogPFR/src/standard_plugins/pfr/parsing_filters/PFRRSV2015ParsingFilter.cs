/*
 * Decides whether an imported file's header fits this РСВ-2 import using header fields alone: the
 * first expression admits the listed forms, then a second check can only turn that result to
 * false. getFileDialogTitle gives the import dialog caption.
 */
using MelveLin.GUI;
using MelveLin.pfr;
using MelveLin.util;
using MelveLin.engine;

using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr.parsing_filters
{
    class PFRRSV2015ParsingFilter : PFRRSVParsingFilter
    {

        public override bool isContentSuitable()
        {
            // RSV2_2015 files are accepted only for the years 2015 or 2016, and only when their
            // registration number matches the local organisation.
            bool result = header.docForm == "РСВ2_2014" || header.docForm == "АДВ-6-2" || header.docForm == "СЗВ-6-4" ||
                (header.docForm == "РСВ2_2015" && (header.reportingYear == "2015" || header.reportingYear == "2016"));

            // Example: a РСВ2_2015 header for 2016 whose regNumber differs from the local
            // organisation's code passes the first test, then is set to false here.
            if (header.docForm == "РСВ2_2015" && header.regNumber != CourierEngine.Instance.LocalOrganization.code)
                result = false;
            
            return result;
        }

        public override string getFileDialogTitle()
        {
            return "Импорт сведений РСВ-2 с 2014 года";
        }
    }
}
