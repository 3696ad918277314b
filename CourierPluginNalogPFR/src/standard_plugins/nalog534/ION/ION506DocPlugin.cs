/*
 * Configures an information-request document plugin. init sets the document type, code 1166101 and
 * the current version constant, and turns off description editing, all without calling the base
 * init.
 */
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using CourierPluginNalogPFR;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    public class ION506DocPlugin : CourierPluginNalogPFR.standard_plugins.nalog.NalogIONPlugin
    {
         
        protected override void init()
        {
            this.docType = "ION-REQUEST";
            this.code = "1166101";

            this.version = CURRENT_IOU_VERSION;

            isEditDescApplicable = false;
        }
    }
}
