/*
 * Receives an incoming reconciliation exchange container, decrypts and decompresses its files,
 * links it to the earlier document of the same exchange, validates the package and each file, and
 * records the result on the incoming document. processIncoming drives the whole flow, and
 * subclasses plug in through isMainDoc, beforeProcessingDocs, processIncomingUniDoc,
 * parseMainDocument and the confirmation hooks. When isConfirmationNeeded is set,
 * createConfirmation builds a signed receipt notice and writes it, packed in a reply container, as
 * a new outgoing document. On a fatal failure createCriticalErrorAnswer builds an error reply
 * instead, and a receipt notice already made is marked deleted. Fields such as incomingContainer,
 * mainUniDocument, originalDocument and confirmationDoc are filled during processIncoming and read
 * by the later helpers, so those helpers assume processIncoming has already reached them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using MelveLin.engine;
using Courier.NET.GUI;
using Courier.NET.engine;
using MelveLin.transport;
using MelveLin.DBUtil;
using MelveLin.GUI;
using MelveLin.mns.Format534;
using CourierPluginSverka.util;
using CourierPluginSverka.documents;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginSverka.plugins.exchange
{
    /// <summary>
    /// Base for incoming reconciliation plugins; a subclass sets the flags below in its init
    /// override and replaces the virtual hooks it needs.
    /// </summary>
    public class SverkaExchangeIncomingDocPlugin : SverkaExchangeDocPlugin
    {
        /// <summary>
        /// Returned by isServiceMessage; when true, a successfully received message gets an empty
        /// extended state instead of UNREAD.
        /// </summary>
        protected bool isServiceMsg = false;
        /// <summary>
        /// When true, processIncoming calls createConfirmation once all files are accepted; init
        /// resets it to false, so a subclass must set it after calling base.init().
        /// </summary>
        protected bool isConfirmationNeeded = false;
        /// <summary>
        /// When true, a message with no matching earlier document aborts processing, unless
        /// developer mode is on and the user accepts the warning dialog.
        /// </summary>
        protected bool originalDocNeeded = true;
        /// <summary>
        /// Set at the start of processIncoming; the confirmation and error-reply builders read its
        /// ExchangeId, Docs and PackageDescription.
        /// </summary>
        protected UniFormatContainer incomingContainer;
        /// <summary>
        /// Created by createConfirmation and kept here so that a later failure in processIncoming
        /// can delete it or mark it deleted.
        /// </summary>
        protected CourierDocument confirmationDoc = null;
        /// <summary>
        /// Makes checkMainFileXml throw on schema errors and validator failures instead of logging
        /// or dropping them.
        /// </summary>
        protected bool strictXsdCheck = false;
        protected SverkaXmlDocBase mainDocXml = null;
        /// <summary>
        /// Schema file name, relative to engine.XsdFolderPath, for the main file; when empty,
        /// checkMainFileXml does nothing.
        /// </summary>
        protected string mainIncomingDocXsdFileName;

        /// <summary>
        /// Filled in processIncoming with one entry per failed file: message, error code and
        /// original file name.
        /// </summary>
        protected List<ErrorData534> foundErrors = new List<ErrorData534>();

        /// <summary>
        /// Type name and type code that the short createRecvNotificationUniDoc overload gives the
        /// receipt notice file.
        /// </summary>
        protected string confirmationDocType = "извещениеОПолучении";
        protected string confirmationDocTypeCode = "07";
        /// <summary>
        /// Put in front of the generated receipt notice id in generateConfirmationIdFile.
        /// </summary>
        protected string izvFilePrefix = "IZ_";

        protected static Dictionary<string, string> docDescByCodes = null;


        /// <summary>
        /// Runs the base init first and then clears isConfirmationNeeded, so an override must set
        /// its own flags after calling base.init().
        /// </summary>
        protected override void init()
        {
            base.init();
            isConfirmationNeeded = false;
        }

        protected override bool isConfirmNeeded(UniFormatContainer container)
        {
            return isConfirmationNeeded;
        }
        
        /// <summary>
        /// Looks the description up by exchange code, transaction code and mainDocTypeCode, and
        /// retries with the first file's type code. Any exception, including one from an empty Docs
        /// list, is swallowed, and the base description is used when nothing was found.
        /// </summary>
        protected override string generateDescriptionForIncoming(UniFormatContainer container) {
            string desc = "";
            try {
                RennefenLogger.infoDevMode("Пытаемся получить описание для " + container.ExchangeTypeCode + container.TransactionTypeCode + mainDocTypeCode);
                desc = SverkaReference.getDescription(container.ExchangeTypeCode, container.TransactionTypeCode, mainDocTypeCode);
                // Only an empty string triggers the second lookup; a null result skips it and goes
                // straight to the base description.
                if (desc == "") {
                    RennefenLogger.infoDevMode("Пытаемся получить описание для " + container.ExchangeTypeCode + container.TransactionTypeCode + container.Docs[0].DocTypeCode);
                    desc = SverkaReference.getDescription(container.ExchangeTypeCode, container.TransactionTypeCode, container.Docs[0].DocTypeCode);
                }
            } catch { }
            if (!String.IsNullOrEmpty(desc))
                return desc;
            return base.generateDescriptionForIncoming(container);
        }

        /// <summary>
        /// Получение и обработка входящего документооборота
        /// </summary>
        /// <returns>false - при возникновении ошибок</returns>
        public override bool processIncoming(UniFormatContainer container)
        {
            // Error fields are reset so that results from an earlier container do not carry into
            // this one.
            errorMsgForIncoming = "";
            errorCodeForIncoming = "";
            errorException = null;

            try
            {
                incomingContainer = container;
                // Decryption runs only if at least one file is encrypted, and always before
                // decompression of all files.
                if (container.Docs.Exists(d => d.Crypted))
                    container.decryptAllDocs(certsToDecrypt);
                container.decompressAllDocs();

                findOriginalDocId(container);
                // A zero id from the lookup counts as no match, just like null.
                if (originalDocId == 0)
                    originalDocId = null;

                if (originalDocId.HasValue)
                {
                    originalDocument = new CourierDocument(engine.getDBConnection(), engine);
                    originalDocument.getById(originalDocId.Value);
                }
                // Without a link, processing goes on only in developer mode and only if the user
                // agrees. Otherwise the exception is caught by the outer catch and handled as a
                // fatal error.
                if (originalDocNeeded && !originalDocId.HasValue)
                {
                    if (GenericArmEngine.devMode && CourierGUI.Instance.showWarningDlg("Не удалось установить цепочку документооборота для входящего сообщения " + document.filename + ".\r\n" +
                         "Типичная причина этой проблемы - Вы отправляли исходный документ с другого рабочего места либо производили откат базы данных (например, в целях аварийного восстановления из резервной копии).\r\n" +
                        "Попытаться принять сообщение, НЕ ПРИВЯЗЫВАЯ его к исходному (который, видимо, отсутствует в базе)?"))
                    {
                        RennefenLogger.warn("Игнорируем отсутствие привязки, обновления статуса связанных документов произведено НЕ БУДЕТ!");
                    }
                    else
                        throw new Exception("Не удалось установить цепочку документооборота для входящего сообщения по идентификатору ДО " + container.ExchangeId + " для контейнера " + container.FileName);
                }
                // An unlinked message becomes the root of its own chain, with both related ids
                // pointing at itself. A linked one points at the original and inherits the
                // original's chain root, or uses the original's id when it has none.
                if (!originalDocId.HasValue)
                {
                    document.relatedDocId = document.relatedOriginalDocId = document.Id;
                }
                else
                {
                    document.relatedDocId = originalDocId;
                    document.relatedOriginalDocId = originalDocument.relatedOriginalDocId ?? originalDocument.Id;
                }

                // The exchange id becomes the document GUID, which is the column findOriginalDocId
                // matches for later messages of the same exchange.
                document.GUID = container.ExchangeId;
                RennefenLogger.info("Задали GUID входящего документа по идентификатору документооборота: " + document.GUID);
                document.update();

                // Проверим описание пакета по схеме
                try
                {
                    // Schema errors in the package description are only logged and appended to
                    // errorMsgForIncoming; they do not stop processing.
                    checkPackageDescriptionXml();
                }
                catch (Exception exx) 
                {
                    errorMsgForIncoming += exx.ToString() + "\r\n";
                    RennefenLogger.warn(exx.Message);
                }

                // Unlike the schema check above, a code mismatch here throws, and the whole
                // message fails.
                checkPackageDescription(container);
                document.isServiceMessage = isServiceMessage(container);

                // Unless the document is still RECEIVED, its existing attachments and signatures
                // are removed before the files are processed again.
                if (document.state != DocStates.RECEIVED)
                {
                    document.deleteAllAttachments();
                    document.deleteAllSignatures();
                }
                mainUniDocument = null;

                beforeProcessingDocs();

                // Errors from all files are collected before failing. Messages accumulate, but
                // each later Exception534 overwrites the code, so the last such code wins. The
                // default stays when no failure is an Exception534.
                string firstErrorMsg = null;
                string firstErrorCode = "0000000002";

                // isMainDoc is called inside the try, so when it throws, isMainDocCheck stays
                // false and the failure counts as a regular file error.
                foreach (UniFormDocument uniDoc in container.Docs)
                {
                    bool isMainDocCheck = false;
                    try
                    {
                        isMainDocCheck = isMainDoc(uniDoc);
                        processIncomingUniDoc(uniDoc, isMainDocCheck);

                        // mainUniDocument is set before checkMainFileXml, so a schema failure
                        // still leaves it set; with several main-type files the last successful
                        // one wins.
                        if (isMainDocCheck)
                        {
                            mainUniDocument = uniDoc;
                            mainDocContent = uniDoc.DocContent;
                            checkMainFileXml(uniDoc);
                        }
                    }
                    catch(Exception ex)
                    {
                        // здесь НЕ устанавливаем основной документ, так как сообщение придет обратно внутри извещения, и будет обработано отдельно
                        if (!isMainDocCheck && uniDoc.DocType.Equals("подтверждениеДатыОтправки"))
                        {
                            // A failure in a non-main send-date confirmation file only shows a
                            // warning and adds a history item. Any other failure marks the message
                            // as failed and is collected.
                            CourierGUI.Instance.showWarningMessage("При обработке Подтверждения Даты Отправки (второстепенного документа, прикладываемого Спецоператором), произошла ошибка:\r\n" +
                                ex.Message + "\r\n" + 
                                "Наличие ошибки в ПДО не влияет на юрзначимость основного документа, поэтому обработка будет продолжена.\r\n" +
                                "Возможно, у Вас не поставлены необходимые обновления, включающие актуальные сертификаты Спецоператора.");
                            document.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Ошибка обработки ПДО (некритично): " + ex.Message);
                        }
                        else
                        {
                            document.state = DocStates.PROCESSING_ERROR;
                            firstErrorMsg = firstErrorMsg == null ? ex.Message : firstErrorMsg + "\r\n" + ex.Message;
                            if (ex is Exception534)
                                firstErrorCode = (ex as Exception534).ErrorCode;
                            RennefenLogger.error("Ошибка приема сообщения, файл " + uniDoc.OriginalDocFileName, ex);

                            foundErrors.Add(new ErrorData534(ex.Message, Exception534.getErrorCode(ex), uniDoc.OriginalDocFileName));
                        }
                    }
                }

                // The Exception534 carries the joined messages and the chosen code to the outer
                // catch, which builds the error reply.
                if (firstErrorMsg != null)
                    throw new Exception534("Ошибка при приеме сообщения " + container.FileName + ": " + firstErrorMsg, firstErrorCode);
                else
                    document.state = DocStates.PROCESSED;
                document.description = generateDescriptionForIncoming(container);
                document.update();
                // Service messages get an empty extended state; all others are flagged UNREAD.
                document.updateDocExtState(isServiceMsg ? "" : DocExtStates.UNREAD);
                document.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Сообщение принято");

                // сгенерируем основной исходящий документ, если это необходимо
                if (mainUniDocument != null)
                {
                    // parseMainDocument runs after the document is saved as PROCESSED; an
                    // exception from it still reaches the outer catch, which switches the state to
                    // PROCESSING_ERROR.
                    parseMainDocument();
                }

                try
                {
                    // createConfirmation already tries to delete its own record on failure; here
                    // deleteWithDependencies is also called before the exception goes on to the
                    // outer catch.
                    if (isConfirmationNeeded) createConfirmation();
                }
                catch
                {
                    if (confirmationDoc != null) confirmationDoc.deleteWithDependencies();
                    throw;
                }

                // обработки исходного/связанного документа
                if (originalDocId.HasValue)
                    updateOriginalDocState();

                // обновим имя исходного файла для упрощения поиска на стороне получателя
                if (mainUniDocument != null && !String.IsNullOrEmpty(mainUniDocument.OriginalDocFileName))
                {
                    document.filename = mainUniDocument.OriginalDocFileName;
                    document.update();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every failure above ends here: the document is marked PROCESSING_ERROR, the
                // linked original gets a warning, an error reply is attempted, and the method
                // returns false instead of throwing.
                RennefenLogger.error("Ошибка при обработке входящего сообщения " + document.filename, ex);

                document.updateDocState(DocStates.PROCESSING_ERROR);
                document.addDocHistoryItem(DocHistory.TYPE_ERROR, DocHistory.SOURCE_MAIL, ex.Message);

                // добавим сообщение в связанный документ
                if (originalDocument != null && document.Id != document.relatedOriginalDocId)
                {
                    String desc = generateDescriptionForIncoming(incomingContainer);
                    originalDocument.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Связанный документ (" + desc + ")" +
                        document.filename + " принят с ошибкой: " + ex.Message, document.Id);
                }

                errorMsgForIncoming = ex.Message;
                // A failure while building the error reply is only logged, so the remaining
                // cleanup still runs.
                try
                {
                    createCriticalErrorAnswer(errorMsgForIncoming, ex.Message + "\r\nТрейс:\r\n" + ex.StackTrace, code);
                    if (originalDocument != null)
                    {
                        originalDocument.addDocHistoryItem(DocHistory.TYPE_ERROR, DocHistory.SOURCE_MAIL, "Входящее сообщение '" + document.description + "' обработано с ошибкой!");
                    }
                }
                catch (Exception ex1)
                {
                    RennefenLogger.error("Не удалось сформировать сообщение о критической ошибке", ex1);
                }
                errorMsgForIncoming += "\r\nНе удалось обработать входящее сообщение: " + ex.Message;

                // извещение помечаем удаленным
                if (confirmationDoc != null)
                {
                    confirmationDoc.updateDocState("DELETED");
                    confirmationDoc.isPurged = true;
                    confirmationDoc.update();
                    confirmationDoc.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Извещение удалено, так как произошла критическая ошибка обработки входящего требования.");
                }

                // исключительная ситуация - для доступа к файлу для проверки электронной подписи устанавливаем имя 
                // файла основного документа - глобальное требование появилось начиная с формата 5.08, остальные форматы якобы
                // поддерживают множественные подписи на имя
                if (mainUniDocument != null && mainDocContent != null && !String.IsNullOrEmpty(mainUniDocument.OriginalDocFileName))
                {
                    document.filename = mainUniDocument.OriginalDocFileName;
                    document.update();
                }

                return false;
            }
        }

        /// <summary>
        /// Picks the lowest DOC_ID whose GUID equals the container's exchange id and whose sender
        /// or recipient is the local organization. originalDocId stays null when nothing matches.
        /// </summary>
        protected virtual void findOriginalDocId(UniFormatContainer container)
        {
            // выбираем первый по идентификатору ДО из входящих
            originalDocId = DBHelper.executeScalar<int?>("select top(1) DOC_ID from DOCS \r\n                    where DOC_GUID=@param1 AND (DOC_SENDER_ABN_ID=@param2 OR DOC_RECIPIENT_ABN_ID=@param2) order by DOC_ID asc",
                    container.ExchangeId, engine.LocalOrganization.Id);
        }


        /// <summary>
        /// Перед обработкой файлов пакета сообщения
        /// </summary>
        protected virtual void beforeProcessingDocs()
        {
        }

        /// <summary>
        /// Compares the transaction and exchange codes parsed from the stored file name with those
        /// in the container description. The transaction code is checked first, and any mismatch
        /// throws.
        /// </summary>
        protected virtual void checkPackageDescription(UniFormatContainer container)
        {
            Filename534Parser docFilename = new SverkaFilenameParser(document.filename);
            string parsedType = container.TransactionTypeCode;
            if (!parsedType.Equals(docFilename.TransactionTypeCode))
            {
                throw new Exception534("Несовпадение кода типа транзакции " + parsedType + " и " + docFilename.TransactionTypeCode, "0300100005");
            }
            parsedType = container.ExchangeTypeCode;
            if (!parsedType.Equals(docFilename.ExchangeTypeCode))
            {
                throw new Exception534("Несовпадение кода типа документооборота " + parsedType + " и " + docFilename.ExchangeTypeCode, "0300100005");
            }
        }

        /// <summary>
        /// Validates the raw package description against a fixed container schema in
        /// engine.XsdFolderPath and throws one Exception534 listing every error found.
        /// </summary>
        protected virtual void checkPackageDescriptionXml()
        {
            List<string> errors = XmlUtil.xsdCheck(incomingContainer.PackageDescription, Path.Combine(engine.XsdFolderPath, "TR_TRKON_SVERKA_01_01.xsd"), null);
            if (errors.Count > 0)
            {
                string er = "Описание транспортного контейнера содержит ошибки:\r\n";
                foreach (string err in errors)
                    er += "- " + err + "\r\n";
                throw new Exception534(er, "0300100005");
            }
        }

        
        /// <summary>
        /// Runs only when a subclass sets mainIncomingDocXsdFileName. Schema errors and validator
        /// failures are fatal only with strictXsdCheck; otherwise errors are logged and validator
        /// failures are dropped.
        /// </summary>
        protected virtual void checkMainFileXml(UniFormDocument uniDoc)
        {
            if (String.IsNullOrEmpty(mainIncomingDocXsdFileName)) return;
            String xsdFilename = mainIncomingDocXsdFileName;
            try
            {
                // In strict mode the Exception534 thrown just below is caught by the catch of this
                // same try and rethrown, wrapped with a fatal-check prefix.
                List<string> errors = XmlUtil.xsdCheck(uniDoc.DocContent, Path.Combine(engine.XsdFolderPath, xsdFilename), null);
                if (errors.Count > 0)
                {
                    string er = "Файл \"" + uniDoc.OriginalDocFileName + "\" содержит ошибки:\r\n";
                    foreach (string err in errors)
                        er += "- " + err + "\r\n";
                    if (strictXsdCheck)
                        throw new Exception534(er, "0300100005");
                    else
                        RennefenLogger.warn("Ошибки при проверке документа по схеме " + xsdFilename + "\r\n" + er);
                }
            }
            catch (Exception ex) {
                if (strictXsdCheck)
                    throw new Exception534("Фатальная ошибка проверки по схеме: " + ex.Message, "0300100005");
            }
        }

        

        /// <summary>
        /// Compares the file's type name with mainDocType, case-sensitively.
        /// </summary>
        protected virtual bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals(mainDocType);
        }
        

        protected override bool isServiceMessage(UniFormatContainer container)
        {
            return isServiceMsg;
        }


        protected virtual void parseMainDocument()
        {
            // переопределяется в наследниках
        }


        /// <summary>
        /// добавим специфичные для методов обработки xml-атрибуты для xml-файла контейнера
        /// </summary>
        /// <param name="container">контейнер, по которому необходимо вернуть квитанцию о получении</param>
        protected virtual void addXmlHeaders(UniFormatContainer container)
        {
        }

        protected virtual void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // переопределяется в наследниках.
            // здесь надо добавить headers и initState
        }

        protected virtual void initConfirmationContainer(UniFormatContainer container)
        {

        }

        /// <summary>
        /// Builds the receipt notice as a new outgoing service document. It inserts the record,
        /// writes the notice XML, packs it signed and compressed into a reply container stored
        /// beside it as .zip, and marks it CRYPTED. The record is inserted before any file is
        /// written because the file store is keyed by its Id. On failure the record is deleted and
        /// the exception rethrown.
        /// </summary>
        protected virtual void createConfirmation()
        {
            // создаем документ
            confirmationDoc = new CourierDocument();
            try
            {
                // Receiver and sender ids are swapped relative to the incoming document, so the
                // notice goes back to the sender.
                confirmationDoc.init("Сверка", "Извещение", "", "", "", document.receiverAbnId, document.senderAbnId, DocStates.CHECKED);
                initConfirmationDoc(confirmationDoc);

                CourierDocument relatedDoc = new CourierDocument();
                // relatedOriginalDocId is assigned on both branches of processIncoming, so .Value
                // holds a value by the time this runs.
                relatedDoc.getById(document.relatedOriginalDocId.Value);
                // The file name is generated only after init, because
                // getConfirmationFilenameSenderId reads confirmationDoc's sender.
                confirmationDoc.filename = generateConfirmationDocFileName();

                IExchangeDocPlugin plugin = CourierEngine.Instance.PluginsManager.getExchangeDocPlugin(confirmationDoc);
                confirmationDoc.description = "Извещение о получении";
                confirmationDoc.isServiceMessage = true;
                confirmationDoc.relatedDocId = document.Id;
                confirmationDoc.relatedOriginalDocId = document.relatedOriginalDocId;
                confirmationDoc.isServiceMessage = true;
                confirmationDoc.insert();

                confirmationDoc.insertDocContentXML(confirmationDoc.generateXmlHeaders());
                SverkaIzvXmlDocument recvNotify = generateGenericReceiveNotification();

                // The notice names the received file by document.filename without its extension;
                // at this point that is still the stored container name.
                recvNotify.idFile = Path.GetFileNameWithoutExtension(document.filename);
                recvNotify.Recipient = document.sender.getAbonentInfo();
                recvNotify.Sender = document.recipient.getAbonentInfo();
                recvNotify.receiveDate = DateTime.Now;

                // The prefix is the first two underscore-separated parts joined with no separator;
                // for A_B_C.xml it is AB. A name with no underscore makes parts[1] throw.
                String[] parts = document.filename.Split('_');
                recvNotify.OrigDocPrefix = parts[0] + parts[1];

                CourierDocHeaders headers = new CourierDocHeaders();

                // The notice XML is encoded in code page 1251; those same bytes are written to the
                // file store and then signed.
                byte[] recvContent = XmlUtil.saveIn1251(recvNotify.generateXml());

                engine.getFileStore().writeFile(confirmationDoc.Id, confirmationDoc.filename, recvContent);

                UniFormatContainer container = createConfirmationEmptyContainer("СверкаСКонтрагентом", "51", "ИзвещениеПриглашениеУС", "03", document.getSender());
                initConfirmationContainer(container);

                // The reply keeps the incoming exchange id, so it stays in the same exchange.
                container.ExchangeId = incomingContainer.ExchangeId;
                RennefenLogger.info("Задали ответному контейнеру идентификатор документооборота " + relatedDoc.GUID);
                container.addDocument(createRecvNotificationUniDoc(recvContent, confirmationDoc));
                // The container bytes are stored under the same document Id as the notice, with
                // .zip added to the notice file name.
                engine.getFileStore().writeFile(confirmationDoc.Id, confirmationDoc.filename + ".zip", container.createContainer());

                confirmationDoc.updateDocState(DocStates.CRYPTED);
                confirmationDoc.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Документ подготовлен к отправке");
            }
            catch
            {
                try
                {
                    confirmationDoc.delete();
                }
                catch
                {
                }
                throw;
            }
        }

        public virtual UniFormDocument createRecvNotificationUniDoc(byte[] content, CourierDocument doc)
        {
            return createRecvNotificationUniDoc(content, doc, confirmationDocType, confirmationDocTypeCode);
        }


        /// <summary>
        /// Wraps content in a container entry with random dash-free GUID names and signs the
        /// uncompressed content with a certificate chosen by the local organization. It saves the
        /// signature as a record of doc, attaches it with role абонент, and only then compresses
        /// the entry.
        /// </summary>
        public virtual UniFormDocument createRecvNotificationUniDoc(byte[] content, CourierDocument doc, string confirmationDocType, string confirmationDocTypeCode)
        {
            UniFormDocument uniDoc = new UniFormDocument()
            {
                DocContent = content,
                DocContentType = "xml",
                DocFileName = TextUtils.getGUIDNoDashes() + ".bin",
                DocGUID = TextUtils.getGUIDNoDashes(),
                DocType = confirmationDocType,
                DocTypeCode = confirmationDocTypeCode,
                OriginalDocFileName = doc.filename,
                UseOriginalFileName = true
            };
            RennefenLogger.info("Задали тип и код извещения как: " + confirmationDocType + " " + confirmationDocTypeCode);

            // подписать
            System.Security.Cryptography.Pkcs.SignedCms signedCms = null;
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert = null;

            // Throws when no certificate is found; in createConfirmation this reaches the catch
            // that deletes the partly built record.
            CourierCert currCert = engine.LocalOrganization.chooseCryptCertForSignFromMY(out cert);
            if (currCert == null) 
                throw new Exception("Не найдено действующих сертификатов (с установленным признаком шифрования и привязанных к ключевому носителю) у текущего абонента.");

            byte[] sign = CryptUtils.sign(content, cert, out signedCms, true);

            CourierSignature signature = new CourierSignature();
            signature.DocId = doc.Id;
            signature.CertThumbprint = currCert.Thumbprint;
            signature.Flags = currCert.SignRights;
            signature.FIO = currCert.OwnerFIO;
            signature.File = sign;

            // doc must already be inserted, since its Id goes into the signature record.
            signature.insert();
            uniDoc.SignList.Add(new DigitalSignInfo()
            {
                FileName = TextUtils.getGUIDNoDashes() + ".bin",
                Role = "абонент",
                SignData = sign
            });

            uniDoc.compress();
            return uniDoc;
        }

        protected virtual string generateConfirmationDocFileName()
        {
            return generateConfirmationIdFile() + ".xml";
        }

        /// <summary>
        /// Uses the main file's original name, or the first container file when no main file was
        /// set, and needs at least three underscore-separated parts. Example: AA_BBB_X_Y.xml gives
        /// IZ_AABBB_, then the incoming sender's code and КПП, the notice sender id, today's date
        /// as yyyyMMdd and a dash-free GUID, separated by underscores.
        /// </summary>
        protected virtual string generateConfirmationIdFile()
        {
            // из имени полученного документа берем префикс, а все остальное генерим сами

            UniFormDocument uniDoc = mainUniDocument;
            if (uniDoc == null)
                    uniDoc = incomingContainer.Docs[0];

            string origFile = uniDoc.OriginalDocFileName;
            string[] parts = origFile.Split('_');
            if (parts.Length < 3)
                throw new Exception("Имя присланного файла " + origFile + " не позволяет сгенерировать имя/ИдФайл извещения о получении!");

            return izvFilePrefix + parts[0] + parts[1]  + "_" + document.sender.code + document.sender.getExtProperty("КПП") + "_" + getConfirmationFilenameSenderId() + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + TextUtils.getGUIDNoDashes();

        }

        /// <summary>
        /// A sender code longer than four characters gets the КПП appended; a code of four
        /// characters or fewer is used alone. confirmationDoc must already be initialised.
        /// </summary>
        protected string getConfirmationFilenameSenderId()
        {
            if (confirmationDoc.getSender().code.Length > 4)
                return confirmationDoc.sender.code + confirmationDoc.sender.getExtProperty("КПП");
            else
                return confirmationDoc.sender.code;
        }

        /// <summary>
        /// Sets the static program-version string used for all containers, then builds a container
        /// reusing the incoming exchange id and file name. The recipient subject type becomes
        /// Спецоператор when the abonent type is СОЭД, and УчастникСверки otherwise.
        /// </summary>
        protected UniFormatContainer createConfirmationEmptyContainer(string exchType, string exchTypeCode, string transType, string transTypeCode, CourierAbonent recipientAbn)
        {
            UniFormatContainer.ProgramVersionLocal = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
            UniFormatContainer container = new SverkaUniContainer()
            {
                ExchangeId = incomingContainer.ExchangeId,
                FileName = document.filename,
                ExchangeType = exchType,
                ExchangeTypeCode = exchTypeCode,
                TransactionType = transType,
                TransactionTypeCode = transTypeCode
            };

            UniFormatAbonent senderAbonent = new UniFormatAbonent()
            {
                subjectIdentifier = engine.LocalOrganization.subjectIdentifier,
                subjectType = "УчастникСверки"
            };
            container.Sender = senderAbonent;

            string subjectType = "УчастникСверки";
            if (recipientAbn.type == "СОЭД") subjectType = "Спецоператор";

            UniFormatAbonent recipientAbonent = new UniFormatAbonent()
            {
                subjectIdentifier = getAbonentIdentifier(recipientAbn),
                subjectType = subjectType
            };
            container.Recipient = recipientAbonent;

            return container;
        }

        /// <summary>
        /// Lists document.filename as the received file; createConfirmation then overwrites the
        /// recipient, sender and date.
        /// </summary>
        protected virtual SverkaIzvXmlDocument generateGenericReceiveNotification()
        {
            SverkaIzvXmlDocument recvNotify = new SverkaIzvXmlDocument();
            recvNotify.Recipient = document.sender.getAbonentInfo();
            recvNotify.Sender = engine.LocalOrganization.getAbonentInfo();
            recvNotify.receiveDate = DateTime.Now;
            recvNotify.ReceivedFileNames.Add(document.filename);
            return recvNotify;
        }

        /// <summary>
        /// Description files, matched by type name ignoring case, are excluded, and so is any file
        /// without signatures.
        /// </summary>
        protected virtual bool isDocSuitableForConfirmation(UniFormDocument doc)
        {
            // по умолчанию - считаем, что квитанция нужна на все документы, кроме описаний и не подписанных документов
            return !doc.DocType.Equals("описание", StringComparison.OrdinalIgnoreCase) && doc.SignList.Count > 0;
        }

        protected void setOriginDocConfirmationDate(UniFormatContainer container, String docType)
        {
            IUniFormDocument confirmDoc = container.getDocByType(docType);
            DateTime dt = DateTime.Now;

            // When the expected file is missing, the user is warned and a history item on
            // originalDocument records that the date came from receipt, so originalDocument must
            // not be null here.
            if (confirmDoc == null) {
                GenericArmGUI.getInstance().showWarningMessage("Внутри подтверждения даты отправки/получения не обнаружен документ с ожидаемым типом " + docType + "\r\n" +
                "Дата представления будет проставлена по дате получения подтверждения (при необходимости, уточните реальную дату у своего спецоператора)!");
                originalDocument.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Дата представления проставлена по дате получения контейнера с подтверждением");
            } else {
                XmlDocument doc = XmlUtil.loadFromBytes(confirmDoc.DocContent);
            }
        }

        /// <summary>
        /// Builds an error reply the same way createConfirmation builds a notice. It creates a
        /// service document named TR_SOSH.xml addressed back to the sender, with the message and
        /// code in its XML headers and an ошибка XML body in code page 1251. The body is packed
        /// into an error container together with the incoming package description.
        /// </summary>
        protected virtual void createCriticalErrorAnswer(string errorMsg, string extraMsg, string ErrCode)
        {
            RennefenLogger.info("Генерируем критическую ошибку");
            CourierDocument errorDoc = new CourierDocument();
            try
            {
                errorDoc.init("Сверка", "Ошибка", "", "", "", document.receiverAbnId, document.senderAbnId, DocStates.CHECKED);
                errorDoc.filename = "TR_SOSH.xml";
                errorDoc.description = "Сообщение о критической ошибке";
                errorDoc.isServiceMessage = true;
                errorDoc.relatedDocId = document.Id;
                errorDoc.relatedOriginalDocId = document.relatedOriginalDocId;
                errorDoc.isServiceMessage = true;
                errorDoc.insert();

                // добавляем xml-заголовки
                XmlDocument headersDoc = errorDoc.generateXmlHeaders();
                errorDoc.insertDocContentXML(headersDoc);
                // добавляем сообщение об ошибке
                XmlNode docNode = errorDoc.getDocumentXmlNode(headersDoc);
                errorDoc.addXmlDocHeader(docNode, "описание", errorMsg, true);
                errorDoc.addXmlDocHeader(docNode, "кодОшибки", ErrCode, true);

                errorDoc.updateDocContentXML(headersDoc);


                // создаем описание ошибки
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlError = XmlUtil.AppendNode(xmlDoc, "ошибка", null);
                // An empty ErrCode falls back to a fixed code only in this body; the header above
                // stores ErrCode as given.
                XmlUtil.AppendNode(xmlError, "кодОшибки", String.IsNullOrEmpty(ErrCode) ? "00000001" : ErrCode);
                XmlUtil.AppendNode(xmlError, "описание", errorMsg);

                XmlUtil.AppendNode(xmlError, "ДопСв", extraMsg);

                byte[] content = XmlUtil.getXmlByteArray(xmlDoc, Encoding.GetEncoding(1251), false, " ");

                engine.getFileStore().writeFile(errorDoc.Id, errorDoc.filename, content);

                UniFormatContainer container = createConfirmationEmptyContainer("ОшибкаОбработкиПакета", "07", "СообщениеОбОшибке", "01", document.getSender());
                container.ExchangeType = "ОшибкаОбработкиПакета";
                container.ExchangeTypeCode = "07";
                container.TransactionType = "СообщениеОбОшибке";
                container.TransactionTypeCode = "01";

                container.ExchangeId = incomingContainer.ExchangeId;
                // The logged GUID is the exchange id just set on the answer container.
                RennefenLogger.info("Задали ответному контейнеру идентификатор документооборота " + container.ExchangeId);

                UniFormDocument uniDoc = new UniFormDocument()
                {
                    DocContent = content,
                    DocContentType = "xml",
                    DocFileName = TextUtils.getGUIDNoDashes() + ".bin",
                    DocGUID = TextUtils.getGUIDNoDashes(),
                    DocType = "сообщениеОбОшибке",
                    DocTypeCode = "01",
                    OriginalDocFileName = errorDoc.filename,
                    UseOriginalFileName = true
                };
                container.addDocument(uniDoc);

                // Attaching the incoming package description is optional; if it fails, the failure
                // is only logged and the reply is still written.
                try
                {
                    UniFormDocument uniDoc1 = new UniFormDocument()
                    {
                        DocContent = incomingContainer.PackageDescription,
                        DocContentType = "xml",
                        DocFileName = TextUtils.getGUIDNoDashes() + ".bin",
                        DocGUID = TextUtils.getGUIDNoDashes(),
                        DocType = "описаниеОшибочногоПакета",
                        DocTypeCode = "02",
                        OriginalDocFileName = "packageDescription.xml",
                        UseOriginalFileName = true
                    };
                    container.addDocument(uniDoc1);
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("Не смогли приложить исходное описание контейнера к ошибке: " + ex.Message);
                }

                engine.getFileStore().writeFile(errorDoc.Id, errorDoc.filename + ".zip", container.createContainer());

                errorDoc.updateDocState(DocStates.CRYPTED);
                errorDoc.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Документ подготовлен к отправке");
            }
            catch
            {
                // On any failure the error document is deleted, ignoring delete errors, and the
                // exception is rethrown to processIncoming, which only logs it.
                try
                {
                    errorDoc.delete();
                }
                catch
                {
                }
                throw;
            }
        }

        /// <summary>
        /// Parses the incoming document's stored file as XML.
        /// </summary>
        protected XmlDocument loadMailXmlDocument()
        {
            return XmlUtil.loadFromBytes(document.getFile());
        }

    }
}
