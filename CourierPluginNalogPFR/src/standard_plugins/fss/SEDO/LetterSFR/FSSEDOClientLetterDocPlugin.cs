/*
 * Keeps the XML body of an "Обращение" document in step with its attachment list. After an
 * attachment is added or deleted, it reads the document's stored file and parses it as a
 * LetterSFRDocument. It then builds a new letter with the same title, text and original-letter
 * UUID plus the current attachments, and writes the regenerated XML back under the same file name.
 * A new attachment is allowed only while fewer than ten exist, and any attachment may be deleted.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR
{
    [CourierDocPlugin]
    public class FSSEDOClientLetterDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "Обращение";
        }

        protected override bool isAttachAvailable()
        {
            // The limit is ten: with 9 attachments a tenth can still be added, but at 10 adding is
            // refused.
            return document.getAttachments().Count < 10;
        }

        public override void afterAddAttachment(CourierAttachment att)
        {
            updateMessageContent();
        }

        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            return true;
        }

        public override void afterDeleteAttachment(CourierAttachment att)
        {
            updateMessageContent();
        }

        /// updates the MessageContent xml element based on attachments
        protected virtual void updateMessageContent()
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // The document's main file is parsed as XML; if it is not well-formed, the catch
                // below reports the error to the user.
                xdoc.Load(new MemoryStream(document.getFile()));

                LetterSFRDocument oldMess = new LetterSFRDocument(xdoc, false);

                var atts = document.getAttachments();

                var newAttachments =
                    new System.Collections.Generic.List<MelveLin.util.MemoryFile>();
                foreach (var att in atts)
                {
                    newAttachments.Add(new MelveLin.util.MemoryFile(att.FileName, att.getFile()));
                }

                // Only the attachment list changes, so title, text and original UUID are copied
                // from the parsed letter to keep them in the rebuilt XML.
                var newMess = new LetterSFRDocument(
                    oldMess.Title,
                    oldMess.MessageText,
                    oldMess.OrigLetterUuid,
                    newAttachments);
                xdoc = newMess.generateXml();
                // UTF-8 without a byte-order mark, matching the encoding used when the letter is
                // first created.
                byte[] contents = MelveLin.util.XmlUtil.getXmlByteArray(xdoc,
                    new System.Text.UTF8Encoding(false), false, " ");

                // Overwrites the main file in place. A failure anywhere above is shown to the user
                // and not rethrown.
                engine.getFileStore().writeFile(document.Id, document.filename, contents);
            }
            catch (System.Exception e)
            {
                ((GenericArmGUI)CourierGUI.Instance).showErrorMessage("Не удалось обновить Xml-содержимое обращения. " +
                    "Откройте документ на редактирование и попытайтесь сохранить его заново.", e);
            }
        }
    }
}
