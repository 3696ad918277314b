/*
 * Reuses the whole EGRUL request creation flow for EGRIP. It changes only the document type and
 * supplies the EGRIP query form through the createEGRNForm hook.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.egrul
{
    public class CreateEGRIPRequestPlugin : CreateEGRULRequestPlugin
    {
        protected override void init()
        {
            docType = "EGRIP";
            code = "REQUEST";
        }

        protected override CourierDocumentBaseForm createEGRNForm()
        {
            return new EGRIPQueryForm(); 
        }

    }
}
