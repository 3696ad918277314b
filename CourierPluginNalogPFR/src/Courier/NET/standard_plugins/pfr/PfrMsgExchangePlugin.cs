/*
 * Builds outgoing letter containers and processes incoming letters and their receipts for the
 * exchange format. For sending, prepareContainer first stores the letter description and the
 * transport information as signed attachments of the document. prepareContainerInternal then packs
 * the letter body, its signatures and every attachment into a container and encrypts all of them
 * except the description and the transport information. For receiving, processIncoming finds the
 * original document by exchange id, links the chain and access group, and passes each container
 * document through processUniDoc. It links a reply through ответНаПисьмо, answers a letter with a
 * receipt container built by createConfirmation, and writes XML headers. The shared fields carry
 * state between these calls: docList maps attachment GUIDs to file names and is filled before the
 * document loop, and originalDocId, originalDocument and receiptDate hold the chain and receipt
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Courier.NET.DB;
using MelveLin.transport;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;
using System.IO;
using System.Xml;
using Courier.NET.GUI;
using MelveLin.GUI;
using System.Security.Cryptography.Pkcs;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.utils.xml;

namespace Courier.NET.standard_plugins.pfr
{
    /// <summary>
    /// Letter plugin. The protected fields below name the transaction and document types it writes
    /// and accepts, and subclasses may replace them.
    /// </summary>
    [CourierDocPlugin()]
    public class PfrMsgExchangePlugin: PfrExchangeDocPlugin
    {
        /// <summary>
        /// Holds the container passed to the latest processIncoming(UniFormatContainer) call.
        /// </summary>
        protected MelveLin.transport.UniFormatContainer incomingContainer = null;
        /// <summary>
        /// Serves as both the transaction type and the document type of receipts that
        /// createConfirmation builds. processIncoming also tests it to pick the branch that only
        /// stamps the receipt date.
        /// </summary>
        protected string confTransactionType = "письмоКвитанция";
        /// <summary>
        /// processIncoming lower-cases only the container's transaction type before comparing it
        /// with this value, so the value must be lower-case to match.
        /// </summary>
        protected string transactionType = "письмо";
        /// <summary>
        /// Type of the letter body document in an outgoing container. An incoming document of this
        /// type is renamed Письмо.txt.
        /// </summary>
        protected string mainDocType = "письмо";
        /// <summary>
        /// Names the description document when looked up in incoming containers, and is the
        /// attachment type under which generateMessageDescription stores the description.
        /// </summary>
        protected string descDocType = "описаниеПисьма";
        protected string descFileName = "opispismo.xml";
        /// <summary>
        /// External state given to the original document when a receipt arrives, unless that state
        /// is already ACCEPTED.
        /// </summary>
        protected string origDocStateAfterKvit = "ACCEPTED";
        /// <summary>
        /// Each empty element is filled by generateXmlDescription. ответНаПисьмо is removed when
        /// the letter answers nothing, and подписи and списокПриложений receive child elements.
        /// </summary>
        private const string MessageDescriptionTemplate = 
               @"<описаниеПисьма>
                <тема></тема>
                <датаВремяОтправки></датаВремяОтправки>
                <идентификаторПисьма></идентификаторПисьма>
                <ответНаПисьмо></ответНаПисьмо>
                <категорияПисьма></категорияПисьма>
                <телоПисьма>
                    <подписи>
                    </подписи>
                </телоПисьма>
                <списокПриложений>
				</списокПриложений>
            </описаниеПисьма>";


        /// <summary>
        /// Sets docType and turns off counter-signatures in receipts, so createConfirmation skips
        /// addOrigDocsToConfirmation unless a subclass sets the flag again after calling this.
        /// </summary>
        protected override void init()
        {
            // base.init runs first so that the two assignments below override the base defaults
            // rather than being overwritten by them.
            base.init();
            this.docType = "Письмо";
            IsContrSignatureInConfNeeded = false;
        }

        /// <summary>
        /// Wraps the raw bytes in a container named after the current document's file name, then
        /// delegates to the container overload, which does the actual processing.
        /// </summary>
        public override bool processIncoming(byte[] content)
        {
            UniFormatContainer container = new PFRUniContainer(document.filename, content);
            parseMsgDescription(container.getDocByType(descDocType));
            return processIncoming(container);
        }

        private void parseMsgDescription(IUniFormDocument desc)
        {
            if (desc == null)
            {
            }
        }

        /// <summary>
        /// Builds the outgoing container. Precondition: prepareContainer has already stored the
        /// description and transport information attachments. Returns null when the user has no
        /// encryption certificate record, and throws when that certificate's thumbprint is not in
        /// the CurrentUser personal store.
        /// </summary>
        protected virtual MelveLin.transport.UniFormatContainer prepareContainerInternal(X509Certificate2Collection rcptCerts)
        {
            this.addPackDescSignature = true;
            ChooseCertForm fc = new ChooseCertForm();

            // Two steps are needed: the engine supplies only the stored certificate record, and
            // the usable X509 certificate is then found in the Windows store by its thumbprint and
            // kept in userCryptCert.
            CourierCert usercert = this.engine.User.getCryptCert();
            if (usercert == null)
                return null;

            this.userCryptCert = CryptUtils.getCertFromStore(usercert.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
            if (this.userCryptCert == null)
                throw new Exception("Не найден сертификат шифрования (для технической подписи) с отпечатком " + usercert.Thumbprint + " в хранилище 'Личные'!");

            UniFormatAbonent sender = new UniFormatAbonent();
            // The sender is identified by the document sender's code with the fixed type
            // АбонентСЭД. The recipient's identifier and type come from the base class helpers.
            string sendCode = this.document.getSender().code;
            sender.subjectIdentifier = sendCode;
            sender.subjectType = "АбонентСЭД";

            UniFormatAbonent recipient = new UniFormatAbonent();
            recipient.subjectIdentifier = PfrExchangeDocPlugin.getSubjectIdentifier(this.document.getRecipient());
            recipient.subjectType = PfrExchangeDocPlugin.getSubjectType(this.document.getRecipient());

            UniFormatContainer container = new PFRUniContainer(sender, recipient, "", this.document.docType, this.document.Code);
            // The exchange id is the document GUID. On the incoming side, processIncoming looks up
            // originals by the exchange id that answers and receipts carry.
            container.ExchangeId = this.document.GUID;
            PfrExchangeDocPlugin.addSenderSystemAndCryptoProviderTag(container);
            container.TransactionType = this.transactionType;

            // Создаем документ
            UniFormDocument doc = new PFRUniDocument();
            // The transmitted file name is a random dash-free GUID plus .bin. The real attachment
            // names travel in the description's имяФайла elements and are restored on receipt by
            // GetFilesCollection.
            string uniDocFileName = TextUtils.getGUIDNoDashes();
            doc.DocFileName = uniDocFileName + ".bin";
            doc.DocContent = document.getFile();
            doc.DocType = mainDocType;
            // Marks the body as Windows-1251 text. The receiving side decodes the letter body with
            // code page 1251 in addXmlHeaders.
            doc.DocContentType = "plain1251";
            doc.DocGUID = document.GUID;
            // добавляем к нему подписи
            foreach (CourierSignature sig in document.getSignatures(false, false))
            {
                // Only signatures without an attachment id belong to the letter body. Attachment
                // signatures are added per attachment in addAttachments.
                if (!sig.AttId.HasValue)
                    doc.appendSignature(sig.File, "руководитель");
            }
            doc.compress();
            container.addDocument(doc);

            // The description and transport records stored by prepareContainer are attachments of
            // this document, so they should reach the container here along with the user's files.
            addAttachments(rcptCerts, container);

            // Every document is encrypted for the recipient certificates except the description
            // and the transport information, which stay readable. The receiver parses the
            // description without decrypting it, both to restore attachment names and to find the
            // letter being answered.
            container.encryptAllDocs(rcptCerts, new String[] { "описаниеПисьма", "транспортнаяИнформация" });

            return container;
        }

        /// <summary>
        /// Adds one container document per attachment: the original name, GUID and type are kept as
        /// metadata, the content type is derived from the file extension, and the stored name is a
        /// fresh GUID .bin.
        /// </summary>
        protected virtual void addAttachments(X509Certificate2Collection rcptCerts, UniFormatContainer container)
        {
            
            foreach (CourierAttachment attach in document.getAttachments())
            {
                UniFormDocument uniAttDoc = new PFRUniDocument();
                uniAttDoc.OriginalDocFileName = attach.FileName;
                uniAttDoc.DocGUID = attach.GUID;
                uniAttDoc.DocType = attach.attDocType;
                uniAttDoc.setDocContentTypeByFilename(attach.FileName);
                uniAttDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
                uniAttDoc.DocContent = attach.getFile();
                uniAttDoc.compress();
                container.addDocument(uniAttDoc);

                foreach (CourierSignature sig in attach.getSignatures())
                {
                    // Only signatures whose AttId equals this attachment's Id are appended. For
                    // example, a signature with a null AttId is skipped here.
                    if (sig.AttId == attach.Id)
                        uniAttDoc.appendSignature(sig.File, "руководитель");
                }

                // Original signatures are added only when three conditions all hold: the static
                // switch is on, the document is part of a chain (relatedDocId differs from its own
                // Id), and the letter category header is Ретроконверсия.
                if (PfrMsgPlugin.IsAddOrigRetroSigns && (document.relatedDocId != document.Id))
                {
                    if (document.getHeader("категорияПисьма") == "Ретроконверсия")
                        this.addRetroconversionOrigSignatures(uniAttDoc, attach);
                }
            }
        }

        /// <summary>
        /// Selects signatures whose DS_REL_DOC_ID is this document's Id and whose attachment row
        /// has the same file name and GUID as the given attachment. Each one is appended with the
        /// role представительПФР and logged.
        /// </summary>
        protected virtual void addRetroconversionOrigSignatures(UniFormDocument attachmentDoc, CourierAttachment att)
        {
            List<CourierSignature> sigs = CourierSignature.select<CourierSignature>(
                    "SELECT * FROM DOC_SIGNATURES WHERE DS_REL_DOC_ID=@param1 AND DS_ATT_ID IN (SELECT ATT_ID FROM DOC_ATTACHMENTS" +
                    " WHERE ATT_FILENAME=@param2 AND ATT_GUID=@param3)", document.Id, att.FileName, att.GUID);
           
            foreach (CourierSignature sig in sigs)
                {
                    attachmentDoc.appendSignature(sig.File, "представительПФР");
                    RennefenLogger.info("Добавили исходную ЭП ОСФР для ретроконверсии под " + att.FileName + " " + att.GUID + " " + sig.FIO + " " + sig.CertThumbprint);
                }
            
        }

        /// <summary>
        /// Order matters here. The description and transport information must exist as signed
        /// attachment rows before prepareContainerInternal packs the document's attachments.
        /// </summary>
        public override UniFormatContainer prepareContainer(X509Certificate2Collection rcptCerts)
        {
            generateMessageDescription(rcptCerts);
            generateTransportInfo(rcptCerts);
            return prepareContainerInternal(rcptCerts);
        }

        /// <summary>
        /// Serializes the description XML in Windows-1251 with an XML declaration and stores it as
        /// an attachment. Then, for each body signer, it produces a new signature over exactly
        /// those bytes, using the same certificate and copying the FIO and Flags.
        /// </summary>
        protected virtual void generateMessageDescription(X509Certificate2Collection rcptCerts)
        {
            XmlDocument xmldoc = generateXmlDescription();
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            settings.Encoding = System.Text.Encoding.GetEncoding(1251);
            XmlWriter xw = XmlWriter.Create(ms, settings);

            xmldoc.WriteTo(xw);

            // The writer is flushed before ms.ToArray. Without the flush, buffered output would be
            // missing from the stored bytes.
            xw.Flush();

            byte[] content = ms.ToArray();
            // The attachment record is named descFileName and gets descDocType. Each call inserts a
            // new attachment row.
            CourierAttachment att = new CourierAttachment();            
            att.DocId = document.Id;
            att.FileName = descFileName;            
            att.Size = content.Length;
            att.attDocType = descDocType;
            att.insert();
            // Bytes go to the file store under the document id and the attachment's store file
            // name, after insert has created the row.
            this.engine.getFileStore().writeFile(document.Id, att.StoreFileName, content);

            // подписываем элемент
            List<CourierSignature> sigs = CourierSignature.getAll<CourierSignature>("DS_DOC_ID=@param1 and DS_ATT_ID is null", "", document.Id);

            // Only body signatures (DS_ATT_ID null) are repeated. Each signer's certificate must
            // be present in the CurrentUser personal store under its thumbprint.
            foreach (CourierSignature sig in sigs)
            {
                CourierSignature attSig = new CourierSignature();
                attSig.DocId = document.Id;
                attSig.AttId = att.Id;
                attSig.CertThumbprint = sig.CertThumbprint;
                attSig.FIO = sig.FIO;
                attSig.Flags = sig.Flags;
                SignedCms cms = null;
                attSig.File = CryptUtils.sign(content, CryptUtils.getCertFromStore(sig.CertThumbprint, StoreName.My, StoreLocation.CurrentUser), out cms, true);
                attSig.insert();
            }
        }
        /// <summary>
        /// Нужнен ли статус "принято" для подтверждения письма
        /// </summary>
        protected override bool isConfirmNeeded(UniFormatContainer container)
        {
            // This is an exact, case-sensitive match. An incoming receipt of type письмоКвитанция
            // is therefore never confirmed in turn.
            return container.TransactionType.Equals("письмо");
        }

        /// <summary>
        /// Fills the template from the document's header XML. Precondition: /Сообщение/Документ
        /// must contain тема and категорияПисьма, otherwise SelectSingleNode returns null and
        /// reading InnerText throws.
        /// </summary>
        protected virtual XmlDocument generateXmlDescription()
        {
            XmlDocument msgDoc = new XmlDocument();
            msgDoc.LoadXml(document.getDocContentXML());

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(MessageDescriptionTemplate);

            xmldoc.SelectSingleNode("/описаниеПисьма/тема").InnerText = msgDoc.SelectSingleNode("/Сообщение/Документ/тема").InnerText;
            // Uses local time at one-second precision with no zone offset.
            xmldoc.SelectSingleNode("/описаниеПисьма/датаВремяОтправки").InnerText = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now); ;
            xmldoc.SelectSingleNode("/описаниеПисьма/идентификаторПисьма").InnerText = document.GUID;
            xmldoc.SelectSingleNode("/описаниеПисьма/категорияПисьма").InnerText = msgDoc.SelectSingleNode("/Сообщение/Документ/категорияПисьма").InnerText;
            XmlNode responseNode = msgDoc.SelectSingleNode("/Сообщение/Документ/ответНаПисьмо");
            // The reply reference is copied when the header has it. Otherwise the empty element is
            // removed, so the description carries no blank ответНаПисьмо.
            if (responseNode != null)
                xmldoc.SelectSingleNode("/описаниеПисьма/ответНаПисьмо").InnerText = responseNode.InnerText;
            else
                xmldoc.DocumentElement.RemoveChild(xmldoc.SelectSingleNode("/описаниеПисьма/ответНаПисьмо"));

            XmlNode boovedSignsNode = xmldoc.SelectSingleNode("/описаниеПисьма/телоПисьма/подписи");
            // формируем блок подписей
            List<CourierSignature> sigs = CourierSignature.getAll<CourierSignature>("DS_DOC_ID=@param1 and DS_ATT_ID is null", "", document.Id);
            foreach (CourierSignature sig in sigs)
            {
                XmlDocument sigmsgDoc = new XmlDocument();
                sigmsgDoc.LoadXml("<подпись роль=\"руководитель\">" + System.Convert.ToBase64String(sig.File) + "</подпись>");

                boovedSignsNode.AppendChild(xmldoc.ImportNode(sigmsgDoc.DocumentElement, true));
            }

            // описание приложений
            XmlNode attachmentsNode = xmldoc.SelectSingleNode("/описаниеПисьма/списокПриложений");
            // Only attachments of type письмоПриложение are listed, so the description and
            // transport records of other types stay out of списокПриложений.
            List<CourierAttachment> atts = CourierAttachment.getAll<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", "", document.Id, "письмоПриложение");
            foreach (CourierAttachment att in atts)
            {
                XmlDocument attmsgDoc = new XmlDocument();
                // The file name is escaped so that characters such as & or < do not break LoadXml.
                // For example, a&b.pdf becomes a&amp;b.pdf. The GUID is inserted as is.
                attmsgDoc.LoadXml("<приложение>\r\n\t\t\t            <идентификаторДокумента>" + att.GUID + "</идентификаторДокумента>\r\n\t\t\t            <имяФайла>" + System.Security.SecurityElement.Escape(att.FileName) + "</имяФайла>\r\n\t\t\t            <подписи>\r\n                        </подписи>\r\n\t\t            </приложение>");
                List<CourierSignature> attsigns = att.getSignatures();
                foreach (CourierSignature sig in attsigns)
                {
                    XmlDocument sigmsgDoc = new XmlDocument();
                    sigmsgDoc.LoadXml("<подпись роль=\"руководитель\">" + System.Convert.ToBase64String(sig.File) + "</подпись>");
                    attmsgDoc.SelectSingleNode("/приложение/подписи").AppendChild(attmsgDoc.ImportNode(sigmsgDoc.DocumentElement, true));
                }

                // ImportNode is required because the node belongs to a different XmlDocument.
                // Appending it directly would throw.
                attachmentsNode.AppendChild(xmldoc.ImportNode(attmsgDoc.DocumentElement, true));
            }

            return xmldoc;
        }

        /// <summary>
        /// Records the send time and the recipient's first encryption certificate in base64, stores
        /// the result as transportpismo.xml, and signs it per body signer as the description is
        /// signed. Precondition: the recipient has at least one certificate, since [0] is read
        /// unchecked.
        /// </summary>
        protected virtual void generateTransportInfo(X509Certificate2Collection rcptCerts)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(@"<транспортнаяИнформация>
                    <датаВремяОтправки>" + string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now) +
                    @"</датаВремяОтправки>
                    <сертификатПолучателя>" + System.Convert.ToBase64String(document.getRecipient().getCertificatesForCrypting()[0].CertFile) + @"</сертификатПолучателя>
                </транспортнаяИнформация>");

            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            settings.Encoding = System.Text.Encoding.GetEncoding(1251);
            XmlWriter xw = XmlWriter.Create(ms, settings);

            xmldoc.WriteTo(xw);

            xw.Flush();

            byte[] content = ms.ToArray();
            CourierAttachment att = new CourierAttachment();
            att.DocId = document.Id;
            att.FileName = "transportpismo.xml";
            att.Size = content.Length;
            att.attDocType = "транспортнаяИнформация";
            att.insert();
            this.engine.getFileStore().writeFile(document.Id, att.StoreFileName, content);

            // подписываем элемент
            List<CourierSignature> sigs = CourierSignature.getAll<CourierSignature>("DS_DOC_ID=@param1 and DS_ATT_ID is null", "", document.Id);

            foreach (CourierSignature sig in sigs)
            {
                CourierSignature transSig = new CourierSignature();
                transSig.DocId = document.Id;
                transSig.AttId = att.Id;
                transSig.CertThumbprint = sig.CertThumbprint;
                transSig.FIO = sig.FIO;
                transSig.Flags = sig.Flags;
                SignedCms cms = null;
                transSig.File = CryptUtils.sign(content, CryptUtils.getCertFromStore(sig.CertThumbprint, StoreName.My, StoreLocation.CurrentUser), out cms, true);               

                transSig.insert();
            }
        }

        protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
        {
            // In a letter the description counts as the main document, and in a receipt the
            // подтверждениеПолучения document does. processUniDoc passes the result on and keeps
            // that document's content in mainDocContent.
            return uniDoc.DocType == "подтверждениеПолучения" || uniDoc.DocType == "описаниеПисьма";
        }

        /// <summary>
        /// A letter of the fund may start a chain of its own; an answer is linked by its ответНаПисьмо.
        /// </summary>
        protected override bool isOrigDocNeeded(UniFormatContainer container)
        {
            // The comparison is case-insensitive. For example, Письмо gives false, while
            // письмоКвитанция gives true, so a receipt must find its original.
            return !container.TransactionType.ToLower().Equals("письмо");
        }

        /// <summary>
        /// Returns true once the message is stored and linked. It returns false when the document
        /// is left for another access group or when any step throws, and the reason is collected in
        /// errorMsgForIncoming. Exceptions also set PROCESSING_ERROR and add a history entry.
        /// </summary>
        public override bool processIncoming(UniFormatContainer container)
        {
            incomingContainer = container;
            errorMsgForIncoming = "";
            try
            {
                bool isOrigDocNeeded = this.isOrigDocNeeded(container);
                RennefenLogger.info("Пытаемся найти исходный по ид-ру " + container.ExchangeId);
                // Three lookups are tried in order with the flag pairs (true,true), (true,false)
                // and (false,true), and the first hit wins. A result of 0 from the first lookup is
                // treated as not found.
                this.originalDocId = getRelatedDocIdByGUID(this.document.Id, container.ExchangeId, true, true);
                if (this.originalDocId == 0)
                    this.originalDocId = null;

                if (this.originalDocId == null)
                {
                    this.originalDocId = getRelatedDocIdByGUID(this.document.Id, container.ExchangeId, true, false);
                    if (!this.originalDocId.HasValue)
                        this.originalDocId = getRelatedDocIdByGUID(this.document.Id, container.ExchangeId, false, true);
                }
                if (this.originalDocId.HasValue)
                {
                    RennefenLogger.info("OriginalDocId=" + originalDocId.ToString());
                    
                    this.originalDocument = new CourierDocument(this.engine.getDBConnection(), this.engine);
                    this.originalDocument.getById(this.originalDocId.Value);
                }
                // A missing original matters only for types that need one. A letter may start a
                // chain of its own.
                if (isOrigDocNeeded && !this.originalDocId.HasValue)
                {
                    // В режиме группового АРМаской мы можем не увидеть документов, на которые можно найти ответ
                    if (this.engine.isUserGroupModeAllowed())
                    {
                        
                        RennefenLogger.infoDevMode("Пропустили документ, на который не нашли исходного - скорее всего, по причине недостатка прав...");
                        errorMsgForIncoming = "Не удалось обработать (документ принадлежит другой группе доступа)";
                        return false;
                    }

                    // If the user chooses to ignore, processing continues without a chain.
                    // Otherwise the exception thrown below is caught at the end and the document
                    // gets PROCESSING_ERROR.
                    bool ignoreErr = CourierGUI.Instance.showWarningDlg("Не удалось установить цепочку документооборота для входящего сообщения " +container.FileName + "\r\n" +
                        "Обычно это бывает, если исходный документ был отправлен из другого АРМа, либо ПО переустанавливалось (исходные документы отсутствуют).\r\nВы можете игнорировать эту ошибку" +
                        " и продолжить обработку сообщения - но в случае, если оно содержит ответные ЭЦП приемного комплекса, то их проверка даст ошибку.");
                    if (!ignoreErr)
                        throw new Exception("Не удалось установить цепочку документооборота для входящего сообщения по идентификатору ДО " + container.ExchangeId + " для контейнера " + container.FileName);
                }
                // A reply takes the chain root (relatedOriginalDocId) and the access group of its
                // original.
                if (originalDocument != null)
                {
                    document.relatedDocId = originalDocument.Id;
                    document.relatedOriginalDocId = originalDocument.relatedOriginalDocId;
                    document.setDocGroup(originalDocument.groupId);
                    RennefenLogger.info(string.Format("Автоматически установили связанному документу группу GRP_ID= {0} по группе исходного {1}",                    
                       originalDocument.groupId, originalDocument.filename));
                }
                else
                {
                    // A primary document becomes the root of its own chain. If no group can be
                    // selected, the method returns false without an error state, so that another
                    // user may process the document.
                    document.relatedDocId = document.Id;
                    document.relatedOriginalDocId = document.Id;
                    try
                    {
                        this.selectGroupForPrimaryDocument(false, true);
                    }
                    catch
                    {
                        RennefenLogger.infoDevMode("Не нашли подходящей группы... Видимо, нет прав! Оставляем для обработки другим");
                        errorMsgForIncoming = "Не удалось обработать (документ принадлежит другой группе доступа)";
                        return false;
                    }
                    RennefenLogger.info("Автоматически установили первичному входящему документу группу GRP_ID=" + document.groupId.ToString());
                }
                // Any transaction type containing квитанция, in any case, marks the document as a
                // service message.
                document.isServiceMessage = container.TransactionType.ToLower().Contains("квитанция");
                this.document.description = this.generateDescriptionForIncoming(container);
                // Existing attachments and signatures are cleared, so processing the same document
                // again starts from an empty set before the container documents are processed
                // below.
                document.deleteAllAttachments();
                document.deleteAllSignatures();

                bool isMainDoc = true;
                this.receiptDate = container.ReceiptDate;
                UniFormDocument msgDescrDoc = null;
                // Letters use the описаниеПисьма document and receipts use подтверждениеПолучения.
                // Any other type leaves msgDescrDoc null.
                if (container.TransactionType.ToLower().Equals(transactionType))
                    msgDescrDoc = (UniFormDocument)container.getDocByType(descDocType);
                else if (container.TransactionType.ToLower().ToLower().Contains("квитанция"))
                    msgDescrDoc = (UniFormDocument)container.getDocByType("подтверждениеПолучения");
                docList = new Dictionary<string, string>();
                // The name map is built only for letters. For other types it stays empty, and
                // attachments keep their GUID-based names.
                if (!isOrigDocNeeded && container.TransactionType.ToLower().Equals("письмо"))
                    docList = GetFilesCollection(msgDescrDoc);
                foreach (UniFormDocument doc in container.Docs)
                {
                    // Each call recomputes the flag from the document type, so the value left
                    // after the loop is the last document's.
                    isMainDoc=processUniDoc(container, isMainDoc, doc);
                }

                // Reply linking runs after the documents are stored. It may replace the original
                // found by exchange id with the letter named in ответНаПисьмо.
                if (!isOrigDocNeeded && container.TransactionType.ToLower().Equals(transactionType))
                    updateDocRelations(msgDescrDoc);
                document.state = "PROCESSED";
                // The state becomes ANSWERED only if the receipt is built. If building it fails,
                // the document stays PROCESSED with a warning, and the message still counts as
                // accepted.
                if (isConfirmNeeded(container))
                {
                    try
                    {
                        // The receipt copies relatedOriginalDocId, so the document is made its own
                        // chain root if it has none yet.
                        if (document.relatedDocId == null)
                        {
                            document.relatedDocId = document.Id;
                            document.relatedOriginalDocId = document.Id;
                        }
                        createConfirmation(container, msgDescrDoc);
                        document.state = "ANSWERED";
                    }
                    catch (Exception ex)
                    {
                        document.addDocHistoryItem("WARN", "MAIL", "Не удалось сформировать квитанцию!");
                        errorMsgForIncoming += "Не удалось сформировать квитанцию!\r\n";
                        RennefenLogger.error("Не удалось сформировать квитанцию", ex);
                    }
                }

                document.update();
                document.updateDocExtState("UNREAD");
                document.addDocHistoryItem("INFO", "MAIL", "Сообщение принято");
                if (originalDocument != null)
                    updateOriginalDocState();
                // With the default field values, a receipt moves the original to ACCEPTED only
                // when it is in another state. The history entry is added in either case.
                if (originalDocument != null && container.TransactionType.ToLower().Contains("квитанция"))
                {
                    if (originalDocument.extState != "ACCEPTED")
                    {
                        originalDocument.updateDocExtState(origDocStateAfterKvit);
                    }

                    originalDocument.addDocHistoryItem("INFO", "MAIL", "На данное сообщение пришла квитанция (принято)", document.Id);
                }

                // Unlike the lower-cased checks above, this comparison is exact. A body header set
                // is written for letters, and only the receipt date is written for receipts.
                if (container.TransactionType.Equals(transactionType))
                    addXmlHeaders(container);
                else if (container.TransactionType.Equals(confTransactionType))
                {
                    // Reuses the stored header XML when there is any, and generates a fresh header
                    // set otherwise.
                    XmlDocument doc = string.IsNullOrEmpty(document.getDocContentXML()) ? document.generateXmlHeaders() : document.getDocumentXmlNode().OwnerDocument;
                    if (receiptDate.HasValue)
                    {
                        XmlNode root = document.getDocumentXmlNode(doc);
                        document.addXmlDocHeader(root, "датаВремяПоступления", receiptDate.Value.ToString("dd.MM.yyyy HH:mm:ss"), true);
                        document.updateDocContentXML(doc);
                    }
                }

                XmlNode headerNode = document.getDocumentXmlNode();
                // The exchange id is stored on the header node. setXMessageId later reads a header
                // of this name to reuse the id.
                XmlUtil.setAttrValue(headerNode, "идентификаторДокументооборота", container.ExchangeId);
                document.updateDocContentXML(headerNode.OwnerDocument);
                return true;
            }
            catch (Exception compEx)
            {
                document.updateDocState("PROCESSING_ERROR");
                document.addDocHistoryItem("ERROR", "MAIL", compEx.Message);
                errorMsgForIncoming += compEx.Message;
                RennefenLogger.error("Ошибка обработки сообщения", compEx);
                return false;
            }
        }

        /// <summary>
        /// Gives each container document a display name by type, then hands it to
        /// processIncomingUniDoc. An attachment's default name is the stem of its stored name plus
        /// its content type, for example 3fa1.bin with pdf gives 3fa1.pdf. The name from the
        /// description replaces it when docList has the GUID.
        /// </summary>
        protected virtual bool processUniDoc(UniFormatContainer container, bool isMainDoc, UniFormDocument uniDoc)
        {
            try
            {
                if (uniDoc.DocType == mainDocType)
                    uniDoc.OriginalDocFileName = "Письмо.txt";
                else if (uniDoc.DocType == "письмоПриложение")
                {
                    String newExt = "bin";
                    if (!String.IsNullOrEmpty(uniDoc.DocContentType) &&
                        (uniDoc.DocContentType.Length == 3 ||
                        uniDoc.DocContentType.Length == 4))
                        newExt = uniDoc.DocContentType;

                    uniDoc.OriginalDocFileName = Path.GetFileNameWithoutExtension(uniDoc.DocFileName) + "." + uniDoc.DocContentType;
                    string fileName;
                    // TryGetValue leaves fileName null when the GUID is absent, and the default
                    // name then stays.
                    docList.TryGetValue(uniDoc.DocGUID, out fileName);
                    if (!String.IsNullOrEmpty(fileName))
                        uniDoc.OriginalDocFileName = fileName;
                }
                else if (uniDoc.DocType == "транспортнаяИнформация")
                    uniDoc.OriginalDocFileName = "transportpismo.xml";
                else if (uniDoc.DocType == "описаниеПисьма")
                    uniDoc.OriginalDocFileName = "описаниеПисьма.xml";
                isMainDoc = isMainIncomingDocument(uniDoc);
                processIncomingUniDoc(uniDoc, isMainDoc);
                if (isMainDoc)
                    mainDocContent = uniDoc.DocContent;
            }
            catch (Exception ex)
            {
                // The exception is wrapped with the container file name and rethrown.
                // processIncoming's catch records it.
                document.state = "PROCESSING_ERROR";
                throw new Exception("Ошибка при приеме сообщения " + container.FileName + ": " + ex.Message, ex);
            }
            return isMainDoc;
        }

        /// <summary>
        /// Maps attachment GUIDs to file names. processIncoming replaces it before each document
        /// loop.
        /// </summary>
        Dictionary<String, String> docList = new Dictionary<string,string>();

        /// <summary>
        /// Reads every приложение element of the description, taking the first
        /// идентификаторДокумента and имяФайла of each. It decompresses the description in place if
        /// needed and returns an empty map when there is no content or no attachment entries.
        /// </summary>
        private Dictionary<String, String> GetFilesCollection(UniFormDocument doc)
        {
            Dictionary<String, String> res = new Dictionary<string, string>();
            XmlDocument msgDescrXml = new XmlDocument();
            if (doc.Compressed)
                doc.decompress();
            if (doc.DocContent == null)
            {
                return res;                
            }
            // The description is always decoded as Windows-1251.
            msgDescrXml.InnerXml = System.Text.Encoding.GetEncoding(1251).GetString(doc.DocContent);
            XmlNodeList descList = msgDescrXml.GetElementsByTagName("приложение");
            if (descList == null || descList.Count == 0)
            {
                return res;
            }
            HashSet<String> abc = new HashSet<string>();
            foreach (XmlNode attNode in descList)
            {
                String attGuid = attNode.SelectNodes("./идентификаторДокумента")[0].InnerText;
                
                String fname = attNode.SelectNodes("./имяФайла")[0].InnerText;
                String up = fname.ToUpper();
                // Name clashes are detected case-insensitively. For example, with Act.pdf already
                // taken, a later ACT.PDF becomes ACT plus a dash-free GUID plus .PDF, after a
                // warning. A repeated attachment GUID makes res.Add throw.
                if (abc.Contains(up))
                {
                    CourierGUI.Instance.showWarningMessage("В пришедшем письме имеется более одного вложения с именем "+fname+".\r\nДля исключения конфликта имен, одноименные файлы будут переименованы!");
                    fname = Path.GetFileNameWithoutExtension(fname)+TextUtils.getGUIDNoDashes()+Path.GetExtension(fname);
                    up = fname.ToUpper();
                }
                res.Add(attGuid, fname);
                abc.Add(up);
                RennefenLogger.infoDevMode(attGuid + "=" + fname);
            }
            return res;
        }

        /// <summary>
        /// When the description names a non-empty letter being answered, links this document to
        /// that letter as both its related and its original document, and records the reply in the
        /// letter's history.
        /// </summary>
        private void updateDocRelations(UniFormDocument msgDescrDoc)
        {
            XmlDocument msgDescrXml = XmlUtil.loadFromBytes(msgDescrDoc.DocContent);
            XmlNode respNode = msgDescrXml.SelectSingleNode("/описаниеПисьма/ответНаПисьмо");
            if (respNode != null && !respNode.InnerText.Equals(""))
            {
                // Matches only documents where the local organization is sender or recipient. If
                // several share the GUID, the smallest DOC_ID is taken.
                originalDocId = DBHelper.executeScalar<int?>(@"select top(1) DOC_ID from DOCS 
                                    where DOC_GUID=@param1 AND (DOC_SENDER_ABN_ID=@param2 OR DOC_RECIPIENT_ABN_ID=@param2) order by DOC_ID asc", respNode.InnerText, this.engine.LocalOrganization.Id);
                if (originalDocId.HasValue)
                {
                    originalDocument = new CourierDocument(this.engine.getDBConnection(), this.engine);
                    originalDocument.getById(originalDocId.Value);
                    document.relatedDocId = originalDocId;
                    document.relatedOriginalDocId = originalDocId;
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "На данное письмо получено ответное сообщение " + document.Code+" (см. в связанных)", document.Id);
                }
            }
        }

        private void addXmlHeaders(UniFormatContainer container)
        {
            // Both the письмо and описаниеПисьма documents must be present. List.Find returns null
            // otherwise, and the code that follows dereferences it.
            UniFormDocument msgDoc = container.Docs.Find(d => d.DocType == "письмо");
            MemoryStream ms = new MemoryStream(container.Docs.Find(d => d.DocType == "описаниеПисьма").DocContent);
            XmlDocument msgDescDoc = new XmlDocument();
            msgDescDoc.Load(ms);

            XmlDocument doc = string.IsNullOrEmpty(document.getDocContentXML()) ? document.generateXmlHeaders() : document.getDocumentXmlNode().OwnerDocument;
            XmlNode root = this.document.getDocumentXmlNode(doc);

            XmlNode container_doc = doc.CreateElement("Содержимое");
            String content = "";
            try
            {
                // If decoding fails, the body is left empty.
                content = System.Text.Encoding.GetEncoding(1251).GetString(msgDoc.DocContent);
            }
            catch (Exception)
            {}
            // Newlines become literal <br /> text. CreateTextNode escapes it, so the XML stores
            // &lt;br /&gt;.
            content = content.Replace("\n", "<br />");
            container_doc.AppendChild(doc.CreateTextNode(content));
            root.AppendChild(container_doc);

            try
            {
                // Each optional element sits in its own try block, so a missing one is only logged
                // and the rest are still written. The subject also becomes the document
                // description and is saved right away.
                container_doc = doc.CreateElement("тема");
                string theme = msgDescDoc.SelectSingleNode("/описаниеПисьма/тема").InnerText;
                container_doc.InnerText = theme;
                root.AppendChild(container_doc);
                document.description = theme;
                document.update();
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось прочесть тему письма: " + ex.Message);
            }

            try
            {
                container_doc = doc.CreateElement("идентификаторПисьма");
                container_doc.InnerText = msgDescDoc.SelectSingleNode("/описаниеПисьма/идентификаторПисьма").InnerText;
                root.AppendChild(container_doc);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось прочесть идентификатор письма: " + ex.Message);
            }
            // The body is decoded again here, with its original newlines, so that ParseMsgText can
            // split it into lines.
            content = System.Text.Encoding.GetEncoding(1251).GetString(msgDoc.DocContent);
            Dictionary<String, String> bodyTags = ParseMsgText(content);
            string category = "";
            
            try
            {
                container_doc = doc.CreateElement("категорияПисьма");
                category = msgDescDoc.SelectSingleNode("/описаниеПисьма/категорияПисьма").InnerText;
                container_doc.InnerText = category;
                root.AppendChild(container_doc);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось прочесть идентификатор письма: " + ex.Message);
            }
            string value = "";
            // Body lines such as "Номер письма: 12" become headers. The Содержимое header receives
            // the whole normalized body text.
            if (bodyTags.TryGetValue("Дата письма", out value))
                document.addXmlDocHeader(document.getDocumentXmlNode(doc), "датаПисьма", value, true);
            if (bodyTags.TryGetValue("Номер письма", out value))
                document.addXmlDocHeader(document.getDocumentXmlNode(doc), "номерПисьма", value, true);
            if (bodyTags.TryGetValue("Тема письма", out value))
                document.addXmlDocHeader(document.getDocumentXmlNode(doc), "темаПисьма", value, true);
            if (!string.IsNullOrEmpty(category))
                document.addXmlDocHeader(document.getDocumentXmlNode(doc), "категорияПисьма", category, true);            
            
            if (bodyTags.TryGetValue("текстПисьма", out value))
                document.addXmlDocHeader(document.getDocumentXmlNode(doc), "Содержимое", value, true);            
            if (receiptDate.HasValue)
                document.addXmlDocHeader(document.getDocumentXmlNode(doc), "датаВремяПоступления", receiptDate.Value.ToString("dd.MM.yyyy HH:mm:ss"), true);
            document.updateDocContentXML(doc);
            
        }

        /// <summary>
        /// Normalizes CRLF to LF, then reads leading "key: value" lines up to the first line
        /// without a colon, splitting each at its first colon and trimming only the value. For
        /// example, "Тема письма: A:B\n\nText" gives Тема письма = A:B, and the empty line stops
        /// parsing. A repeated key is ignored, so the first value is kept. текстПисьма always holds
        /// the whole normalized text.
        /// </summary>
        private Dictionary<string, string> ParseMsgText(string str)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            str = str.Replace("\r\n", "\n");
            string[] strs = str.Split(new string[]{"\n"}, StringSplitOptions.None);
            if (strs == null || strs.Length == 0)
                return res;
            
            foreach (string line in strs)
            {
                if (line.Contains(":"))
                {
                    try
                    {
                        int ind = line.IndexOf(":");
                        res.Add(line.Substring(0, ind), line.Substring(ind + 1).Trim());
                    }
                    catch
                    { }
                }
                else
                {
                    break;
                }
               
            }
            res.Add("текстПисьма", str);
            return res;
        }

        /// <summary>
        /// Creates a CHECKED service document linked to this one and builds a receipt container
        /// back to the sender with the same exchange id. It signs the documents with the user's
        /// certificate and records those signatures, compresses the receipt, and encrypts it for
        /// the sender's certificates. It then writes the packed container and marks this document
        /// CONFIRMED. If the sender has no encryption certificate, it only shows a warning and
        /// returns.
        /// </summary>
        protected virtual void createConfirmation(UniFormatContainer container, UniFormDocument msgDescrDoc)
        {
            RennefenLogger.info("Формируем квитанцию для отправителя...");

            X509Certificate2Collection senderCerts = document.getSender().getX509CertificatesForCrypting();
            if (senderCerts == null || senderCerts.Count == 0)
            {
                GenericArmGUI.getInstance().showWarningMessage("Сформировать квитанцию на сообщение " + document.description + " невозможно, поскольку за абонентом " + document.getSender().Name + " не числится ни одного валидного сертификата шифрования (обратитесь в Центр поддержки клиентов за обновлением рег. информации контрагентов!)");
                return;
            }
           
            CourierDocument pdoc = new CourierDocument(this.engine.getDBConnection(), this.engine);
            // The abonents are swapped: this document's receiver becomes the sender of the
            // receipt.
            pdoc.init(container.ExchangeType, confTransactionType, "", "confirmation.xml", confTransactionType, document.receiverAbnId, document.senderAbnId, "CHECKED");
            pdoc.GUID = TextUtils.getGUIDNoDashes();
            pdoc.relatedDocId = document.Id;

            pdoc.relatedOriginalDocId = document.relatedOriginalDocId;
            pdoc.isServiceMessage = true;
            pdoc.insert();
            //Добавим первоначальное содержимое
            XmlDocument doc = pdoc.generateXmlHeaders();
            XmlNode root = pdoc.getDocumentXmlNode(doc);

            XmlUtil.setAttrValue(root, "идентификаторДокументооборота", container.ExchangeId);
            pdoc.insertDocContentXML(doc);

            // Sender and recipient are swapped, and the exchange id is reused so the letter's
            // sender can match the receipt to its letter.
            UniFormatContainer ucontainer = new PFRUniContainer(container.Recipient, container.Sender, container.ExchangeId, container.ExchangeType, pdoc.Code);
            PfrExchangeDocPlugin.addSenderSystemAndCryptoProviderTag(ucontainer);

            UniFormDocument doc2 = new PFRUniDocument();
            doc2.DocContent = generateConfirmationContent(msgDescrDoc == null ? null : msgDescrDoc.DocContent);
            // The plain receipt XML is stored under pdoc.filename. The packed container is stored
            // later under the same name plus .zip.
            this.engine.getFileStore().writeFile(pdoc.Id, pdoc.filename, doc2.DocContent);
            doc2.DocContentType = "xml";
            doc2.DocType = "подтверждениеПолучения";
            doc2.DocGUID = TextUtils.getGUIDNoDashes();
            doc2.DocFileName = doc2.DocGUID + ".bin";
            CourierCert usercert = engine.User.getCryptCert();
            if (IsContrSignatureInConfNeeded)
                addOrigDocsToConfirmation(container, ucontainer);
            ucontainer.addDocument(doc2);

            if (usercert == null)
                throw new Exception("Этот пользователь не имеет ключа шифрования!");
            X509Certificate2 userCert = CryptUtils.getCertFromStore(usercert.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
            // Signing happens before doc2 is compressed.
            ucontainer.signAllDocs(userCert, "руководитель");
            addConfirmationSignaturesToDB(pdoc, ucontainer, usercert);
            doc2.compress();

            foreach (UniFormDocument uniDoc in ucontainer.Docs)
            {
                // doc2 qualifies for encryption once compressed. Any other container document is
                // encrypted only if it is compressed and has zipped content.
                if (uniDoc.Compressed && uniDoc.DocZippedContent != null)
                {
                    uniDoc.encrypt(senderCerts);
                }
            }

            byte[] doc_content = ucontainer.createContainer(userCert);
            this.engine.Filestore.writeFile(pdoc.Id, pdoc.filename + ".zip", doc_content);
            document.extState = "CONFIRMED";
            document.update();
            

            pdoc.updateDocState("CRYPTED");
            document.addDocHistoryItem("INFO", "MAIL", "Сформирована квитанция: " + pdoc.filename,pdoc.Id);
        }

        public override string setXMessageId(string messageId)
        {
            // An exchange id stored in the headers takes precedence, so messages in an existing
            // chain keep it. Otherwise the base id is used.
            string idGUID = document.getHeader("идентификаторДокументооборота");
            if (!String.IsNullOrEmpty(idGUID))
                return idGUID;
            return base.setXMessageId(messageId);
        }

        /// <summary>
        /// Serializes the receipt XML in Windows-1251 with a declaration, flushing the writer
        /// before reading the bytes, in the same way as the description.
        /// </summary>
        protected virtual byte[] generateConfirmationContent(byte[] msgDescr)
        {
            XmlDocument xmldoc = generateConfirmationXml(msgDescr);
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            settings.Encoding = System.Text.Encoding.GetEncoding(1251);
            XmlWriter xw = XmlWriter.Create(ms, settings);

            xmldoc.WriteTo(xw);

            xw.Flush();
            return ms.ToArray();
        }

        /// <summary>
        /// Builds the receipt from the letter description: it copies телоПисьма (the letter
        /// signatures) and списокПриложений, then sets the receipt time and the letter identifier.
        /// Precondition: the description contains телоPisьма, списокПриложений and
        /// идентификаторПисьма.
        /// </summary>
        protected virtual XmlDocument generateConfirmationXml(byte[] msgDescr)
        {
            XmlDocument msgDoc = new XmlDocument();
            msgDoc.Load(new MemoryStream(msgDescr));

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(@"<подтверждениеПолучения>
	                <датаВремяПолучения></датаВремяПолучения>
	                <идентификаторПисьма></идентификаторПисьма>
                </подтверждениеПолучения>");

            xmldoc.DocumentElement.AppendChild(xmldoc.ImportNode(msgDoc.SelectSingleNode("/описаниеПисьма/телоПисьма"), true));
            XmlNode attListNode = msgDoc.SelectSingleNode("/описаниеПисьма/списокПриложений");

            XmlNode attListInConf = xmldoc.ImportNode(attListNode, true);
            RennefenLogger.info("Количество приложений в исходном письме: " + attListInConf.ChildNodes.Count);
            xmldoc.DocumentElement.AppendChild(attListInConf);
            // The receipt count is logged only when the input XML has a
            // /подтверждениеПолучения/списокПриложений node.
            XmlNode attListConf = msgDoc.SelectSingleNode("/подтверждениеПолучения/списокПриложений");
            if (attListConf != null && attListConf.ChildNodes != null)
                RennefenLogger.info("Количество приложений в квитанции: " + attListConf.ChildNodes.Count);

            xmldoc.SelectSingleNode("/подтверждениеПолучения/датаВремяПолучения").InnerText = string.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now);
            xmldoc.SelectSingleNode("/подтверждениеПолучения/идентификаторПисьма").InnerText = msgDoc.SelectSingleNode("/описаниеПисьма/идентификаторПисьма").InnerText;

            return xmldoc;
        }

        /// <summary>
        /// флаги: организация с лицензией?
        /// </summary>
        protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc)
        {
            // The required bit depends on the sender type. For example, a sender of type УДЦ gives
            // 16 | 2048 = 2064, and any other type gives 8 | 2048 = 2056. The check passes if the
            // document's flags share at least one of these bits.
            int orgLicenseSignFlag =
                document.sender.type == "УДЦ" ? 16 : 8;

            int signFlagsToCheck = orgLicenseSignFlag | 2048;

            if ((uniDoc.SignRightFlags & signFlagsToCheck) == 0)
                throw new Exception("Полномочий ЭП (флаги " + uniDoc.SignRightFlags + ") под документом " + uniDoc.DocFileName + " GUID=" + uniDoc.DocGUID + " недостаточно!");
        }
    }
}
