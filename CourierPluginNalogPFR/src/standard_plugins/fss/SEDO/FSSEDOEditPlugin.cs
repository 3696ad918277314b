/*
 * Edits and displays ФССЭДО documents. Display applies an XSLT stylesheet chosen by document type
 * and code to either the stored file or bytes passed in, such as an unsaved preview. Editing
 * refuses imported documents and remembers the DoverGUID header before the form opens. After the
 * form closes, the headers are rebuilt and the saved content and file are replaced with the form's
 * newly generated transport XML.
 */
using System;
using System.Xml;
using System.IO;

using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;

using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
	[CourierDocPlugin]
    public class FSSEDOEditPlugin : DefaultEditDocPlugin
    {
        /// <summary>
        /// Holds the DoverGUID header read in edit(), because afterEdit needs to write it back onto
        /// the rebuilt node.
        /// </summary>
        protected string doverGUID = "";

        protected override void init()
        {
            base.init();
             docType = "ФССЭДО";
        }
		
		public override void view()
		{
            // Type "ФССЭДО" with code "10" loads "ФССЭДО_10.xsl.saxon" from the xml folder next to
            // the executable.
            string stylesheet = document.docType + "_" + document.Code + ".xsl.saxon";
            byte[] doc = fixDocContent(document.getFile());
            byte[] xsl = System.IO.File.ReadAllBytes( System.Windows.Forms.Application.StartupPath + "/xml/" + stylesheet);
            GenericArmGUI.getInstance().showWithSaxon(document, doc, xsl, true);
		}

        /// <summary>
        /// Shows bytes that have not been stored. The base form's preview uses this for documents
        /// still being edited.
        /// </summary>
        public void view(byte[] content)
        {
            string stylesheet = document.docType + "_" + document.Code + ".xsl.saxon";
            content = fixDocContent(content);
            byte[] xsl = System.IO.File.ReadAllBytes(System.Windows.Forms.Application.StartupPath + "/xml/" + stylesheet);
            GenericArmGUI.getInstance().showWithSaxon(document, content, xsl, true);
        }
		
		public override bool edit()
		{
                XmlNode docnode = document.getDocumentXmlNode();
                doverGUID = document.getHeader("DoverGUID");
                // A document whose source attribute is IMPORTED is never opened for editing.
                if (XmlUtil.getAttrValue(docnode, "Источник") == "IMPORTED") {
                    CourierGUI.Instance.showWarningMessage("Данный документ был импортирован из внешнего ПО и не может быть отредактирован.\r\nВы можете загрузить новую отредактированную версию из файловой системы.");
                    return false;
                }
                return base.edit();
		}
		#region Overriden methods
		/// <summary>
		/// The steps run in order: extra headers, source, then DoverGUID. The content XML is saved
		/// only after all headers are added, and the file is regenerated from the form.
		/// </summary>
		protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode)
		{
            base.afterEdit(form, docnode);
            
            FSSEDOBaseDocForm fssForm = form as FSSEDOBaseDocForm;
            fssForm.addExtraHeaders(docnode);
            
            document.addXmlDocHeader(docnode, "Источник", "CREATED", true);

            // The history entry and DoverGUID header are restored only when the document already
            // had a DoverGUID header.
            if (!String.IsNullOrEmpty(doverGUID)) {
                FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverGUID);
                document.addXmlDocHeader(docnode, "DoverGUID", doverGUID, true);
            }

            document.updateDocContentXML(docnode.OwnerDocument);
            engine.getFileStore().writeFile(document.Id, document.filename, fssForm.generateTransportXml());
        }

        /// <summary>
        /// Returns the bytes unchanged by default. Subclasses can adjust content before it is
        /// displayed.
        /// </summary>
        protected virtual byte[] fixDocContent(byte[] content)
        {
            return content;
        }

        protected override void beforeEdit(CourierDocumentBaseForm form)
        {
            // Overrides the base step without calling it, and copies only the stored description
            // into the form.
            form.Description = document.description;
        }
            
		#endregion		
	}
}
