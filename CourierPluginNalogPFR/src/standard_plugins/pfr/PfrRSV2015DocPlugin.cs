/*
 * Derives from PfrRSV2014DocPlugin and only replaces version. base.init() first sets "РСВ_2014",
 * and this override then writes "РСВ_2015".
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.pfr;
using MelveLin.GUI;
using MelveLin.util;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr {
 /// <summary>
 /// Плагин обработки документов РСВ-2015
 /// </summary>
    [CourierDocPluginAttribute]
    class PfrRSV2015DocPlugin : PfrRSV2014DocPlugin {
        protected override void init() {
            base.init();

            version = "РСВ_2015";
        }


    }
}
