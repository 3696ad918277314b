/*
 * Builds the outgoing transport container for a reconciliation exchange document and names its
 * attachment. The plugin fills the header from the sender, the recipient and fixed exchange codes.
 * It then adds a main document and one entry per needed attachment, each compressed and then
 * encrypted for the recipient certificates. Two static code tables are filled lazily by
 * getIncomingDocCode, which init calls, so init must run before prepareMainDocument looks up
 * docTypeCodes.
 */
using System;
using System.Collections.Generic;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using MelveLin.util;
using MelveLin.engine;
using System.Security.Cryptography.X509Certificates;
using Courier.NET;
using System.Windows.Forms;
using System.Threading;
using MelveLin.GUI;
using System.Diagnostics;
using CourierPluginSverka.util;

namespace CourierPluginSverka.plugins.exchange {
    public class SverkaExchangeDocPlugin : MelveLin.network.GenericExchangeDocPlugin
    {

        /// <summary>
        /// Main document type name and its codes for the exchange and transaction; they go into the
        /// container header and into generateAttachmentName, where they give the suffix _51_01_01.
        /// </summary>
        protected string mainDocType = "приглашение";
        protected string mainDocTypeCode = "01";
        protected string mainDocContentType = "xml";
        protected string exchangeType = "СверкаСКонтрагентом";
        protected string exchangeTypeCode = "51";
        protected string transactionType = "ПриглашениеИС";
        protected string transactionTypeCode = "01";

        /// <summary>
        /// Shared by all instances and filled once, on the first call to getIncomingDocCode; until
        /// then both are null.
        /// </summary>
        public static Dictionary<string, string> docTypeCodes;
        public static Dictionary<string, string> incomingDoctypes;

        protected override void init() {
            base.init();
            this.docType = "Сверка";
            getIncomingDocCode(null);
        }

        /// <summary>
        /// Fills the tables if needed, then maps a key to a display name: null gives "", a known
        /// key such as "04_06" gives "Отказ", and an unknown key such as "99_99" comes back
        /// unchanged.
        /// </summary>
        public static string getIncomingDocCode(string codes534) {
            if (docTypeCodes == null) { 
                docTypeCodes = new Dictionary<string, string>();
                docTypeCodes["приглашение"] = "01";
                docTypeCodes["описание"] = "02";
                docTypeCodes["приложение"] = "03";
                docTypeCodes["подтверждениеДатыОтправки"] = "04";
                docTypeCodes["уведомлениеОСогласии"] = "05";
                docTypeCodes["уведомлениеОбОтказе"] = "06";
                docTypeCodes["извещениеОПолучении"] = "07";
                docTypeCodes["результатСверки"] = "08";
                docTypeCodes["выписка"] = "09"; 

                incomingDoctypes = new Dictionary<string, string>();
                incomingDoctypes["01_01"] = "Приглашение";
                incomingDoctypes["02_04"] = "ПДО";                
                incomingDoctypes["03_07"] = "Извещение";                
                incomingDoctypes["04_05"] = "Согласие";                
                incomingDoctypes["04_06"] = "Отказ";                
                incomingDoctypes["05_09"] = "Выписка";                
                incomingDoctypes["06_08"] = "Результат";
            }
            // A null argument only triggers the table setup, which is how init uses it.
            if (codes534 == null) return "";
            else
                if (incomingDoctypes.ContainsKey(codes534)) return incomingDoctypes[codes534];
                else return codes534;
        }

        public override UniFormatContainer prepareContainer(X509Certificate2Collection rcptCerts) {
            // Precondition: the local organization must have a subject identifier, otherwise
            // nothing is built and the exception reaches the caller.
            if (string.IsNullOrEmpty(engine.LocalOrganization.subjectIdentifier)) {
                throw new Exception("У этой организации не заполнен Идентификатор Субъекта.\r\n" +
                                        "Вы не сможете корректно производить документооборот, пока не заполните его (если Вы не знаете свой Идентификатор Субъекта, узнайте его в Центре поддержки клиентов).");
            }
            try { 
                UniFormatAbonent sender = new UniFormatAbonent() {
                    subjectIdentifier = document.getSender().subjectIdentifier,
                    subjectType = "абонент"
                };
                // The recipient is identified by its code, while the sender uses its subject
                // identifier.
                UniFormatAbonent recepient = new UniFormatAbonent() {
                    subjectIdentifier = document.getRecipient().code,
                    subjectType = "абонент"
                };
                // Static property, so the product name and version are set for every container,
                // not only this one.
                UniFormatContainer.ProgramVersionLocal = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
                string exchangeId = document.GUID;
                if (document.relatedOriginalDocId != document.Id) {
                    CourierDocument origDoc = AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", document.relatedOriginalDocId);
                    exchangeId = document.GUID;
                }
                SverkaUniContainer uniContainer = new SverkaUniContainer() {
                    ExchangeId = exchangeId, // для последующих версий стандарта
                    FileName = document.filename,
                    TransactionType = this.transactionType,
                    TransactionTypeCode = this.transactionTypeCode,
                    ExchangeType = this.exchangeType,
                    ExchangeTypeCode = this.exchangeTypeCode,
                    Sender = sender,
                    Recipient = recepient
                };
                // The main document is added before the attachments, so it is the first document
                // in the container.
                uniContainer.addDocument(prepareMainDocument(rcptCerts));
                foreach(UniFormDocument doc in prepareAttachments(rcptCerts)) uniContainer.addDocument(doc);
                return uniContainer;
            } catch (Exception ex) {
                RennefenLogger.error("Ошибка при формировании транспортного контейнера " + document.filename, ex);
                throw;
            }
        }

        protected virtual UniFormDocument prepareMainDocument(X509Certificate2Collection rcptCerts) {
            UniFormDocument mainDoc = new UniFormDocument();
            // The stored name is a fresh dashless GUID plus ".bin"; the real file name travels
            // separately because UseOriginalFileName is set.
            string fileName = TextUtils.getGUIDNoDashes();
            mainDoc.DocFileName = fileName + ".bin";
            mainDoc.UseOriginalFileName = true;
            mainDoc.OriginalDocFileName = this.document.filename;
            mainDoc.DocContent = this.document.getFile();
            mainDoc.DocType = mainDocType;
            // Throws KeyNotFoundException if mainDocType has no entry, and NullReferenceException
            // if the table was never filled.
            mainDoc.DocTypeCode = docTypeCodes[mainDoc.DocType];
            mainDoc.DocContentType = this.mainDocContentType;
            // The file name fallback only applies when mainDocContentType is empty; the base value
            // is "xml", so here it is never empty.
            if (String.IsNullOrEmpty(mainDoc.DocContentType)) mainDoc.setDocContentTypeByFilename(this.document.filename); 
            mainDoc.DocGUID = document.GUID;
            // Only signatures without an attachment id belong to the main document; attachment
            // signatures are handled in prepareAttachments.
            foreach (CourierSignature sig in document.getSignatures(false, false)) {
                if (!sig.AttId.HasValue) mainDoc.appendSignature(sig.File, "УчастникСверки");
            }
            // Compression comes before encryption, so the encrypted payload is the compressed
            // content.
            mainDoc.compress();
            mainDoc.encrypt(rcptCerts);
            return mainDoc;
        }

        protected virtual List<UniFormDocument> prepareAttachments(X509Certificate2Collection rcptCerts) {
            List<UniFormDocument> attachments = new List<UniFormDocument>();
            foreach (CourierAttachment att in document.getAttachments()) {
                if (!isAttachmentNeeded(att)) continue;
                UniFormDocument attachmentDoc = new UniFormDocument();
                attachmentDoc.UseOriginalFileName = true;
                attachmentDoc.OriginalDocFileName = att.FileName;
                attachmentDoc.DocGUID = att.GUID;
                attachmentDoc.DocType = att.attDocType;
                attachmentDoc.setDocContentTypeByFilename(att.FileName);
                try {
                    // An attachment type missing from the table leaves DocTypeCode unset instead
                    // of failing the whole container.
                    attachmentDoc.DocTypeCode = docTypeCodes[att.attDocType];
                } catch (Exception) { }
                attachmentDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";

                // The limit comes from the Debug/StreamMemoryLimit setting and defaults to 64 *
                // 1048576 = 67,108,864 bytes. A 10 MB file is loaded and compressed in memory,
                // while a 100 MB file is compressed from a stream.
                bool attSmall = att.Size <= engine.getIntSetting("Debug", "StreamMemoryLimit", 64 * 1048576);
                if (attSmall) {
                    attachmentDoc.DocContent = att.getFile();
                    attachmentDoc.compress();
                } else {
                    GenericArmGUI.showProgressForm("Сжатие вложения " + att.FileName, -1);
                    // The stream is disposed before the progress form is hidden.
                    using (Stream attStream = att.getFileStream()) {
                        attachmentDoc.compressFromStream(attStream, att.FileName, att.Size);
                    }
                    GenericArmGUI.hideProgressForm();
                }
                if (attSmall) {
                    GenericArmGUI.showProgressForm("Шифрование вложения " + att.FileName, -1);
                    Exception encryptError = null;
                    // An encryption error is caught on the worker thread and stored, then rethrown
                    // on the calling thread once the wait loop ends.
                    Thread t = new Thread(delegate (object p) { try { attachmentDoc.encrypt(rcptCerts); } catch (Exception encEx) { encryptError = encEx; } });
                    t.Start();
                    // Encryption of small attachments runs on a worker thread. This loop pumps
                    // window messages every 200 ms until the document reports Crypted or the worker
                    // thread ends, so the progress form stays responsive during the wait.
                    while (!attachmentDoc.Crypted && t.IsAlive) { Application.DoEvents(); Thread.Sleep(200); }
                    GenericArmGUI.hideProgressForm();
                    if (encryptError != null) throw encryptError;
                } else {
                    // Large attachments are encrypted on the calling thread, with no progress
                    // form.
                    attachmentDoc.encrypt(rcptCerts);
                }
                attachments.Add(attachmentDoc);
                // Only signatures whose AttId matches this attachment are appended; this runs
                // after encryption and after the document is added to the list.
                foreach (CourierSignature sig in att.getSignatures()) { 
                    if (sig.AttId == att.Id) attachmentDoc.appendSignature(sig.File, "УчастникСверки");
                }
            }
            return attachments;
        }

        /// <summary>
        /// Hook for subclasses to drop attachments; the base version keeps every one.
        /// </summary>
        protected virtual bool isAttachmentNeeded(CourierAttachment attachment) {
            return true;
        }

        protected virtual string getMainDocType() {
            return this.mainDocType;
        }

        /// <summary>
        /// The sender and recipient come from doc, but the GUID comes from this plugin's own
        /// document. Example: SVERKA_&lt;sender&gt;_&lt;recipient&gt;_&lt;GUID&gt;_51_01_01.zip.
        /// </summary>
        public override string generateAttachmentName(CourierDocument doc) {
            CourierAbonent sender = doc.getSender();
            CourierAbonent recepient = doc.getRecipient();
            return "SVERKA_" + getAbonentIdentifier(sender) + "_" + getAbonentIdentifier(recepient) + "_" + document.GUID + "_" + exchangeTypeCode + "_" + transactionTypeCode + "_" + mainDocTypeCode + ".zip";
        }

        /// <summary>
        /// Both sides of the attachment name use subjectIdentifier, unlike the container recipient,
        /// which uses the code.
        /// </summary>
        protected string getAbonentIdentifier(CourierAbonent abn) {
            return abn.subjectIdentifier;
        }
    }
}
