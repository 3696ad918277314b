/*
 * Reuses GenericReportPlugin unchanged except for the parameters form, which is this plugin's
 * ReportParamsForm.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR;
using MelveLin.engine;
using Courier.NET.standard_actions;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class ReportPlugin : GenericReportPlugin
    {
        protected override IReportParamsForm createReportParamsForm()
        {
            return new ReportParamsForm();
        }
    }

}
