/*
 * Creates ZIV documents by picking NALOG534ZIV when isFormat534Now reports the 534 format for ZIV,
 * otherwise the legacy ZIV type, and delegating to that plugin.
 */
using Courier.NET.engine;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class CreateZIVPluginAll : DefaultCreateDocPlugin
{
    protected override void init()
    {
        base.init();
        docType = "ZIVALL";
    }

    public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
    {
        bool newFormat = GenericDocPlugin.isFormat534Now("ZIV");
        doctype = newFormat ? "NALOG534ZIV" : "ZIV";

        ICreateDocPlugin plugin = null;
        plugin = engine.PluginsManager.getCreateDocPlugin(doctype);
        try
        {
            return plugin.createDoc(doctype, code, version, docToClone);
        }
        finally
        {
            // The document is copied back in finally, so it is available even after a failed
            // createDoc.
            document = plugin.getDocument() as CourierDocument;
        }
    }

}
}
