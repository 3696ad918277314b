/*
 * Keeps all of PfrRSVDocPlugin's setup but labels documents with version "РСВ_2014". The attach
 * action opens a file dialog with a title.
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
 /// Плагин обработки документов РСВ-2014/2015
 /// </summary>
    [CourierDocPluginAttribute]
    class PfrRSV2014DocPlugin : PfrRSVDocPlugin {
        protected override void init() {
            // The parent is set up first, so only version is replaced here.
            base.init();

            version = "РСВ_2014";

        }


        protected override void performAttachAction() {
            string sel = GenericArmGUI.showOpenFileDlg("Выберите файл для вложения", "");
            
        }


    }
}
