/*
 * Serves as the import entry point for all tax reporting files. It builds the file-dialog filter
 * and picks the concrete import plugin from the filename. The import is forwarded to that plugin,
 * which shares this plugin's multi-document context, and its resulting document is copied back.
 * Recipients are limited to active tax-agency abonents.
 */
using Courier.NET.standard_plugins.nalog;
using MelveLin.engine;
using Courier.NET.engine;
using Courier.NET.DB;
using System;
using System.IO;
using System.Linq;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.ut229;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class ImportNalogAllPlugin : DefaultImportDocPlugin
{
    protected override void init()
    {
        docType = "NALOGALL";
        checkRecipientEmailDomain = true;
    }

    public override string getFileDialogFilter()
    {
        var people = engine.LocalOrganization;
        // Extra prefixes come from NOFormat/ExtraNBOPrefixes, split on commas or semicolons with
        // empty entries dropped. For example, "X1;X2" with code 7701 adds
        // ;X1_*_7701*.xml;X2_*_7701*.xml.
        var NBOPrexes = engine.getSetting("NOFormat", "ExtraNBOPrefixes");
        var NBOPrexesList = NBOPrexes.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList<string>();
        var ndsAddFilter = $"NO_*_{people.code}*.xml";
        foreach (var pr in NBOPrexesList)
        {
            ndsAddFilter += $";{pr}_*_{people.code}*.xml";
        }
        return $"Файлы налоговой отчетности|O{people.code}_*_*_????????.txt;{ndsAddFilter};ДОХОД_2НДФЛ_*{people.code}*.xml;A?{people.code}*.*";
    }

    public override bool isExcludedFromAutoImportAsMainDocument(string filename)
    {
        var name_ = Path.GetFileName(filename).ToUpper();
        // TXT files are never excluded. NO_NDS. files and names with the 229 prefixes are skipped
        // when auto-importing main documents.
        if (name_.EndsWith(".TXT"))
            return false;
        return name_.StartsWith("NO_NDS.") || UT229ParsingFilterPlugin.isInNO229Prefixes(Path.GetFileName(filename));
    }

    public override bool import(string filename)
    {
        var name_ = Path.GetFileName(filename).ToUpper();

        IImportDocPlugin plugin = null;
        var doctype = "NALOGXML534";

        var country_code = "";
        var zip_index = "";

        // .TXT files go to NALOG534, and NO_NDFL2_ or ДОХОД_2НДФЛ_ files go to NALOG534NDFL. Every
        // other file goes to NALOGXML534.
        if (name_.EndsWith(".TXT"))
            doctype = "NALOG534";
        else if (name_.StartsWith("NO_NDFL2_") || name_.StartsWith("ДОХОД_2НДФЛ_"))
        {
            doctype = "NALOG534NDFL";
        }

        plugin = engine.PluginsManager.getImportDocPlugin(doctype, country_code, zip_index);
        //transfer multiDocContext reference
        plugin.multiDocContext = this.multiDocContext;
        try
        {
            return plugin.import(filename);
        }
        catch { throw; }
        finally
        {
            // The document is copied back in finally, so it is set even when the delegate throws.
            // The exception itself is rethrown unchanged.
            document = (CourierDocument)plugin.getDocument();
        }
    }

    protected override string getTargetAbonentsQuery()
    {
        // SQLFALSE supplies the adapter's false literal, so the blocked and deleted flags compare
        // correctly on each database type.
        return "ABN_TYPE='НО' " +
          "AND ABN_DELETED=" + engine.dbAdapter.SQLFALSE +
          " AND ABN_BLOCKED=" + engine.dbAdapter.SQLFALSE;
    }

    public override Type getFileParsingFilterType()
    {
        DefaultFileParsingFilter filter = new NalogParsingFilterPlugin();
        return filter.GetType();
    }

}
}
