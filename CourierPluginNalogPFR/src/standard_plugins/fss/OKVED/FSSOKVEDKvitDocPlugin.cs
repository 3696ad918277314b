/*
 * Registers the "ОКВЭД_Квит" receipt type created by the request plugin's polling. The receipt is
 * neither editable nor format-checked, and signature checking is switched off for it.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    [CourierDocPlugin]
    public class FSSOKVEDKvitDocPlugin : DefaultDocumentPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ОКВЭД_Квит";
            this.isEditApplicable = false;
            this.isFormatCheckApplicable = false;
        }

        public override bool isActionEnabled(string actionName)
        {
            // Returns false here, ahead of the base logic, for this receipt type.
            if (actionName == "CHECK_SIGNATURES") return false;
            return base.isActionEnabled(actionName);
        }
    }
}
