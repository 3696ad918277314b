/*
 * Import plugin for a powers of attorney list request file, with code "ЗапросМЧД", message type
 * "202" and interaction type "2". Every file passes customCheck, FSSEDOCheckDoverDocPlugin does
 * the checking, and the file dialog offers only the powerOfAttorneyListRequest_*.xml pattern.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [CourierDocPlugin]
    public class FSSEDOImportDoverListRequestPlugin : ImportFSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ЗапросМЧД";
            messageType = "202";
            InteractionType = "2";
        }  

        protected override bool customCheck(string filename)
        {
            return true;
        }

        protected override DefaultCheckDocPlugin getCheckPlugin()
        {
            return new FSSEDOCheckDoverDocPlugin();
        }

        public override string getFileDialogFilter()
        {
            return FSSEDOReference.getSubjectFSS(messageType) + "|powerOfAttorneyListRequest_*.xml";
        }
    }
}
