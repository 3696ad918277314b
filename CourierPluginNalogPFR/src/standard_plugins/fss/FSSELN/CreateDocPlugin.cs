/*
 * Creates a reply document linked to an already loaded original document. The plugin builds an
 * edit form and pre-fills it from the local organization, the current user and the original's XML
 * content. After the user confirms the form, it turns the form into transport XML for the stored
 * file and asks for an optional GUID through FSSEDODoverUtil. It then inserts the record, writes
 * the file and history entries, and moves the document to the CHECKED state. The V11 and V20
 * subclasses set the version, and V20 also swaps in its own form type and adds an info label to
 * the description.
 */
using System;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using System.Xml;
using MelveLin.util;
using CourierNETLib.VisualComponents;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using System.IO;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPlugin]
    public class CreateELNAnswerPlugin: DefaultCreateDocPlugin
    {
        /// <summary>
        /// base.init runs first so that the docType and code assigned here replace whatever the
        /// base set; subclasses then add version on top of these.
        /// </summary>
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ЭЛН_Ответ";
        }

        /// <summary>
        /// Returns the new document Id, or null when the user cancels the form; originalDocument
        /// must already be set, since both linking and form filling read it.
        /// </summary>
        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            CourierAbonent emp = engine.LocalOrganization;
            this.AvailableRecipientType = "ФСС";
            CourierDocumentBaseForm frm = createELNAnswerForm();
            frm.init(engine);
            fillEditForm(frm);
            document = new CourierDocument(((GenericArmEngine)engine).getDBConnection(), engine);
            // The record starts with the placeholder filename "tmp" and state DRAFT; the real
            // filename and description are assigned only after editing succeeds.
            document.init(doctype, code, version, "tmp", frm.Description, emp.Id, emp.getMailServer().Id, "DRAFT");
            // The new document points at the original through both relation fields, so it can be
            // found from the original either way.
            document.relatedDocId = document.relatedOriginalDocId = this.originalDocument.Id;
            XmlDocument xmlDoc = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(xmlDoc);
            frm.Document = document;
            // Cancelling returns before insert, so nothing is written to the database, the file
            // store or any history.
            if (!frm.edit(docNode))
                return null;
            // The transport XML is generated once, and the same bytes feed both the dev-mode copy
            // and the stored file.
            byte[] content = ((IGeneratingTransportXml)frm).generateTransportXml();
            document.description = generateDescription(frm, document);
            // generateFileName also assigns document.GUID as a side effect, so the GUID is only
            // known from this point on.
            document.filename = generateFileName(document);
            if (GenericArmEngine.devMode) File.WriteAllBytes(GenericArmEngine.TempPath + "/" + document.filename, content);
            // Headers are rebuilt from the edited node after the description and filename change,
            // and this new xmlDoc is what gets saved.
            xmlDoc = document.generateXmlHeaders(docNode);

            // An empty or null selection adds no header, but the value is still passed to
            // addDocHistoryItemAboutDover below.
            string doverGUID = FSSEDODoverUtil.selectDoverGuid(CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");
            if (!string.IsNullOrEmpty(doverGUID))
            {
                document.addXmlDocHeader(document.getDocumentXmlNode(xmlDoc), "DoverGUID", doverGUID, true);
            }


            // insert comes before the content, file and history calls, because each of them uses
            // document.Id.
            document.insert();
            document.updateDocContentXML(xmlDoc);
            engine.getFileStore().writeFile(document.Id, document.filename, content);
            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            
            FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverGUID);
            
            // The history entry on the original carries the new document's Id, which records the
            // link from the original's side.
            originalDocument.addDocHistoryItem("INFO", "CREATEDOC", "Создан ответ страхователя для СФР", document.Id);
            // The state is set last, so the document only reaches CHECKED once its content and
            // file are stored.
            document.updateDocState("CHECKED");
            return document.Id;
        }

        /// <summary>
        /// The form is cast with 'as', so a form that is not an FSSELNEditForm gives null and fails
        /// on the first setValue. Values are cut to field limits: 90 characters for the
        /// organization properties, 120 for the user name, 40 for email and 30 for phone.
        /// </summary>
        protected virtual void fillEditForm(CourierDocumentBaseForm frm)
        {
            FSSELNEditForm form = frm as FSSELNEditForm;
            CourierAbonent emp = engine.LocalOrganization; 

            form.EmployerNameEdit.setValue(emp.Name);
            form.EmplRegNumEdit.setValue(emp.code);
            form.EmplPodchCodeEdit.setValue(TextUtils.truncate(emp.getExtProperty("КодПодч"),90));
            form.FIODirEdit.setValue(TextUtils.truncate(emp.getExtProperty("ФИОРук"), 90));
            form.FIOBuhEdit.setValue(TextUtils.truncate(emp.getExtProperty("ФИОБух"), 90));
            form.FIOSender.setValue(TextUtils.truncate(engine.User.name,120));
            form.EmailSenderEdit.setValue(TextUtils.truncate(engine.User.email,40));
            form.PhoneSenderEdit.setValue(TextUtils.truncate(engine.User.phone,30));

            XmlDocument originaDoc = new XmlDocument();
            originaDoc.Load(new MemoryStream(this.originalDocument.getDocContent()));

            // The version string goes through FSSELNUtil.getElnVersion before being used to read
            // values from the original's XML.
            FSSELNEditForm.setValueFromOrigXml(originaDoc, form.SNILSLabel, "SNILS", FSSELNUtil.getElnVersion(version));
            FSSELNEditForm.fillFormValues(form, originaDoc, FSSELNUtil.getElnVersion(version));

            // This check must follow fillFormValues: the label is marked only when TotalPayEdit
            // already received a value from the original, and is blank otherwise.
            form.CorrectionLabel.setValue(String.IsNullOrEmpty(form.TotalPayEdit.getValue())?"":"Исправление");

        }

        protected virtual string generateDescription(CourierDocumentBaseForm form, CourierDocument document)
        {
            // The number comes from ELNCodeLabel, so this must be called after the form has been
            // filled and edited.
            return "Данные работодателя для ЭЛН №" + ((FSSELNEditForm)form).ELNCodeLabel.Text + " для документа "+this.originalDocument.filename;
        }

        /// <summary>
        /// Each call sets a fresh dash-free GUID, giving names such as ENL_RESPONSE_ followed by 32
        /// hex characters and .xml.
        /// </summary>
        protected virtual string generateFileName(CourierDocument document)
        {
            document.GUID = TextUtils.getGUIDNoDashes();
            return "ENL_RESPONSE_" + document.GUID + ".xml";
        }

        /// <summary>
        /// Factory hook that lets subclasses supply a different form type; fillEditForm and
        /// generateDescription must cast to the same type.
        /// </summary>
        protected virtual CourierDocumentBaseForm createELNAnswerForm()
        {
            return new FSSELNEditForm();
        }
      
    }

    /// <summary>
    /// Same flow as the base, with the version fixed to V11.
    /// </summary>
    public class CreateELNAnswerPlugin11 : CreateELNAnswerPlugin
    {
        protected override void init()
        {
            base.init();
            this.version = "V11";
        }
    }

    /// <summary>
    /// Uses FSSELNEditForm20 throughout, so createELNAnswerForm, fillEditForm and
    /// generateDescription are overridden together.
    /// </summary>
    public class CreateELNAnswerPlugin20 : CreateELNAnswerPlugin
    {
        protected override void init()
        {
            base.init();
            this.version = "V20";
        }       

        /// <summary>
        /// Follows the base fill but reads the lower-case "snils" element and builds ELNInfolabel
        /// from the original's FIO, START_DATE and END_DATE headers.
        /// </summary>
        protected override void fillEditForm(CourierDocumentBaseForm frm)
        {
            FSSELNEditForm20 form = frm as FSSELNEditForm20;
            CourierAbonent emp = engine.LocalOrganization;

            form.EmployerNameEdit.setValue(emp.Name);
            form.EmplRegNumEdit.setValue(emp.code);
            form.EmplPodchCodeEdit.setValue(TextUtils.truncate(emp.getExtProperty("КодПодч"), 90));
            form.FIODirEdit.setValue(TextUtils.truncate(emp.getExtProperty("ФИОРук"), 90));
            form.FIOBuhEdit.setValue(TextUtils.truncate(emp.getExtProperty("ФИОБух"), 90));
            form.FIOSender.setValue(TextUtils.truncate(engine.User.name,120));
            form.EmailSenderEdit.setValue(TextUtils.truncate(engine.User.email,40));
            form.PhoneSenderEdit.setValue(TextUtils.truncate(engine.User.phone,30));

            XmlDocument originaDoc = new XmlDocument();
            originaDoc.Load(new MemoryStream(this.originalDocument.getDocContent()));

            FSSELNEditForm20.setValueFromOrigXml(originaDoc, form.SNILSLabel,"snils", FSSELNUtil.getElnVersion(version));
            form.ELNInfolabel.Text = "ФИО: " + this.originalDocument.getHeader("FIO")
                + ", с " + this.originalDocument.getHeader("START_DATE")
                + " по " + this.originalDocument.getHeader("END_DATE");
            FSSELNEditForm20.fillFormValues(form, originaDoc, FSSELNUtil.getElnVersion(version));

            form.CorrectionLabel.setValue(String.IsNullOrEmpty(form.TotalPayEdit.getValue()) ? "" : "Исправление");

        }

        /// <summary>
        /// Adds the ELNInfolabel text, for example the name and date range, between the number and
        /// the original filename.
        /// </summary>
        protected override string generateDescription(CourierDocumentBaseForm form, CourierDocument document)
        {
            FSSELNEditForm20 frm = ((FSSELNEditForm20)form);
            return "Данные работодателя для ЭЛН №" + frm.ELNCodeLabel.Text + " " + frm.ELNInfolabel.Text + " для документа " + this.originalDocument.filename;
        }
        protected override CourierDocumentBaseForm createELNAnswerForm()
        {
            return new FSSELNEditForm20();
        }
    }
}
