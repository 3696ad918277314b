/*
 * Edits an ФССЭДО Обращение document through a modal FSSEDOEditSfrMsgForm. On OK it rewrites the
 * stored file with XML built by LetterSFRDocument from the subject, text, original letter UUID and
 * attachments. It also saves the description, refreshes the Subject and Body headers and
 * reconciles the stored attachments with the form's list. Subclasses choose the form through
 * createEditForm, and the only offered recipient is the document's current receiver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;

using System.Windows.Forms;
using MelveLin;
using CourierNETLib.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR
{
    /// <summary>
    /// маг редактирования письма в СФР
    /// </summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOEditClientLetterPlugin : FSSEDOEditPlugin
    {

        protected override void init()
        {
            base.init();
            code = "Обращение";
        }

        public override bool edit()
        {
            using (FSSEDOEditSfrMsgForm editForm = createEditForm())
            {
                editForm.Document = document;
                List<CourierAbonent> rcptList = fillRecipientsList(editForm.RcptBox);
                // The first recipient is preselected before fillFormData loads the document into
                // the form.
                editForm.RcptBox.SelectedIndex = 0;
                editForm.fillFormData();
                editForm.ShowDialog();

                // Only an OK result writes anything; any other result leaves the document
                // untouched and returns false.
                if (editForm.DialogResult == DialogResult.OK)
                {
                    document.description = editForm.SubjectBox.Text;
                    List<MemoryFile> atts = editForm.getAttachments();
                    byte[] fileContent = generateMsgContent(editForm, atts);
                    engine.getFileStore().writeFile(document.Id, document.filename, fileContent);

                    document.update();
                    updateXmlHeaders(editForm);
                    updateAttachments(atts);

                    document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");

                    return true;
                }

                return false;
            }
        }

        private void updateXmlHeaders(FSSEDOEditSfrMsgForm editForm)
        {
            XmlNode docXmlNode = document.getDocumentXmlNode();
            document.addXmlDocHeader(docXmlNode, "Subject", editForm.SubjectBox.Text.Trim(), true);
            document.addXmlDocHeader(docXmlNode, "Body", editForm.MsgTextBox.Text.Trim(), false);
            document.updateDocContentXML(docXmlNode.OwnerDocument);
        }

        private void updateAttachments(List<MemoryFile> atts)
        {
            // The stored list is read before new files are attached, so files attached in this
            // call are never candidates for deletion below.
            List<CourierAttachment> oldAtts = document.getAttachments();
            foreach (MemoryFile att in atts)
            {
                FSSEDOEditSfrMsgForm.MemoryFileWithExtraInfo attInfo = att as FSSEDOEditSfrMsgForm.MemoryFileWithExtraInfo;
                // An entry without AttId has no stored counterpart and is attached as a new
                // письмоПриложение file with a fresh GUID.
                if (!attInfo.AttId.HasValue)
                {
                    document.attachFile(att.FileName, att.Content, "письмоПриложение", TextUtils.getGUIDNoDashes(), true);
                }
            }

            // Stored attachments whose Id is not among the form's AttId values are deleted. For
            // example, stored ids 5 and 7 against form ids 7 and null delete only 5.
            var newAttIds = atts.Select(p => (p as FSSEDOEditSfrMsgForm.MemoryFileWithExtraInfo).AttId).ToList();
            foreach (CourierAttachment att in oldAtts)
            {
                if (!newAttIds.Contains(att.Id))
                {
                    att.delete();
                }
            }
        }


        public static byte[] generateMsgContent(FSSEDOEditSfrMsgForm cdf, List<MemoryFile> atts)
        {
            var letter = new LetterSFRDocument(cdf.SubjectBox.Text, cdf.MsgTextBox.Text, cdf.OrigLetterUuid, atts);
            var xml = letter.generateXml();
            // UTF8Encoding(false) means the bytes carry no byte order mark.
            return XmlUtil.getXmlByteArray(xml, new System.Text.UTF8Encoding(false), false, " ");
        }


        /// <summary>
        /// переопределяется в наследниках для отображения нужных пунктов
        /// </summary>
        /// <returns></returns>
        protected virtual FSSEDOEditSfrMsgForm createEditForm()
        {
            FSSEDOEditSfrMsgForm result = new FSSEDOEditSfrMsgForm();
            result.Text = "Редактирование ответа для СФР";
            return result;
        }

        public override List<CourierAbonent> getAvailableRecipients()
        {
            // Returns only the abonent whose ABN_ID equals the document's receiverAbnId.
            return CourierAbonent.getAll<CourierAbonent>("ABN_ID=@param1", "ABN_ID", document.receiverAbnId);
        }
    }

}
