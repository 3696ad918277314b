/*
 * Document plugin for РСВ_2014 reports. It sets its version tag after the inherited РСВ setup so
 * that the base value is overwritten, and it overrides the attach action with an open-file dialog.
 */
using System;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.pfr.sved
{
	/// <summary>
	/// Summary description for PfrRSV2014DocPlugin.
	/// </summary>	
    [CourierDocPlugin]
    class PfrRSV2014DocPlugin : PfrRSVDocPlugin
    {
        protected override void init()
        {
            base.init();

            version = "РСВ_2014";
        }

        protected override void performAttachAction()
        {
            String file;
            file = GenericArmGUI.showOpenFileDlg("Выберите файл для вложения", "");
        }
    }
}
