/*
 * Parsing filter for АДВ files: the questionnaire, exchange and duplicate application types reach
 * the base check, and any other type is rejected.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRАDVParsingFilter : PFRParsingFilterPlugin
    {
		public override bool isContentSuitable()
		{
			int reportYear = getReportYear();
			string docType = header.docType;
			// Only the document type is compared; the reporting year plays no part in the
			// decision.
			if (docType.Equals("АНКЕТА_ЗЛ") || docType.Equals("ЗАЯВЛЕНИЕ_ОБ_ОБМЕНЕ")
				|| docType.Equals("ЗАЯВЛЕНИЕ_О_ДУБЛИКАТЕ"))
				return base.isContentSuitable();
			else
				return false;
		}

        public override string getFileDialogTitle()
        {
            return "Выберите файл(ы) сведений АДВ-1, АДВ-2, АДВ-3:";
        }
    }
}
