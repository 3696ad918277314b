/*
 * Records an incoming transport container as a document and answers it. processIncoming decrypts
 * and decompresses the files, then links the message to the earliest local document of the same
 * exchange. It checks the package description and passes each file through processIncomingUniDoc.
 * If every file succeeds, the message is marked processed, derived classes parse the main file, a
 * signed receipt can be built, and the original's state is updated. Any failure ends in
 * PROCESSING_ERROR, with the message, code and exception left in fields for the caller. Derived
 * classes steer this flow through the protected flags and the virtual hooks. The class also builds
 * the receipt and critical-error reply containers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.transport;
using MelveLin.GUI;
using MelveLin.DBUtil;
using MelveLin.mns.Format534;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    /// <summary>
    /// Базовый плагин обработки входящих сообщений ФНС по 534-му формату: связывание с исходным
    /// документом по идентификатору документооборота, проверка описания и файлов пакета,
    /// развертывание документов, формирование извещения о получении и, при критической ошибке,
    /// сообщения об ошибке. Наследники задают типы основного документа, схемы и коды ответов.
    /// </summary>
    public class ExchangeIncomingDocPlugin534 : ExchangeDocPlugin534Base
    {
        /// <summary>
        /// Тип документа Courier для входящих и служебных сообщений 534-го формата
        /// </summary>
        public const string DOCTYPE534_IN_OUT = "NALOG534IN";

        // Схемы входящих документов (ищутся в папке схем engine.XsdFolderPath)
        public const string PD_OTCH_XSD = "PD_OTCH.xsd";
        public const string PD_OTCH_XSD_NEW = "PD_OTCH_NEW.xsd";
        public const string IU_PODPOL_XSD = "IU_PODPOL.xsd";
        public const string KV_OTCH_XSD = "KV_OTCH.xsd";
        public const string UO_OTCH_XSD = "UO_OTCH.xsd";
        public const string IP_OTCH_XSD = "IP_OTCH.xsd";
        public const string IZ_ON_XSD = "IZ_ON.xsd";
        public const string KV_ON_XSD = "KV_ON.xsd";
        public const string UO_ON_XSD = "UO_ON.xsd";
        public const string TS_PO_XSD = "TS_PO.xsd";
        public const string TS_UO_XSD = "TS_UO.xsd";
        public const string TC_KV_OTCH_XSD = "TC_KV_OTCH.xsd";
        public const string TC_NS_TS_XSD = "TC_NS_TS.xsd";
        public const string TC_OZ_TS_XSD = "TC_OZ_TS.xsd";

        /// <summary>
        /// isServiceMessage returns this value, and it is copied into document.isServiceMessage.
        /// For service messages the extended state is set to "" instead of UNREAD.
        /// </summary>
        protected bool isServiceMsg = false;
        /// <summary>
        /// init resets this to false. It must be set to true after init for processIncoming to
        /// build a receipt.
        /// </summary>
        protected bool isConfirmationNeeded = false;
        /// <summary>
        /// When true, a message with no linked original aborts processing. The only exception is
        /// dev mode, where the user may confirm continuing.
        /// </summary>
        protected bool originalDocNeeded = true;
        /// <summary>
        /// Decides whether schema errors in the main file throw Exception534 or are only logged.
        /// </summary>
        protected bool strictXsdCheck = false;
        /// <summary>
        /// Set at the start of processIncoming or by loadIncomingContainerFromFileStore. The
        /// package description check, the receipt builder, the receipt id generator and the error
        /// reply all read it.
        /// </summary>
        protected UniFormatContainer incomingContainer;
        /// <summary>
        /// Set by createConfirmation. The error path of processIncoming logically deletes it if it
        /// exists.
        /// </summary>
        protected CourierDocument confirmationDoc = null;
        protected string mainIncomingDocXsdFileName;
        /// <summary>
        /// Cleared at the start of each processIncoming. It gets one entry per file whose
        /// processing failed.
        /// </summary>
        protected List<ErrorData534> foundErrors = new List<ErrorData534>();

        /// <summary>
        /// These are the default document type, code and file prefix for the receipt. They are used
        /// by createRecvNotificationUniDoc and generateConfirmationIdFile.
        /// </summary>
        protected string confirmationDocType = "извещениеОПолучении";
        protected string confirmationDocTypeCode = "09";
        protected string izvFilePrefix = "IZ_";

        protected override void init()
        {
            base.init();
            // Runs after base.init, so receipts stay off unless a derived class turns them on.
            isConfirmationNeeded = false;
        }

        protected override bool isConfirmNeeded(UniFormatContainer container)
        {
            return isConfirmationNeeded;
        }

        protected override bool isServiceMessage(UniFormatContainer container)
        {
            return isServiceMsg;
        }

        /// <summary>
        /// Получение и обработка входящего документооборота
        /// </summary>
        /// <returns>false - при возникновении ошибок</returns>
        public override bool processIncoming(UniFormatContainer container)
        {
            // The result fields are reset first, so values from an earlier call cannot reach the
            // caller.
            errorMsgForIncoming = "";
            errorCodeForIncoming = "";
            errorException = null;
            foundErrors.Clear();
            try
            {
                incomingContainer = container;
                // Files are decrypted only when at least one is encrypted. Decompression always
                // runs after decryption.
                if (container.Docs.Exists(d => d.Crypted))
                    container.decryptAllDocs(certsToDecrypt);
                container.decompressAllDocs();

                findOriginalDocId(container);
                // An id of 0 is treated the same as "no earlier document found".
                if (originalDocId == 0)
                    originalDocId = null;
                // An originalDocument that is already set is kept. It is loaded from the database
                // only when missing.
                if (originalDocId.HasValue && originalDocument == null)
                {
                    originalDocument = new CourierDocument(engine.getDBConnection(), engine);
                    originalDocument.getById(originalDocId.Value);
                }
                if (originalDocNeeded && !originalDocId.HasValue)
                {
                    // Outside dev mode, no dialog is shown and the else branch throws. The outer
                    // catch then marks the message PROCESSING_ERROR.
                    if (GenericArmEngine.devMode && CourierGUI.Instance.showWarningDlg("Не удалось установить цепочку документооборота для входящего сообщения " + document.filename + ".\r\n" +
                        "Типичная причина этой проблемы - Вы отправляли исходный документ с другого рабочего места либо производили откат базы данных (например, в целях аварийного восстановления из резервной копии).\r\n" +
                        "Попытаться принять сообщение, НЕ ПРИВЯЗЫВАЯ его к исходному (который, видимо, отсутствует в базе)?"))
                    {
                        RennefenLogger.warn("Игнорируем отсутствие привязки, обновления статуса связанных документов произведено НЕ БУДЕТ!");
                    }
                    else
                        throw new Exception("Не удалось установить цепочку документооборота для входящего сообщения по идентификатору ДО " + container.ExchangeId + " для контейнера " + container.FileName);
                }
                if (!originalDocId.HasValue)
                {
                    // An unlinked message becomes the root of its own chain, so both related ids
                    // point at itself.
                    document.relatedDocId = document.relatedOriginalDocId = document.Id;
                }
                else
                {
                    document.relatedDocId = originalDocId;
                    // The chain root is the original's own root, or the original's id when that
                    // root is null. For example, original 10 with a null root gives root 10, and a
                    // later reply linked to a message whose root is 10 also gets 10.
                    document.relatedOriginalDocId = originalDocument.relatedOriginalDocId ?? originalDocument.Id;
                }

                // Storing the exchange id as GUID is what lets findOriginalDocId link later
                // messages of this exchange.
                document.GUID = container.ExchangeId;
                document.update();

                try
                {
                    // Schema errors in the package description are only logged. The code check in
                    // checkPackageDescription, which follows, throws and aborts processing.
                    checkPackageDescriptionXml();
                }
                catch (Exception exx)
                {
                    RennefenLogger.warn(exx.Message);
                }

                checkPackageDescription(container);
                document.isServiceMessage = isServiceMessage(container);

                // Any state other than RECEIVED means the document went through processing before.
                // Its attachments and signatures are removed before the files are processed again.
                if (document.state != DocStates.RECEIVED)
                {
                    document.deleteAllAttachments();
                    document.deleteAllSignatures();
                }
                // Reset so that only a file in this pass that isMainDoc accepts becomes the main
                // document.
                mainUniDocument = null;

                beforeProcessingDocs();

                string firstErrorMsg = null;
                // This is the code used when no failure is an Exception534. Each Exception534
                // overwrites it, so the thrown code is that of the last one.
                string firstErrorCode = "0000000002";
                // The loop does not stop at a failing file, so every file's errors reach
                // foundErrors and the joined message.
                foreach (UniFormDocument uniDoc in container.Docs)
                {
                    bool isMainDocCheck = false;
                    try
                    {
                        // Computed before processing, so the catch block knows whether the failing
                        // file was the main one.
                        isMainDocCheck = isMainDoc(uniDoc);
                        processIncomingUniDoc(uniDoc, isMainDocCheck);
                        if (isMainDocCheck)
                        {
                            mainUniDocument = uniDoc;
                            mainDocContent = uniDoc.DocContent;
                            // The schema check runs on uniDoc.DocContent after
                            // processIncomingUniDoc has handled the file.
                            checkMainFileXml(uniDoc);
                        }
                    }
                    catch (Exception ex)
                    {
                        // ошибка в ПДО спецоператора не влияет на юрзначимость основного документа
                        if (!isMainDocCheck && uniDoc.DocType.Equals("подтверждениеДатыОтправки"))
                        {
                            CourierGUI.Instance.showWarningMessage("При обработке Подтверждения Даты Отправки (второстепенного документа, прикладываемого Спецоператором), произошла ошибка:\r\n" +
                                ex.Message + "\r\n" +
                                "Наличие ошибки в ПДО не влияет на юрзначимость основного документа, поэтому обработка будет продолжена.");
                            document.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Ошибка обработки ПДО (некритично): " + ex.Message);
                        }
                        else
                        {
                            // The state is only set in memory here. The outer catch saves
                            // PROCESSING_ERROR through updateDocState after the exception below.
                            document.state = DocStates.PROCESSING_ERROR;
                            firstErrorMsg = firstErrorMsg == null ? ex.Message : firstErrorMsg + "\r\n" + ex.Message;
                            if (ex is Exception534)
                                firstErrorCode = (ex as Exception534).ErrorCode;
                            RennefenLogger.error("Ошибка приема сообщения, файл " + uniDoc.OriginalDocFileName, ex);
                            foundErrors.Add(new ErrorData534(ex.Message, Exception534.getErrorCode(ex), uniDoc.OriginalDocFileName));
                        }
                    }
                }

                // One exception carries all failures. Two failing files with messages A and B
                // produce "...: A\r\nB".
                if (firstErrorMsg != null)
                    throw new Exception534("Ошибка при приеме сообщения " + container.FileName + ": " + firstErrorMsg, firstErrorCode);
                document.state = DocStates.PROCESSED;
                document.description = generateDescriptionForIncoming(container);
                document.update();
                // Service messages get an empty extended state, and all others get UNREAD.
                document.updateDocExtState(isServiceMsg ? "" : DocExtStates.UNREAD);
                document.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Сообщение принято");

                // Runs only after the PROCESSED state is saved, and only when a main file was
                // found. An exception here goes to the error path.
                if (mainUniDocument != null)
                    parseMainDocument();

                try
                {
                    if (isConfirmationNeeded) createConfirmation();
                }
                catch
                {
                    if (confirmationDoc != null) confirmationDoc.deleteWithDependencies();
                    throw;
                }

                if (originalDocId.HasValue)
                    updateOriginalDocState();

                // имя исходного файла - для поиска на стороне получателя и проверки подписей
                if (mainUniDocument != null && !String.IsNullOrEmpty(mainUniDocument.OriginalDocFileName))
                {
                    document.filename = mainUniDocument.OriginalDocFileName;
                    document.update();
                }
                return true;
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Ошибка при обработке входящего сообщения " + document.filename, ex);
                errorException = ex;
                errorCodeForIncoming = Exception534.getErrorCode(ex);
                document.updateDocState(DocStates.PROCESSING_ERROR);
                document.addDocHistoryItem(DocHistory.TYPE_ERROR, DocHistory.SOURCE_MAIL, ex.Message);

                // A failed message gets a warning in the original's history only when it is
                // linked, meaning it is not its own chain root.
                if (originalDocument != null && document.Id != document.relatedOriginalDocId)
                {
                    originalDocument.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Связанный документ " +
                        document.filename + " принят с ошибкой: " + ex.Message, document.Id);
                }

                // Ответ на ошибку (отказ, сообщение о критической ошибке) дает плагин сообщения
                // (ExchangeFZ229DocNOPlugin534), по ошибке, сведениям и содержимому, оставленным здесь
                errorMsgForIncoming = ex.Message;
                if (originalDocument != null)
                    originalDocument.addDocHistoryItem(DocHistory.TYPE_ERROR, DocHistory.SOURCE_MAIL, "Входящее сообщение '" + document.description + "' обработано с ошибкой!");

                // An already built receipt is not removed. It is marked DELETED and purged, and
                // its history records why.
                if (confirmationDoc != null)
                {
                    confirmationDoc.updateDocState("DELETED");
                    confirmationDoc.isPurged = true;
                    confirmationDoc.update();
                    confirmationDoc.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Извещение удалено, так как произошла критическая ошибка обработки входящего сообщения.");
                }

                // On failure, the original file name is applied only when the main file's content
                // was actually read.
                if (mainUniDocument != null && mainDocContent != null && !String.IsNullOrEmpty(mainUniDocument.OriginalDocFileName))
                {
                    document.filename = mainUniDocument.OriginalDocFileName;
                    document.update();
                }
                return false;
            }
        }

        /// <summary>
        /// Первый (по DOC_ID) документ с тем же идентификатором документооборота у текущей организации
        /// </summary>
        protected virtual void findOriginalDocId(UniFormatContainer container)
        {
            // Picks the lowest DOC_ID with the same exchange GUID where the local organization is
            // sender or recipient. The current document is excluded, and the result is null when
            // nothing matches.
            originalDocId = DBHelper.executeScalar<int?>(@"select top(1) DOC_ID from DOCS 
                    where DOC_GUID=@param1 AND (DOC_SENDER_ABN_ID=@param2 OR DOC_RECIPIENT_ABN_ID=@param2) AND DOC_ID<>@param3 order by DOC_ID asc",
                container.ExchangeId, engine.LocalOrganization.Id, document.Id);
        }

        /// <summary>
        /// Перед обработкой файлов пакета сообщения
        /// </summary>
        protected virtual void beforeProcessingDocs()
        {
        }

        /// <summary>
        /// Коды типа документооборота и транзакции в описании пакета должны совпадать с кодами имени файла
        /// </summary>
        protected virtual void checkPackageDescription(UniFormatContainer container)
        {
            // The transaction and exchange type codes parsed from the document file name must
            // equal the container's codes. A mismatch in either one throws with code 0300100005.
            Filename534Parser docFilename = new Filename534Parser(document.filename);
            if (!container.TransactionTypeCode.Equals(docFilename.TransactionTypeCode))
                throw new Exception534("Несовпадение кода типа транзакции " + container.TransactionTypeCode + " и " + docFilename.TransactionTypeCode, "0300100005");
            if (!container.ExchangeTypeCode.Equals(docFilename.ExchangeTypeCode))
                throw new Exception534("Несовпадение кода типа документооборота " + container.ExchangeTypeCode + " и " + docFilename.ExchangeTypeCode, "0300100005");
        }

        protected virtual void checkPackageDescriptionXml()
        {
            string xsd = Path.Combine(engine.XsdFolderPath, "TR_TRKON.xsd");
            // The check is skipped when TR_TRKON.xsd is absent from the schema folder or the
            // container has no package description.
            if (!File.Exists(xsd) || incomingContainer.PackageDescription == null)
                return;
            List<string> errors = XmlUtil.xsdCheck(incomingContainer.PackageDescription, xsd, null);
            if (errors.Count > 0)
                throw new Exception534("Описание транспортного контейнера содержит ошибки:\r\n- " + String.Join("\r\n- ", errors.ToArray()), "0300100005");
        }

        /// <summary>
        /// Проверка основного файла по схеме mainIncomingDocXsdFileName (если задана). Ошибки фатальны
        /// только при strictXsdCheck, иначе пишутся в журнал.
        /// </summary>
        protected virtual void checkMainFileXml(UniFormDocument uniDoc)
        {
            // No configured schema means no check at all.
            if (String.IsNullOrEmpty(mainIncomingDocXsdFileName)) return;
            string xsdFilename = mainIncomingDocXsdFileName;
            try
            {
                List<string> errors = XmlUtil.xsdCheck(uniDoc.DocContent, Path.Combine(engine.XsdFolderPath, xsdFilename), null);
                if (errors.Count > 0)
                {
                    string er = "Файл \"" + uniDoc.OriginalDocFileName + "\" содержит ошибки:\r\n- " + String.Join("\r\n- ", errors.ToArray());
                    if (strictXsdCheck)
                        throw new Exception534(er, "0300100005");
                    RennefenLogger.warn("Ошибки при проверке документа по схеме " + xsdFilename + "\r\n" + er);
                }
            }
            catch (Exception534)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (strictXsdCheck)
                    throw new Exception534("Фатальная ошибка проверки по схеме: " + ex.Message, "0300100005");
            }
        }

        protected virtual bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals(mainDocType);
        }

        protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            return isMainDoc(uniDoc);
        }

        /// <summary>
        /// Предполагаемый подписант документа пакета: отправитель сообщения
        /// </summary>
        protected virtual CourierAbonent getSignerAbnForIncomingDocument(UniFormDocument uniDoc)
        {
            return document.getSender();
        }

        protected virtual void parseMainDocument()
        {
            // переопределяется в наследниках
        }

        protected virtual void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // переопределяется в наследниках: тип/код извещения
        }

        protected virtual void initConfirmationContainer(UniFormatContainer container)
        {
        }

        /// <summary>
        /// Вид извещения о получении (в новых форматах - TCReceiveNotificationDoc)
        /// </summary>
        protected virtual ReceiveNotificationDoc createReceiveNotification()
        {
            return new ReceiveNotificationDoc();
        }

        /// <summary>
        /// Подписанное извещение о получении в контейнере, готовое к отправке (CRYPTED)
        /// </summary>
        protected virtual void createConfirmation()
        {
            // The record is inserted before any file is written, because the file store and the
            // signature rows are keyed by its Id.
            confirmationDoc = new CourierDocument();
            try
            {
                // Sender and receiver are swapped, so the receipt goes from the local receiver
                // back to the sender of the message.
                confirmationDoc.init(DOCTYPE534_IN_OUT, "", "", "", "", document.receiverAbnId, document.senderAbnId, DocStates.CHECKED);
                confirmationDoc.GUID = incomingContainer.ExchangeId; // имя контейнера при отправке несет идентификатор документооборота
                initConfirmationDoc(confirmationDoc);
                confirmationDoc.filename = generateConfirmationDocFileName();
                confirmationDoc.description = "Извещение о получении";
                confirmationDoc.isServiceMessage = true;
                confirmationDoc.relatedDocId = document.Id;
                confirmationDoc.relatedOriginalDocId = document.relatedOriginalDocId;
                confirmationDoc.insert();
                confirmationDoc.insertDocContentXML(confirmationDoc.generateXmlHeaders());

                ReceiveNotificationDoc recvNotify = createReceiveNotification();
                // The receipt's ИдФайл is its file name without the .xml extension, so the two
                // always match.
                recvNotify.idFile = Path.GetFileNameWithoutExtension(confirmationDoc.filename);
                recvNotify.recvDate = DateTime.Now;
                recvNotify.docConfirmer = engine.LocalOrganization.getAbonentInfo();
                recvNotify.docSender = document.getSender().getAbonentInfo();
                recvNotify.docReceiver = engine.LocalOrganization.getAbonentInfo();
                // Only files that pass isDocSuitableForConfirmation are listed. Each listed file
                // carries every signature as Base64.
                foreach (UniFormDocument d in incomingContainer.Docs)
                {
                    if (!isDocSuitableForConfirmation(d))
                        continue;
                    ReceiveNotificationDoc.RecvFileInfo fi = new ReceiveNotificationDoc.RecvFileInfo();
                    fi.filename = d.OriginalDocFileName;
                    foreach (DigitalSignInfo s in d.SignList)
                        fi.signatures.Add(Convert.ToBase64String(s.SignData));
                    recvNotify.recvFiles.Add(fi);
                }
                // The same bytes are stored as the .xml file and packed into the container, so the
                // stored copy and the sent copy are identical.
                byte[] recvContent = XmlUtil.saveIn1251(recvNotify.generateXml());
                engine.getFileStore().writeFile(confirmationDoc.Id, confirmationDoc.filename, recvContent);

                UniFormatContainer container = createConfirmationEmptyContainer(exchangeType, exchangeTypeCode, "ИзвещениеПолучение", "", document.getSender());
                initConfirmationContainer(container);
                container.addDocument(createRecvNotificationUniDoc(recvContent, confirmationDoc));
                // The container is stored beside the XML under filename + ".zip". This is the same
                // naming that loadIncomingContainerFromFileStore reads.
                engine.getFileStore().writeFile(confirmationDoc.Id, confirmationDoc.filename + ".zip", container.createContainer());

                // CRYPTED marks the receipt as ready for sending.
                confirmationDoc.updateDocState(DocStates.CRYPTED);
                confirmationDoc.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Документ подготовлен к отправке");
            }
            catch
            {
                // A failing delete is ignored, so the original exception is the one that
                // propagates.
                try { confirmationDoc.delete(); }
                catch { }
                throw;
            }
        }

        /// <summary>
        /// Входящий контейнер документа из хранилища (файл &lt;имя&gt;.zip), расшифрованный
        /// </summary>
        public void loadIncomingContainerFromFileStore()
        {
            // Reads <filename>.zip for the current document. Unlike processIncoming, it only
            // decrypts and does not decompress.
            incomingContainer = new UniFormatContainer(document.filename, engine.getFileStore().readFile(document.Id, document.filename + ".zip"));
            if (incomingContainer.Docs.Exists(d => d.Crypted))
                incomingContainer.decryptAllDocs(certsToDecrypt);
        }

        public virtual UniFormDocument createRecvNotificationUniDoc(byte[] content, CourierDocument doc)
        {
            // Uses the type and code fields, which derived classes may have changed.
            return createRecvNotificationUniDoc(content, doc, confirmationDocType, confirmationDocTypeCode);
        }

        /// <summary>
        /// Извещение подписывается действующим сертификатом текущей организации с признаком шифрования
        /// </summary>
        public virtual UniFormDocument createRecvNotificationUniDoc(byte[] content, CourierDocument doc, string confirmationDocType, string confirmationDocTypeCode)
        {
            // The container entry gets a random name. UseOriginalFileName with OriginalDocFileName
            // carries the real receipt file name.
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

            System.Security.Cryptography.Pkcs.SignedCms signedCms = null;
            CourierCert currCert = engine.User.getCryptCert();
            // The certificate is looked up by thumbprint in the current user's personal store. It
            // is null when the user has no encryption certificate or the store lacks it, and the
            // check below then throws.
            X509Certificate2 cert = currCert == null ? null : CryptUtils.getCertFromStore(currCert.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
            if (cert == null)
                throw new Exception("Не найдено действующих сертификатов (с установленным признаком шифрования и привязанных к ключевому носителю) у текущего пользователя.");
            byte[] sign = CryptUtils.sign(content, cert, out signedCms, true);

            CourierSignature signature = new CourierSignature();
            signature.DocId = doc.Id;
            signature.CertThumbprint = currCert.Thumbprint;
            signature.Flags = currCert.SignRights;
            signature.FIO = currCert.OwnerFIO;
            signature.File = sign;
            // The signature row is bound to doc.Id, so the receipt record must already be
            // inserted.
            signature.insert();
            uniDoc.SignList.Add(new DigitalSignInfo()
            {
                FileName = TextUtils.getGUIDNoDashes() + ".bin",
                Role = "абонент",
                SignData = sign
            });
            // Compression happens after signing, so the signature is taken over the uncompressed
            // content.
            uniDoc.compress();
            return uniDoc;
        }

        protected virtual string generateConfirmationDocFileName()
        {
            return generateConfirmationIdFile() + ".xml";
        }

        /// <summary>
        /// ИдФайл извещения: префикс + первые две части имени полученного файла, получатель
        /// (ИНН+КПП или код), отправитель извещения, дата, GUID
        /// </summary>
        protected virtual string generateConfirmationIdFile()
        {
            // Without a main file, the first container file supplies the name.
            UniFormDocument uniDoc = mainUniDocument ?? incomingContainer.Docs[0];
            string origFile = uniDoc.OriginalDocFileName;
            string[] parts = origFile.Split('_');
            if (parts.Length < 3)
                throw new Exception("Имя присланного файла " + origFile + " не позволяет сгенерировать имя/ИдФайл извещения о получении!");
            // At least two underscores are needed. For "AA_BBB_rest.xml" with prefix IZ_, the
            // result is "IZ_AABBB_<sender id>_<local id>_<yyyyMMdd>_<guid>"; the first two parts
            // are joined without an underscore.
            return izvFilePrefix + parts[0] + parts[1] + "_" + getAbonentIdentifier(document.getSender()) + "_" + getAbonentIdentifier(engine.LocalOrganization) + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + TextUtils.getGUIDNoDashes();
        }

        protected UniFormatContainer createConfirmationEmptyContainer(string exchType, string exchTypeCode, string transType, string transTypeCode, CourierAbonent recipientAbn)
        {
            // This is a static field, so the value applies to every container created from now on.
            UniFormatContainer.ProgramVersionLocal = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
            UniFormatContainer container = new UniFormatContainer()
            {
                ExchangeId = incomingContainer.ExchangeId,
                FileName = document.filename,
                FormatVersion = "ФНС:1.0",
                ExchangeType = exchType,
                ExchangeTypeCode = exchTypeCode,
                TransactionType = transType,
                TransactionTypeCode = transTypeCode
            };
            container.Sender = new UniFormatAbonent(engine.LocalOrganization.subjectIdentifier, "абонент");
            // A recipient of type СОЭД is addressed as спецоператор, and any other type as
            // налоговыйОрган.
            container.Recipient = new UniFormatAbonent(recipientAbn.code, recipientAbn.type == "СОЭД" ? "спецоператор" : "налоговыйОрган");
            CourierAbonent oper = engine.LocalOrganization.getMailServer();
            // The operator is added only when the mail server's identifier has exactly three
            // characters.
            if (oper != null && oper.subjectIdentifier != null && oper.subjectIdentifier.Length == 3)
                container.SpecOperator = new UniFormatAbonent(oper.subjectIdentifier, "спецоператор");
            return container;
        }

        /// <summary>
        /// Квитанция нужна на все документы пакета, кроме описаний и неподписанных
        /// </summary>
        protected virtual bool isDocSuitableForConfirmation(UniFormDocument doc)
        {
            // "описание" is matched ignoring case. Files with no signatures are also excluded.
            return !doc.DocType.Equals("описание", StringComparison.OrdinalIgnoreCase) && doc.SignList.Count > 0;
        }

        /// <summary>
        /// Дата представления исходного документа - по подтверждению даты отправки (СведПодтв/@ДатаОтпр,
        /// @ВремяОтпр); без него - по дате получения подтверждения.
        /// </summary>
        protected void setOriginDocConfirmationDate(UniFormatContainer container, String docType)
        {
            if (originalDocument == null) return;
            IUniFormDocument confirmDoc = container.getDocByType(docType);
            // This is used as the presentation date when the confirmation file is missing or its
            // date cannot be parsed.
            DateTime dt = DateTime.Now;
            if (confirmDoc == null)
            {
                GenericArmGUI.getInstance().showWarningMessage("Внутри подтверждения даты отправки/получения не обнаружен документ с ожидаемым типом " + docType + "\r\n" +
                    "Дата представления будет проставлена по дате получения подтверждения (при необходимости, уточните реальную дату у своего спецоператора)!");
                originalDocument.addDocHistoryItem(DocHistory.TYPE_WARN, DocHistory.SOURCE_MAIL, "Дата представления проставлена по дате получения контейнера с подтверждением");
            }
            else
            {
                XmlDocument xml = XmlUtil.loadFromBytes(confirmDoc.DocContent);
                XmlNode node = xml.SelectSingleNode("Файл/Документ/СведПодтв");
                string date = XmlUtil.getAttrValue(node, "ДатаОтпр");
                string time = XmlUtil.getAttrValue(node, "ВремяОтпр");
                DateTime parsed;
                // Date and time are joined with a space. A date with time "14.05.00" matches the
                // first format. With no time, the trailing space is trimmed and the date-only
                // format matches. If nothing matches, the current time is kept without a warning.
                if (DateTime.TryParseExact((date + " " + time).Trim(), new string[] { "dd.MM.yyyy HH.mm.ss", "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy" },
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed))
                    dt = parsed;
            }
            XmlNode docNode = originalDocument.getDocumentXmlNode();
            originalDocument.addXmlDocHeader(docNode, "ДатаПредставления", dt.ToString("dd.MM.yyyy HH:mm:ss"), true);
            originalDocument.updateDocContentXML(docNode.OwnerDocument);
            originalDocument.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Дата представления: " + dt.ToString("dd.MM.yyyy HH:mm:ss"), document.Id);
        }

        /// <summary>
        /// Сообщение об ошибке (TR_SOSH.xml, 07_01) с текстом ошибки и описанием исходного пакета
        /// </summary>
        protected virtual void createCriticalErrorAnswer(string errorMsg, string extraMsg, string errCode)
        {
            // Without an incoming container there is nothing to reply to, so no error document is
            // created.
            if (incomingContainer == null) return;
            CourierDocument errorDoc = new CourierDocument();
            try
            {
                errorDoc.init(DOCTYPE534_IN_OUT, "07_01", "", "", "", document.receiverAbnId, document.senderAbnId, DocStates.CHECKED);
                errorDoc.filename = "TR_SOSH.xml";
                errorDoc.description = "Сообщение о критической ошибке";
                errorDoc.isServiceMessage = true;
                errorDoc.relatedDocId = document.Id;
                errorDoc.relatedOriginalDocId = document.relatedOriginalDocId;
                errorDoc.insert();

                XmlDocument headersDoc = errorDoc.generateXmlHeaders();
                errorDoc.insertDocContentXML(headersDoc);
                XmlNode docNode = errorDoc.getDocumentXmlNode(headersDoc);
                // The error text and code are written both into the document headers and into the
                // file sent below.
                errorDoc.addXmlDocHeader(docNode, "описание", errorMsg, true);
                errorDoc.addXmlDocHeader(docNode, "кодОшибки", errCode, true);
                errorDoc.updateDocContentXML(headersDoc);

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlError = XmlUtil.AppendNode(xmlDoc, "ошибка", null);
                // An empty errCode falls back to 0000000001 in the sent file. The header above
                // keeps the value as passed.
                XmlUtil.AppendNode(xmlError, "кодОшибки", String.IsNullOrEmpty(errCode) ? "0000000001" : errCode);
                XmlUtil.AppendNode(xmlError, "описание", errorMsg);
                XmlUtil.AppendNode(xmlError, "ДопСв", extraMsg);
                // The error file is encoded in code page 1251, with no BOM flag set and a
                // single-space indent string.
                byte[] content = XmlUtil.getXmlByteArray(xmlDoc, Encoding.GetEncoding(1251), false, " ");
                engine.getFileStore().writeFile(errorDoc.Id, errorDoc.filename, content);

                UniFormatContainer container = createConfirmationEmptyContainer("ОшибкаОбработкиПакета", "07", "СообщениеОбОшибке", "01", document.getSender());
                container.addDocument(new UniFormDocument()
                {
                    DocContent = content,
                    DocContentType = "xml",
                    DocFileName = TextUtils.getGUIDNoDashes() + ".bin",
                    DocGUID = TextUtils.getGUIDNoDashes(),
                    DocType = "сообщениеОбОшибке",
                    DocTypeCode = "01",
                    OriginalDocFileName = errorDoc.filename,
                    UseOriginalFileName = true
                });
                // The rejected package's description is attached only when the incoming container
                // has one.
                if (incomingContainer.PackageDescription != null)
                    container.addDocument(new UniFormDocument()
                    {
                        DocContent = incomingContainer.PackageDescription,
                        DocContentType = "xml",
                        DocFileName = TextUtils.getGUIDNoDashes() + ".bin",
                        DocGUID = TextUtils.getGUIDNoDashes(),
                        DocType = "описаниеОшибочногоПакета",
                        DocTypeCode = "02",
                        OriginalDocFileName = "packageDescription.xml",
                        UseOriginalFileName = true
                    });
                engine.getFileStore().writeFile(errorDoc.Id, errorDoc.filename + ".zip", container.createContainer());

                errorDoc.updateDocState(DocStates.CRYPTED);
                errorDoc.addDocHistoryItem(DocHistory.TYPE_INFO, DocHistory.SOURCE_MAIL, "Документ подготовлен к отправке");
            }
            catch
            {
                try { errorDoc.delete(); }
                catch { }
                throw;
            }
        }
    }
}
