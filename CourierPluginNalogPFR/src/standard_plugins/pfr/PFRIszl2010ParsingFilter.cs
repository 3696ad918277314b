/*
 * Parsing filter for СЗВ data from 2010 onward. It accepts a file, subject to the base check, when
 * it is an inventory or an insurance-contribution record of form СЗВ-6-1 or СЗВ-6-2, and the
 * reporting year is after 2009.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
        public class PFRIszl2010ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int reportYear = getReportYear();
            // The year test applies to both branches, e.g. an inventory for 2009 fails while a
            // СЗВ-6-2 for 2010 goes on to the base check.
            if (
			   (header.docType.Equals("ОПИСЬ_СВЕДЕНИЙ_ПЕРЕДАВАЕМЫХ_СТРАХОВАТЕЛЕМ") ||
			 ( header.docType.Equals("СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ") && ( header.docForm.Equals("СЗВ-6-1") || header.docForm.Equals("СЗВ-6-2")) ))

			  && reportYear>2009)
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений СЗВ с 2010:";
        }
    }
}
