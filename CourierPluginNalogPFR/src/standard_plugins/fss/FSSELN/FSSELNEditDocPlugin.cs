/*
 * Base edit plugin for sick-leave records: view picks an XSL template for the document version,
 * falls back to the unversioned one, and shows the content through Saxon. fixDocContent is the
 * hook subclasses override to choose which bytes are shown.
 */
using System.IO;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPluginAttribute()]
    public class FSSELNEditDocPlugin : DefaultEditDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФСС";
            code = "ЭЛН";
        }

        public override void view()
        {
            // For version "2" this gives "ФСС_ЭЛН_2.xsl.saxon"; an empty version gives
            // "ФСС_ЭЛН.xsl.saxon", because the underscore is added only when a version exists.
            string version = (string.IsNullOrEmpty(document.version) ? "" : "_") + document.version;
            string templateName = docType + "_" + code + version + ".xsl.saxon";

            MelveLin.util.RennefenLogger.infoDevMode("Ищем шаблон " + templateName);

            if (!File.Exists(System.Windows.Forms.Application.StartupPath + "/xml/" + templateName))
            {
                // The fallback name is not checked, so if it is also missing, ReadAllBytes throws
                // FileNotFoundException.
                templateName = docType + "_" + code + ".xsl.saxon";
            }

            byte[] contents = fixDocContent();
            
            MelveLin.util.RennefenLogger.infoDevMode("Открываем на просмотр с помощью шаблона " + templateName);

            byte[] xslData = File.ReadAllBytes(System.Windows.Forms.Application.StartupPath + "/xml/" + templateName);
            MelveLin.GUI.GenericArmGUI.getInstance().showWithSaxon(document, contents, xslData, true);
        }

        /// <summary>
        /// Returns the stored file unchanged by default.
        /// </summary>
        protected virtual byte[] fixDocContent()
        {
            return document.getFile();
        }
    }
}
