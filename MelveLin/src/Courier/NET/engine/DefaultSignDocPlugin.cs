/*
 * Signs a document's files with a user's certificate and stores one CourierSignature row per
 * signed file. Once the signers' rights cover the required ones, the document moves to SIGNED.
 * sign checks the certificate's rights, asks for confirmation on DRAFT documents, lets the
 * exchange plugin prepare, then signs the main file and any files chosen by signAdditionalFiles.
 * Rights are bit flags: getSignatureFlags ORs the Flags of every stored signature, and
 * checkSignaturesSet needs every bit of getRequiredSignRights. checkAndShowDocSignatures verifies
 * each stored signature as a detached signature over the main file and reports all results in one
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин подписи: отсоединенная подпись файла документа (и вложений) сертификатом пользователя,
    /// запись подписи в БД, переход документа в состояние SIGNED, когда набор подписей полон.
    /// </summary>
    public class DefaultSignDocPlugin : CourierDocPlugin, ISignDocPlugin
    {
        /// <summary>
        /// Флаги полномочий подписей документа, сделанных до текущей подписи (0 - подписей нет)
        /// </summary>
        protected int docSignFlags;
        /// <summary>
        /// When set, this file is signed instead of document.filename; null or empty means the
        /// document's own file.
        /// </summary>
        protected string mainFileName;

        public void setMainFileName(string fname)
        {
            mainFileName = fname;
        }

        /// <summary>
        /// Объединенные флаги полномочий всех подписей документа
        /// </summary>
        public int getSignatureFlags()
        {
            int flags = 0;
            // Bitwise OR over all signatures; for example, flags 1 and 2 give 3.
            foreach (CourierSignature s in document.getSignatures(false, false))
                flags |= s.Flags;
            return flags;
        }

        /// <summary>
        /// Требуемые флаги полномочий для полного набора подписей
        /// </summary>
        protected virtual int getRequiredSignRights()
        {
            // With no permitted flags configured, bit 1 alone completes the set.
            return permittedSignFlags == 0 ? 1 : permittedSignFlags;
        }

        protected virtual bool isCertSuitable(CourierCert courierCert)
        {
            // Passes when no flags are configured or when at least one bit is shared. For example,
            // rights 2 against permitted 3 pass, and rights 4 against 3 fail.
            return courierCert != null && (permittedSignFlags == 0 || (courierCert.SignRights & permittedSignFlags) != 0);
        }

        protected virtual void beforeDocSigning()
        {
        }

        protected virtual string getNoFLKWarningMsg()
        {
            return "Документ не прошел проверку. Подписать его?";
        }

        /// <summary>
        /// Подпись документа
        /// </summary>
        public virtual bool sign(CourierCert courierCert)
        {
            // Read before the new signature is inserted, so docSignFlags holds only the earlier
            // signers' rights.
            docSignFlags = getSignatureFlags();
            if (!isCertSuitable(courierCert))
            {
                engine.getGUI().showErrorMessage("Сертификат не имеет полномочий для подписи документов этого типа");
                return false;
            }
            // DRAFT means format control did not pass, so the user must confirm first.
            if (document.state == "DRAFT" && !engine.getGUI().showWarningDlg(getNoFLKWarningMsg()))
                return false;
            // Runs before any signature row is written.
            engine.checkCertificate(courierCert, false);
            X509Certificate2 cert = courierCert.getX509Certificate();
            beforeDocSigning();
            // плагин обмена готовит подписываемое вместе с документом (например, описание пакета)
            DefaultExchangeDocPlugin exchange = engine.PluginsManager.getExchangeDocPlugin(document) as DefaultExchangeDocPlugin;
            // A refusal by the exchange plugin stops signing with nothing written; a plugin of
            // another type is skipped.
            if (exchange != null && !exchange.prepareToSign())
                return false;
            string fname = String.IsNullOrEmpty(mainFileName) ? document.filename : mainFileName;
            byte[] content = engine.getFileStore().readFile(document.Id, fname);
            // Main file signature: its AttId is null.
            signFile(courierCert, cert, content, null);
            signAdditionalFiles(courierCert, cert);
            document.addDocHistoryItem("INFO", "SIGN", "Документ подписан: " + courierCert.OwnerFIO);
            // Evaluated after the new signatures are stored, so the current signer's rights count.
            if (checkSignaturesSet())
                document.updateDocState("SIGNED");
            return true;
        }

        /// <summary>
        /// Подписывает содержимое документа (attId == null) или вложения и записывает подпись в БД
        /// </summary>
        protected virtual void signFile(CourierCert courierCert, X509Certificate2 cert, byte[] docContent, int? attId)
        {
            // Each call inserts a new row, so signing the same file twice stores two signatures.
            CourierSignature sign = new CourierSignature(engine.getDBConnection());
            sign.DocId = document.Id;
            sign.AttId = attId;
            sign.File = signFile(docContent, cert);
            sign.CertThumbprint = courierCert.Thumbprint;
            sign.FIO = courierCert.OwnerFIO;
            // The certificate's rights are stored so that getSignatureFlags can combine them
            // later.
            sign.Flags = courierCert.SignRights;
            sign.insert();
        }

        protected virtual byte[] signFile(byte[] docContent, X509Certificate2 cert)
        {
            SignedCms cms;
            return CryptUtils.sign(docContent, cert, out cms, true);
        }

        protected virtual byte[] signFile(string filename, X509Certificate2 cert)
        {
            return signFile(File.ReadAllBytes(filename), cert);
        }

        protected virtual byte[] signFile(Stream stream, X509Certificate2 cert)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end; the stream is not closed
                // here.
                stream.CopyTo(ms);
                return signFile(ms.ToArray(), cert);
            }
        }

        /// <summary>
        /// Подпись вложений (по умолчанию - нет)
        /// </summary>
        protected virtual void signAdditionalFiles(CourierCert courierCert, X509Certificate2 cert)
        {
        }

        /// <summary>
        /// Подпись вложений указанного типа
        /// </summary>
        protected void signAttachments(CourierCert courierCert, X509Certificate2 cert, string attDocType)
        {
            foreach (CourierAttachment att in document.getAttachments())
            {
                // A null or empty attDocType signs every attachment.
                if (!String.IsNullOrEmpty(attDocType) && att.attDocType != attDocType)
                    continue;
                signFile(courierCert, cert, att.getFile(), att.Id);
            }
        }

        /// <summary>
        /// Подпись указанных вложений
        /// </summary>
        protected void signAttachments(CourierCert courierCert, X509Certificate2 cert, List<CourierAttachment> attachments)
        {
            foreach (CourierAttachment att in attachments)
                signFile(courierCert, cert, att.getFile(), att.Id);
        }

        /// <summary>
        /// Полон ли набор подписей (есть все требуемые полномочия)
        /// </summary>
        public virtual bool checkSignaturesSet()
        {
            int required = getRequiredSignRights();
            // All required bits must be present. For example, required 3 with collected 1 is
            // incomplete, and collected 7 is complete.
            return (getSignatureFlags() & required) == required;
        }

        /// <summary>
        /// Проверка подписей документа и вывод результата пользователю
        /// </summary>
        public virtual void checkAndShowDocSignatures()
        {
            StringBuilder sb = new StringBuilder();
            bool ok = true;
            // Each signature is verified against the document's main file read from the store.
            byte[] content = engine.getFileStore().readFile(document.Id, document.filename);
            foreach (CourierSignature s in document.getSignatures(false, false))
            {
                // A failing signature is reported but does not stop the others from being checked.
                try
                {
                    checkSignature(content, s);
                    X509Certificate2 cert = checkSignatureAndVerboseCert(s, true);
                    sb.Append("Подпись верна: ").Append(s.FIO).Append(cert == null ? "" : " (" + cert.Subject + ")").Append("\r\n");
                }
                catch (Exception ex)
                {
                    ok = false;
                    sb.Append("Подпись неверна: ").Append(s.FIO).Append(": ").Append(ex.Message).Append("\r\n");
                }
            }
            // No signatures gives a plain message rather than an error.
            if (sb.Length == 0)
                sb.Append("Документ не подписан");
            // A single invalid signature turns the whole report into an error message.
            if (ok)
                engine.getGUI().showMessage(sb.ToString());
            else
                engine.getGUI().showErrorMessage(sb.ToString());
        }

        /// <summary>
        /// Проверка подписи содержимого; при ошибке - исключение
        /// </summary>
        protected virtual void checkSignature(byte[] docContent, CourierSignature signature)
        {
            SignedCms cms;
            // Throws when the detached signature does not match the content; the CMS object is not
            // used afterwards.
            CryptUtils.checkDetachedSignature(docContent, signature.File, out cms);
        }

        public virtual X509Certificate2 checkSignatureAndVerboseCert(CourierSignature sign, bool checkCertValidity)
        {
            // Base returns no certificate, so the report leaves out the subject.
            return null;
        }

        public virtual Stream getSignedContentStream(CourierSignature sign)
        {
            // New stream over the main file's bytes, owned by the caller.
            return new MemoryStream(engine.getFileStore().readFile(document.Id, document.filename));
        }
    }
}
