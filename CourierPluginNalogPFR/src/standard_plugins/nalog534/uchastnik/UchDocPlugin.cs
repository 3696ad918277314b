/*
 * Registers a document plugin for the UCHASTNIK type that keeps all base FNS document behaviour
 * and changes only the type.
 */
using System.Windows.Forms;

using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;

using MelveLin.util;

using CourierPluginNalogPFR.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.uchastnik
{
    [CourierDocPlugin]
    public class UchDocPlugin : BasicFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            // Set after base.init(), so this value wins over any type the base assigns.
            docType = "UCHASTNIK";
        }
    }

}
