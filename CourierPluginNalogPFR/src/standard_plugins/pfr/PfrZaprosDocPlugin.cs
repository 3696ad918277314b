/*
 * Declares the УточнениеПлатежей document type, also used by the request form, as editable, with
 * no description editing or format checking.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.pfr {
    [CourierDocPlugin]
    public class PfrZaprosDocPlugin : DefaultDocumentPlugin {

        protected override void init() {
            docType = "УточнениеПлатежей";
            isEditApplicable = true;	
            isEditDescApplicable = false;
            isFormatCheckApplicable = false;
        }
    }
}
