/*
 * Reuses the 5.01 header parsing and columns for 5.05 files. The constructor swaps the version
 * that the base check compares against, and otherwise only the dialog title differs.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR.standard_plugins.nalog534.ION;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION505ParsingFilterPlugin : ION501ParsingFilterPlugin
    {
        /// <summary>
        /// Overrides the 5.01 default so only 5.05 headers match.
        /// </summary>
        public ION505ParsingFilterPlugin()
        {
            // The 5.06 subclass overwrites this value again inside isContentSuitable.
            this.requiredVersion = "5.05";
        }

        public override bool isContentSuitable()
        {
            return base.isContentSuitable();
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл ИОН версии 5.05:";
        }
    }
}
