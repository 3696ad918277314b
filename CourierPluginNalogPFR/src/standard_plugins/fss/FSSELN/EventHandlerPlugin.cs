/*
 * Sets up version-specific edit plugins for the reply document. V11 only fixes the version. After
 * editing, V20 adds the source header and, if present, the inherited doverGUID header. It then
 * saves the content XML, logs history and overwrites the stored file with freshly generated
 * transport XML.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using System.Xml;
using CourierNETLib.VisualComponents;
using MelveLin.util;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    public class FSSELNAnswerEditDocPlugin11 : FSSELNAnswerEditDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.version = "V11";
        }
    }

    public class FSSELNAnswerEditDocPlugin20 : FSSELNAnswerEditDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.version = "V20";
        }
        /// <summary>
        /// The content XML is saved through the node's OwnerDocument, so headers added to docnode
        /// just before are included. The stored file keeps its filename but gets new bytes from the
        /// edited form.
        /// </summary>
        protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode)
        {           
            FSSELNEditForm20 frm = ((FSSELNEditForm20)form);
            document.addXmlDocHeader(docnode, "Источник", "CREATED", true);
            if (!string.IsNullOrEmpty(doverGUID))
            {
                document.addXmlDocHeader(docnode, "DoverGUID", doverGUID, true);
            }

            document.updateDocContentXML(docnode.OwnerDocument);
            FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverGUID);
            engine.getFileStore().writeFile(document.Id, document.filename, ((IGeneratingTransportXml)frm).generateTransportXml());
        }

        /// <summary>
        /// Returns the stored file bytes unchanged as the document content.
        /// </summary>
        protected override byte[] fixDocContent()
        {
            return document.getFile();
        }

    }  
}
