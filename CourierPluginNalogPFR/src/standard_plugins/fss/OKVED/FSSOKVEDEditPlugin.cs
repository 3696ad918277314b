/*
 * Displays an ОКВЭД_Заяв document by rendering its stored file with a Saxon stylesheet from the
 * xml folder next to the executable. fixDocContent is the hook through which subclasses can change
 * the bytes before rendering.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System.IO;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    [CourierDocPlugin]
    public class FSSOKVEDEditPlugin : DefaultEditDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ОКВЭД_Заяв";
        }

        public override void view()
        {
            // The name is built from the plugin's type and code, giving "ФСС_ОКВЭД_Заяв.xsl.saxon"
            // here.
            string xslname = docType + "_" + code + ".xsl.saxon";
            byte[] content = fixDocContent();
            byte[] xslContent = File.ReadAllBytes(Application.StartupPath + "/xml/" + xslname);
            GenericArmGUI.getInstance().showWithSaxon(document, content, xslContent, true);
        }

        /// <summary>
        /// The base version returns the stored file unchanged.
        /// </summary>
        protected virtual byte[] fixDocContent()
        {
            return document.getFile();
        }
    }
}
