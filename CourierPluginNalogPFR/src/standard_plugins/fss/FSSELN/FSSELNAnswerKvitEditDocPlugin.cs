/*
 * Provides an edit plugin for the same receipt document type and code, inheriting all editing
 * behaviour from FSSELNEditDocPlugin.
 */
using Courier.NET.DB;
using System.Windows.Forms;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using CourierNETLib.VisualComponents;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;


namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPlugin]
    public class FSSELNAnswerKvitEditDocPlugin : FSSELNEditDocPlugin
    {
        /// <summary>
        /// base.init runs first so these docType and code values replace the base's defaults.
        /// </summary>
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ЭЛН_Квит";
        }
    }
}
