/*
 * Gives the receipt document, a plugin that takes its behaviour from FSSELNDocPlugin, its docType
 * and code.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPlugin]
    public class FSSELNAnswerKvitDocPlugin : FSSELNDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ЭЛН_Квит";
        }
    }
}
