/*
 * Parsing filter for pension-related СПВ-1 records. Inventories pass at any year, but СПВ-1
 * records must have a reporting year after 2009. parse adds the readable report period to the
 * headers, which fills the extra column named "Отч. период".
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.standard_plugins;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRIszlPensParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            int reportYear = getReportYear();
             // Unlike the 2010 filter, the year limit binds only the СПВ-1 branch, so an inventory
             // from any year reaches the base check.
             if (header.docType.Equals("ОПИСЬ_СВЕДЕНИЙ_ПЕРЕДАВАЕМЫХ_СТРАХОВАТЕЛЕМ") ||
			 ( header.docType.Equals("СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ") && header.docForm.Equals("СПВ-1") && reportYear>2009 ))
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений СЗВ (пенсия):";
        }

        /// <summary>
        /// Appends the readable report period to the headers. Returns false if base.parse fails,
        /// otherwise true.
        /// </summary>
        public override bool parse(string fullpath)
		{
            if (!base.parse(fullpath))
                return false;
            // The key must match the third name in getExtraColumnNames for the value to show in
            // that column.
            headers.Add("Отч. период", header.ReadableReportPeriod);
            return true;
		}

        public override string[] getExtraColumnNames()
        {
            // The first two names are assumed to match headers added by the base parse; only the
            // third is added here.
            return new string[] { "Тип документа", "Регистр. номер", "Отч. период" };
        }
    }
}
