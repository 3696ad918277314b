/*
 * Exchanges documents with Rosstat offices. For outgoing reports, prepareContainer packs the main
 * file and each attachment into an RSUniContainer; every file is compressed, encrypted for the
 * recipient certificates and carries its respondent signatures. For incoming packages,
 * processIncoming parses the raw bytes and keeps the container in incomingContainer, which the
 * overridden hooks (processMainDoc, checkSignFlags, updateDocumentXMLContent, createConfirmation)
 * read later. When isConfirmNeeded allows it, createConfirmation builds a signed notice, stores it
 * with its signature and packed container, and marks the incoming document CONFIRMED. The
 * protected type names and codes are fields so that subclasses can reset them in init and reuse
 * the same flow for other message kinds.
 */
using System;
using System.Text;

using System.IO;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

using MelveLin.transport;
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.GUI;
using Courier.NET.DB;
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.standard_plugins.rosstat.Documents;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    /// <summary>
    /// Базовый плагин отправки/получения документов в электронном формате по каналам Росстата
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeRSDocPlugin : DefaultExchangeDocPlugin {

        // тип входящего Росстатовского сообщения
        protected UniFormatContainer incomingContainer = null;

        /// <summary>
        /// Returned by isConfirmNeeded. It is false here, so no notice is built for incoming
        /// messages unless a subclass sets it.
        /// </summary>
        protected bool isConfirmationNeeded = false;

        /// <summary>
        /// Returned by isServiceMessage for every container; ExchangeRSErrorPlugin sets it to
        /// false.
        /// </summary>
        protected bool isServiceMsg = true;

        /// <summary>
        /// Sign-right bits that each incoming non-description document must carry. checkSignFlags
        /// uses the operator flags instead when the sender type is "Сервер CSCP".
        /// </summary>
        protected int requiredSignFlags = RSSignDocPlugin.REQUIRED_OSGS_SIGN_FLAGS;
        /// <summary>
        /// An incoming document whose DocType equals this, ignoring case, is the main one. Through
        /// getMainDocType it is also the DocType of the outgoing main file.
        /// </summary>
        protected string mainDocType = "отчет";
        protected string mainDocContentType = "xml";
        /// <summary>
        /// exchangeType and transactionType go into the outgoing container. generateAttachmentName
        /// puts the two codes at the end of the file name, giving "_4_1.zip" with these defaults.
        /// </summary>
        protected string exchangeType = "отчетСтат";
        protected string exchangeTypeCode = "4";
        protected string transactionType = "отчет";
        protected string transactionTypeCode = "1";
        /// <summary>
        /// confTransType is the transaction type of confirmation containers. confTransTypeCode
        /// joins exchangeTypeCode to form the notice document code, "4_3" by default.
        /// </summary>
        protected string confTransType = "извещение";
        protected string confTransTypeCode = "3";

        /// <summary>
        /// DocType given to the notice document placed in a confirmation container.
        /// </summary>
        protected string confDocType = "извещениеОПолучении";

        // для входящего письма/отчета ОГС, если он есть - там дата получения ОГС
        protected DateTime? receiptDate = null;

        /// <summary>
        /// Базовый плагин методов отправки-получения корреспонденции Росстата в сырые отчеты
        /// </summary>
        public override UniFormatContainer prepareContainer(X509Certificate2Collection rcptCerts) {
            // Rosstat packages are sent without a package description signature.
            addPackDescSignature = false;
            UniFormatAbonent sndr = new UniFormatAbonent();
            // The local organisation is read as a respondent. Its subjectIdentifier becomes the
            // sender id, and it also supplies a fallback office code.
            CourierAbonentRespondent localAbonent = engine.LocalOrganization as CourierAbonentRespondent;
            sndr.subjectIdentifier = localAbonent.subjectIdentifier;
            sndr.subjectType = "респондент";

            UniFormatAbonent rcpt = new UniFormatAbonent();
            // A two-character value is treated as a region and replaced. For example, "77" becomes
            // the ТОГС header of the document, or the respondent's computed code, and a warning is
            // shown if the result does not begin with "77".
            string rcptCode = document.getRecipient().subjectIdentifier;
            // если указанный вручную код - это lOgn от абонента, пытаемся его как-то поправить
            if (rcptCode.Length == 2) {
                // если это письмо - ищем код ТОГС, т.к. для письма ОГС код адресата нужен максимально достоверный
                rcptCode = document.getXmlDocHeader(document.getDocumentXmlNode(), "ТОГС");
                // если нету - пытаемся вычислить
                if (string.IsNullOrEmpty(rcptCode)) {
                    rcptCode = localAbonent.GetTOGSCode();
                }
                // синхронизируем страховку, если ТОГС в настройках нету или он не требуется формой, например - РСВ-3 как правило п/я 000
                if (!rcptCode.StartsWith(document.getRecipient().subjectIdentifier)) {
                    // The warning does not stop the send; the possibly mismatched code is still
                    // used as the recipient id.
                    CourierGUI.Instance.showWarningMessage("Рассинхронизация кода региона ТОГС-получателя: " + document.getRecipient().subjectIdentifier
                        + " против " + rcptCode + ".\r\nВозможно, проблемы в настройках учетной записи Респондента или ТОГС?");
                }
            }
            rcpt.subjectIdentifier = rcptCode;
            // The recipient type is "оператор" for a СОЭД abonent and "органФСГС" for any other
            // abonent.
            rcpt.subjectType = getSubjectType(document.getRecipient());

            // CEMP or EDI_ESP mode is decided from the final recipient code, not from the abonent
            // record.
            RSUniContainer container = new RSUniContainer(sndr, rcpt, "", exchangeType, transactionType);
            // С Росстатом бывает EDI_ESP, а бывает CEMP - в данной конкретной исходящей отправке смотрим по тому, как это описано в тоге/получателе
            container.isCEMPMode = CourierAbonentRespondent.isCEMPMode(rcptCode);
            // The document GUID becomes the exchange id of the outgoing package.
            container.ExchangeId = document.GUID;
            // The sending system is the operator server chosen for the local organisation.
            container.SenderSystem = new UniFormatAbonent {
                subjectIdentifier = RSMailExchangeAction.getServerForRosstat(engine.LocalOrganization).subjectIdentifier,
                subjectType = "оператор"
            };

            RSUniDocument uniDoc = new RSUniDocument();
            // The stored name is a fresh dash-less GUID plus .bin. UseOriginalFileName and
            // OriginalDocFileName keep the document's own name alongside it.
            uniDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
            uniDoc.UseOriginalFileName = true;
            uniDoc.OriginalDocFileName = document.filename;
            uniDoc.DocContent = document.getFile();
            uniDoc.DocType = getMainDocType();
            uniDoc.setDocContentTypeByFilename(document.filename);
            uniDoc.DocGUID = document.GUID;
            // добавляем все подписи данного документа
            foreach (CourierSignature cs in document.getSignatures(false, false)) {
                // пропускаем подписи приложений
                if (cs.AttId != null) continue;
                // Only the document's own signatures are attached, each with the respondent role.
                uniDoc.appendSignature(cs.File, "респондент");
            }
            // сжимаем файл
            uniDoc.compress();
            // Compression runs before encryption, so the encrypted bytes are the compressed ones;
            // attachments follow the same order.
            uniDoc.encrypt(rcptCerts);
            container.addDocument(uniDoc);
            // This class's hook returns null. A subclass may add a description document, which is
            // compressed here if it is not already.
            UniFormDocument descFile = addDescriptionFile(container);
            if (descFile != null && !descFile.Compressed)
                descFile.compress();
            // добавляем приложения:
            foreach (CourierAttachment ca in document.getAttachments()) {
                // пропускаем образы подписей
                if (ca.attDocType == "Б/О")
                    continue;
                // Each attachment, except signature images, becomes its own RSUniDocument with its
                // own GUID, type and random .bin name, and is processed like the main file.
                RSUniDocument uniDoc2 = new RSUniDocument();
                uniDoc2.UseOriginalFileName = true;
                uniDoc2.OriginalDocFileName = ca.FileName;
                uniDoc2.DocGUID = ca.GUID;
                uniDoc2.DocType = ca.attDocType;
                uniDoc2.setDocContentTypeByFilename(ca.FileName);
                uniDoc2.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
                uniDoc2.DocContent = ca.getFile();
                uniDoc2.compress();
                uniDoc2.encrypt(rcptCerts);
                container.addDocument(uniDoc2);

                // подписи приложений
                foreach (CourierSignature csA in ca.getSignatures()) {
                    // пропускаем подписи документа
                    if (csA.AttId != ca.Id) continue;

                    // Only signatures whose AttId equals this attachment's Id are appended.
                    uniDoc2.appendSignature(csA.File, "респондент");
                }
            }

            return container;
        }


        /// <summary>
        /// Базовый плагин методов отправки-получения корреспонденции Росстата в сырые отчеты
        /// </summary>
        protected override void init() {
            // ExchangeRSErrorPlugin's init replaces this body, so it sets docType itself.
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            addPackDescSignature = false;
        }

        /// <summary>
        /// The container is ignored; the answer comes only from isServiceMsg.
        /// </summary>
        protected override bool isServiceMessage(UniFormatContainer container) {
            return this.isServiceMsg;
        }

        /// <summary>
        /// Remembers the main document, renames the stored .zip after the name carried in the
        /// package, then deploys the content.
        /// </summary>
        protected override void processMainDoc(UniFormDocument uniDoc) {
            mainUniDocument = uniDoc;
            // сохраняем... 
            string docContentName = getBareFileName(uniDoc.guessOriginalFileName());
            try {
                // The rename is a read followed by a write under the new name, and the old file is
                // not removed here. A failure is only logged.
                byte[] fileX = engine.Filestore.readFile(document.Id, document.filename + ".zip", true);
                engine.Filestore.writeFile(document.Id, docContentName + ".zip", fileX);
            } catch (Exception) {
                RennefenLogger.warn("Не удалось переименовать исходный контейнер " + document.filename + ".zip=>" + docContentName + ".zip");
            }
            // The record takes the new name even when the copy failed.
            document.filename = docContentName;
            document.update();
            deployMainDocument(uniDoc);
        }

        /// <summary>
        /// Null or empty input is returned unchanged. A name with no '\', '/' or ':' is returned as
        /// is.
        /// </summary>
        private static string getBareFileName(string fileName) {
            if (string.IsNullOrEmpty(fileName))
                return fileName;
            int idx = fileName.LastIndexOfAny(new char[] { '\\', '/', ':' });
            return idx >= 0 ? fileName.Substring(idx + 1) : fileName;
        }

        /// <summary>
        /// Does nothing until both the original outgoing document and the main incoming document
        /// are known.
        /// </summary>
        protected override void updateOriginalDocState() {
            if (originalDocument == null || mainUniDocument == null)
                return;

            // для писем - авто-обработка письма-квитанции после ответа
            if (mainUniDocument.DocType.Equals("извещениеОПолучении", StringComparison.OrdinalIgnoreCase)) {
                // A receipt notice moves the original to ACCEPTED and adds a history entry; any
                // other main type goes to the base handling.
                originalDocument.extState = "ACCEPTED";
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Получено извещение ОГС");
                originalDocument.updateDocExtState(originalDocument.extState);
            } else
                base.updateOriginalDocState();
        }

        protected override bool isMainIncomingDocument(UniFormDocument uniDoc) {
            return uniDoc.DocType.Equals(mainDocType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Hook for a package description document. Returning null means prepareContainer adds
        /// none.
        /// </summary>
        protected virtual UniFormDocument addDescriptionFile(UniFormatContainer container) {
            return null;
        }
        #region ----- static helpers -----

        /// <summary>
        /// Rosstat and respondent abonents are identified by subjectIdentifier, and any other type
        /// by its code. The result feeds container file names.
        /// </summary>
        public static string getSubjectIdentifier(CourierAbonent abn) {
            if (abn.type.Equals("Росстат", StringComparison.OrdinalIgnoreCase))
                return abn.subjectIdentifier;
            if (abn.type.Equals("Респондент", StringComparison.OrdinalIgnoreCase))
                return abn.subjectIdentifier;
            return abn.code;
        }

        /// <summary>
        /// Only a СОЭД abonent counts as an operator; every other type, respondents included, is
        /// reported as "органФСГС".
        /// </summary>
        public static string getSubjectType(CourierAbonent abn) {
            if (abn.type.Equals("СОЭД", StringComparison.OrdinalIgnoreCase))
                return "оператор";
            return "органФСГС";
        }


        /// <summary>
        /// Sender and recipient are swapped so the reply goes back to the original sender, keeping
        /// its exchange id and exchange type. The confirmation argument is not used here.
        /// </summary>
        public override UniFormatContainer createConfirmationContainer(UniFormatContainer container, CourierDocument confirmation) {
            RSUniContainer confirmContainer = new RSUniContainer(container.Recipient, container.Sender, container.ExchangeId, container.ExchangeType, confTransType);
            confirmContainer.isCEMPMode = CourierAbonentRespondent.isCEMPMode(container.Sender.subjectIdentifier);
            return confirmContainer;
        }

        /// <summary>
        /// Creates a database record for the notice, builds and signs it, stores the signature and
        /// packed container, then marks the incoming document CONFIRMED and the notice CRYPTED.
        /// </summary>
        protected override void createConfirmation(UniFormatContainer container) {
            CourierDocument confirmation = new CourierDocument(engine.getDBConnection(), engine);
            // The code joins the two codes, so "4" and "3" give "4_3". Sender and receiver are
            // swapped from the incoming document, and the state stays ERROR until the last step.
            confirmation.init(RSDocPlugin.RS_TYPE_PREFIX, exchangeTypeCode + "_" + confTransTypeCode, "", TextUtils.getGUIDNoDashes() + ".xml", generateConfirmationDescription(), document.receiverAbnId, document.senderAbnId, "ERROR");
            // The GUID is the random file name without ".xml".
            confirmation.GUID = Path.GetFileNameWithoutExtension(confirmation.filename);
            confirmation.relatedDocId = document.Id;
            confirmation.relatedOriginalDocId = document.relatedOriginalDocId;
            confirmation.isServiceMessage = true;
            confirmation.groupId = document.groupId;
            // The record is inserted first so that confirmation.Id exists for the file store
            // writes and the signature record below.
            confirmation.insert();
            confirmation.insertDocContentXML(confirmation.generateXmlHeaders());

            // задача - сформировать из полученного документа квитанцию в формате Росстата
            UniFormatContainer confirmContainer = createConfirmationContainer(container, confirmation);
            // Falls back to the incoming document's sender when no remote abonent is set.
            if(remoteAbn == null) remoteAbn = document.sender;
            // The notice content comes from the container that processIncoming stored.
            RSIzvDocument izv = new RSIzvDocument(incomingContainer as RSUniContainer, remoteAbn);

            // The user's encryption certificate is also the key that signs the notice. Without one
            // the method throws before anything is signed.
            CourierCert certInfo = engine.User.getCryptCert();
            if (certInfo == null)
                throw new Exception("Этот пользователь не имеет ключа шифрования!");
            // The certificate is found by thumbprint in the current user's personal store.
            X509Certificate2 xc = CryptUtils.getCertFromStore(certInfo.Thumbprint, StoreName.My, StoreLocation.CurrentUser);

            RSUniDocument confUniDoc = new RSUniDocument();
            confUniDoc.DocContentType = "xml";
            confUniDoc.DocGUID = TextUtils.getGUIDNoDashes();
            confUniDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
            confUniDoc.OriginalDocFileName = confUniDoc.DocGUID + ".xml";

            confUniDoc.DocType = confDocType;
            // The notice XML is written in Windows-1251, and the same bytes are saved as the
            // notice's own file.
            confUniDoc.DocContent = XmlUtil.getXmlByteArray(izv.getXml(), Encoding.GetEncoding(1251), false, " ");

            engine.Filestore.writeFile(confirmation.Id, confirmation.filename, confUniDoc.DocContent);
            confirmContainer.addDocument(confUniDoc);
            // The notice is signed after it has been added to the container. SignList[0] is the
            // signature just made, and it is saved as the notice's signature record.
            confUniDoc.signDoc(xc, "респондент");
            // сохраняем получившуюся в итоге подпись
            CourierSignature cs = new CourierSignature(engine.getDBConnection());
            cs.init(confirmation.Id, null, null, certInfo, confUniDoc.SignList[0].SignData);
            cs.insert();

            // теперь можем создавать контейнер
            byte[] arrCont = confirmContainer.createContainer();
            // The packed container is stored beside the notice, named after its file with ".zip"
            // appended.
            engine.Filestore.writeFile(confirmation.Id, confirmation.filename + ".zip", arrCont);
            // помечаем документ как "КВИТИРОВАННОЕ", чтобы знать, что по нему квитанция уже создана
            document.extState = "CONFIRMED";
            document.update();
            // The notice leaves the ERROR state only after every earlier step has succeeded.
            confirmation.updateDocState("CRYPTED");
        }

        protected override string generateConfirmationDescription() {
            return "Извещение на входящее сообщение";
        }
        #endregion

        /// <summary>
        /// Subclasses may override this to send a different main document type.
        /// </summary>
        protected virtual string getMainDocType() {
            return mainDocType;
        }

        #region ----- создание входящих ответов/подтверждений --------


        /// <summary>
        /// Parses the raw bytes into an RSUniContainer named after the document file and keeps it
        /// for the confirmation and XML steps.
        /// </summary>
        public override bool processIncoming(byte[] content) {
            RSUniContainer container = new RSUniContainer(document.filename, content);
            incomingContainer = container;
            RennefenLogger.info("Парсинг контейнера Росстата...");
            return processIncoming(container);
        }

        protected override bool isConfMarkedAsServiceMsg() {
            return false;
        }

        /// <summary>
        /// A non-Rosstat container is kept, but its root tag is forced to "пакет" and the call
        /// stack is logged. An empty container throws. Otherwise the receipt date is saved for the
        /// XML header and the container for later steps.
        /// </summary>
        public override bool processIncoming(UniFormatContainer container) {
            if (!(container is RSUniContainer)) {
                RennefenLogger.warn("Контейнер не определен как Росстатовский! Пытаемся поменять насильно...");
                RennefenLogger.info(Environment.StackTrace);
                container.ROOT_TAG = "пакет";
            }
            // нормальный контейнер Росстата не может быть без документов
            if (container.Docs.Count == 0)
                throw new Exception("Сообщение не соответствует ожидаемому формату.");
            // получаем дату...
            receiptDate = container.ReceiptDate;
            incomingContainer = container;
            return base.processIncoming(container);
        }

        protected override bool isConfirmNeeded(UniFormatContainer container) {
            return isConfirmationNeeded;
        }

        /// <summary>
        /// Description documents skip the check. Every required bit must be set: with required bits
        /// 0110 and flags 0100, the AND gives 0100, which differs from the required bits, so it
        /// throws.
        /// </summary>
        protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc) {
            if (uniDoc.DocType.StartsWith("описание"))
                return;
            int requiredFlags = document.sender.type == "Сервер CSCP" ? RSSignDocPlugin.REQUIRED_OPERATOR_SIGN_FLAGS : requiredSignFlags;
            if ((uniDoc.SignRightFlags & requiredFlags) != requiredFlags) {
                throw new Exception("Полномочий ЭП (флаги " + uniDoc.SignRightFlags + ") под документом " +
                    uniDoc.guessOriginalFileName() + " GUID=" + uniDoc.DocGUID + " недостаточно!");
            }
        }

        /// <summary>
        /// Rebuilds the document's display XML in this order: the message type, then either the
        /// imported main XML with its receipt time or the text decoded as Windows-1251, then
        /// extraFunc, then the sending office code.
        /// </summary>
        protected override void updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc) {
            XmlDocument xmlDoc = document.generateXmlHeaders();
            if (mainUniDocument == null) {
                // If no package document matched mainDocType, the first one is used.
                RennefenLogger.warn("Не обнаружили ожидаемого главного документа в пакете, считаем таковым первый!");
                mainUniDocument = incomingContainer.Docs[0];
            }

            mainDocContentType = mainUniDocument.DocContentType;
            // Any content type other than xml is shown as text.
            string exten = mainDocContentType.Equals("xml", StringComparison.OrdinalIgnoreCase) ? "xml" : "txt";
            // Protocol messages get the file name protocol.xml or protocol.txt in the Инфо node.
            if (document.Code == "протокол") {
                // Это сообщение на протокол? присваиваем ему "протокол.xml"
                XmlNode infoNode = xmlDoc.SelectSingleNode("/Сообщение/Инфо");
                infoNode.Attributes["ИмяФайла"].Value = "protocol." + exten;
            }
            XmlNode msgNode = document.getDocumentXmlNode(xmlDoc);
            try {
                XmlUtil.AppendNode(msgNode, "Тип", mainUniDocument.DocType);
                if (exten == "xml") {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new MemoryStream(mainDocContent));
                    // A failure to add the receipt time is ignored so that the content import
                    // still runs.
                    try {
                        if (receiptDate != null)
                            document.addXmlDocHeader(msgNode, "датаВремяПоступления", receiptDate.Value.ToString("dd.MM.yyyy HH:mm:ss"), true);
                    } catch { 
                    }
                    msgNode.AppendChild(xmlDoc.ImportNode(doc.DocumentElement, true));
                } else {
                    XmlUtil.AppendNode(msgNode, "Текст", System.Text.Encoding.GetEncoding(1251).GetString(mainDocContent));
                }
            } catch (Exception ex) {
                // Import errors are only logged, and the XML is still saved without that content.
                RennefenLogger.error("Не удалось импортировать содержимое ответа ОГС в предпросмотр!", ex);
            }

            // extraFunc runs even when the import failed.
            extraFunc(msgNode);

            RSUniContainer rsCont = incomingContainer as RSUniContainer;
            if (rsCont != null) {
                // The sender's departmentIdentifier is stored as the ТОГС header when present.
                string tm = rsCont.Sender.departmentIdentifier;
                
                if (!string.IsNullOrEmpty(tm)) {
                    document.addXmlDocHeader(msgNode, "ТОГС", tm, true);
                }
            }
            document.updateDocContentXML(xmlDoc);
        }

        #endregion

        /// <summary>
        /// Генерация имени контейнера. Начинается с букв STAT.
        /// </summary>
        public override string generateAttachmentName(CourierDocument doc) {
            // With the defaults, sender id A, recipient id B and GUID G give "STAT_A_B_G_4_1.zip".
            CourierAbonent sender = doc.getSender();
            CourierAbonent receiver = doc.getRecipient();
            return "STAT_" + getSubjectIdentifier(sender) + "_" +
                getSubjectIdentifier(receiver) + "_" + doc.GUID + "_" +
                exchangeTypeCode + "_" + transactionTypeCode + ".zip";
        }

        public override string generateMsgSubject() {
            return "stat-unformal";
        }

    }
}
