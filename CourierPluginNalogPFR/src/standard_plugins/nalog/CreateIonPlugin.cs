/*
 * Creates request documents by delegation: whatever doctype is passed in, creation is forwarded to
 * the create plugin registered for NALOGION534.
 */
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class CreateIONPlugin : DefaultCreateDocPlugin
{
    protected override void init()
    {
        base.init();
        docType = "IONALL";
        checkRecipientEmailDomain = true;
    }

    public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
    {
        bool newFormat = true;
        doctype = newFormat ? "NALOGION534" : "ION-REQUEST";

        ICreateDocPlugin plugin = null;
        plugin = engine.PluginsManager.getCreateDocPlugin(doctype);
        try
        {
            return plugin.createDoc(doctype, code, version, docToClone);
        }
        finally
        {
            // The finally block takes the delegate's document even when createDoc throws, so this
            // plugin reports whatever the delegate managed to build.
            document = plugin.getDocument() as CourierDocument;
        }
    }

}
}
