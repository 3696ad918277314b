/*
 * Handles the ФСС exchange in both directions. When sending, it encrypts the document's first
 * signature file to the first recipient certificate and stores the result next to the document.
 * When receiving, it opens the PKCS#7 envelope with the user's own certificates, checks the inner
 * signature against certificates the sender has registered, and records the signature in the
 * database. It then unpacks a zip payload into attachments, marks the receipt as processed and
 * marks the original outgoing document as accepted. Both paths work on the shared document and
 * engine fields from the base plugin.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using MelveLin.mns;
using MelveLin.GUI;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.GUI.BigForms;
using System.Windows.Forms;
using Courier.NET.Utils;
using System.Security.Cryptography.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
    public class ExchangeFSSDocPlugin : DefaultExchangeDocPlugin
    {
        override protected void init()
        {
            docType = "ФСС";
        }

        protected override bool isCertSuitableForCrypting(CourierCert cert)
        {
            // Only certificates with bit 0 set in SignRights are used for encryption.
            return ((cert.SignRights & 1) != 0);
        }

        public override bool prepareToSend(X509Certificate2Collection rcptCerts)
        {
            // Only the first recipient certificate and the first signature file are used.
            if (rcptCerts.Count == 0) throw new Exception("Не найдено ни одного действующего сертификата шифрования для получателя!");

            ICourierFilestore fstore = (CourierEngine.Instance.getFileStore());
            // Only one recipient certificate is used, so a collection of several certificates
            // still yields a single encrypted container.
            byte[] xcontent = FSSUtils.encrypt(document.getSignatures(false,false)[0].File, rcptCerts[0]);
            // The stored name keeps the document's base name and swaps the extension. For example,
            // "report.xml" becomes "report" plus whatever FSSDocPlugin.getFileContainerExt returns
            // for this document.
            fstore.writeFile(document.Id, Path.GetFileNameWithoutExtension(document.filename) + 
                FSSDocPlugin.getFileContainerExt(document), xcontent);
            // The history entry lists only the certificate actually used, not every candidate
            // passed in.
            X509Certificate2Collection sentCerts = new X509Certificate2Collection() { rcptCerts[0] };
            addCryptOperationToHistory(sentCerts, "Документ подготовлен к отправке", "Сертификат получателя");
            return true;
        }

        /// <summary>
        /// Returns true when the receipt is fully processed. Any exception in the outer try,
        /// including one rethrown when the user rejects a failed signature, records its message in
        /// errorMsgForIncoming, sets PROCESSING_ERROR and returns false.
        /// </summary>
        override public bool processIncoming(byte[] content)
        {
            try
            {
                RennefenLogger.info("Обработка протокола СФР " + document.filename);
                List<CourierCert> certs = engine.LocalOrganization.getMyCertificatesForSigning(1, false);
                // Falls back to encryption certificates when no signing certificates with flag 1
                // exist.
                if (certs.Count == 0) certs = engine.LocalOrganization.getMyCertificatesForCrypting();

                X509Certificate2Collection certificates = new X509Certificate2Collection();
                // The whole loop sits inside one try. The first certificate that fails to load
                // from the CurrentUser My store therefore ends collection, and only the
                // certificates added before it are kept.
                try
                {
                    foreach (CourierCert cert in certs)
                        certificates.Add(CryptUtils.getCertFromStore(cert.Thumbprint,
                                StoreName.My,
                                StoreLocation.CurrentUser));
                }
                catch
                { }

                // Any load failures above are silent, so this check is what stops processing when
                // no certificate at all could be loaded.
                if (certificates.Count == 0) throw new Exception("Не найдено ни одного личного сертификата для дешифрования ответа!");
                byte[] cbuf = null;
                // Only a case-insensitive "true" turns test mode on. Any other value, such as
                // "false", means normal decryption.
                bool testMode = (engine.getSetting("FSS", "TestMode").Equals("true", StringComparison.OrdinalIgnoreCase));
                // cryptMethod is fixed at true, so the PKCS#7 branch always runs and sets cbuf
                // before the archive check below reads it.
                bool cryptMethod = true; //true - PKCS7
                if (cryptMethod)
                {
                    EnvelopedCms envelop = new EnvelopedCms();
                    envelop.Decode(content);
                    // In test mode the envelope is not decrypted, so its content is taken as it
                    // stands.
                    if (!testMode) envelop.Decrypt(certificates);
                    // These bytes are expected to be an encoded SignedCms. If they are not, Decode
                    // throws and the outer catch marks the document as a processing error.
                    byte[] envdata = envelop.ContentInfo.Content;
                    //теперь надо сделать только проверку подписи 
                    SignedCms sg = new SignedCms();
                    sg.Decode(envdata);
                    // запишем подписанное содержимое
                    engine.Filestore.writeFile(document.Id, document.filename, sg.ContentInfo.Content);
                    cbuf = sg.ContentInfo.Content;
                    CourierCert cert = null;
                    try
                    {
                        cert = document.sender.getCertificatesForCrypting()[0];
                    }
                    catch
                    {
                    }

                    // When the receipt carries no signer certificates, the sender's registered
                    // encryption certificates are added so the signature check has something to
                    // verify against.
                    X509Certificate2Collection signCerts = sg.Certificates;
                    if (signCerts == null || signCerts.Count == 0)
                    {
                        RennefenLogger.warn("Отсутствуют сертификаты подписи - пытаемся добавить искусственно...");
                        if (signCerts == null) signCerts = new X509Certificate2Collection();
                        try
                        {
                            // If fetching the sender's certificates fails, the error is only
                            // logged. The signature check then runs with an empty collection and
                            // will normally fail into the warning dialog.
                            var feds = document.sender.getX509CertificatesForCrypting();
                            foreach (X509Certificate2 certff in feds)
                            {
                                RennefenLogger.info("Добавляем " + certff.Subject);
                                signCerts.Add(certff);
                            }
                        }
                        catch (Exception exsfr)
                        {
                            RennefenLogger.error("Ошибка добавления сертификатов подписантов", exsfr);
                        }
                    }

                    try
                    {
                        // The signer loop below only writes to the log. A failure in it is logged
                        // and does not stop processing.
                        RennefenLogger.info("Извлекаем информацию о подписантах (подписантов - "+sg.SignerInfos.Count.ToString()+")");
                        SignerInfoEnumerator sie = sg.SignerInfos.GetEnumerator();
                        while (sie.MoveNext())
                        {
                            SignerInfo si = sie.Current;
                            string sival = si.SignerIdentifier.Value.ToString();
                            if (si.SignerIdentifier.Value is X509IssuerSerial)
                            {
                                X509IssuerSerial sigVal = (X509IssuerSerial) si.SignerIdentifier.Value;
                                // Issuer-and-serial identifiers are rewritten into readable text,
                                // for example "CN=Example CA S/N:01". Other identifier types keep
                                // their default ToString text.
                                sival = sigVal.IssuerName + " S/N:" + sigVal.SerialNumber;
                            }
                            RennefenLogger.info("==="+si.SignerIdentifier.Type.ToString() + " " + sival);
                            if (si.Certificate != null) RennefenLogger.info("Сертификат: " + si.Certificate.SubjectName.Name);
                        }
                    }
                    catch(Exception exu)
                    {
                        RennefenLogger.error("Ошибка извлечения информации о подписантах", exu);
                    }

                    try
                    {
                        // Passing true checks only the signature, not the certificate chain; the
                        // signer is then matched to a certificate registered for the sender by
                        // thumbprint.
                        sg.CheckSignature(signCerts, true);
                        RennefenLogger.info("Количество подписантов: " + sg.SignerInfos.Count.ToString());
                        if (sg.SignerInfos.Count > 0)
                        {
                            // The certificate embedded in the first SignerInfo is preferred.
                            // Failing that, findSigner tries the pool. If both give null, the next
                            // line throws, and the catch treats that as a failed signature check.
                            X509Certificate cfed = sg.SignerInfos[0].Certificate ?? findSigner(sg.SignerInfos[0], signCerts);
                            RennefenLogger.info("Протокол подписан: " + cfed.Subject + " " + cfed.GetCertHashString());
                            // GetCertHashString gives the SHA-1 hash as hex, which is compared
                            // with the thumbprints the sender has registered.
                            cert = document.sender.getCertificateByThumbprint(cfed.GetCertHashString());
                            if (cert == null) throw new Exception("За абонентом СФР (ранее ФСС) не зарегистрирован сертификат " + cfed.Subject + " " + cfed.GetCertHashString());
                            // The signer certificate must have bit 0 in SignRights.
                            if ((cert.SignRights & 1) == 0)
                                throw new Exception("Сертификат ["+cert.OwnerFIO+"] отпечаток ["+cert.Thumbprint+"] не имеет необходимых полномочий!");
                        }
                        else { cert = null; RennefenLogger.warn("Под документом отсутствуют ЭП (документ юридически ничтожен)"); }
                    }
                    catch (Exception exc)
                    {
                        // Clearing cert ensures that no signature row is written for a document
                        // the user accepts despite the failed check.
                        cert = null;
                        // The user may accept a document whose signature failed; declining
                        // rethrows and marks the document as a processing error.
                        if (
                            !GenericArmGUI.getInstance().showWarningDlg(
                                "При проверке подписи под входящим документом обнаружена следующая проблема:\r\n" +
                                exc.Message +
                                "\r\nИгнорировать (входящий документ будет принят как не имеющий юридической значимости)?"))
                        {
                            throw exc;
                        }
                    }
                    //если подпись в норме, то надо записать ее в БД
                    //надо не забыть, что запись в БД может отсутствовать в случае ошибочности проверки
                    if (cert != null)
                    {
                        engine.checkCertificate(cert, true);
                        // The signature row stores the whole decrypted SignedCms bytes, not just
                        // the payload, and its flags come from the certificate's SignRights.
                        CourierSignature sign = new CourierSignature(engine.getDBConnection());
                        sign.Flags = cert.SignRights;
                        sign.File = envdata;
                        sign.CertThumbprint = cert.Thumbprint;
                        sign.DocId = document.Id;
                        sign.FIO = cert.OwnerFIO;
                        sign.insert();
                    }
                }

                //проверить, не является ли контент zip-файлом. Если да - разархивировать
                if (cbuf.Length >= 2 && cbuf[0] == 'P' && cbuf[1] == 'K')
                {
                    //надо разархивировать и записать файлы в базу
                    List<MemoryFile> arfiles = ZipUtils.unzipToMemory(new MemoryStream(cbuf));
                    // Each archive entry is attached under its own name with the type "Вложение".
                    // Content that does not start with the zip "PK" signature is left as the
                    // single written file.
                    foreach (MemoryFile f in arfiles)
                    {
                        document.attachFile(f.FileName, f.Content, "Вложение", true);
                    }
                }
                // The attachments flag is set whether or not the content was an archive.
                document.hasAttachments = true;
                document.transferDate = DateTime.Now;
                // The receipt becomes PROCESSED with sub-state UNREAD, and the GUI then switches
                // to the unread folder so the user sees it.
                document.updateDocState("PROCESSED", "UNREAD");
                engine.getGUI().selectGUIFolder("UNREAD_MESSAGES");
                // The original outgoing document is looked up through relatedOriginalDocId. It can
                // be null when no related record exists.
                originalDocument = AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1", document.relatedOriginalDocId);
                // The original is marked ACCEPTED only when it exists and is a different record
                // from this receipt.
                if (originalDocument != null && originalDocument != document)
                {
                    RennefenLogger.info("Получили квитанцию на файл " + originalDocument.filename);
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Получили квитанцию на файл", document.Id);
                    originalDocument.updateDocExtState("ACCEPTED");
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMsgForIncoming = ex.Message;
                RennefenLogger.error("Ошибка обработки", ex);
                document.updateDocState("PROCESSING_ERROR");

                return false;
            }
        }

        /// <summary>
        /// Tries each pool certificate on its own against this single SignerInfo, checking the
        /// signature only, and returns the first one that verifies. It returns null when the pool
        /// is null or no certificate matches.
        /// </summary>
        private static X509Certificate2 findSigner(SignerInfo si, X509Certificate2Collection pool)
        {
            if (pool == null) return null;
            foreach (X509Certificate2 c in pool)
            {
                try
                {
                    si.CheckSignature(new X509Certificate2Collection(c), true);
                    return c;
                }
                catch
                { }
            }
            return null;
        }
    }
}
