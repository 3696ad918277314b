/*
 * Builds the extra columns shown for each file in the TC application picker. parse clears the
 * previous values, reads an XML file's header with MNSTCFileParser, and stores the seller INN and
 * KPP, two dates and the application number under the keys that getExtraColumnNames returns. Each
 * call replaces the previous file's values.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.mns;
    using Courier.NET.engine;
    using System;
    using System.IO;

    public class TCParsingFilterPlugin : DefaultFileParsingFilter
    {
        /// <summary>
        /// Holds the parser for the last XML file passed to parse. A non-XML file leaves it as it
        /// was.
        /// </summary>
        protected MNSTCFileParser header = null;

        public override bool parse(string fullpath)
        {
            this.headers.Clear();
            this.fullPath = fullpath;
            // Files that are not XML are accepted with no extra columns, because the headers were
            // already cleared.
            if (!Path.GetFileName(this.fullPath).ToUpper().EndsWith(".XML"))
            {
                return true;
            }
            this.header = new MNSTCFileParser("XDesc");
            this.header.parse(fullpath);
            // The keys must match getExtraColumnNames exactly so that the values land in their
            // columns.
            this.headers.Add("ИНН Прод.", this.header.INN);
            this.headers.Add("КПП Прод.", this.header.KPP);
            // Dates are written as day.month.year, so 6 November 2014 becomes 06.11.2014.
            this.headers.Add("Дата док.", this.header.DocDate.ToString("dd.MM.yyyy"));
            this.headers.Add("Дата НП", this.header.DocDateNP.ToString("dd.MM.yyyy"));
            this.headers.Add("Ном. заявления", this.header.NumDocNP);
            return true;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл заявления по Евразийскому союзу:";
        }

        public override bool isContentSuitable()
        {
            return base.isContentSuitable();
        }

        public override string[] getExtraColumnNames()
        {
            return new string[] { "ИНН Прод.", "КПП Прод.", "Дата док.", "Дата НП", "Ном. заявления" };
        }

        public string docTypeFilter { get; set; }
    }
}
