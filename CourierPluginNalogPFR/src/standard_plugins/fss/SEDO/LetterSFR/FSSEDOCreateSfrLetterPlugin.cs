/*
 * Creates a new "Обращение" document of type "ФССЭДО", either as a reply to originalDocument or as
 * a stand-alone letter. createDoc first finds recipients and stops with an error if there are
 * none. It then prepares the document record and shows the edit form. Only after OK does it insert
 * the record, build the XML headers, write the letter body with generateMsgContent and attach the
 * files. Finally it refreshes the draft counters and writes history entries on the new document
 * and, for a reply, on the original. The body and the stored attachments come from the same form
 * list, so they describe the same files.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR
{
    /// <summary>
    /// Обращение для КлиентФСС: создание
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOCreateSfrLetterPlugin : DefaultCreateDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = "ФССЭДО";
            code = "Обращение";
        }
        private List<MelveLin.util.MemoryFile> attachments =
            new List<MelveLin.util.MemoryFile>();
        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            using (FSSEDOEditSfrMsgForm cdf = createEditForm())
            {
                // The value is empty when there is no original document or it has no "Uuid"
                // header.
                cdf.OrigLetterUuid = originalDocument?.getHeader("Uuid") ?? "";

                // The error below stops creation when the list is empty, before any document
                // record is made.
                List<CourierAbonent> abonents = fillRecipientsList(cdf.RcptBox);

                if (abonents.Count == 0)
                {
                    GenericArmGUI.getInstance().showErrorMessage("Не найдено абонентов для такого типа сообщений!");
                    return null;
                }

                document = new CourierDocument(((GenericArmEngine)engine).getDBConnection(), engine);
                // The file name gets a fresh GUID, and sender and receiver both start as the local
                // organisation until the receiver is replaced after OK.
                document.init(docType, code,
                    version, "sedoAppealResponse_" + TextUtils.getGUIDNoDashes() + ".xml", "",
                    engine.LocalOrganization.Id, engine.LocalOrganization.Id, "CHECKED");

                selectGroupForPrimaryDocument(false, false);

                if (cdf.ShowDialog() == DialogResult.OK)
                {
                    document.description = cdf.SubjectBox.Text;
                    // The selected combo box index is used directly as an index into abonents, so
                    // this relies on the box being filled in the same order.
                    document.receiverAbnId = abonents[cdf.RcptBox.SelectedIndex].Id;
                    if (originalDocument != null)
                    {
                        document.relatedDocId = originalDocument.Id;
                    }
                    // Insert comes first because the file write and history steps below use
                    // document.Id.
                    document.insert();

                    XmlDocument xdoc = generateXmlHeaders(cdf);
                    document.insertDocContentXML(xdoc);

                    var atts = cdf.getAttachments();
                    byte[] contents = generateMsgContent(cdf, atts);
                    engine.getFileStore().writeFile(document.Id, document.filename, contents);

                    addAttachments(cdf, atts);

                    ((GenericArmGUI)engine.getGUI()).MainFoldersTree.refreshHotCount(
                        new string[] { "DRAFT", "DRAFT_ALL" });


                    document.addDocHistoryItem("INFO", "CREATEDOC",
                        "Документ создан");

                    if (originalDocument != null)
                    {
                        originalDocument.addDocHistoryItem("INFO", "REPLY",
                            "Создан ответ на обращение: " + cdf.SubjectBox.Text,
                            document.Id);
                    }

                    return document.Id;
                }
            }
            // On Cancel the prepared document is never inserted and nothing is stored.
            return null;
        }

        /// <summary>
        /// Static, so it builds the letter bytes from the form alone, with no instance state.
        /// </summary>
        public static byte[] generateMsgContent(FSSEDOEditSfrMsgForm cdf, List<MelveLin.util.MemoryFile> atts)
        {
            var doc = new LetterSFRDocument(cdf.SubjectBox.Text,       
                cdf.MsgTextBox.Text, cdf.OrigLetterUuid, atts);

            XmlDocument xdoc = doc.generateXml();
            byte[] contents = XmlUtil.getXmlByteArray(xdoc,
                new UTF8Encoding(false), false, " ");

            return contents;
        }

        protected virtual FSSEDOEditSfrMsgForm createEditForm()
        {
            var form = new FSSEDOEditSfrMsgForm();
            form.Text = "Создание ответа для СФР";
            return form;
        }

        public override List<CourierAbonent> getAvailableRecipients()
        {
            // The sender of the original document; a letter made from the menu goes to the
            // organisation's operator, where the SEDO exchange sends.
            return CourierAbonent.getAll<CourierAbonent>("ABN_ID=@param1", "ABN_ID",
                                                 new object[] { originalDocument?.senderAbnId ?? engine.LocalOrganization.getMailServer()?.Id ?? 0 });
        }

        protected virtual void addAttachments(FSSEDOEditSfrMsgForm cdf, List<MelveLin.util.MemoryFile> atts)
        {
            foreach (var att in atts)
            {
                // Each file is stored with kind "письмоПриложение" and its own new GUID.
                document.attachFile(att.FileName,
                    att.Content, "письмоПриложение",
                    TextUtils.getGUIDNoDashes(), true);
            }
        }

        protected virtual XmlDocument generateXmlHeaders(FSSEDOEditSfrMsgForm cdf)
        {
            XmlDocument xdoc = document.generateXmlHeaders();
            XmlNode messageNode = document.getDocumentXmlNode(xdoc);

            XmlUtil.setAttrValue(messageNode, "Источник", "CREATED");

            document.addXmlDocHeader(messageNode, "Body", cdf.MsgTextBox.Text.Trim(), false);
            document.addXmlDocHeader(messageNode, "Subject", cdf.SubjectBox.Text.Trim(), true);
            // OrigLetterUuid is written even when empty, for a letter that is not a reply.
            document.addXmlDocHeader(messageNode, "OrigLetterUuid", cdf.OrigLetterUuid, true);
            addExchangeIdAttribute(document, xdoc);

            var doverGuid = "";
            // The user is asked to choose a power of attorney. An empty result adds no DoverGUID
            // header.
            doverGuid = FSSEDODoverUtil.selectDoverGuid(CourierEngine.Instance.LocalOrganization, "Выберите доверенность:");
            if (!string.IsNullOrEmpty(doverGuid))
            {
                document.addXmlDocHeader(messageNode, 
                    "DoverGUID", doverGuid, true);
            }

            document.addXmlDocHeader(messageNode, "MessageType", "1000", true);
            document.addXmlDocHeader(messageNode, "InteractionType", "2", true);

            return xdoc;
        }

        public override bool isAvailableForAbonent(CourierAbonent abn)
        {
            // The plugin is offered only for abonents whose type is exactly "КлиентФСС".
            return abn.type.Equals("КлиентФСС");
        }
    }
}
