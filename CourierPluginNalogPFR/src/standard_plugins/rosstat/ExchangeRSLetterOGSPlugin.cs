/*
 * Handles letters that arrive from OGS. The main "письмо" document becomes the stored file, and
 * its text is shown as 1251-decoded text. The subject is read from the accompanying
 * "описаниеПисьма" document. processMainDoc must run before updateDocumentXMLContent and
 * generateDescriptionForIncoming, because both read the subject field it fills. Because init sets
 * isConfirmationNeeded, the inherited logic answers each incoming letter with a signed notice.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

using Courier.NET.DB;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPluginAttribute]
    public class ExchangeRSLetterOGSPlugin : ExchangeRSDocPlugin {
        /// <summary>
        /// Stays empty unless processMainDoc finds a "тема" element. It then serves as both the
        /// Тема header and the description of the incoming document.
        /// </summary>
        protected string subject = "";

        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            code = "2_1";
            mainDocType = "письмо";
            mainDocContentType = "plain1251";
            exchangeType = "письмоОГС";
            exchangeTypeCode = "2";
            transactionType = "письмо";
            transactionTypeCode = "1";
            isServiceMsg = false;
            // Makes the inherited isConfirmNeeded return true, so a notice is built for every
            // letter of this type.
            isConfirmationNeeded = true;
        }

        /// <summary>
        /// Unlike the base class, this prefers the name the sender declared and only falls back to
        /// a guessed one.
        /// </summary>
        protected override void processMainDoc(UniFormDocument uniDoc) {
            string docContentName = uniDoc.OriginalDocFileName;
            if (string.IsNullOrEmpty(docContentName))
                docContentName = uniDoc.guessOriginalFileName();
            // The stored name drops any folder part, so a declared name like "docs/letter.txt"
            // becomes "letter.txt".
            docContentName = getBareFileName(docContentName);
            try {
                byte[] fileX = engine.Filestore.readFile(document.Id, document.filename + ".zip", true);
                // The container is written again under the content name. If this fails, only a
                // warning is logged and the rename below still happens.
                engine.Filestore.writeFile(document.Id, docContentName + ".zip", fileX);
            } catch (Exception) {
                RennefenLogger.warn("Не удалось переименовать исходный контейнер " + document.filename + ".zip=>" + docContentName + ".zip");
            }
            document.filename = docContentName;
            document.update();
            deployMainDocument(uniDoc);

            // The subject is read after deployment. A missing description only loses the subject,
            // which stays empty.
            try {
                XmlDocument xmlDoc = new XmlDocument();
                IUniFormDocument origin = incomingContainer.getDocByType("описаниеПисьма");
                if (origin == null) {
                    throw new Exception("Не удалось обнаружить документ типа описаниеПисьма");
                }
                if (origin.Compressed) origin.decompress();

                xmlDoc.Load(new MemoryStream(origin.DocContent));
                // Only the first "тема" element is used. If there is none, the subject keeps its
                // previous value.
                XmlNodeList themeList = xmlDoc.GetElementsByTagName("тема");
                if (themeList.Count > 0)
                    this.subject = themeList[0].InnerText;
            } catch (Exception exc) {
                RennefenLogger.error("Не удалось извлечь из описания тему письма/рассылки", exc);
            }
        }

        /// <summary>
        /// Keeps the text after the last '\\', '/' or ':'. For example, "C:a.txt" finds ':' at
        /// index 1 and returns "a.txt". Null and empty strings pass through unchanged.
        /// </summary>
        private static string getBareFileName(string fileName) {
            if (string.IsNullOrEmpty(fileName))
                return fileName;
            int idx = fileName.LastIndexOfAny(new char[] { '\\', '/', ':' });
            return idx >= 0 ? fileName.Substring(idx + 1) : fileName;
        }

        protected override void updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc) {
            XmlDocument xmlDoc = document.generateXmlHeaders();
            XmlNode msgNode = document.getDocumentXmlNode(xmlDoc);
            // The whole main document is decoded as Windows-1251 text whatever its declared
            // content type, in line with the plain1251 type set in init.
            XmlUtil.AppendNode(msgNode, "Текст", Encoding.GetEncoding(1251).GetString(mainDocContent));
            // Uses the subject from processMainDoc, so that method must run before this one.
            document.addXmlDocHeader(msgNode, "Тема", subject, true);
            extraFunc(msgNode);
            document.updateDocContentXML(xmlDoc);
        }

        protected override void updateOriginalDocState() {
            if (originalDocument == null || mainUniDocument == null)
                return;
            // для писем - авто-обработка письма-квитанции после ответа
            if (mainUniDocument.DocType == "письмо") {
            } else if (mainUniDocument.DocType == "уведомлениеОПриеме") {
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Получена квитанция ОГС (отчет ПРИНЯТ)");
                originalDocument.updateDocExtState("EOD_OK");
            } else if (mainUniDocument.DocType == "уведомлениеОбОтказе") {
                originalDocument.addDocHistoryItem("ERROR", "MAIL", "Получено уведомление об ошибке от ОГС (отчет НЕ ПРИНЯТ)");
                originalDocument.updateDocExtState("EOD_ERROR");
            } else {
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Получен неизвестный тип ответа ОГС: " + mainUniDocument.DocType);
            }
        }

        protected override string generateDescriptionForIncoming(UniFormatContainer container) {
            // Empty when no description document or subject was found.
            return this.subject;
        }
    }
}
