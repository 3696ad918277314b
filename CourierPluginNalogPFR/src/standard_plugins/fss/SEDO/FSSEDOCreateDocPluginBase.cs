/*
 * Creates a new ФССЭДО document from an edit form in a fixed order. It loads the form, initialises
 * a DRAFT record addressed to the local organization's mail server, and lets the user edit it. It
 * then takes the transport XML and description from the form, which must derive from
 * FSSEDOBaseDocForm, and adds headers. The record is inserted only after that, and then the file
 * and history are written. If no form is found or the user cancels the edit, the method returns
 * null before anything is stored. Subclasses choose the file name and may prefill the form.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using MelveLin.engine;
using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierNETLib.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
    public class FSSEDOCreateDocPluginBase : Courier.NET.engine.DefaultCreateDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "FSSEDOBASE";
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            CourierAbonent local = engine.LocalOrganization;

		    // These are stored in plugin fields because createEditForm and generateFileName read
		    // them from there.
		    this.docType = doctype;
		    this.code = code;
		    this.version = version;

            setExtraParams();

            AvailableRecipientType = "ФСС";

            CourierDocumentBaseForm docCreateForm = createEditForm();
            if (docCreateForm == null) return null;

            docCreateForm.init(engine);

            document = new CourierDocument(engine.getDBConnection(), engine);
            // The record starts as DRAFT with the placeholder file name "tmp". The real name is
            // assigned only after editing.
            document.init(doctype, code, version, "tmp", docCreateForm.Description, local.Id, getRecipientId(docCreateForm), "DRAFT");

            // For a clone-like creation, both link ids point to the original document.
            if (originalDocument != null) {
                document.relatedDocId = document.relatedOriginalDocId = originalDocument.Id;
            }

            XmlDocument headerXmlDoc = document.generateXmlHeaders();
            XmlNode docXmlNode = document.getDocumentXmlNode(headerXmlDoc);
            docCreateForm.Document = document;
            fillEditForm(docCreateForm);
            beforeDocumentEdit(docCreateForm);

            // If the edit is cancelled, the method returns null before insert(), so nothing
            // reaches the database.
            if (!docCreateForm.edit(docXmlNode)) return null;

            byte[] val = (docCreateForm as IGeneratingTransportXml).generateTransportXml();
            document.description = (docCreateForm as FSSEDOBaseDocForm).generateDescription();
            document.state = (document.getDocPlugin() as DefaultDocumentPlugin).getCheckedDocState();
            document.filename = generateFileName(document);

			if (GenericArmEngine.devMode) File.WriteAllBytes(GenericArmEngine.TempPath + "/" + document.filename, val);

            // Reads the node again from the same header document, so the headers added below are
            // part of what updateDocContentXML saves.
            XmlNode docNode = document.getDocumentXmlNode(headerXmlDoc);
            (docCreateForm as FSSEDOBaseDocForm).addExtraHeaders(docNode);

            var doverType = "";
            // Only when InteractionType is not "3" is the user asked to choose a value, and an
            // empty choice adds no DoverGUID header.
            if (document.getXmlDocHeader(docNode, "InteractionType") != "3") {
                doverType = FSSEDODoverUtil.selectDoverGuid(Courier.NET.engine.CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");
                if (!String.IsNullOrEmpty(doverType)) {
                    document.addXmlDocHeader(docNode, "DoverGUID", doverType, true);
                }
            }

            // Marks the document as made in this application. FSSEDODocPlugin allows EDIT only
            // when this header is CREATED.
            document.addXmlDocHeader(docNode, "Источник", "CREATED", true);

            beforeDocumentInserted(docCreateForm);
			// Insertion has to come first, because the content update and the file write both need
			// document.Id.
			document.insert();
			document.updateDocContentXML(headerXmlDoc);
            engine.getFileStore().writeFile(document.Id, document.filename, val);

            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverType);

            // Sets the stored state to CHECKED after the file and history are written.
            document.updateDocState("CHECKED");

            afterDocumentInserted(docCreateForm);
            return document.Id;
        }

        protected override int getRecipientId(CourierDocumentBaseForm form)
        {
            // Every document goes to the local organization's mail server, whatever is on the
            // form.
            return Courier.NET.engine.CourierEngine.Instance.LocalOrganization.getMailServer().Id;
        }

        protected virtual string generateFileName(CourierDocument document)
        {
            // Subclasses must override this, because createDoc always calls it.
            throw new Exception("Не реализовано!");
        }

        protected virtual CourierDocumentBaseForm createEditForm()
        {
            // Also stores the loaded form in the inherited field, which is kept even when the load
            // fails.
            form = loadDocEditForm(docType, code, version);
            if (form == null) {
                MessageBox.Show("Не удалось найти форму редактирования для документа " + docType + " " + code + " " + version);
                return null;
            }

            return form;
        }

        protected virtual void fillEditForm(CourierDocumentBaseForm frm)
        {
            
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            // Offered only to abonents whose type is exactly "КлиентФСС".
            return abn.type.Equals("КлиентФСС");
        }
    }
}
