/*
 * Handles incoming error-notification containers by linking each one to the outgoing document it
 * answers and storing its parts. processIncoming looks up the original by exchange id, clears and
 * re-stores attachments, and captures the main description content. It then rebuilds the document
 * XML, sets the states and marks the original document. processMainDoc can narrow the link to the
 * specific rejected package named in the description text. State is shared through inherited
 * fields: document, originalDocId, originalDocument, mainDocContent, receiptDate and
 * errorMsgForIncoming. Failures return false, with errorMsgForIncoming holding the reason.
 */
using System;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

using MelveLin.transport;
using MelveLin.util;
using MelveLin.UI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPluginAttribute]
    public class PfrErrorExchangePlugin : Courier.NET.standard_plugins.pfr.PfrExchangeDocPlugin
    {
        #region Исторические методы - часть заголовка инициализации

        /// <summary>
        /// Binds this plugin to the same document type string that the view plugin uses.
        /// </summary>
        protected override void init()
        {
            docType = "ОшибкаОбработкиПакета";
        }

        /// <summary>
        /// Holds the container from the latest processIncoming call.
        /// </summary>
        protected MelveLin.transport.UniFormatContainer incomingContainer = null;

        #endregion

        #region Операции

        /// <summary>
        /// Always returns false, so an error container is never treated as a service message.
        /// </summary>
        protected override bool isServiceMessage(UniFormatContainer container)
        {
            return false;
        }

        /// <summary>
        /// The description document is the main one, and its content later fills the document XML.
        /// </summary>
        protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            return uniDoc.DocType == "описаниеОшибки";
        }

        public override bool processIncoming(UniFormatContainer container)
        {
            incomingContainer = container;

            errorMsgForIncoming = "";
            receiptDate = incomingContainer.ReceiptDate;

            try
            {
                // Ошибка в запакованных в ней документах содержит полный ID.
                // То, что по идентификатору найдено, будет считаться родительским документом.
                originalDocId = getRelatedDocIdByGUID(document.Id, container.ExchangeId, false, false);

                // A zero id is treated the same as a missing one.
                if (originalDocId == 0)
                    originalDocId = null;

                if (originalDocId == null)
                {
                    // In user-group mode, the original is taken to belong to another access group.
                    // The method returns false with a message and leaves the document state
                    // unchanged.
                    if (engine.isUserGroupModeAllowed())
                    {
                        RennefenLogger.infoDevMode("Пропустили документ, на который не нашли исходного - скорее всего, по причине недостатка прав...");
                        errorMsgForIncoming = "Не удалось обработать (документ принадлежит другой группе доступа)";
                        return false;
                    }

                    // This exception is caught below, which marks the document as PROCESSING_ERROR
                    // and records the message.
                    throw new Exception("Не удалось установить цепочку документооборота для входящего сообщения по идентификатору ДО " + container.ExchangeId + " для контейнера " + container.FileName);
                }

                // Existing attachments and signatures are removed before the container's documents
                // are stored again.
                document.isServiceMessage = false;
                document.deleteAllAttachments();
                document.deleteAllSignatures();

                document.description = "Уведомление об ошибке";

                document.relatedDocId = originalDocId;
                document.relatedOriginalDocId = originalDocId;

                // ani is true only while the current document is the main one, so mainDocContent
                // comes from the description document.
                bool ani = false;
                foreach (UniFormDocument uniDoc in container.Docs)
                {
                    try
                    {
                        ani = isMainIncomingDocument(uniDoc);
                        // The description of the rejected package gets a fixed attachment name.
                        if (uniDoc.DocType.Equals("описаниеОшибочногоПакета"))
                            uniDoc.OriginalDocFileName = "ОписаниеПакета.xml";
                        RennefenLogger.info("Помещаем в хранилище вложение: " + uniDoc.OriginalDocFileName);
                        processIncomingUniDoc(uniDoc, ani);
                        if (ani)
                            mainDocContent = uniDoc.DocContent;
                        ani = false;
                    }
                    catch (Exception ex)
                    {
                        // The error is shown to the user and rethrown with the container name. The
                        // outer catch then records it in history and in errorMsgForIncoming.
                        document.state = DocState.PROCESSING_ERROR;
                        engine.getGUI().showErrorMessage("Ошибка при приеме сообщения", ex);

                        throw new Exception("Ошибка при приеме сообщения " + container.FileName + ": " + ex.Message);
                    }
                }

                // relatedDocId may by now differ from originalDocId if processMainDoc matched a
                // specific rejected package.
                originalDocument = new CourierDocument(engine.getDBConnection(), engine);

                originalDocument.getById(document.relatedDocId.Value);

                document.state = DocState.PROCESSED;

                // The callback adds the exchange id and, when known, the receipt time in
                // dd.MM.yyyy HH:mm:ss format.
                updateDocumentXMLContent(mainDocContent, delegate(XmlNode docNode)
                {
                    XmlUtil.setAttrValue(docNode, "идентификаторДокументооборота", container.ExchangeId);

                    if (receiptDate != null)
                        document.addXmlDocHeader(docNode, "датаВремяПоступления", ((DateTime)receiptDate).ToString("dd.MM.yyyy HH:mm:ss"), true);                    
                });

                document.update();

                // The notification arrives as PROCESSED and UNREAD, and only then is the original
                // document marked.
                document.updateDocState(document.state, DocExtState.UNREAD);
                document.addDocHistoryItem(DocHistoryEventType.INFO, DocHistoryEventSource.MAIL, "Сообщение принято");

                updateOriginalDocState();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure above ends here, including the missing-original case outside
                // user-group mode.
                document.updateDocState(DocState.PROCESSING_ERROR);
                document.addDocHistoryItem(DocHistoryEventType.ERROR, DocHistoryEventSource.MAIL, ex.Message);
                errorMsgForIncoming = ex.Message;
                RennefenLogger.error("Ошибка обработки сообщения", ex);
                return false;
            }
        }

        protected override void updateOriginalDocState()
        {
            // The original becomes ERROR unless it is already EOD_OK or ACCEPTED and is not a
            // "Письмо". A "УточнениеПлатежей" always becomes ERROR. For example, an accepted
            // Письмо turns to ERROR, while another accepted type only gets a history note.
            if (!((originalDocument.extState == DocExtState.EOD_OK || originalDocument.extState == DocExtState.ACCEPTED)
                && originalDocument.docType != "Письмо") || originalDocument.docType == "УточнениеПлатежей")
            {
                originalDocument.extState = DocExtState.ERROR;
                originalDocument.update();
                originalDocument.addDocHistoryItem(DocHistoryEventType.WARN, DocHistoryEventSource.MAIL, "Получено сообщение об ошибке");
            }
            else
            {
                originalDocument.addDocHistoryItem(DocHistoryEventType.WARN, DocHistoryEventSource.MAIL, "Получено сообщение об ошибке (на уже успешно принятый - скорее всего, в ответ на технические документы)");
            }
        }

        protected override void processMainDoc(UniFormDocument uniDoc)
        {
            // The stored file for this document id is renamed from filename + ".zip" to
            // "protocol.xml.zip" before filename changes.
            engine.Filestore.updateFileName(document.Id, document.filename + ".zip", "protocol.xml.zip");
            document.filename = "описаниеОшибки.xml";

            // попробуем в некоторых случаях высчитать параметры адресата ответного документа (ошибки)...
            RennefenLogger.info("Пытаемся определить имя исходного отвергнутого контейнера...");
            try
            {
                XmlDocument ansDoc = new XmlDocument();
                ansDoc.Load(new MemoryStream(uniDoc.DocContent));
                XmlNodeList list = ansDoc.GetElementsByTagName("описание");
                // The package name is looked for only when there is exactly one описание element.
                if (list.Count == 1)
                {
                    string desc = list[0].InnerText;
                    RennefenLogger.info(desc);
                    // The pattern is three digits, a hyphen, two or three digits, hex, underscore
                    // or hyphen characters, then any character and "zip". For example,
                    // "001-002-0a1b.zip" matches, ignoring case.
                    Regex regexZipMsg = new Regex(@"\d{3}-\d{2,3}[0-9a-f_\-]+.zip", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    Match loadFileMatch = regexZipMsg.Match(desc);
                    if (loadFileMatch.Success)
                    {
                        string origFile = loadFileMatch.Value;
                        RennefenLogger.info("Имя ошибочного пакета: " + origFile);
                        // This needs relatedOriginalDocId to be set already, and processIncoming
                        // assigns it before its document loop.
                        int? rodId = getRelatedDocIdByGUIDAndPackageName(document.relatedOriginalDocId.Value, origFile);
                        if (rodId != null)
                        {
                            RennefenLogger.info("Выставляем идентификатор непосредственно-связанного документа как " + rodId);
                            document.relatedDocId = rodId;
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                // не буду сильно "убиваться" из-за этого спец-случая ... можео вообще не разбиратьс откуда 
                // пришло уведомление -- получили об ошибке - отреагировали...
                RennefenLogger.warn("Не удалось осуществить тонкую привязку: " + ex2.Message);
            }

            // The document is saved whether or not the narrower link was found.
            document.update();


            uniDoc.OriginalDocFileName = "описаниеОшибки.xml";
            deployMainDocument(uniDoc);
        }

        /// <summary>
        /// Rebuilds the stored document XML in a fixed order: generated headers, a fixed file name,
        /// the imported root of mainDocContent, then the caller's extra changes.
        /// </summary>
        protected override void updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc)
        {
            XmlDocument defXmlDoc = document.generateXmlHeaders();

            // в случае многоуровневых документов абстрагируемся от того имени, которое пришло от отправителя...
            XmlNode info = defXmlDoc.SelectSingleNode("/Сообщение/Инфо");
            info.Attributes["ИмяФайла"].Value = "описаниеОшибки.xml";

            XmlNode doc = document.getDocumentXmlNode(defXmlDoc);

            XmlDocument docXml = new XmlDocument();
            docXml.Load(new MemoryStream(mainDocContent));

            // mainDocContent must parse as XML, because its root element is copied under the
            // document node.
            doc.AppendChild(defXmlDoc.ImportNode(docXml.DocumentElement, true));

            // extraFunc runs after the import, so it can add attributes and headers to the filled
            // node before saving.
            extraFunc(doc);

            document.updateDocContentXML(defXmlDoc);
        }

        /// <summary>
        /// Для Ошибки ЭЦП не имеет смысла
        /// </summary>
        protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc)
        {
        }

        #endregion
    }
}
