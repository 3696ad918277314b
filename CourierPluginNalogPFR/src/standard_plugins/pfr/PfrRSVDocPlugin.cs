/*
 * Plugin for РСВ reports. It keeps the base PFR document setup and then sets the version to РСВ,
 * which the type column shows as РСВ.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using System.Windows.Forms;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr {
    /// <summary>
    /// Плагин обработки документа типа РСВ
    /// </summary>
    [CourierDocPlugin]
    public class PfrRSVDocPlugin : PfrDocPlugin {
        protected override void init() {
            base.init();
            version = "РСВ";
        }
    }
}
