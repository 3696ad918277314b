/*
 * Packs an outgoing document into a UniFormatContainer and unpacks an incoming one into the
 * database. Outgoing: prepareContainer puts the document file and its document-level signatures in
 * the container, stamps the document GUID as ExchangeId and optionally encrypts. prepareToSend
 * then stores the result next to the document. Incoming: processIncoming finds the earlier
 * outgoing document by that same ExchangeId, decrypts, and stores the first container document as
 * the main file and the rest as attachments, each with its checked signatures. It then marks the
 * message processed and calls the virtual hooks for the original document's state and for a
 * confirmation. Most hooks are virtual no-ops or defaults for derived plugins to override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using MelveLin.engine;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин обмена: исходящий документ упаковывается в транспортный контейнер (UniFormatContainer)
    /// с подписями и шифруется для получателя; входящий контейнер разбирается, основной документ и
    /// вложения записываются в БД, обновляется состояние исходного документа.
    /// </summary>
    public class DefaultExchangeDocPlugin : CourierDocPlugin, IExchangeDocPlugin
    {
        /// <summary>
        /// Found and loaded by processIncoming through the container's ExchangeId when it is still
        /// null; left null when no earlier outgoing document matches.
        /// </summary>
        protected CourierDocument originalDocument;
        protected int? originalDocId;
        /// <summary>
        /// Set to the first container document handled as main; while it is null,
        /// isMainIncomingDocument returns true, so processing must start with it null.
        /// </summary>
        protected UniFormDocument mainUniDocument;
        protected byte[] mainDocContent;
        public string errorMsgForIncoming = "";
        protected string errorCodeForIncoming = "";
        protected Exception errorException;
        protected CourierAbonent remoteAbn;
        /// <summary>
        /// Certificates passed to every decrypt call on incoming containers and documents.
        /// </summary>
        protected X509Certificate2Collection certsToDecrypt;
        protected bool addPackDescSignature = false;
        protected bool isMsgPositive = true;
        protected bool IsContrSignatureInConfNeeded = false;
        protected bool isHandlingUnknownCertificatesAllowed = false;
        /// <summary>
        /// Used to sign the pack description in prepareToSend, only when addPackDescSignature is
        /// true.
        /// </summary>
        protected X509Certificate2 userCryptCert;
        /// <summary>
        /// Role attached to each document-level signature put into an outgoing container.
        /// </summary>
        protected string defaultSignatureRole = "руководитель";
        protected string noticeAfterExchange = "";
        /// <summary>
        /// Раздел настроек с параметрами обмена этого вида документов (например, PFRParams)
        /// </summary>
        protected string docExchangeExtraSettingsTag = "";
        /// <summary>
        /// Полномочия, с которыми сохраняется неизвестный сертификат контрагента (isHandlingUnknownCertificatesAllowed)
        /// </summary>
        protected int defaultRightsForAutoAddedContragentCert = 0;

        #region outgoing
        public virtual string generateMsgSubject()
        {
            return document.filename;
        }

        /// <summary>
        /// Example: "report.xml" gives "report.zip".
        /// </summary>
        public virtual string generateAttachmentName(CourierDocument doc)
        {
            return Path.GetFileNameWithoutExtension(doc.filename) + ".zip";
        }

        public virtual List<string> generateHeaders()
        {
            return new List<string>();
        }

        public virtual string setXMessageId(string messageId)
        {
            return messageId;
        }

        public virtual bool prepareToSign()
        {
            return true;
        }

        /// <summary>
        /// Подготовка к отправке: контейнер, зашифрованный на сертификаты получателя, в хранилище (файл документа + ".zip", его отправляет обмен)
        /// </summary>
        public virtual bool prepareToSend(X509Certificate2Collection rcptCerts)
        {
            // In this class prepareContainer always returns a container, so the false branch only
            // applies to overrides.
            UniFormatContainer container = prepareContainer(rcptCerts);
            if (container == null)
                return false;
            // Stored in the file store under the same document Id as the source file, with ".zip"
            // appended to the full name, so "a.xml" becomes "a.xml.zip"; passing null leaves the
            // pack description unsigned.
            engine.getFileStore().writeFile(document.Id, document.filename + ".zip",
                container.createContainer(addPackDescSignature ? userCryptCert : null));
            document.addDocHistoryItem("INFO", "CRYPT", "Документ подготовлен к отправке");
            return true;
        }

        public virtual UniFormatContainer prepareContainer(X509Certificate2Collection rcptCerts)
        {
            UniFormatContainer container = new UniFormatContainer();
            UniFormDocument mainDoc = new UniFormDocument();
            mainDoc.DocFileName = document.filename;
            mainDoc.DocContent = engine.getFileStore().readFile(document.Id, document.filename);
            mainDoc.setDocContentTypeByFilename(document.filename);
            // Signatures with an AttId belong to attachments; only those with none, which sign the
            // document itself, go into the container.
            foreach (CourierSignature sig in document.getSignatures(false, false))
                if (sig.AttId == null)
                    mainDoc.appendSignature(sig.File, defaultSignatureRole);
            container.addDocument(mainDoc);
            // The ExchangeId is the document GUID, which an incoming reply carries back and
            // processIncoming matches through getRelatedDocIdByGUID.
            addExchangeIdAttribute(container);
            // With no recipient certificates the container is left unencrypted.
            if (rcptCerts != null && rcptCerts.Count > 0)
                container.encryptAllDocs(rcptCerts, null);
            return container;
        }

        public virtual void addExchangeIdAttribute(UniFormatContainer container)
        {
            container.ExchangeId = document.GUID;
        }

        /// <summary>
        /// Нужен ли для обработки входящего исходный (отправленный) документ
        /// </summary>
        protected virtual bool isOrigDocNeeded(UniFormatContainer container)
        {
            return true;
        }

        protected virtual bool isCertSuitableForCrypting(CourierCert cert)
        {
            return cert != null;
        }

        public virtual void afterDocumentSent() { }

        public virtual X509Certificate2Collection getRecipientCerts(byte[] content) { return null; }

        public virtual string getNoticeAfterExchange()
        {
            return noticeAfterExchange;
        }
        #endregion

        #region incoming
        public string getErrorMessageForIncoming()
        {
            return errorMsgForIncoming;
        }

        /// <summary>
        /// Обработка входящего контейнера (документ входящего уже записан в БД и установлен плагину)
        /// </summary>
        public virtual bool processIncoming(byte[] content)
        {
            // Cleared first so a message from an earlier call cannot survive a successful run.
            errorMsgForIncoming = "";
            try
            {
                // Any exception, from parsing the bytes or from any later step, is kept in
                // errorException and errorMsgForIncoming and logged. It moves the document to
                // PROCESSING_ERROR and yields false instead of propagating.
                return processIncoming(new UniFormatContainer(document.filename, content));
            }
            catch (Exception ex)
            {
                errorException = ex;
                errorMsgForIncoming = ex.Message;
                RennefenLogger.error("Ошибка обработки входящего " + (document == null ? "" : document.filename), ex);
                if (document != null)
                    document.updateDocState("PROCESSING_ERROR");
                return false;
            }
        }

        public virtual bool processIncoming(UniFormatContainer container)
        {
            // исходный (отправленный) документ, на который пришел ответ, - по идентификатору обмена
            if (originalDocument == null && isOrigDocNeeded(container) && !String.IsNullOrEmpty(container.ExchangeId))
            {
                // Looks only at outgoing documents and also saves the found id into
                // document.relatedOriginalDocId.
                originalDocId = getRelatedDocIdByGUID(document.Id, container.ExchangeId, true, true);
                if (originalDocId != null)
                    originalDocument = AGenericDBRecord.getById<CourierDocument>(originalDocId.Value);
            }
            // Decryption is attempted only when at least one document is still encrypted.
            if (container.Docs.Exists(d => d.Crypted))
                container.decryptAllDocs(certsToDecrypt);
            // Set before the documents are processed so that overrides called per document can see
            // it.
            document.isServiceMessage = isServiceMessage(container);
            foreach (UniFormDocument uniDoc in container.Docs)
                processIncomingUniDoc(uniDoc, isMainIncomingDocument(uniDoc));
            document.description = generateDescriptionForIncoming(container);
            // обработанное сообщение выходит из RECEIVED (его больше не берет обработка принятых)
            document.state = "PROCESSED";
            if (!document.isServiceMessage)
                document.extState = "UNREAD";
            // The document is saved before updateOriginalDocState and createConfirmation, so those
            // steps work with the stored state and description.
            document.update();
            document.addDocHistoryItem("INFO", "MAIL", "Сообщение принято");
            updateOriginalDocState();
            if (isConfirmNeeded(container))
                createConfirmation(container);
            return true;
        }

        protected virtual void processIncomingUniDoc(UniFormDocument uniDoc, bool isMainDoc)
        {
            // подписи проверяются по распакованному документу; полномочия подписавших - в SignRightFlags
            // (их проверяет checkSignFlags), подписи - в БД вместе с документом или вложением
            // (документы, зашифрованные для нас, расшифровываются здесь, если плагин не сделал этого раньше)
            List<CourierSignature> signs = new List<CourierSignature>();
            // A document that stays encrypted after this call skips decompression and signature
            // checks, so it is stored with no signature records and its SignRightFlags unchanged.
            uniDoc.decrypt(certsToDecrypt);
            if (!uniDoc.Crypted)
            {
                uniDoc.decompress();
                int flags = 0;
                foreach (DigitalSignInfo s in uniDoc.SignList)
                {
                    CourierSignature cs = checkSignature(uniDoc, s);
                    // Rights of all signers are merged bitwise; example: flags 1 and 4 give 5.
                    flags |= cs.Flags;
                    signs.Add(cs);
                }
                // SignRightFlags is overwritten only when there is at least one signature, so an
                // unsigned document keeps its previous value.
                if (signs.Count > 0)
                    uniDoc.SignRightFlags = flags;
            }
            checkSignFlags(uniDoc, isMainDoc);
            int? attId = null;
            if (isMainDoc)
            {
                mainUniDocument = uniDoc;
                processMainDoc(uniDoc);
            }
            else
                attId = deployAttachment(uniDoc);
            foreach (CourierSignature cs in signs)
                deploySignature(cs, attId, null);
        }

        protected virtual void processMainDoc(UniFormDocument uniDoc)
        {
            deployMainDocument(uniDoc);
        }

        /// <summary>
        /// Основной документ контейнера - в файл документа
        /// </summary>
        protected virtual void deployMainDocument(UniFormDocument uniDoc)
        {
            mainDocContent = uniDoc.DocContent;
            // The stored file name is taken from the container document rather than the incoming
            // message, and document.filename is changed before writing.
            document.filename = uniDoc.guessOriginalFileName();
            engine.getFileStore().writeFile(document.Id, document.filename, mainDocContent);
        }

        protected virtual int? deployAttachment(UniFormDocument attDoc)
        {
            return document.attachFile(attDoc.guessOriginalFileName(), attDoc.DocContent, attDoc.DocType, true);
        }

        protected virtual bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            return mainUniDocument == null;
        }

        protected virtual void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc)
        {
        }

        protected virtual string generateDescriptionForIncoming(UniFormatContainer container)
        {
            return container.FileName;
        }

        protected virtual bool isServiceMessage(UniFormatContainer container)
        {
            return false;
        }

        protected virtual bool isConfirmNeeded(UniFormatContainer container)
        {
            return false;
        }

        protected virtual bool isConfMarkedAsServiceMsg()
        {
            return true;
        }

        protected virtual void createConfirmation(UniFormatContainer container)
        {
        }

        public virtual UniFormatContainer createConfirmationContainer(UniFormatContainer container, CourierDocument confirmation)
        {
            return null;
        }

        protected virtual string generateConfirmationDescription()
        {
            return "Подтверждение получения " + document.filename;
        }

        /// <summary>
        /// Обновление состояния исходного (отправленного) документа по входящему
        /// </summary>
        protected virtual void updateOriginalDocState()
        {
        }

        /// <summary>
        /// Неизвестный сертификат отправителя: если это разрешено, сохраняется за пользователем
        /// абонента по умолчанию с полномочиями defaultRightsForAutoAddedContragentCert
        /// </summary>
        protected virtual CourierCert handleUnknownCertificate(X509Certificate2 cert, CourierAbonent sender)
        {
            // Returns null without saving anything when the feature is off, either argument is
            // null or the sender has no default user.
            if (!isHandlingUnknownCertificatesAllowed || cert == null || sender == null)
                return null;
            CourierUser owner = sender.getDefaultUser();
            if (owner == null)
                return null;
            CourierCert cc = new CourierCert();
            cc.UserId = owner.Id;
            cc.Thumbprint = cert.Thumbprint;
            cc.OwnerFIO = cert.GetNameInfo(X509NameType.SimpleName, false);
            cc.SignRights = defaultRightsForAutoAddedContragentCert;
            cc.StartDate = cert.NotBefore;
            cc.EndDate = cert.NotAfter;
            cc.CertFile = cert.RawData;
            // Inserted at once, and a history entry names the owner and thumbprint.
            cc.insert();
            document.addDocHistoryItem("INFO", "CERT", "Добавлен сертификат отправителя " + cc.OwnerFIO + " (" + cc.Thumbprint + ")");
            return cc;
        }

        /// <summary>
        /// Копии документов входящего контейнера (с их подписями) - в контейнер подтверждения,
        /// чтобы они были подписаны вместе с ним
        /// </summary>
        protected void addOrigDocsToConfirmation(UniFormatContainer container, UniFormatContainer confirmation)
        {
            foreach (UniFormDocument orig in container.Docs)
            {
                UniFormDocument copy = new UniFormDocument();
                copy.DocType = orig.DocType;
                copy.DocTypeCode = orig.DocTypeCode;
                copy.DocFileName = orig.DocFileName;
                copy.OriginalDocFileName = orig.OriginalDocFileName;
                copy.DocContent = orig.DocContent;
                copy.DocContentType = orig.DocContentType;
                copy.DocGUID = orig.DocGUID;
                // Only each signature's data and role are copied into the new document.
                foreach (DigitalSignInfo s in orig.SignList)
                    copy.appendSignature(s.SignData, s.Role);
                confirmation.addDocument(copy);
            }
        }

        /// <summary>
        /// Подписи пользователя в контейнере подтверждения - в БД как подписи документа подтверждения
        /// </summary>
        protected void addConfirmationSignaturesToDB(CourierDocument confirmation, UniFormatContainer container, CourierCert userCert)
        {
            foreach (UniFormDocument d in container.Docs)
            {
                foreach (DigitalSignInfo s in d.SignList)
                {
                    // A signature with a known certificate belonging to someone else is skipped.
                    // One whose certificate cannot be read is kept and recorded under userCert,
                    // which must therefore not be null.
                    X509Certificate2 signer = s.getSignCert();
                    if (signer != null && !String.Equals(signer.Thumbprint, userCert.Thumbprint, StringComparison.OrdinalIgnoreCase))
                        continue;
                    CourierSignature sign = new CourierSignature(engine.getDBConnection());
                    // No AttId is set, so every stored signature belongs to the confirmation
                    // document itself.
                    sign.DocId = confirmation.Id;
                    sign.File = s.SignData;
                    sign.CertThumbprint = userCert.Thumbprint;
                    sign.FIO = userCert.OwnerFIO;
                    sign.Flags = userCert.SignRights;
                    sign.SignDate = DateTime.Now;
                    sign.insert();
                }
            }
        }

        protected virtual void updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc)
        {
            // Headers are regenerated first; extraFunc gets the document node to add its own
            // elements before the XML is saved.
            XmlDocument xml = document.generateXmlHeaders();
            XmlNode docNode = document.getDocumentXmlNode(xml);
            if (extraFunc != null)
                extraFunc(docNode);
            document.updateDocContentXML(xml);
        }

        protected virtual string findRelatedDocExtra(UniFormDocument uniDoc, int? attId)
        {
            return null;
        }

        /// <summary>
        /// Id документа, связанного с входящим по GUID обмена
        /// </summary>
        protected int? getRelatedDocIdByGUID(int docId, string guid, bool outgoingOnly, bool updateRelation)
        {
            // MIN returns the lowest id when several other documents share the GUID and NULL,
            // mapped to null, when none does; the current document is always excluded.
            int? relId = DBHelper.executeScalar<int?>("SELECT MIN(DOC_ID) FROM DOCS WHERE DOC_GUID=@param1 AND DOC_ID<>@param2" +
                (outgoingOnly ? " AND DOC_INCOMING=0" : ""), guid, docId);
            if (relId == null)
                return null;
            // With updateRelation the found id is written to relatedOriginalDocId and the document
            // is saved at once.
            if (updateRelation)
            {
                document.relatedOriginalDocId = relId;
                document.update();
            }
            return relId;
        }

        /// <summary>
        /// Id документа переписки исходного документа origDocId с файлом packageName
        /// </summary>
        protected int? getRelatedDocIdByGUIDAndPackageName(int origDocId, string packageName)
        {
            // Lowest id among documents whose DOC_ORIG_REL_DOC_ID is origDocId and whose file name
            // matches; null if none.
            return DBHelper.executeScalar<int?>("SELECT MIN(DOC_ID) FROM DOCS WHERE DOC_ORIG_REL_DOC_ID=@param1 AND DOC_FILENAME=@param2",
                origDocId, packageName);
        }

        /// <summary>
        /// Проверяет подпись документа контейнера и возвращает её запись (не сохраненную): ФИО и отпечаток
        /// сертификата подписанта, полномочия - по известному сертификату абонента
        /// </summary>
        public virtual CourierSignature checkSignature(UniFormDocument doc, DigitalSignInfo info)
        {
            // The record is built but not inserted; processIncomingUniDoc saves it later through
            // deploySignature.
            doc.checkSignature(info);
            X509Certificate2 cert = info.getSignCert();
            CourierSignature sign = new CourierSignature(engine.getDBConnection());
            sign.File = info.SignData;
            sign.SignDate = DateTime.Now;
            // Without a readable signer certificate the record keeps no thumbprint, name or flags.
            if (cert != null)
            {
                sign.CertThumbprint = cert.Thumbprint;
                sign.FIO = cert.GetNameInfo(X509NameType.SimpleName, false);
                CourierCert known = AGenericDBRecord.get<CourierCert>("CERT_THUMBPRINT=@param1", cert.Thumbprint);
                // A known certificate supplies its stored rights. An unknown one falls back to
                // doc.SignRightFlags as it is at that moment, which during processIncomingUniDoc
                // is still the value from before that document's signatures are merged.
                sign.Flags = known == null ? doc.SignRightFlags : known.SignRights;
            }
            return sign;
        }

        protected void addCryptOperationToHistory(X509Certificate2Collection certs, string msg, string certTitle)
        {
            // Example: msg "M", title "T" and two certificates give "M; T: subject1; T: subject2".
            StringBuilder sb = new StringBuilder(msg);
            if (certs != null)
                foreach (X509Certificate2 c in certs)
                    sb.Append("; ").Append(certTitle).Append(": ").Append(c.Subject);
            document.addDocHistoryItem("INFO", "CRYPT", sb.ToString());
        }

        /// <summary>
        /// Проверка размера сжатого содержимого (настройка MailServer/MaxCompressedSize, байт)
        /// </summary>
        protected void checkCompressedContentSize(string fileName, long size)
        {
            checkSize(fileName, size, "MaxCompressedSize");
        }

        protected void checkMainDocSize(string fileName, long size)
        {
            checkSize(fileName, size, "MaxMainDocSize");
        }

        protected void checkAttSize(string fileName, long size)
        {
            checkSize(fileName, size, "MaxAttSize");
        }

        private void checkSize(string fileName, long size, string key)
        {
            // The limit comes from the MailServer settings section, with Int32.MaxValue passed as
            // the default. A size equal to the limit passes, and only a strictly larger one
            // throws.
            int max = engine.getIntSetting("MailServer", key, Int32.MaxValue);
            if (size > max)
                throw new Exception("Размер файла " + fileName + " (" + size + " байт) превышает допустимый (" + max + " байт)");
        }

        /// <summary>
        /// Сокращение длинного имени вложения (не более 64 символов с расширением)
        /// </summary>
        public static string fixLongAttName(string name)
        {
            // Example: a 70-character name ending in ".xml" keeps its first 60 base characters
            // plus ".xml", 64 in all; shorter names and null are returned as they are.
            if (name == null || name.Length <= 64)
                return name;
            string ext = Path.GetExtension(name);
            return Path.GetFileNameWithoutExtension(name).Substring(0, 64 - ext.Length) + ext;
        }
        #endregion
    
        #region для плагинов обмена
        /// <summary>
        /// Сертификаты шифрования другой стороны документа (получателя исходящего, отправителя входящего);
        /// withOwnCert - и сертификат шифрования текущего пользователя, чтобы отправленное можно было прочитать
        /// </summary>
        public virtual X509Certificate2Collection calcRecipientCerts(bool withOwnCert)
        {
            CourierAbonent contragent = document.getContragent();
            // Without a contragent an empty collection is still returned, so callers never get
            // null from this method.
            X509Certificate2Collection certs = contragent == null ? new X509Certificate2Collection() : contragent.getX509CertificatesForCrypting();
            // The own certificate is added only when requested, a user is logged in, the user has
            // an encryption certificate and it converts to X509Certificate2.
            CourierCert own = withOwnCert && engine.User != null ? engine.User.getCryptCert() : null;
            X509Certificate2 ownX509 = own == null ? null : own.getX509Certificate();
            if (ownX509 != null) certs.Add(ownX509);
            return certs;
        }

        /// <summary>
        /// Записать подпись входящего в БД: к документу и вложению newAttId (или oldAttId)
        /// </summary>
        protected void deploySignature(CourierSignature sign, int? newAttId, int? oldAttId)
        {
            sign.DocId = document.Id;
            // newAttId takes priority; when both are null the signature belongs to the document
            // itself.
            sign.AttId = newAttId ?? oldAttId;
            sign.insert();
        }

        /// <summary>
        /// Исходный документ, с которым связан текущий (по relatedOriginalDocId, иначе relatedDocId), или null
        /// </summary>
        protected CourierDocument getOrigRelatedDocument()
        {
            int? origId = document.relatedOriginalDocId ?? document.relatedDocId;
            // A document that refers to itself yields null.
            if (!origId.HasValue || origId.Value == document.Id) return null;
            return AGenericDBRecord.getById<CourierDocument>(origId.Value);
        }
        #endregion
}
}
