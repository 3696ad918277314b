/*
 * Legacy exchange and signing plugins for tax-office documents. OldNalogIncomingExchangePlugin
 * decrypts an incoming container with the user's encryption certificate and unzips it in memory.
 * It stores the main file and its verified signatures, hands other files to overridable hooks and,
 * when needed, builds a signed confirmation and prepares it for sending. The office and text
 * exchange plugins pack the main file, attachments, numbered signatures and an info file into a
 * zip. The sign plugins share OldSignPlugin's legacy signing and differ in the signature right
 * bits they accept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog_old;

namespace Courier.NET.standard_plugins.nalog_old
{
    [CourierDocPlugin()]
    public class OldNalogIncomingExchangePlugin : OldNalogExchangePlugin
    {
        public const string DOCTYPE_NALOG_IN = "NALOG-IN";

        /// <summary>
        /// When true, processIncoming also marks the DOCS row as a service message.
        /// </summary>
        protected bool isServiceMessage = false;

        protected MemoryFile mainFile = null;

        protected List<MemoryFile> files = null;

        /// <summary>
        /// When true, the main file decoded as Windows-1251 is appended to the stored headers as a
        /// Содержимое element.
        /// </summary>
        protected bool addTextContentInXmlContent = true;

        protected string plainTextMsgContent = null;

        /// <summary>
        /// When false, processIncomingZipFile stops at the main file, so files after it in archive
        /// order are never passed to processAttachment.
        /// </summary>
        protected bool isAttachmentAvailable = false;

        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
        }

        /// <summary>
        /// Existing signatures and attachments are deleted first, so the document holds only what
        /// this container brings. Then the container is unpacked and headers are built and stored.
        /// Only after that is a confirmation created, because it copies mainFile, which is set
        /// during unpacking. Any exception sets PROCESSING_ERROR, adds a history item and is
        /// logged; the method returns true either way.
        /// </summary>
        public override bool processIncoming(byte[] content)
        {
            try
            {
                document.deleteAllSignatures();
                document.deleteAllAttachments();
                decryptAndUnzip(content);
                processIncomingZipFile();
                XmlDocument headers = generateXmlHeaders();
                if (addTextContentInXmlContent && plainTextMsgContent != null)
                {
                    XmlNode docNode = document.getDocumentXmlNode(headers);
                    XmlNode textContentNode = headers.CreateElement("Содержимое");
                    textContentNode.InnerText = plainTextMsgContent;
                    docNode.AppendChild(textContentNode);
                }
                document.insertDocContentXML(headers);

                if (isConfirmationNeeded)
                {
                    // создаем квитанцию
                    CourierDocument confirmation = createConfirmation(document);
                    OldNalogNPConfirmExchangePlugin plugin = getConfirmationPlugin(confirmation);
                    plugin.confirmationSubject = confirmation.description;
                    plugin.xTaxType = confirmation.Code;
                    plugin.setMainFileName(document.filename);
                    getConfirmationSignSuffix();
                    plugin.setSignSuffix(signSuffix);
                    plugin.prepareToSend(plugin.calcRecipientCerts(false));
                    confirmation.state = "CRYPTED";
                    confirmation.update();
                }
                updateRelatedDocState();
                if (isServiceMessage)
                    DBHelper.execute("UPDATE DOCS SET DOC_SERVICE_MSG=" + engine.dbAdapter.SQLTRUE + " WHERE DOC_ID=@param1", document.Id);
                document.state = "PROCESSED";
                document.extState = "UNREAD";
                document.updateDocState("PROCESSED", "UNREAD");
                document.addDocHistoryItem("INFO", "PROCESS", "Файл успешно принят");
            }
            catch (Exception ex)
            {
                document.updateDocState("PROCESSING_ERROR");
                document.addDocHistoryItem("ERROR", "PROCESS", "Ошибка обработки: " + ex.Message);
                RennefenLogger.error("Ошибка обработки", ex);
            }
            return true;
        }

        protected virtual void decryptAndUnzip(byte[] content)
        {
            CryptUtilsLegacy crypt = CryptUtilsLegacy.getInstance();
            CourierCert decryptCert = engine.User.getCryptCert();
            if (decryptCert == null)
                throw new Exception("Не указан сертификат шифрования для текущего абонента/пользователя!");
            // The whole container is decrypted with the certificate's thumbprint and then unzipped
            // into memory files. A missing encryption certificate stops processing before
            // decryption.
            byte[] unsignedContent = crypt.decryptFile(content, decryptCert.Thumbprint);
            files = ZipUtils.unzipToMemory(unsignedContent);
        }

        protected virtual void getConfirmationSignSuffix()
        {
            // Sets .nlp.sgn for names that start with NP_NO_ or IV or contain .log; otherwise
            // signSuffix is left unchanged. processIncoming calls this after
            // createConfirmation(CourierDocument) has already set the same value.
            if ((document.filename.StartsWith("NP_NO_") || document.filename.Contains(".log")) ||
                document.filename.StartsWith("IV"))
                signSuffix = ".nlp.sgn";
        }

        protected virtual OldNalogNPConfirmExchangePlugin getConfirmationPlugin(CourierDocument confirmation)
        {
            // The as cast yields null when the exchange plugin found for the confirmation is of
            // another type.
            OldNalogNPConfirmExchangePlugin confirmationPlugin = engine.PluginsManager.getExchangeDocPlugin(confirmation) as OldNalogNPConfirmExchangePlugin;
            return confirmationPlugin;
        }

        protected virtual XmlDocument generateXmlHeaders()
        {
            return document.generateXmlHeaders();
        }

        protected virtual void updateRelatedDocState()
        { 
        }

        protected virtual bool isSignature(string filename)
        {
            // Any name containing .sgn counts, in any letter case, so .sgn1 and .gni.sgn1 files
            // are skipped in the main loop.
            return filename.ToLower().Contains(".sgn");
        }

        protected virtual bool isMainFile(string filename)
        {
            // The main file is the document's file name, or that name plus .rcpt, compared without
            // regard to case.
            return filename.Equals(document.filename, StringComparison.OrdinalIgnoreCase) ||
                filename.Equals(document.filename + ".rcpt", StringComparison.OrdinalIgnoreCase);
        }

        protected virtual List<MemoryFile> getSignatures(string filename, List<MemoryFile> files)
        {
            // Because && binds tighter than ||, a file matches in three cases. The first is name +
            // .sgn1 when that resulting name contains .rcpt., the second is name + .gni.sgn1
            // always, and the third is name + .rcpt.gni.sgn1 only for names starting with np_no_
            // or z. For np_no_a.xml, np_no_a.xml.gni.sgn1 and np_no_a.xml.rcpt.gni.sgn1 match, but
            // np_no_a.xml.sgn1 does not.
            filename = filename.ToLower();
            List<MemoryFile> signatures = new List<MemoryFile>();
            foreach (MemoryFile file in files)
            {
                string lcFilename = file.FileName.ToLower();
                if ((lcFilename.Equals(filename + ".sgn1") && lcFilename.Contains(".rcpt.")) ||
                    lcFilename.Equals(filename + ".gni.sgn1") ||
                    lcFilename.Equals(filename + ".rcpt.gni.sgn1") && (filename.StartsWith("np_no_") || filename.StartsWith("z")))
                {
                    signatures.Add(file);
                }
            }
            return signatures;
        }

        protected virtual bool isInfoFile(string filename)
        {
            string lcFilename = filename.ToLower();
            return lcFilename.EndsWith(".info");
        }

        protected virtual bool isCertificate(string filename)
        {
            string lcFilename = filename.ToLower();
            return lcFilename.EndsWith(".cer") || lcFilename.EndsWith(".cer1");
        }

        protected virtual void findDescriptionFile()
        {
        }

        protected virtual void processIncomingZipFile()
        {
            CryptUtilsLegacy crypt = CryptUtilsLegacy.getInstance();
            bool foundMainFilename = false;
            findDescriptionFile();

            foreach (MemoryFile file in files)
            {
                // Signature, .info and .cer/.cer1 files are never treated as content or
                // attachments.
                if (isSignature(file.FileName) || isInfoFile(file.FileName) ||
                    isCertificate(file.FileName))
                    continue;
                if (!isMainFile(file.FileName))
                {
                    processAttachment(file, getSignatures(file.FileName, files));
                }
                else
                {
                    foundMainFilename = true;
                    mainFile = file;
                    // The main file is written to the store under its archive name before its
                    // signatures are checked.
                    fileStore.writeFile(document.Id, file.FileName, file.Content);
                    processMainFile(file.Content);
                    if (addTextContentInXmlContent)
                    {
                        plainTextMsgContent = Encoding.GetEncoding(1251).GetString(file.Content);
                    }
                    List<MemoryFile> signatures = getSignatures(file.FileName, files);
                    int mergedRights = 0;
                    // For each signature, the signer thumbprint is read from it and must belong to
                    // a certificate registered for the sender. The signature must verify against
                    // the main file, and the certificate is checked before a CourierSignature row
                    // is stored. Rights are ORed, so rights 1 and 2 give 3. A total of zero,
                    // including the case of no signatures, is rejected.
                    foreach (MemoryFile signature in signatures)
                    {
                        string senderCertThumbprint = crypt.getSignerCertBySignFile(signature.Content);
                        CourierCert signingCert = document.getSender().getCertificateByThumbprint(senderCertThumbprint);
                        if (signingCert == null)
                            throw new Exception("Сертификат с отпечатком " + senderCertThumbprint + " не зарегистрирован за отправителем!");
                        crypt.verifySignature(file.Content, signature.Content);
                        engine.checkCertificate(signingCert, false);
                        CourierSignature courierSignature = new CourierSignature(engine.getDBConnection());
                        courierSignature.DocId = document.Id;
                        courierSignature.File = signature.Content;
                        courierSignature.FIO = signingCert.OwnerFIO;
                        courierSignature.Flags = signingCert.SignRights;
                        courierSignature.CertThumbprint = senderCertThumbprint;
                        courierSignature.insert();
                        mergedRights |= signingCert.SignRights;
                    }
                    if (mergedRights == 0)
                        throw new Exception("Полномочий ЭП под входящим документом недостаточно!");


                    if (!isAttachmentAvailable)
                    {
                        break;
                    }
                }
            }

            // Also reached for an empty archive, since no file can set the flag.
            if (!foundMainFilename)
                throw new Exception("Не обнаружен главный файл сообщения!");
        }

        protected virtual void processMainFile(byte[] content)
        {
        }

        protected virtual void processAttachment(MemoryFile file, List<MemoryFile> signatures)
        {
        }

        protected virtual CourierDocument createConfirmation(string subject, string attName, string signSuffix, string xTaxType)
        {
            RennefenLogger.info("Создаем уведомление на " + document.filename + " " + document.docType + " " + document.Code + " " + document.version);
            CourierDocument confirmation = new CourierDocument(engine.getDBConnection(), engine);
            // The confirmation runs in the opposite direction: the incoming receiver becomes its
            // sender and the incoming sender its recipient. It is linked to the incoming document
            // and its original document, and it starts as CHECKED.
            confirmation.init("NALOG-CONFIRMATION", xTaxType, "", attName, subject, document.receiverAbnId, document.senderAbnId, "CHECKED");
            confirmation.relatedDocId = document.Id;
            confirmation.relatedOriginalDocId = document.relatedOriginalDocId;
            confirmation.isServiceMessage = true;
            confirmation.insert();
            XmlDocument headers = confirmation.generateXmlHeaders();
            confirmation.insertDocContentXML(headers);

            // Reads mainFile, so it needs processIncomingZipFile to have found the main file. The
            // copy keeps the incoming file name and is signed with the certificate from
            // engine.User.getCryptCert().
            fileStore.writeFile(confirmation.Id, document.filename, mainFile.Content);
            ISignDocPlugin signPlugin = engine.PluginsManager.getSignDocPlugin(confirmation);
            (signPlugin as OldSignPlugin).setMainFileName(document.filename);

            signPlugin.sign(engine.User.getCryptCert());
            confirmation.signDate = DateTime.Now;
            confirmation.state = "SIGNED";
            return confirmation;
        }

        protected virtual CourierDocument createConfirmation(CourierDocument originalDoc)
        {
            signSuffix = ".nlp.sgn";
            // The upper-cased first letter of the incoming file name selects the subject prefix.
            // T, D and Z use the TD prefix, and anything else uses the general one. The attachment
            // name is always the file name plus .nlp. An empty file name makes the index throw,
            // which processIncoming records as a processing error.
            switch (document.filename.ToUpper()[0])
            {
                case 'T':
                case 'D':
                case 'Z':
                    return createConfirmation(SOED_UVED_SUBJECT_PREFIX_TD + document.filename, document.filename + ".nlp", ".nlp.sgn", SOED_UVED_X_TAX_TYPE);
                default:
                    return createConfirmation(SOED_UVED_SUBJECT_PREFIX + document.filename, document.filename + ".nlp", ".nlp.sgn", SOED_UVED_X_TAX_TYPE);
            }
        }
    }


    [CourierDocPlugin]
    public class OldNalogInfoRequestSignPlugin : OldSignPlugin
    {
        protected override void init()
        {
            docType = "ION-REQUEST";
        }
    }
    
    
    [CourierDocPlugin()]
    public class OldNalogOfficeExchangePlugin : OldNalogExchangePlugin
    {
        public const string NALOG_OFFICE_X_TAX_TYPE = "СООБЩЕНИЕНП";

        public const string NALOG_OFFICE_SUBJECT_PREFIX = "Прочие файлы: ";

        protected override void init()
        {
            docType = "NALOG-OFFICE";
        }

        protected override string getTaxType()
        {
            return NALOG_OFFICE_X_TAX_TYPE;
        }

        public override string generateMsgSubject()
        {
            return NALOG_OFFICE_SUBJECT_PREFIX + document.filename;
        }

        protected virtual void addSignatures(List<MemoryFile> files, List<CourierSignature> signatures, string filename, int? attId)
        {
            // Numbering starts at 1 for each file and counts only signatures whose AttId equals
            // attId, with null meaning the main file. Two main-file signatures on a.xml become
            // a.xml.sgn1 and a.xml.sgn2.
            int i = 1;
            foreach (CourierSignature signature in signatures)
            {
                if (signature.AttId != attId)
                    continue;
                files.Add(new MemoryFile(filename + ".sgn" + i, signature.File));
                i++;
            }
        }

        /// <summary>
        /// The archive order is the main file, then its signatures, then each attachment followed
        /// by its own signatures, then the info file. Everything is compressed at level 9.
        /// </summary>
        protected override byte[] prepareContainer()
        {
            CourierDocument document = (CourierDocument)getDocument();
            List<MemoryFile> files = new List<MemoryFile>();
            byte[] mainContent = fileStore.readFile(document.Id, document.filename, true);
            files.Add(new MemoryFile(document.filename, mainContent));
            List<CourierSignature> signatures = document.getSignatures(false, true);
            addSignatures(files, signatures, document.filename, null);
            List<CourierAttachment> attachments = document.getAttachments();
            foreach (CourierAttachment attachment in attachments)
            {
                files.Add(new MemoryFile(attachment.FileName, attachment.getFile()));
                RennefenLogger.info("Добавлено вложение " + attachment.FileName);
                addSignatures(files, signatures, attachment.FileName, attachment.Id);
            }
            files.Add(generateInfoFile());
            return ZipUtils.zipToMemory(files, 9);
        }
    }

    
    [CourierDocPlugin()]
    public class OldNalogOfficeSignPlugin : OldSignPlugin
    {
        protected override void init()
        {
            docType = "NALOG-OFFICE";
        }

        public override bool checkSignaturesSet()
        {
            int count = getSignatureFlags();
            // Passes when either of the two lowest right bits is set: flags 2 pass, while flags 4
            // alone do not.
            return (count & 3) > 0;
        }

        protected override void signAdditionalFiles(CourierCert courierCert, System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
        {
            // Each attachment is signed separately, and its Id is passed along with its content.
            List<CourierAttachment> attachments = document.getAttachments();
            foreach (CourierAttachment attachment in attachments)
            {
                signFile(courierCert, cert, attachment.getFile(), attachment.Id);
            }
        }
    }
    
    [CourierDocPlugin()]
    public class OldNalogTextExchangePlugin : OldNalogOfficeExchangePlugin
    {
        protected override void init()
        {
            docType = "TEXT";
        }
    }
    
        
    [CourierDocPlugin()]
    public class OldNalogTextSignPlugin : OldNalogOfficeSignPlugin
    {
        protected override void init()
        {
            docType = "TEXT";
        }

        public override bool checkSignaturesSet()
        {
            // Same rule as the office sign plugin: either of the two lowest bits is enough.
            int count = getSignatureFlags();
            return (count & 3) > 0;
        }
    }
    
    public class OldNalogXmlExchangePlugin : OldNalogExchangePlugin
    {
        protected override void init()
        {
            docType = "NALOGXML";
        }
        

        protected override string getTaxType()
        {
            // A non-empty ТипИнфо header overrides NALOG_X_TAX_TYPE, and the chosen value is
            // logged.
            string frontedTaxType = NALOG_X_TAX_TYPE;
            string docFrontedTaxType = document.getHeader("ТипИнфо");
            if (!String.IsNullOrEmpty(docFrontedTaxType))
            {
                frontedTaxType = docFrontedTaxType;
            }
            RennefenLogger.info("ТипИнфо:" + frontedTaxType);

            return frontedTaxType;
        }
    }
    
    [CourierDocPlugin()]
    public class OldNalogXmlSignPlugin : OldSignPlugin
    {
        public const int DEFAULT_NALOG_SIGN_FLAGS = 3;

        protected override int getRequiredSignRights()
        {
            return DEFAULT_NALOG_SIGN_FLAGS;
        }

        public override bool checkSignaturesSet()
        {
            // Codes not starting with 07 need both lowest right bits, so flags 1 fail while 3 or 7
            // pass. Codes starting with 07 fall back to the base rule.
            if (!document.Code.StartsWith("07"))
            {
                int count = getSignatureFlags();
                return (count & DEFAULT_NALOG_SIGN_FLAGS) == DEFAULT_NALOG_SIGN_FLAGS;
            }
            else
            {
                return base.checkSignaturesSet();
            }
        }

        protected override void init()
        {
            docType = "NALOGXML";
        }
    }
    
    [CourierDocPlugin()]
    public class OldSignPlugin : DefaultSignDocPlugin
    {
        protected override byte[] signFile(byte[] docContent, System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
        {
            // Only the certificate's Thumbprint is passed to the legacy crypto utility, which
            // produces the signature bytes.
            CryptUtilsLegacy crypt = CryptUtilsLegacy.getInstance();

            return crypt.signFile(docContent, cert.Thumbprint);
        }
    }
    
}
