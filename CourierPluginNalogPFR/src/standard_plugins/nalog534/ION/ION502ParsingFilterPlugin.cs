/*
 * Parsing filter for 5.02 request files: it sets requiredVersion before reusing the 5.01
 * suitability check, and gives its own file dialog title.
 */
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.DB;
using System.Data.SqlClient;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION502ParsingFilterPlugin : ION501ParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            requiredVersion = "5.02";
            return base.isContentSuitable();
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл ИОН версии 5.02:";
        }
    }
}
