/*
 * Registers the check plugin for Rosstat statistical reports under the prefixed type "отчетСтат"
 * with code "отчет". All checking behaviour is inherited.
 */
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSCheckDocPlugin:DefaultCheckDocPlugin {
        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат";
            code = "отчет";
        }
    }
}
