/*
 * Handles Rosstat error notices with code 5_1. The main "описаниеОшибки" document is copied into
 * the message XML, and the "описаниеОшибочногоПакета" document supplies the original exchange id.
 * That id links the notice to the sent document, which is then marked ERROR. The class reuses the
 * Rosstat exchange flow but skips sign-right checks and the exchange id attribute, and its notices
 * are not service messages.
 */
using System;
using System.Xml;
using System.IO;

using Courier.NET.DB;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPluginAttribute]
    public class ExchangeRSErrorPlugin : ExchangeRSDocPlugin {
        /// <summary>
        /// Базовый плагин методов отправки-получения корреспонденции Росстата в сырые отчеты
        /// </summary>
        protected override void init() {
            // This init replaces the base one entirely, so docType is set again along with the
            // error exchange names and codes. isConfirmationNeeded stays false.
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            code = "5_1";
            mainDocType = "описаниеОшибки";
            mainDocContentType = "xml";
            exchangeType = "ОшибкаОбработкиПакета";
            exchangeTypeCode = "5";
            transactionType = "уведомлениеОбОшибке";
            transactionTypeCode = "1";
            isServiceMsg = false;
        }

        protected override void processMainDoc(UniFormDocument uniDoc) {
            mainUniDocument = uniDoc;
            // The new name is the stem of the stored .bin name plus .xml, so "a1b2.bin" becomes
            // "a1b2.xml"; the stored .zip is renamed to match.
            string newFileName = Path.GetFileNameWithoutExtension(uniDoc.DocFileName) + ".xml";
            engine.Filestore.updateFileName(document.Id, document.filename + ".zip", newFileName + ".zip");
            // предполагаем, что пришел документ, вида: <описание><описание>Ошибка</описание><ошибка>Ошибка!!!</ошибка></описание>
            try {
                XmlDocument container = new XmlDocument();
                container.Load(new MemoryStream(uniDoc.DocContent));
                XmlNode msgNode = document.getDocumentXmlNode();
                try {
                    // The text of the first описание element is the error. If there is none, the
                    // whole XML is used instead.
                    XmlUtil.AppendNode(msgNode, "ошибка", container.GetElementsByTagName("описание")[0].InnerText);
                } catch {
                    XmlUtil.AppendNode(msgNode, "ошибка", container.InnerXml);
                }
                document.updateDocContentXML(msgNode.OwnerDocument);
                // Стартуем обработку описания исходного пакета:
                IUniFormDocument origin = incomingContainer.getDocByType("описаниеОшибочногоПакета");
                if (origin == null) {
                    RennefenLogger.warn("Не удалось обнаружить описание исходного пакета описаниеОшибочногоПакета");
                } else {
                    // The description is decompressed before it is loaded, because it may arrive
                    // compressed.
                    if (origin.Compressed) origin.decompress();
                    container.Load(new MemoryStream(origin.DocContent));
                    XmlNodeList originNode = container.GetElementsByTagName("пакет");
                    // The original exchange GUID is read from the attribute of the first пакет
                    // element.
                    string originGUID = XmlUtil.getAttrValue(originNode[0], "идентификаторДокументооборота");
                    try {
                        RennefenLogger.info("Идентификатор ДО сообщения об ошибке: " + incomingContainer.ExchangeId);
                        RennefenLogger.info("Идентификатор исходного ДО: " + originGUID);
                        // Both ids are written only where the attribute is empty. A failure is
                        // logged, and linking continues.
                        XmlUtil.setAttrValueIfNull(msgNode, "идентификаторДокументооборота", incomingContainer.ExchangeId);
                        XmlUtil.setAttrValueIfNull(msgNode, "идентификаторДокументооборотаИсх", originGUID);
                        document.updateDocContentXML(msgNode.OwnerDocument);
                    } catch (Exception ex) {
                        RennefenLogger.warn("Не удалось внести данные об идентификаторах документооборота: " + ex.Message);
                    }

                    // Finds the sent document by that GUID. When found, it becomes the related and
                    // original document and gets an ERROR history entry pointing to this notice.
                    originalDocId = getRelatedDocIdByGUID(document.Id, originGUID, true, true);
                    if (originalDocId != null) {
                        document.relatedDocId = originalDocId;
                        document.relatedOriginalDocId = originalDocId;
                        originalDocument = CourierDocument.get<CourierDocument>("DOC_ID=@param1", originalDocId);
                        originalDocument.addDocHistoryItem("ERROR", "MAIL", "Получено сообщение об ошибке от ОГС!", document.Id);
                    }
                }
            } catch(Exception ex) {
                // A parsing or linking failure is shown to the user, but the rename and deploy
                // below still run.
                engine.getGUI().showErrorMessage("Не удалось разобрать пришедшее сообщение об ошибке " +
                    "и привязать к исходному отправленному документу - просмотрите описание исходного контейнера для выяснения подробностей", ex);
            }
            document.filename = newFileName;
            document.update();
            deployMainDocument(uniDoc);
        }

        /// <summary>
        /// The original moves to ERROR only when it has no external state or is CONFIRMED; any
        /// other state, such as ACCEPTED, is kept.
        /// </summary>
        protected override void updateOriginalDocState() {
            if (originalDocument == null)
                return;
            string extState = originalDocument.extState;
            if (string.IsNullOrEmpty(extState) || extState == "CONFIRMED") {
                originalDocument.updateDocExtState("ERROR");
            }
        }

        /// <summary>
        /// Error notices are accepted without checking signature rights.
        /// </summary>
        protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc) {
            ;
        }

        /// <summary>
        /// The error container gets no exchange id attribute.
        /// </summary>
        public override void addExchangeIdAttribute(UniFormatContainer container) {
            // не добавляем!
            ;
        }
        protected override string generateDescriptionForIncoming(UniFormatContainer container) {
            return "Уведомление об ошибке";
        }
    }
}
