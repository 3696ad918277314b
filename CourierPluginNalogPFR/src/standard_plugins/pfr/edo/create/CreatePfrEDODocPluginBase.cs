/*
 * Creates new СведПФР_ЭДО-style documents from an edit form. createDoc loads the form, builds a
 * document record and its XML headers, and lets the user edit. Only after the edit is confirmed
 * does it assign the GUID, recipient, file name, description and state, insert the record, patch
 * the header's file name and description, and store the transport XML from a subclass-supplied
 * generator. The recipient is resolved from the abonent table by the target pension-fund code, and
 * creation is offered only to abonents of type Страхователь.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.pfr;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.Utils;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.pfr.Documents;
using GostCryptography.Cryptography;
using System;
using System.Text;
using System.Windows;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.create
{
    public class CreatePfrEDODocPluginBase : DefaultCreateDocPlugin
    {

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            this.setExtraParams();
            this.form = this.loadDocEditForm(doctype, code, version);
            if (this.form == null)
            {
                System.Windows.Forms.MessageBox.Show("Не удалось найти форму редактирования для документа " + doctype + " " + code + " " + version);
                return default(int?);
            }
            // zpedform is null when the form is not a PfrZPEDDocForm; this class's getRecipientId
            // ignores the form anyway.
            var zpedform = this.form as PfrZPEDDocForm;
            this.form.init(this.engine);
            this.document = new CourierDocument(engine.getDBConnection(), this.engine);
            CourierAbonent sender = this.engine.LocalOrganization;
            // The file name here is a placeholder (version + ".xml"); the final name is generated
            // after editing.
            this.document.init(doctype, code, version, version + ".xml", this.docDescription, sender.Id, this.getRecipientId(zpedform), "CHECKED");
            this.selectGroupForPrimaryDocument(false, false);
            XmlDocument xmlDoc = this.document.generateXmlHeaders();
            XmlNode documentXmlNode = this.document.getDocumentXmlNode(xmlDoc);
            XmlUtil.setAttrValue(documentXmlNode, "Источник", "CREATED");
            this.form.Document = this.document;
            this.beforeDocumentEdit(this.form);
            // Cancelling the edit returns null before anything is inserted.
            if (!this.form.edit(documentXmlNode))
            {
                return default(int?);
            }
            this.document.GUID = TextUtils.getGUIDNoDashes();
            this.document.receiverAbnId = this.getRecipientId(this.form);
            this.beforeDocumentInserted(this.form);

            this.document.filename = this.generateFileName();
            this.document.description = this.generateDescription(this.form);
            // Form errors force DRAFT; otherwise the document's own plugin decides the checked
            // state.
            this.document.state = (this.form.HasErrors ? "DRAFT" : (this.document.getDocPlugin() as DefaultDocumentPlugin).getCheckedDocState());
            this.document.insert();
            // The Инфо element must already carry ИмяФайла and Описание attributes, since their
            // Value is set directly.
            xmlDoc.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = this.document.filename;
            xmlDoc.SelectSingleNode("/Сообщение/Инфо").Attributes["Описание"].Value = this.document.description;
            this.document.insertDocContentXML(xmlDoc);
            // The stored file is the generator's transport XML encoded as UTF-8, separate from the
            // header XML saved just above.
            this.engine.Filestore.writeFile(this.document.Id, this.document.filename,
                XmlUtil.getXmlByteArray(this.generateXMLForTransport(this.form), Encoding.UTF8, true, " "));
            this.document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан", null);
            return this.document.Id;
        }


        public virtual string generateDescription(CourierDocumentBaseForm form)
        {
            return form.Text;
        }

        protected virtual string generateFileName()
        {
            // Dashes are stripped from the recipient code only. For sender "S" and recipient
            // "12-34" the name is "ПФР_S_1234_<version>_<yyyyMMdd>_<guid>.xml".
            return "ПФР_" + document.sender.code + "_" + document.recipient.code.Replace("-", "") + "_" + document.version + "_" +
                DateTime.Now.ToString("yyyyMMdd") + "_" + TextUtils.getGUIDNoDashes() + ".xml";
        }

        public override XmlDocument generateXMLForTransport(CourierDocumentBaseForm form)
        {
            PfrDocXmlGeneratorBase generator = this.createXmlGenerator(form);
            return generator.generateXMLForTransport();
        }
        /// <summary>
        /// Subclasses must override this; the base throws NotSupportedException, so
        /// generateXMLForTransport fails without an override.
        /// </summary>
        protected virtual PfrDocXmlGeneratorBase createXmlGenerator(CourierDocumentBaseForm form)
        {
            throw new NotSupportedException();
        }

        protected override int getRecipientId(CourierDocumentBaseForm form)
        {
            string targetPFRCode = ImportPFRDocPlugin.getTargetPFRCode(true);
            // Picks the highest ABN_ID among non-deleted, non-blocked ПФР abonents with the target
            // code and throws if none exists.
            int? num = DBHelper.executeScalar<int?>("SELECT MAX(ABN_ID) FROM ABONENTS WHERE ABN_TYPE = 'ПФР' AND ABN_DELETED = " + this.engine.dbAdapter.SQLFALSE +
                " AND ABN_BLOCKED=" + this.engine.dbAdapter.SQLFALSE + " AND ABN_CODE=@param1", new object[] { targetPFRCode });
            if (!num.HasValue)
            {
                throw new Exception("Не удалось обнаружить абонента-получателя (СФР)");
            }
            return num.Value;
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            return abn.type.Equals("Страхователь");
        }
    }
}
