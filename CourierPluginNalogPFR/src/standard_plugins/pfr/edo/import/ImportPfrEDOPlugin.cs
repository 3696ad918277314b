/*
 * Imports files whose names carry the version marker, reusing the base one-file import and
 * changing only that marker and the open-dialog filter built from it.
 */
using CourierPluginNalogPFR.standard_plugins.pfr.import;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.import
{
    public class ImportPfrEDOPlugin : ImportPFRSvedOneFilePlugin
    {
        protected override void init()
        {
            base.init();

            version = "ФАЙЛЭДО";
        }

        public override string getFileDialogFilter()
        {
            return getFileDlgMaskForDocument();
        }

        protected string getFileDlgMaskForDocument(string docMaskType = "")
        {
            // Null or empty falls back to version, so the no-argument call above filters on this
            // plugin's own marker.
            if (string.IsNullOrEmpty(docMaskType))
                docMaskType = version;

            string result = "Файлы СФР|ПФР_" + getPFRCode() + "_" + docMaskType + "_*.xml;ПФР_" + getPFRCode() + "_??????_" + docMaskType + "_*.xml;ПФР_??????_" + docMaskType + "_*.xml";
            string sfr = getSFRCode();
            // SFR patterns are appended only when a code exists, avoiding patterns with an empty
            // code segment.
            if (!string.IsNullOrEmpty(sfr))
            {
                result = result + ";ПФР_" + sfr + "_??????_" + docMaskType + "_*.xml;ПФР_" + sfr + "_" + docMaskType + "_*.xml";
            }
            return result;
        }
    }
}
