/*
 * Creates letters to the tax service by delegation: the incoming doctype is replaced with
 * NALOG534NPLETTER, and the create plugin registered for it does the work.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class CreateLetterPlugin : DefaultCreateDocPlugin
{
    protected override void init()
    {
        base.init();
        docType = "NALOGLetter";
        checkRecipientEmailDomain = true;
    }

    public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
    {
        bool newFormat = true;
        doctype = newFormat ? "NALOG534NPLETTER" : "TEXT";

        ICreateDocPlugin plugin = null;
        plugin = engine.PluginsManager.getCreateDocPlugin(doctype);
        try
        {
            return plugin.createDoc(doctype, code, version, docToClone);
        }
        finally
        {
            // This runs in finally, so the delegate's document is copied back even if creation
            // throws, and getDocument on this plugin matches the delegate's.
            document = plugin.getDocument() as CourierDocument;
        }
    }

}
}
