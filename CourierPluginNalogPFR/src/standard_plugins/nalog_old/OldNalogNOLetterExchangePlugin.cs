/*
 * Handles an incoming letter from the tax office that carries attachments. decryptAndUnzip
 * decrypts the package when needed and unpacks it into files. findDescriptionFile reads the .desc
 * file into a map from names to descriptions, and processAttachment stores each attachment under
 * its description and records its verified signatures. createConfirmation then builds a signed
 * confirmation for the sender, and getConfirmationPlugin supplies the plugin that packs it.
 * Descriptions apply only to attachments processed after findDescriptionFile has filled the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.nalog_old;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{

    [CourierDocPluginAttribute]
    public class OldNalogNOLetterExchangePlugin : OldNalogIncomingExchangePlugin
    {
        /// <summary>
        /// Maps lower-cased attachment file names to the descriptions read from the .desc file.
        /// </summary>
        protected Dictionary<string, string> desc = new Dictionary<string, string>();

        protected override void init()
        {
            docType = DOCTYPE_NALOG_IN;
            code = NO_MSG_X_TAX_TYPE;
            isConfirmationNeeded = true;
            isAttachmentAvailable = true;
            isInfoFileNeeded = false;
            signSuffix = ".nlp.sgn";
        }

        //Обрабатываем файл описания вложений
        protected override void findDescriptionFile()
        {
            foreach (MemoryFile file in files) {
                // The description file is the main file name plus .desc, compared without regard
                // to case; only the first match is read.
                if (file.FileName.Equals(document.filename + ".desc", StringComparison.OrdinalIgnoreCase)) {
                    string descFile = Encoding.GetEncoding(1251).GetString(file.Content);
                    // Splitting on \r and \n separately leaves empty entries between them, which
                    // the length check below skips.
                    string[] descLines = descFile.Split("\r\n".ToCharArray());
                    foreach (string line in descLines) {
                        string t = line.Trim();
                        if (t.Length == 0) continue;
                        int sepPos = t.IndexOf(':');
                        // A line needs a colon after at least one character. For example,
                        // "scan.pdf: Акт" maps scan.pdf to Акт, while ":x" or a line without a
                        // colon is ignored.
                        if (sepPos < 1) continue;
                        string attName = t.Substring(0, sepPos).ToLower().Trim();
                        string attDescription = t.Substring(sepPos + 1).Trim();
                        // Dictionary.Add throws when a name appears twice, so a duplicate line
                        // aborts processing.
                        desc.Add(attName, attDescription);
                    }
                    break;
                }
            }
        }

        protected override void decryptAndUnzip(byte[] content)
        {
            CryptUtilsLegacy cu = CryptUtilsLegacy.getInstance();            
            byte[] unzippedContent = content;

            CourierCert cert = engine.User.getCryptCert();
            // A crypt certificate is required even for an unencrypted package, because this check
            // comes first.
            if (cert == null) throw new Exception(
                "Не указан сертификат шифрования для текущего абонента/пользователя!");
            // 0x50 is the first byte of a ZIP file's PK signature. Any other first byte is treated
            // as encryption and decrypted with the user's certificate. An empty content array
            // throws here.
            if (content[0] != 0x50) //зашифровано
                unzippedContent = cu.decryptFile(content, cert.Thumbprint);
            files = ZipUtils.unzipToMemory(unzippedContent);
        }

        protected override void processAttachment(MemoryFile file, List<MemoryFile> signatures)
        {
            CryptUtilsLegacy cryptUtil = CryptUtilsLegacy.getInstance();
            string filename = file.FileName;
            try {
                // The lookup uses the lower-cased name. When no description exists, the
                // KeyNotFoundException is swallowed and the file name is kept.
                filename = desc[filename.ToLower()];
            }
            catch (Exception) {}
            int attId = document.attachFile(filename, file.Content, "Вложение", file.FileName, true);
            // c collects the OR of the signers' SignRights, using the same signature checks as the
            // NDFL protocol handler.
            int c = 0;
            foreach (MemoryFile sign in signatures) {
                CourierSignature s = new CourierSignature();
                string thumbprint = cryptUtil.getSignerCertBySignFile(sign.Content);
                CourierCert cert = document.getSender().getCertificateByThumbprint(thumbprint);
                if (cert == null) throw new Exception(
                 "Сертификат с отпечатком " + thumbprint + " не зарегистрирован за отправителем!");
                cryptUtil.verifySignature(file.Content, sign.Content);
                //проверка срока действия сертификата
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
            // filename holds the description when one matched, so the .desc test applies to that
            // value. For example, letter.xml.desc with no description entry skips the rights
            // check.
            if (!filename.EndsWith(".desc") && c == 0)
                throw new Exception("Полномочий ЭП под вложением недостаточно!");
        }

        protected override string getTaxType() {
            return code;
        }

        protected override OldNalogNPConfirmExchangePlugin getConfirmationPlugin(CourierDocument confirmation)
        {
            // Confirmations are packed by the letter-specific confirm plugin, bound to the new
            // confirmation document and to this engine.
            OldNalogNPConfirmExchangePlugin plugin =
                new OldNalogNOLetterConfirmExchangePlugin();
            plugin.setDocument(confirmation);
            plugin.setEngine(engine);
            return plugin;
        }

        protected override CourierDocument createConfirmation(CourierDocument originalDoc)
        {
            CourierDocument conf = new CourierDocument(engine.getDBConnection(), engine);
            // The name is the incoming name plus .nlp, unless the original's name starts with
            // NP_NO_, in which case the incoming name is used unchanged. For example, A.xml gives
            // A.xml.nlp.
            string fileName = document.filename + ".nlp";
            if (originalDoc.filename.StartsWith("NP_NO_")) fileName = document.filename;
            conf.init("NALOG-CONFIRMATION", getTaxType(), "", fileName,
                    NO_MSG_CONF_SUBJECT_PREFIX + document.filename, document.receiverAbnId,
                    document.senderAbnId, "CHECKED");
            conf.relatedDocId = document.Id;
            // Points to the chain's original document when one is set and non-zero; otherwise it
            // points to this incoming letter.
            conf.relatedOriginalDocId = document.relatedOriginalDocId.HasValue && document.relatedOriginalDocId.Value != 0
                ? document.relatedOriginalDocId : document.Id;
            conf.isServiceMessage = true;
            // Inserted first so that conf.Id exists for the XML content, the stored file and the
            // signatures below.
            conf.insert();
            XmlDocument xml = conf.generateXmlHeaders();
            conf.insertDocContentXML(xml);
            //создаем уникальный, com-формат
            fileStore.writeFile(conf.Id, document.filename, mainFile.Content);
            //подписывааем 
            CourierCert cert = engine.User.getCryptCert();
            // The main file is signed with the current user's crypt certificate, and the signature
            // is stored on the confirmation.
            CourierSignature s = new CourierSignature
            {
                DocId = conf.Id,
                File = CryptUtilsLegacy.getInstance().signFile(mainFile.Content, cert.Thumbprint),
                FIO = cert.OwnerFIO,
                Flags = cert.SignRights,
                CertThumbprint = cert.Thumbprint
            };
            s.insert();
            //подписываем авт. файлы
            foreach (CourierAttachment att in document.getAttachments()) { 
                // Every attachment of the incoming letter is signed as well. RelatedDocId and
                // AttId link each signature, so prepareContainer names it by the attachment GUID.
                CourierSignature sa = new CourierSignature {
                DocId = conf.Id,
                File = CryptUtilsLegacy.getInstance().signFile(att.getFile(), cert.Thumbprint),
                FIO = cert.OwnerFIO,
                Flags = cert.SignRights,
                CertThumbprint = cert.Thumbprint,
                RelatedDocId = document.Id,
                AttId = att.Id
                };
                sa.insert();
            }
            // signDate and state are set on the object only; this method does not call update.
            conf.signDate = DateTime.Now;
            conf.state = "SIGNED";

            return conf;
        }


        /// <summary>
        /// Left empty, so an incoming letter does not change the original document's state.
        /// </summary>
        protected override void updateRelatedDocState()
        {
        }
    }
}
