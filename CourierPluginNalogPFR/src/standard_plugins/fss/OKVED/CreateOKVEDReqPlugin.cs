/*
 * Creates a new request document of type "ФСС" with code "ОКВЭД_Заяв" through its edit form. The
 * form is loaded and initialized first, then prefilled from the local organization's card and
 * extended properties, and then shown for editing. After editing, the user may pick a DoverGUID,
 * which is added as a header. The document record is then inserted, its transport XML is written
 * to the file store and to the temp folder, and history items are added. The record must be
 * inserted before the content, file and history writes, because they all use its Id.
 */
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System;
using System.IO;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
    [CourierDocPlugin]
    public class CreateOKVEDReqPlugin : DefaultCreateDocPlugin
    {
        /// <summary>
        /// Binds this creation plugin to the "ФСС"/"ОКВЭД_Заяв" pair that the other plugins in this
        /// folder also register for.
        /// </summary>
        protected override void init()
        {
            base.init();
            this.docType = "ФСС";
            this.code = "ОКВЭД_Заяв";
        }

        /// <summary>
        /// Returns the new document Id. It returns null when no edit form is found or the user
        /// cancels editing; in both cases this method has inserted nothing.
        /// </summary>
        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            setExtraParams();
            this.form = loadDocEditForm(doctype, code, "");
            if (form == null)
            {
                MessageBox.Show("Не удалось найти форму редактирования для документа " + doctype + " " + code + " " + version);
                return null;
            }
            // The form is used as OKVEDConfirmForm from here on for its labels, year field and
            // transport XML.
            var formEx = form as OKVEDConfirmForm;
            form.init(this.engine);
            CourierAbonent localOrg = this.engine.LocalOrganization;
            //Поля секции Заголовок документа
            formEx.RegNumLabel.setValue(localOrg.code);
            formEx.INNLabel.setValue(localOrg.CardId);
            // Each extended property goes through TextUtils.truncate with a limit of 90 before it
            // reaches the form.
            formEx.KPPLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("КПП"), 90));
            formEx.OGRNLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ОГРН"), 90));
            formEx.KodPodchLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("КодПодч"), 90));
            
            // Поля сеции "Реквизиты организации"
            formEx.FIORukLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ФИОРук"), 90));
            formEx.FIOBuhLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ФИОБух"), 90));
            formEx.RegAddrLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("АдресРег"), 90));
            formEx.UrAddrLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ЮрАдрес"), 90));

            // Builds an in-memory document on the engine's database connection so the form can
            // edit its XML node before anything is stored.
            document = new CourierDocument(((GenericArmEngine)engine).getDBConnection(), engine);
            document.init(doctype, code, version, TextUtils.getGUIDNoDashes() + ".xml", docDescription, localOrg.Id, getRecipientId(form), "CHECKED");
            // Both flags are passed as false; the method is called on the document just
            // initialized above.
            selectGroupForPrimaryDocument(false, false);
            var headers = document.generateXmlHeaders();
            var xe = document.getDocumentXmlNode(headers);
            // Marks the edited node as created in this application rather than loaded from
            // elsewhere.
            XmlUtil.setAttrValue(xe, "Источник", "CREATED");
            form.Document = document;

            beforeDocumentEdit(form);
            // Cancelling the form stops here, before any insert.
            if (!form.edit(xe)) return null;

            document.GUID = TextUtils.getGUIDNoDashes();
            document.receiverAbnId = getRecipientId(form);

            // The prompt is shown after editing, and an empty or null choice simply skips the
            // header.
            string doverGuid = FSSEDODoverUtil.selectDoverGuid(CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");
            if (!string.IsNullOrEmpty(doverGuid))
            {
                document.addXmlDocHeader(xe, "DoverGUID", doverGuid, true);
            }
            
            beforeDocumentInserted(form);

            document.description = "Подтверждение кода по ОКВЭД";
            document.state = form.HasErrors ? "DRAFT" : ((document.getDocPlugin()) as DefaultDocumentPlugin).getCheckedDocState();
            // Reinitializes the record with a temporary file name and the mail server as
            // recipient; the description and file name are replaced on the next two lines.
            document.init(doctype, code, version, "tmp", form.Description, localOrg.Id, this.engine.LocalOrganization.getMailServer().Id, "DRAFT");
            document.description = generateDescription(formEx, document);
            document.filename = generateFileName(document);
            // Regenerates the headers from the edited node, so they include the DoverGUID header
            // added above.
            headers = document.generateXmlHeaders(xe);
            // Insert assigns document.Id, which the content update, the file store write and the
            // history entries below rely on.
            document.insert();
            document.updateDocContentXML(headers);
            var aXML = formEx.generateTransportXml();
            // The same bytes go to the file store under the document Id and, next line, to the
            // temp path under the same file name.
            this.engine.getFileStore().writeFile(document.Id, document.filename, aXML);
            File.WriteAllBytes(GenericArmEngine.TempPath + "/" + document.filename, aXML);

            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");
            FSSEDODoverUtil.addDocHistoryItemAboutDover(document, doverGuid);

            // The final state is written after content and history are in place.
            document.updateDocState("CHECKED");
            return document.Id;
        }

        /**
         * Формирует транспортное имя файла документа 
         **/
        private string generateFileName(CourierDocument document)
        {
            // A fresh GUID is set on the document and used in the name, for example
            // "OKVED_REQUEST_" followed by 32 hex digits and ".xml".
            document.GUID = TextUtils.getGUIDNoDashes();
            return string.Format("OKVED_REQUEST_" + document.GUID + ".xml");
        }

        /**
         * Формирует "человеческое" имя файла документа
         **/
        private string generateDescription(OKVEDConfirmForm form, CourierDocument document)
        {
            // Only the year from the form goes into the description; the document argument is not
            // read.
            return "Запрос на подтверждение ОВЭД за " + form.YearEdit.getValue() + "г.";
        }

        protected override int getRecipientId(CourierDocumentBaseForm form)
        {
            // Requests always go to the local organization's mail server, whatever the form holds.
            return CourierEngine.Instance.LocalOrganization.getMailServer().Id;
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            // Offers the document only to abonents whose type is exactly "КлиентФСС".
            return abn.type.Equals("КлиентФСС");
        }
    }
}
