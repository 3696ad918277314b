/*
 * Configures the base request plugin for ION-REQUEST documents with code 1166101 in format 5.05.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using CourierPluginNalogPFR;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    /// <summary>
    /// Request plugin pinned to format version 5.05.
    /// </summary>
    public class ION505DocPlugin : CourierPluginNalogPFR.standard_plugins.nalog.NalogIONPlugin
    {
         
        protected override void init()
        {
            this.docType = "ION-REQUEST";
            this.code = "1166101";

            // This is a pinned literal, whereas the 5.06 plugin reads a shared constant.
            this.version = "5.05";

            isEditDescApplicable = false;
        }
    }
}
