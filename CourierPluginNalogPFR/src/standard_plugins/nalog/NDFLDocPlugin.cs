/*
 * Plugin for the NALOG534NDFL document type that enables NorraVel export. The main document is
 * exported with the "report" prefix and every attachment with "reportAttachment".
 */
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    [CourierDocPlugin]
    public class NDFLDocPlugin : DefaultFNSDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "NALOG534NDFL";
        }

        public override bool isExportableForNorravel()
        {
            return true;
        }

        protected override string getNorraVelDocType(string filename, string docType)
        {
            if(docType == NORRAVEL_MAIN) return "report";
            else return "reportAttachment";
        }
    }
}
