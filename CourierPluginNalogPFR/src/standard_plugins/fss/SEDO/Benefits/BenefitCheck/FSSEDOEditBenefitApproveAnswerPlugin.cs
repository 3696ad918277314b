/*
 * Registers an edit plugin whose only change from its base is the document code it handles.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck {
    [CourierDocPlugin]
    public class FSSEDOEditBenefitApproveAnswerPlugin : FSSEDOEditPlugin {
        protected override void init() {
            base.init();

            // Assigned after base.init, so this value replaces any code set there.
            code = "ОтветНаПровВыплат";
        }
    }
}
