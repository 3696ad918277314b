/*
 * Creates an outgoing FSS subscription request with code ПодпСтр for the local organization.
 * createDoc asks the user to confirm, then builds and inserts the document record with its
 * headers. It writes the generated subscribeRequest XML to the file store and to a temp copy, and
 * leaves the document CHECKED. generateDocXmlContent builds that XML, and generateFileName names
 * the file.
 */
using MelveLin.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurer
{
    [CourierDocPlugin]
    public class FSSEDOCreateSubInsDocPlugin : FSSEDOCreateDocPluginBase
    {
        protected override void init()
        {
            base.init();
            code = "ПодпСтр";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            // Declining the warning returns null before anything is created or stored.
            if (!CourierGUI.Instance.showWarningDlg("Внимание! Перед подпиской на оповещения необходимо" +
                                                    " заключение соглашения об информационном взаимодействии" +
                                                    " между страхователем и региональным отделением Фонда." +
                                                    "\r\n(СФР заключает такие соглашения с организациями с" +
                                                    " численностью сотрудников не менее 2000)")) return null;
            setExtraParams();

            CourierAbonent localOrg = engine.LocalOrganization;

            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(doctype, code, version, TextUtils.getGUIDNoDashes() + ".xml", docDescription,
                localOrg.Id, getRecipientId(form), "CHECKED");

            selectGroupForPrimaryDocument(false);

            XmlDocument xml = document.generateXmlHeaders();
            XmlNode DocNode = document.getDocumentXmlNode(xml);
            XmlUtil.setAttrValue(DocNode, "Источник", "CREATED");

            document.GUID = TextUtils.getGUIDNoDashes();
            document.receiverAbnId = getRecipientId(null);
            beforeDocumentInserted(form);
            document.description = FSSEDOReference.getSubjectFSS("1");
            document.state = (document.getDocPlugin() as DefaultDocumentPlugin).getCheckedDocState();

            // The second init resets the document with a placeholder file name, the local
            // organization's mail server as recipient and state DRAFT. The header node built
            // earlier is then passed into the next generateXmlHeaders call.
            document.init(doctype, code, version, "tmp", document.description,
                localOrg.Id, localOrg.getMailServer().Id, "DRAFT");

            // generateFileName also replaces the GUID assigned above, so the final GUID is the one
            // embedded in the file name.
            document.filename = generateFileName(document);

            xml = document.generateXmlHeaders(DocNode);

            string doverGuid = FSSEDODoverUtil.selectDoverGuid(CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");
            XmlNode DocumentNode = document.getDocumentXmlNode(xml);

            if (!string.IsNullOrEmpty(doverGuid))
                document.addXmlDocHeader(DocumentNode, "DoverGUID", doverGuid);

            document.addXmlDocHeader(DocumentNode, "InteractionType", "2");
            document.addXmlDocHeader(DocumentNode, "MessageType", "1");

            // insert comes before the content update and the file writes, which use document.Id.
            document.insert();
            
            document.updateDocContentXML(xml);
            byte[] xmlBa = generateDocXmlContent();

            engine.getFileStore().writeFile(document.Id, document.filename, xmlBa);
            // A second copy is written under the temp path with the same file name.
            File.WriteAllBytes(GenericArmEngine.TempPath + @"/" + document.filename, xmlBa);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverGuid);

            document.updateDocState("CHECKED");

            return document.Id;
        }

        private byte[] generateDocXmlContent()
        {
            var xmlDocument = new XmlDocument();
            var root = XmlUtil.AppendNodeWithNamespace(xmlDocument, "subscribeRequest",
                "http://www.fss.ru/integration/types/sedo/arm/v01");
            var recipientList = XmlUtil.AppendNode(root, "recipientList");
            XmlUtil.AppendNode(recipientList, "regNum", CourierEngine.Instance.LocalOrganization.code);

            // The declaration is prepended by hand because the OuterXml of a document without an
            // XmlDeclaration node contains none. Encoding.UTF8.GetBytes adds no byte order mark.
            return Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n" + xmlDocument.OuterXml);
        }

        protected override string generateFileName(CourierDocument document)
        {
            document.GUID = TextUtils.getGUIDNoDashes();
            // Example: GUID abc123 gives subscribeRequest_abc123.xml. The GUID is also stored on
            // the document passed in.
            return "subscribeRequest_" + document.GUID + ".xml";
        }
    }
}
