/*
 * Reuses the inherited parsing filter but requires version 5.06. isContentSuitable sets
 * requiredVersion just before delegating, and the dialog title names 5.06.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR.standard_plugins.nalog534.ION;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION506ParsingFilterPlugin : CourierPluginNalogPFR.standard_plugins.nalog534.ION.ION505ParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            this.requiredVersion = "5.06";
            return base.isContentSuitable();
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл ИОН версии 5.06:";
        }
    }
}
