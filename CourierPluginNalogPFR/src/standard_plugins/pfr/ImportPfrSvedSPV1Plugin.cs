/*
 * Single-file import of СПВ-1 or СПВ-2 data. parseInputFiles runs the base parsing, then walks the
 * parsed files and sets the document version from each file's docType. It rejects a batch that
 * mixes both kinds and raises a "WARN" message for a СПВ-1 file with a reporting year of 2014 or
 * later. The extended completeness check is overridden with an empty body.
 */
using System;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.standard_plugins;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.pfr.import;
using MelveLin.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class ImportPfrSvedSPV1Plugin : ImportPFRSvedOneFilePlugin
    {
        protected override void init()
        {
            base.init();
            version = "СПВ-1";
        }
        public override System.Type getFileParsingFilterType()
        {
            PFRParsingFilterPlugin fpfp = new PfrSPV1ParsingFilter();
            return fpfp.GetType();
        }

        /// <summary>
        /// The base parse must run first because the loop reads parsedPFRFiles, which it fills.
        /// </summary>
        protected override void parseInputFiles(string[] attnames)
        {
            base.parseInputFiles(attnames);
            // The flags live outside the loop, so a mix is caught whichever kind comes first, e.g.
            // СПВ-2 then СПВ-1 throws at the second file.
            bool is_sev1 = false;
            bool is_sev2 = false;
            foreach (PFRFileParser parser in parsedPFRFiles)
            {
                string errmsg = "Нельзя импортировать в одной пачке документы СПВ-1 и СПВ-2";
                string warn = "";
                if (parser.docType == "СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ")
                {
                    is_sev1= true;
                    version="СПВ-1";
					// Int16.Parse throws on a non-numeric year; a year of "2014" or more sets the
					// warning, "2013" does not.
					if(Int16.Parse(parser.reportingYear)>=2014) warn = "Для импорта выбран документ по форме СПВ-1 "+parser.reportingYear+" года! Согласно внесенным изменениям в постановление Правления Пенсионного фонда Российской Федерации от 31 июля 2006 г. № 192п, с 01.01.2014г прием сведений персонифицированного учета за межрасчетный период для установления застрахованному лицу трудовой пенсии осуществляется по новой форме «Сведения о периоде работы застрахованного лица для установления трудовой пенсии» (СПВ-2)";
                    // The mixing check runs before the warning is raised, so a mixed batch reports
                    // the mixing error.
                    if (is_sev2) throw new Exception(errmsg);
                }

                if (parser.docType == "СВЕДЕНИЯ_О_СТРАХОВОМ_СТАЖЕ_ЗЛ_ДЛЯ_УСТАНОВЛЕНИЯ_ПЕНСИИ")
                {
                    is_sev2 = true;
                    version = "СПВ-2";
                    if (is_sev1) throw new Exception(errmsg);
                }
				
				// The warning is thrown, which stops the loop at that file before its version is
				// written to the document.
				if(!string.IsNullOrWhiteSpace(warn)) throw new RegularExceptionWithMessage(warn, "WARN");

                // Files of any other docType leave version unchanged, so the document keeps the
                // last matched kind.
                document.version = version; //СВЕДЕНИЯ_О_СТРАХОВОМ_СТАЖЕ_ЗЛ_ДЛЯ_УСТАНОВЛЕНИЯ_ПЕНСИИ СВЕДЕНИЯ_О_СТРАХОВЫХ_ВЗНОСАХ_И_СТРАХОВОМ_СТАЖЕ_ЗЛ
            }

        }

        /// <summary>
        /// Overridden with an empty body, so no extended completeness check runs for this import.
        /// </summary>
        protected override void checkDocComplectExt()
        {
        }
    }
}
