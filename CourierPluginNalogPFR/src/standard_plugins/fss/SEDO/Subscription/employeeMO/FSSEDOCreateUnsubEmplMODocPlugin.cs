/*
 * Creates ОтписЗастрМО documents through the shared SEDO creation base and names each file after a
 * GUID that is stored on the document.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    [CourierDocPlugin]
    public class FSSEDOCreateUnsubEmplMODocPlugin : FSSEDOCreateDocPluginBase
    {
        protected override void init()
        {
            base.init();
            code = "ОтписЗастрМО";
        }


        protected override string generateFileName(CourierDocument document)
        {
            // This assignment is a side effect on the document, and it keeps document.GUID equal
            // to the GUID in the returned file name.
            document.GUID = TextUtils.getGUIDNoDashes();
            return "unsubscribeRecipientRequest_" + document.GUID + ".xml";
          
        }
    }
}
