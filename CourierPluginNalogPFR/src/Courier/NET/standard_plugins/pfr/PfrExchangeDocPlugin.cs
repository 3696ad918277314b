/*
 * Exchange plugin for PFR-style containers: it packs an outgoing document with its attachments
 * into a PFRUniContainer and unpacks incoming ones. Outgoing, prepareContainer picks a certificate
 * and builds sender and recipient abonents. It then compresses, encrypts and signs the main
 * document and each attachment before adding them. Incoming, processIncoming parses the bytes,
 * records the container and its receipt date, and hands it to the base class. The overrides here
 * rename protocol and receipt documents, check signature rights, rebuild the content XML and name
 * protocol attachments from the protocol's own list. Subclasses must supply getMainDocType, which
 * throws here.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.pfr;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.Utils;

namespace Courier.NET.standard_plugins.pfr
{
    /// <summary>
    /// incomingContainer, protocolXml and receiptDate are shared between processIncoming,
    /// renameMainDoc, updateDocumentXMLContent and deployAttachment, so one instance must handle a
    /// whole incoming container in that order.
    /// </summary>
    public class PfrExchangeDocPlugin : DefaultExchangeDocPlugin
    {
        public const string FILENAME_SEPARATOR = "_";

        /// <summary>
        /// Last container given to processIncoming; deployAttachment reads its протокол document
        /// when protocolXml has not been set.
        /// </summary>
        private UniFormatContainer incomingContainer = null;

        /// <summary>
        /// Content of the last protocol, receipt or error document deployed through renameMainDoc;
        /// deployAttachment reuses it to look up attachment names, and nothing in this class clears
        /// it.
        /// </summary>
        protected XmlDocument protocolXml = null;

        /// <summary>
        /// Settings common to PFR exchange: a signature over the pack description, the default
        /// signer role "руководитель", and handling of unknown certificates (further limited by
        /// handleUnknownCertificate). It also sets the PFRParams settings tag and rights value 8
        /// for automatically added counterpart certificates, the same bit checkSignFlags demands.
        /// </summary>
        protected void initPFRBaseExchangeParams()
        {
            addPackDescSignature = true;
            defaultSignatureRole = "руководитель";

            isHandlingUnknownCertificatesAllowed = true;
            docExchangeExtraSettingsTag = "PFRParams";
            defaultRightsForAutoAddedContragentCert = 8;
        }

        private CourierEngine Engine
        {
            get;
            set;
        }

        protected override void init()
        {
            initPFRBaseExchangeParams();
        }

        /// <summary>
        /// The chosen certificate must also be found by thumbprint as userCryptCert, or the method
        /// throws before anything is packed. The sender is identified by its own code, the
        /// recipient through getSubjectIdentifier and getSubjectType, and the container's exchange
        /// id is the document GUID. Each attachment becomes its own document with the attachment's
        /// GUID and type and a random .bin name, in the same compress-then-encrypt order as the
        /// main document.
        /// </summary>
        public override UniFormatContainer prepareContainer(X509Certificate2Collection rcptCerts)
        {
            addPackDescSignature = true;
            bool isNewCert;
            var cert = this.chooseCertificate("Выберите сертификат для технической подписи (описание контейнера)", null, false, out isNewCert);
            userCryptCert = CryptUtils.findCertByThumb(cert.Thumbprint, false);
            if (userCryptCert == null)
                throw new System.Exception("Не найден сертификат шифрования (для технической подписи) с отпечатком " + cert.Thumbprint + " в хранилище 'Личные'!");

            UniFormatAbonent sender = new UniFormatAbonent(), rcpt = new UniFormatAbonent();
            string code = document.getSender().code;
            sender.subjectIdentifier = code;
            sender.subjectType = "АбонентСЭД";

            rcpt.subjectIdentifier = getSubjectIdentifier(document.getRecipient());
            rcpt.subjectType = getSubjectType(document.getRecipient());

            UniFormatContainer container = new PFRUniContainer(sender, rcpt, "", document.docType, document.Code);
            container.ExchangeId = document.GUID;
            addSenderSystemAndCryptoProviderTag(container);
            UniFormDocument mainDoc = new PFRUniDocument();

            // The main document travels under a random dashless GUID plus .bin rather than its own
            // name; its DocGUID is the document GUID.
            string guid = TextUtils.getGUIDNoDashes();
            mainDoc.DocFileName = guid + ".bin";
            mainDoc.UseOriginalFileName = false;
            mainDoc.DocContent = document.getFile();
            mainDoc.DocType = getMainDocType();
            mainDoc.DocContentType = "xml";
            mainDoc.DocGUID = document.GUID;
            // Only signatures with no AttId belong to the main document; attachment signatures are
            // added in the attachment loop, all with role "руководитель".
            foreach (var culturalMan in document.getSignatures(false, false))
            {
                if (culturalMan.AttId == null)
                    mainDoc.appendSignature(culturalMan.File, "руководитель");
            }

            // Compression must come before encryption for all recipient certificates; the same
            // order is used for attachments below.
            mainDoc.compress();
            mainDoc.encrypt(rcptCerts);

            container.addDocument(mainDoc);

            foreach (CourierAttachment att in document.getAttachments())
            {
                UniFormDocument attDoc = new PFRUniDocument();
                attDoc.UseOriginalFileName = false;
                attDoc.OriginalDocFileName = att.FileName;
                attDoc.DocGUID = att.GUID;
                // обработка формализованных вложений
                attDoc.DocType = att.attDocType;
                attDoc.setDocContentTypeByFilename(att.FileName);
                attDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
                attDoc.DocContent = att.getFile();
                attDoc.compress();
                attDoc.encrypt(rcptCerts);


                container.addDocument(attDoc);

                // Signatures are appended after the document is already added to the container,
                // and only those whose AttId equals this attachment's Id.
                foreach (CourierSignature sig in att.getSignatures())
                    if (sig.AttId == att.Id)
                        attDoc.appendSignature(sig.File, "руководитель");
            }

            return container;
        }

        /// <summary>
        /// Sender code, recipient code and document GUID joined by underscores; codes 123 and 456
        /// give "123_456_&lt;GUID&gt;.zip".
        /// </summary>
        public override string generateAttachmentName(CourierDocument doc)
        {
            return doc.getSender().code + "_" + doc.getRecipient().code + "_" + doc.GUID + ".zip";
        }

        public static string getAbonentIdentifier(CourierAbonent abonent)
        {
            return abonent.code;
        }

        /// <summary>
        /// Sets the sender system to the local organization's mail server, identified by its
        /// subjectIdentifier with type "Провайдер", plus the crypto system name; used by both
        /// prepareContainer and createConfirmationContainer.
        /// </summary>
        public static void addSenderSystemAndCryptoProviderTag(UniFormatContainer container)
        {
            CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization.getMailServer();

            container.SenderSystem = new UniFormatAbonent  // no default values
            {
                subjectIdentifier = localOrg.subjectIdentifier,
                subjectType = "Провайдер"
            };
            container.CryptoSystem = "Крипто-Про";
        }

        /// <summary>
        /// An abonent of type УДЦ (any letter case) is identified by its own subjectIdentifier; any
        /// other by the first 7 characters of its code, so "0870012345" gives "0870012". A shorter
        /// code throws with the abonent name in the message.
        /// </summary>
        public static string getSubjectIdentifier(CourierAbonent abn)
        {
            //для УДЦ получим СВОЙ код УДС
            if (abn.type.Equals("УДЦ", StringComparison.OrdinalIgnoreCase))
                return abn.subjectIdentifier;
            else
            {
                if (abn.code.Length < 7)
                    throw new Exception("Код участка " + abn.Name + " [" + abn.code + "] имеет длину менее 7 символов!");
                return abn.code.Substring(0, 7);
            }

        }

        /// <summary>
        /// Uses the same type test as getSubjectIdentifier, so identifier and type always come from
        /// the same branch.
        /// </summary>
        public static string getSubjectType(CourierAbonent abn)
        {
            if (abn.type.Equals("УДЦ", StringComparison.OrdinalIgnoreCase))
                return "УДЦ";
            else
                return "ОрганПФР";
        }

        /// <summary>
        /// Sender and recipient of the received container are swapped so the confirmation goes back
        /// to its originator, keeping its exchange id and exchange type and using the confirmation
        /// document's code.
        /// </summary>
        public override UniFormatContainer createConfirmationContainer(UniFormatContainer container, CourierDocument confirmation)
        {
            UniFormatContainer confirmContainer =
                new PFRUniContainer(container.Recipient, container.Sender, container.ExchangeId, container.ExchangeType, confirmation.Code);
            addSenderSystemAndCryptoProviderTag(confirmContainer);
            return confirmContainer;
        }

        /// <summary>
        /// Unknown certificates are passed to the base only when the sender's type is exactly "ПФР"
        /// (case-sensitive); for any other sender null is returned.
        /// </summary>
        protected override CourierCert handleUnknownCertificate(X509Certificate2 cert, CourierAbonent sender)
        {
            if (sender.type != "ПФР")
                return null;
            return base.handleUnknownCertificate(cert, sender);
        }

        /// <summary>
        /// This class has no main document type of its own, so prepareContainer throws
        /// NotSupportedException unless a subclass overrides this.
        /// </summary>
        protected virtual string getMainDocType()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The document file name is passed with the bytes to build the container; the container
        /// overload below stores it again along with its receipt date.
        /// </summary>
        public override bool processIncoming(byte[] content)
        {
            PFRUniContainer container = new PFRUniContainer(document.filename, content);
            incomingContainer = container;

            RennefenLogger.info("Парсинг контейнера ПФР...");
            return processIncoming(container);
        }

        /// <summary>
        /// The transaction type is lower-cased, and a container counts as a service message only
        /// when its type mentions neither "протокол" nor "квитанция".
        /// </summary>
        protected override bool isServiceMessage(UniFormatContainer container)
        {
            string type = container.TransactionType.ToLower();

            return !type.Contains("протокол") && !type.Contains("квитанция");
        }

        /// <summary>
        /// Stays null until processIncoming runs; while null, updateDocumentXMLContent adds no
        /// датаВремяПоступления header.
        /// </summary>
        protected DateTime? receiptDate = null;

        /// <summary>
        /// A container of another class is not rejected: after a warning and a stack-trace log its
        /// ROOT_TAG is set to "пакет". A container with no documents throws before any state is
        /// stored.
        /// </summary>
        public override bool processIncoming(UniFormatContainer container)
        {
            if (!(container is PFRUniContainer))
            {
                RennefenLogger.warn("Контейнер не определен как пенсионный! Пытаемся поменять насильно...");
                RennefenLogger.info(Environment.StackTrace);
                container.ROOT_TAG = "пакет";
            }

            if (container.Docs.Count == 0)
                throw new System.Exception("Сообщение не соответствует ожидаемому формату.");
            receiptDate = container.ReceiptDate;
            incomingContainer = container;
            return base.processIncoming(container);
        }

        /// <summary>
        /// Bit 8 must be set in the signature rights, whether the document is the main one or an
        /// attachment. Flags 9 (8+1) or 12 pass, while flags 1 or 4 throw with the file name and
        /// GUID in the message.
        /// </summary>
        protected override void checkSignFlags(UniFormDocument uniDoc, bool isMainDoc)
        {
            int requiredFlags = 8;
            if ((uniDoc.SignRightFlags & requiredFlags) != requiredFlags)
                throw new Exception("Полномочий ЭП (флаги " + uniDoc.SignRightFlags.ToString() + ") под документом " + uniDoc.DocFileName + " GUID=" + uniDoc.DocGUID + " недостаточно!");
        }

        /// <summary>
        /// Protocol, transport receipt (both spellings), receipt confirmation and error description
        /// documents get a fixed file name through renameMainDoc; any other type goes to the base
        /// handling.
        /// </summary>
        protected override void processMainDoc(UniFormDocument uniDoc)
        {
            if (uniDoc.DocType == "протокол")
            {
                renameMainDoc(uniDoc, "протокол.xml");
            }
            else if (uniDoc.DocType == "транспортнаяКвитанция" || uniDoc.DocType == "транспортная квитанция")
            {
                renameMainDoc(uniDoc, "транспортнаяКвитанция.xml");
            }
            else if (uniDoc.DocType == "подтверждениеПолучения")
            {
                renameMainDoc(uniDoc, "подтверждениеПолучения.xml");
            }
            else if (uniDoc.DocType == "описаниеОшибки")            
            {
                renameMainDoc(uniDoc, "описаниеОшибки.xml");
            }
            else
                base.processMainDoc(uniDoc);
        }

        /// <summary>
        /// Stores the content as protocolXml first, for later attachment lookups. The rename is
        /// skipped when the document name already equals name or name + ".zip" ignoring case, or
        /// ends in ".zip.zip". Otherwise the stored container, kept as filename + ".zip", becomes
        /// name + ".zip"; a store failure is only logged, while the document record still takes the
        /// new name. The deployed main document is always named name.
        /// </summary>
        private void renameMainDoc(UniFormDocument uniDoc, string name)
        {
            protocolXml = XmlUtil.loadFromBytes(uniDoc.DocContent);

            if (!document.filename.Equals(name, StringComparison.OrdinalIgnoreCase)
                && !document.filename.Equals(name + ".zip", StringComparison.OrdinalIgnoreCase) && !document.filename.ToLower().EndsWith(".zip.zip"))
            {
                RennefenLogger.info("Пытаемся переименовать исходный контейнер в хранилище с " + document.filename + ".zip в " + name + ".zip");
                try
                {
                    engine.Filestore.updateFileName(document.Id, document.filename + ".zip", name + ".zip");
                }
                catch (Exception)
                {
                    RennefenLogger.warn("Не удалось переименовать - видимо, до этого он уже был переименован. При необходимости, ищите контейнер в хранилище вручную!");
                }
                document.filename = name;
                document.update();
            }
            uniDoc.OriginalDocFileName = name;
            deployMainDocument(uniDoc);
        }


        /// <summary>
        /// Falls back to the file name of the original document with id originalDocId, passed as a
        /// query parameter rather than built into the SQL text.
        /// </summary>
        protected override string findRelatedDocExtra(UniFormDocument uniDoc, int? attId)
        {
            RennefenLogger.info("Не нашли вложение по GUID, считаем основным документом исходного пакета...");
            return DBHelper.executeScalar<string>("SELECT DOC_FILENAME FROM DOCS WHERE DOC_ID=@param1", originalDocId);
        }

        /// <summary>
        /// Builds fresh headers, forces the file name attribute to "protocol.xml" for protocol
        /// documents, and imports the main document's XML into the body when present. The receipt
        /// time is added as датаВремяПоступления in dd.MM.yyyy HH:mm:ss form. Unparseable main
        /// content is logged and skipped, so the document still gets its headers.
        /// </summary>
        protected override void updateDocumentXMLContent(byte[] mainDocContent, Action<XmlNode> extraFunc)
        {
            var xmlDoc = document.generateXmlHeaders();

            if (document.Code == "протокол")
            {
                var hdr = xmlDoc.SelectSingleNode("/Сообщение/Инфо");
                hdr.Attributes["ИмяФайла"].Value = "protocol.xml";
            }

            XmlNode body = document.getDocumentXmlNode(xmlDoc);

            if (mainDocContent != null)
            {
                try
                {
                    XmlDocument mainDocMsg = new XmlDocument();
                    mainDocMsg.Load(new MemoryStream(mainDocContent));
                    body.AppendChild(xmlDoc.ImportNode(mainDocMsg.DocumentElement, true));
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("Ошибка добавления в xml-описание контента исходного документа: " + ex.Message);
                }
            }

            // Any error while adding the receipt time header is swallowed so the content is still
            // saved.
            try
            {
                if (receiptDate != null)
                    document.addXmlDocHeader(body, "датаВремяПоступления",
                        ((DateTime)receiptDate).ToString("dd.MM.yyyy HH:mm:ss"), true);
            }
            catch { }

            // Called unconditionally, so callers must pass a non-null delegate.
            extraFunc(body);

            document.updateDocContentXML(xmlDoc);
        }

        /// <summary>
        /// Only протоколПриложение attachments are handled here; others go to the base. Their name
        /// comes from the protocol's описаниеПриложений entry whose идентификаторДокумента equals
        /// the attachment GUID. When renameMainDoc has not loaded the protocol, it is first
        /// decrypted and, if needed, decompressed from incomingContainer.
        /// </summary>
        protected override int? deployAttachment(UniFormDocument attDoc)
        {
            if (attDoc.DocType == "протоколПриложение")
            {
                string attachmentName = "";

                try
                {
                    if (protocolXml == null)
                    {
                        IUniFormDocument protocol = incomingContainer.getDocByType("протокол");
                        if (protocol == null)
                            throw new Exception("Не обнаружен документ-протокол!");
                        protocol.decrypt(certsToDecrypt);
                        if (protocol.Compressed)
                            protocol.decompress();
                        protocolXml = XmlUtil.loadFromBytes(protocol.DocContent);
                    }

                    XmlNode att = protocolXml.SelectSingleNode
                        ("/протокол/описаниеПриложений/приложение[идентификаторДокумента/text()='" + attDoc.DocGUID + "']/имяФайла");

                    if (att == null)
                        throw new Exception("Не удалось найти описание приложения для документа с идентификатором=" + attDoc.DocGUID);

                    attachmentName = DefaultExchangeDocPlugin.fixLongAttName(att.InnerText);
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("Ошибка извлечения имени вложения из протокола, имя будет сгенерировано: " +
                        ex.Message + "\r\n" + ex.StackTrace);
                }

                // Any failure in the lookup above leaves the name empty, so it becomes GUID, a dot
                // and the content type, for example "<GUID>.pdf".
                if (string.IsNullOrEmpty(attachmentName))
                {
                    attachmentName = attDoc.DocGUID + "." + attDoc.DocContentType;
                        //строим произвольное осмысленное имя
                }

                // Null content returns null and nothing is attached, even when a name was found.
                if (attDoc.DocContent == null)
                    return null;
                else
                {
                    try
                    {
                        return document.attachFile(attachmentName,
                            attDoc.DocContent, attDoc.DocType, attDoc.DocGUID, true);
                    }
                    catch (Exception ex)
                    {
                        // A duplicate-attachment error, recognized only by its message text, is
                        // shown to the user and retried once with four characters of a new GUID
                        // before the extension, e.g. "report.pdf" becomes "report-xxxx.pdf". A
                        // second failure propagates; other errors are rethrown wrapped with the
                        // attachment name.
                        if (ex.Message.Contains("Вы не можете повторно добавить вложение"))
                        {
                            GenericArmGUI.getInstance().showWarningMessage("Произошла ошибка при добавлении вложения из входящего сообщения:\r\n"
                                + ex.Message
                                + "\r\nОбычно такая ошибка связана с дубликатами вложений, что является ошибкой ОТПРАВЛЯЮЩЕЙ СТОРОНЫ (БПИ)."
                                + "\r\nПроблемному документу будет сгенерировано новое уникальное имя."
                                );
                            var filename = System.IO.Path.GetFileNameWithoutExtension(attachmentName) + "-" +
                                           TextUtils.getGUIDNoDashes().Substring(0, 4) +
                                           System.IO.Path.GetExtension(attachmentName);
                            return document.attachFile(filename,
                                attDoc.DocContent, attDoc.DocType, attDoc.DocGUID, true);
                        }
                        else
                            throw new Exception("Ошибка добавления вложения " + attachmentName, ex);
                    }
                }
            }
            else
                return base.deployAttachment(attDoc);
        }

        /// <summary>
        /// Exchange type followed by the transaction type in parentheses.
        /// </summary>
        protected override string generateDescriptionForIncoming(UniFormatContainer container)
        {
            return container.ExchangeType + " (транзакция: " + container.TransactionType + ")";
        }
    }
}
