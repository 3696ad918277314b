/*
 * Filters picked files for version 5.01 information requests. parse reads an XML file with
 * MNSION5FileParser and fills the extra display columns from it. isContentSuitable later requires
 * that parse produced a header with the required version before asking the base filter.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.mns;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION501ParsingFilterPlugin : IONParsingFilterPlugin
    {
        protected MNSION5FileParser header5;
        /// <summary>
        /// Protected so that derived filters can require another version.
        /// </summary>
        protected string requiredVersion = "5.01";
        public override bool isContentSuitable()
        {
            // header5 is set only by parse on an XML file; otherwise the content is not suitable.
            if (header5 == null || header5.Version != requiredVersion) return false;
            return base.isContentSuitable();
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл ИОН версии 5.01:";
        }


        public override string[] getExtraColumnNames()
        {
            return new string[] { "ИНН НП", "Дата док.", "Год", "Начало", "Конец", "Вид усл.", "Ответ" };
        }

        /// <summary>
        /// Clears earlier results first, so a failed or non-XML pick leaves no stale header behind.
        /// </summary>
        public override bool parse(string fullpath)
        {
            headers.Clear();
            header5 = null;
            fullPath = fullpath;

            string extension = System.IO.Path.GetFileName(fullPath).ToUpper();
            // The name is upper-cased, so ".xml" and ".XML" both pass. Other files return true
            // with empty headers and header5 still null.
            if (!extension.EndsWith(".XML")) return true;

            header5 = new MNSION5FileParser("XDesc");
            
            header5.parse(fullpath);
            headers.Add("ИНН НП", header5.INN);
            headers.Add("Дата док.", header5.FileDate.ToString("dd.MM.yyyy"));
            headers.Add("Год", header5.PeriodYear);
            // Missing period dates show as empty columns.
            headers.Add("Начало", header5.DateFrom.HasValue ? header5.DateFrom.Value.ToString("dd.MM.yyyy") : "");
            headers.Add("Конец", header5.DateTo.HasValue ? header5.DateTo.Value.ToString("dd.MM.yyyy") : "");
            headers.Add("Вид усл.", header5.GetServiceName(header5.ServiceCode));
            headers.Add("Ответ", header5.ReplyType);
            return true;
        }
    }
}
