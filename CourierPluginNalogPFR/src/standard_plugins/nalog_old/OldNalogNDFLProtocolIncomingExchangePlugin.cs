/*
 * Handles an incoming NDFL protocol that carries attachments. Each attachment is stored, and its
 * signatures are checked and recorded; an attachment whose name starts with реестр_ decides
 * whether the submission succeeded. updateRelatedDocState then sets the original document to
 * EOD_OK or EOD_ERROR from that result. isSuccessful starts as true and is changed only by a
 * receipt attachment, so the outcome reflects the receipt only when attachments are processed
 * before the state update.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog_old;
using System.Collections.Generic;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldNalogNDFLProtocolIncomingExchangePlugin : OldNalogIncomingExchangePlugin
    {
        /// <summary>
        /// Outcome shared between processAttachment and updateRelatedDocState. If several реестр_
        /// files arrive, the last one processed decides it.
        /// </summary>
        protected bool isSuccessful = true;

        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_PROTOCOLNDFL_X_TAX_TYPE;
            isServiceMessage = false;
            isAttachmentAvailable = true;
       }

        protected override void updateRelatedDocState()
        {
            // Without a linked original, only a warning is logged on this protocol and no state
            // changes.
            if (!document.relatedOriginalDocId.HasValue)
            {
                document.addDocHistoryItem("WARN", "PROCESS", "Не обнаружен исходный связанный документ!");
                return;
            }

            CourierDocument origDoc = new CourierDocument();
            origDoc.getById(document.relatedOriginalDocId.Value);

            origDoc.addDocHistoryItem("INFO", "MAIL", "Получено уведомление об уточнении: " + document.description, document.Id);
            string newState = "";

            // Success leads to EOD_OK with an acceptance entry; failure leads to EOD_ERROR with a
            // rejection entry.
            if (isSuccessful)
            {
                newState = "EOD_OK";
                origDoc.addDocHistoryItem("INFO", "PROCESS", "Документ принят ЭОД", document.Id);
            }
            else
            {
                newState = "EOD_ERROR";
                origDoc.addDocHistoryItem("ERROR", "PROCESS", "Документ ОТВЕРГНУТ ЭОД!", document.Id);
            }
            string updatedState = newState;
            origDoc.updateDocExtState(updatedState);
        }

        protected override void processAttachment(MemoryFile file, List<MemoryFile> signatures)
        {
            CryptUtilsLegacy cryptUtil = CryptUtilsLegacy.getInstance();
            string filename = file.FileName;
            int attId = document.attachFile(filename, file.Content, "Вложение", true);
            // c collects the bitwise OR of every signer's SignRights; for example, rights 1 and 2
            // give 3. With no signatures, or only signers whose rights are zero, c stays 0 and the
            // method throws.
            int c = 0; //комбинация полномочий CourierCert.AUTHORITY_RIGHTS;

            //квитанция об приеме документа в WS
            if (filename.StartsWith("реестр_"))
            {
                //если размер больше пары байт значит ошибка WS
                isSuccessful = file.Content.Length <= 3;
            }

            // For each detached signature: read the signer's thumbprint, require that the sender
            // has a certificate with it, verify the signature over the attachment bytes, check the
            // certificate's validity, then save the signature linked to this document and
            // attachment.
            foreach (MemoryFile sign in signatures) {
                CourierSignature s = new CourierSignature();
                string thumbprint = cryptUtil.getSignerCertBySignFile(sign.Content);
                CourierCert cert = document.getSender().getCertificateByThumbprint(thumbprint);
                // An unknown signer stops processing with an exception that names the thumbprint.
                if (cert == null) throw new Exception(
                 "Сертификат с отпечатком " + thumbprint + " не зарегистрирован за отправителем!");
                cryptUtil.verifySignature(file.Content, sign.Content);
                //проверка срока действия1
                engine.checkCertificate(cert, false);                   
   
                CourierSignature dbSign = new CourierSignature(engine.getDBConnection());
                dbSign.DocId = document.Id;
                dbSign.AttId = attId;
                dbSign.File = sign.Content;
                dbSign.FIO = cert.OwnerFIO;
                dbSign.Flags = cert.SignRights;
                dbSign.CertThumbprint = thumbprint;
                dbSign.insert();
                c |= cert.SignRights;
            }                  
            if (c == 0)
                throw new Exception("Полномочий ЭП под вложением недостаточно!");
        }
    }
}
