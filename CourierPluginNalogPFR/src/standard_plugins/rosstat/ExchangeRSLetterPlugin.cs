/*
 * Sends a respondent's letter to Rosstat. Beside the main "письмо" document, the container gets an
 * XML description carrying the organization's ОКПО, the subject and, for replies, the GUID of the
 * letter being answered. The inherited prepareContainer calls addDescriptionFile after adding the
 * main document. Every letter asks for a notice and is not treated as a service message.
 */
using System.Text;

using Courier.NET.DB;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class ExchangeRSLetterPlugin : ExchangeRSDocPlugin {
        /// <summary>
        /// Базовый плагин методов отправки-получения корреспонденции Росстата в сырые отчеты
        /// </summary>
        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "письмоРеспондент";
            code = "письмо";
            mainDocType = "письмо";
            mainDocContentType = "plain1251";
            exchangeType = "письмоРеспондент";
            // With these codes, generateAttachmentName gives "STAT_123_45_g_1_1.zip" for sender
            // 123, recipient 45 and GUID g.
            exchangeTypeCode = "1";
            transactionType = "письмо";
            transactionTypeCode = "1";
            addPackDescSignature = true;
        }

        protected override UniFormDocument addDescriptionFile(UniFormatContainer container) {
            string ansStr = "";
            // ответ на письмо
            if (document.relatedOriginalDocId != null && document.relatedOriginalDocId != document.Id) {
                CourierDocument prevDoc = CourierDocument.get<CourierDocument>("DOC_ID=@param1", document.relatedOriginalDocId);
                ansStr = " <ответНа>" + prevDoc.GUID + "</ответНа>\r\n";
            }
            string descContent = "<?xml version=\"1.0\" encoding=\"windows-1251\"?>\r\n" +
                "<описание>\r\n"+
                " <ОКПО>" + engine.LocalOrganization.getExtProperty("ОКПО") + "</ОКПО>\r\n" + ansStr + 
                " <тема>" + XmlUtil.escapeXml(document.description) + "</тема>\r\n" +
                "</описание>";
            RSUniDocument uniDoc = new RSUniDocument();
            // The bytes are encoded as Windows-1251 to match the encoding declared in the XML
            // prologue above.
            uniDoc.DocContent = Encoding.GetEncoding(1251).GetBytes(descContent);
            uniDoc.DocGUID = TextUtils.getGUIDNoDashes();
            uniDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
            // The description goes under its generated name; the caller compresses it and it is
            // never encrypted.
            uniDoc.UseOriginalFileName = false;
            uniDoc.DocContentType = "xml";
            uniDoc.DocType = "описаниеПисьма";
            container.addDocument(uniDoc);
            return uniDoc;
        }

        protected override string getMainDocType() {
            return "письмо";
        }

        public override string generateMsgSubject() {
            return "stat-unformal";
        }

        /// <summary>
        /// Always asks for a notice, whatever the isConfirmationNeeded field holds.
        /// </summary>
        protected override bool isConfirmNeeded(UniFormatContainer container) {
            return true;
        }

        protected override bool isServiceMessage(UniFormatContainer container) {
            return false;
        }

        public override string setXMessageId(string messageId) {
            return messageId;
        }

    }
}
