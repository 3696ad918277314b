/*
 * Two plugins for the ФССЭДО document with code ПодпЗастрМО: one views and edits it, the other
 * creates it and names its file. Viewing renders the stored content with an XSL stylesheet through
 * Saxon. Editing is refused for imported documents; otherwise, after editing, interaction headers
 * are added to the document XML and the form's transport XML is written to the file store.
 */
using System.Windows.Forms;
using System.IO;
using System.Xml;

using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;

using Courier.NET.DB;
using Courier.NET.VisualComponents;
using Courier.NET.engine;
using Courier.NET.GUI;

using Microsoft.CSharp;

using CourierNETLib.VisualComponents;
using ICSharpCode.SharpZipLib.Zip;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
	[CourierDocPlugin]
	public class FSSEDOEditSubEmplPlugin : DefaultEditDocPlugin
	{

		protected override void init()
		{
			base.init();
			docType = "ФССЭДО";
			code = "ПодпЗастрМО";
		}

        public override void view()
        {
            // Yields ФССЭДО_ПодпЗастрМО.xsl.saxon, read from the xml folder under the application
            // directory.
            string xslfilename = docType + "_" + code + ".xsl.saxon";
            byte[] xml = fixDocContent();

            byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/xml/" + xslfilename);

            GenericArmGUI.getInstance().showWithSaxon(document, xml, xsl, true);
        }

        /// <summary>
        /// Subclasses can override this to adjust the bytes before display; here the stored file is
        /// returned unchanged.
        /// </summary>
        protected virtual byte[] fixDocContent()
        {

            return document.getFile();
        }

        public override bool edit()
        {
            XmlNode docnode = document.getDocumentXmlNode();
            // For an IMPORTED source a warning is shown and false returned without calling the
            // base edit.
            if (XmlUtil.getAttrValue(docnode, "Источник") == "IMPORTED")
            {
                ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Данный документ был импортирован из внешнего ПО и не может быть отредактирован.\r\nВы можете загрузить новую отредактированную версию из файловой системы.");
                return false;
            }
            return base.edit();
        }

		protected override void afterEdit(CourierDocumentBaseForm form, XmlNode docnode)
		{
			base.afterEdit(form, docnode);

            XmlDocument doc = document.generateXmlHeaders(docnode);
            // Headers are regenerated from the edited node first, so both values are added to the
            // fresh XML before it is saved.
            document.addXmlDocHeader(document.getDocumentXmlNode(doc), "InteractionType", "2", true);
            document.addXmlDocHeader(document.getDocumentXmlNode(doc), "MessageType", "3", true);

            document.updateDocContentXML(doc);
            // The form must implement IGeneratingTransportXml; otherwise the cast yields null and
            // this call throws.
            engine.getFileStore().writeFile(document.Id, document.filename, (form as IGeneratingTransportXml).generateTransportXml());
        }

		protected override void beforeEdit(CourierDocumentBaseForm form)
		{
			form.Description = document.description;
		}

        /// <summary>
        /// Подправляет неправильные значения в Xml содержимого отправляемого документа.
        /// </summary>
        /// <param name="xml">Содержимое документа в Xml виде.</param>
        /// <returns></returns>
        protected virtual XmlDocument fixDocumentXml(XmlDocument xml)
        {
            // добавление СНИЛСа
            XmlNodeList snilses = xml.GetElementsByTagName("snils", "*");
            // Every snils element in any namespace gets a readableSnils attribute from its text;
            // the XML is changed in place.
            foreach (XmlNode snils in snilses)
            {
                XmlUtil.setAttrValue(snils, "readableSnils", TaxHelper.reformatSnils(snils.InnerText));
            }

            return xml;
        }
	}

    [CourierDocPlugin]
    public class FSSEDOCreateSubEmplMODocPlugin : FSSEDOCreateDocPluginBase
    {

        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "ПодпЗастрМО";
        }


        protected override string generateFileName(CourierDocument document)
        {

            // Sets a new dashless GUID on the document as a side effect, and the same GUID makes
            // the file name unique.
            document.GUID = TextUtils.getGUIDNoDashes();

            return "subscribeRecipientRequest_" + document.GUID + ".xml";
        }
    }
}
