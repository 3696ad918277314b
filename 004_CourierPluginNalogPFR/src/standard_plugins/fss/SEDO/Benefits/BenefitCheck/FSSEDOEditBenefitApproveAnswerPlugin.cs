using MelveLin.util;
using Courier.NET.controls;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.util;
using Courier.NET.tree;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck.forms;
using System.Windows.Forms;
using MelveLin.dialogs;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck {
    [CourierDocPlugin]
    public class FSSEDOEditBenefitApproveAnswerPlugin : FSSEDOEditPlugin {
        protected override void init() {
            base.init();

            code = "ОтветНаПровВыплат";
        }
    }
}
