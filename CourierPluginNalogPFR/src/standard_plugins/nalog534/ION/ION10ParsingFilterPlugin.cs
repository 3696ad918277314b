/*
 * Offers version 1.0 ИОН files in the file chooser. The suitability check and parsing go straight
 * to the base filter. Only the dialog title and the seven extra column names are set here.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR.standard_plugins.nalog534.ION;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    /// <summary>
    /// Filter for version 1.0 files; it adds no checks beyond the base filter.
    /// </summary>
    public class ION10ParsingFilterPlugin : IONParsingFilterPlugin
    {


        /// <summary>
        /// Unlike the 5.x filters, there is no header version test.
        /// </summary>
        public override bool isContentSuitable()
        {
            return base.isContentSuitable();
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл ИОН версии 1.0:";
        }

        public override bool parse(string fullpath)
        {
            return base.parse(fullpath);
        }

        public override string[] getExtraColumnNames()
        {
            return new string[] { "ИНН НП", "Дата док.", "Год", "Начало", "Конец", "Вид усл.", "Ответ" };
        }
    }
}
