/*
 * Reuses the inherited ZIV creation plugin unchanged, except that init runs the base setup first
 * and then sets the document type to ZIV.
 */
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{

    [CourierDocPluginAttribute]
    public class CreateZIVPluginOld : nalog534.ZIV.CreateZIVPlugin
    {
        protected override void init()
        {
            base.init();
            // Assigned after base.init(), so it replaces any document type the base setup chose.
            docType = "ZIV";
        }
    }
}
