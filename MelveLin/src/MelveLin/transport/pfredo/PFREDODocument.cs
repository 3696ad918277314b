/*
 * Tracks one document of the container as it moves between its plain content and the bytes stored
 * in the archive. DocContent and FileName hold the plain side, and ContentForTransport and
 * TransportFileName hold the stored side. Sending runs appendXmlSignatures, compress and encrypt,
 * each changing the transport bytes, with compress and encrypt adding a suffix to
 * TransportFileName; receiving runs decrypt, decompress and extractAttachedSignatures, stripping
 * suffixes from FileName. The IsCompressed and IsEncrypted flags make each step refuse to repeat
 * or to run out of order. When a document is parsed from the description, the container supplies
 * its archive entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using System.Security.Cryptography.Pkcs;
using System.IO.Compression;

namespace MelveLin.transport.pfredo
{
    public class PFREDODocument
    {
        public const string FILENAME_TAG = "Файл";
        public const string DOC_TAG = "Документ";
        public const string DOC_CODE_TAG = "Код";
        public const string FILE_TYPE_TAG = "ТипФайла";
        public const string COMPRESSION_TAG = "Сжатие";
        public static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string> {
            {"xml", "application/xml"}
        };
        private const string UNKNOWN_CONTENT_TYPE = "unknown";

        public PFREDOContainer Container;
        public string FileName; // для Доставки имя файла, который внутри контейнера (напр., imns_356_current.xml)
        public string TransportFileName; // Для Доставки уб.уб.УБ.ууУУУУ296099И_почта.гов.ру_XX_1.2 том-мер-дат-вр-ф.формат."gz"."enc"
        public string DocCode; // тот же код, что для 534, абстрактный «код документа» в открытом вииде, напр. TRUE_RESULT
        public string ContentType; // для доставки тот же Content Type, что для 534/RU-DOE: application/xml, image/jpg, etc.
        public bool IsXmlSignatureAppended;
        public bool IsCompressed;
        public bool IsEncrypted;
        public int SignRightFlags { get; set; }

        /// <summary>
        /// Bytes written into or read from the archive; after each transform it holds the
        /// compressed or encrypted form, while DocContent holds the plain content.
        /// </summary>
        public byte[] ContentForTransport; // то, что готово к записи на диск - всякие сжатия, шифрования, расщифрования.
        public byte[] DocContent;
        /// <summary>
        /// Signatures queued for appendXmlSignatures when sending, or filled by
        /// extractAttachedSignatures when receiving.
        /// </summary>
        public List<IDigitalSignInfo> SignList = new List<IDigitalSignInfo>();

        public PFREDODocument(PFREDOContainer cont, XmlNode docNode, bool isEncrypted)
        {
            Container = cont;
            // Both names start as the stored entry name, suffixes included; decrypt and decompress
            // later strip suffixes from FileName only.
            TransportFileName = FileName = PFREDOContainer.getTagTextSafe(docNode, FILENAME_TAG); // фиксируем исходные значения для последующей модификации при сжат./шифр.
            DocCode = PFREDOContainer.getTagTextSafe(docNode, DOC_CODE_TAG);
            ContentType = PFREDOContainer.getTagTextSafe(docNode, FILE_TYPE_TAG);
            IsCompressed = PFREDOContainer.isFlagSet(PFREDOContainer.getTagTextSafe(docNode, COMPRESSION_TAG));
            IsEncrypted = isEncrypted; // потому что нельзя на уровне одного документа
            // Content is looked up only when the container unzipped all entries, by exact match on
            // the transport name; DocContent and ContentForTransport then start as the same array.
            if (cont.ZippedFiles != null) {
                DocContent = ContentForTransport = cont.ZippedFiles.Find(delegate(MemoryFile p) { return p.FileName.Equals(TransportFileName); }).Content;
            }
        }

        public PFREDODocument(string filename, string docCode, byte[] content)
        {
            DocContent = content;
            DocCode = docCode;
            ContentForTransport = DocContent;
            FileName = filename;
            TransportFileName = filename;
            ContentType = getContentType(filename);
        }

        /// <summary>
        /// Определение типа контента по имени файла
        /// </summary>
        /// <param name="filename">имя файла</param>
        /// <returns>Строка с типом контента</returns>
        public static string getContentType(string filename)
        {
            // Example: report.XML gives .XML, then xml, then application/xml; scan.pdf gives
            // unknown, and a name without extension looks up the empty key and also gives unknown.
            string ext = Path.GetExtension(filename);
            if (String.IsNullOrEmpty(ext) || ext == ".") {
                ext = "";
            } else {
                ext = ext.ToLower();
                if (ext.StartsWith(".")) {
                    ext = ext.Substring(1);
                }
            }
            string contentType;
            if (!ContentTypes.TryGetValue(ext, out contentType))
                contentType = UNKNOWN_CONTENT_TYPE;
            return contentType;
        }

        /// <summary>
        /// Returns false when IsXmlSignatureAppended is set, when no signatures are queued, or when
        /// the file is not .xml; throws when already compressed or encrypted, since signatures must
        /// go into the plain XML.
        /// </summary>
        public bool appendXmlSignatures()
        {
            if (IsXmlSignatureAppended) return false;
            if (SignList == null || SignList.Count == 0) return false;
            if (IsCompressed || IsEncrypted) throw new Exception("Нельзя добавлять xml-подписи после того, как документ сжат или зашифрован!");
            if (!Path.GetExtension(FileName).ToLower().Equals(".xml")) return false;
            XmlDocument xml = new XmlDocument();
            // Reads DocContent rather than ContentForTransport, so the result is built from the
            // plain content.
            xml.Load(new MemoryStream(DocContent));
            foreach (IDigitalSignInfo sign in SignList)
            {
                XmlDocument docsign = new XmlDocument();
                docsign.LoadXml(System.Text.Encoding.UTF8.GetString(sign.SignData));
                // Each signature's root element is imported into this document and appended as the
                // last child of its root, in SignList order.
                XmlNode sig = xml.ImportNode(docsign.DocumentElement, true);
                xml.DocumentElement.AppendChild(sig);
            }
            // Only the transport bytes are replaced; DocContent keeps the unsigned XML.
            ContentForTransport = XmlUtil.getXmlByteArray(xml, System.Text.Encoding.UTF8, false, " ");
            if (GenericArmEngine.devMode) {
                File.WriteAllBytes(GenericArmEngine.TempPath + "/" + FileName + ".signedXml", ContentForTransport);
            }
            return true;
        }

        /// <summary>
        /// These only queue signatures; they reach the XML when appendXmlSignatures runs.
        /// </summary>
        public void appendXmlSignature(byte[] signature)
        {
            DigitalSignInfo dsi = new DigitalSignInfo(signature, "", "");
            SignList.Add(dsi);
        }

        public void appendSignature(string signFileName, byte[] signature) {
            DigitalSignInfo dsi = new DigitalSignInfo(signature, "", signFileName);
            SignList.Add(dsi);
        }

        /// <summary>
        /// Refuses when already compressed or encrypted, so encrypted bytes are never gzipped.
        /// </summary>
        public bool compress() {
            if (IsCompressed || IsEncrypted) return false;
            MemoryStream mem = new MemoryStream(ContentForTransport);
            using(MemoryStream gzipped = new MemoryStream()) {
                // The gzip stream is disposed before ToArray so that its trailing data is flushed
                // into gzipped.
                using (GZipStream gz = new GZipStream(gzipped, CompressionMode.Compress)) {
                    mem.CopyTo(gz);
                }
                ContentForTransport = gzipped.ToArray();
            }
            IsCompressed = true;
            // FileName keeps the original name; only the transport name gets the suffix, so a.xml
            // becomes a.xml.gz.
            TransportFileName += ".gz";
            if (GenericArmEngine.devMode) {
                File.WriteAllBytes(GenericArmEngine.TempPath + "/" + TransportFileName, ContentForTransport);
            }
            return true;
        }

        /// <summary>
        /// Refuses while encrypted; otherwise it returns true, copying ContentForTransport into
        /// DocContent when there is nothing to unzip.
        /// </summary>
        public bool decompress() {
            if (IsEncrypted) return false;
            if (IsCompressed) {
                MemoryStream mem = new MemoryStream(ContentForTransport);
                using(MemoryStream ungzipped = new MemoryStream()) {
                using (GZipStream gz = new GZipStream(mem, CompressionMode.Decompress)) {
                    gz.CopyTo(ungzipped);
                }
                 DocContent = ungzipped.ToArray();
                }
            } else {
                DocContent = ContentForTransport;
            }
            IsCompressed = false;
            // For example, a.xml.gz becomes a.xml; this check is case-sensitive.
            if (FileName.EndsWith(".gz")) {
                FileName = FileName.Substring(0, FileName.LastIndexOf("."));
            }
            return true;
        }

        /// <summary>
        /// Only names ending in .xml, in any case, are scanned; each Signature element found by
        /// local name becomes a SignedXmlSignInfo.
        /// </summary>
        public void extractAttachedSignatures()
        {
            if (IsCompressed || IsEncrypted) throw new Exception("Нельзя извлечь подписи из нерасшифрованного или сжатого XML-документа!");
            if (FileName.ToLower().EndsWith(".xml")) {
            try {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(new MemoryStream(DocContent));

                List<XmlNode> sigNodes = XmlUtil.getSubnodesByLocalName(xmlDoc.DocumentElement, "Signature");
                foreach (XmlNode sigNode in sigNodes)
                {
                    SignList.Add(extractXmlSignature(sigNode));
                }
            } catch (Exception) {
                // On any failure the content is written to the tmp folder under the application
                // start-up path and logged; outside dev mode the error is then swallowed, and in
                // dev mode it is rethrown only when the user declines to continue.
                string tempFile = Application.StartupPath + "/tmp/" + Path.GetFileName(FileName) + ".extracted";
                File.WriteAllBytes(tempFile, DocContent);
                RennefenLogger.warn("Сохранили проблемный файл в " + tempFile);
                if (GenericArmEngine.devMode) {
                    if (!GUI.GenericArmGUI.getInstance().showErrorDlg("Ошибка извлечения встроенных в xml подписей для файла " + FileName + ".\r\nПродолжить обработку (применять только в отладочных целях)?")) {
                        throw;
                    }
                }
            }
            }
        }

        private void removeSignNodesFromXmlDocument(List<XmlNode> signNodes)
        {
            if (signNodes.Count == 0) return;
            XmlDocument doc = signNodes[0].OwnerDocument;
            System.Text.Encoding enc = XmlUtil.getXmlEncodingFast(DocContent);

            foreach (XmlNode signNode in signNodes) {
                signNode.ParentNode.RemoveChild(signNode);
            }
            DocContent = XmlUtil.getXmlByteArray(doc, enc, true, " ");
        }

        private IDigitalSignInfo extractXmlSignature(XmlNode signNode)
        {
            // The element's outer XML is kept as UTF-8 bytes and the element is detached from the
            // loaded XML; the file name is the document name plus .xmldsig, such as a.xml.xmldsig.
            byte[] signData = System.Text.Encoding.UTF8.GetBytes(signNode.OuterXml);
            signNode.ParentNode.RemoveChild(signNode);

            return new SignedXmlSignInfo() { FileName = FileName + ".xmldsig", Role = "", SignData = signData };
        }

                
        /// <summary>
        /// Encrypts the current transport bytes for all the given certificates, so after compress
        /// the compressed data is encrypted and the name becomes a.xml.gz.enc.
        /// </summary>
        public bool encrypt(X509Certificate2Collection rcptCerts)
        {
            if (IsEncrypted) return false;
            ContentForTransport = CryptUtils.encrypt(ContentForTransport, rcptCerts);
            IsEncrypted = true;
            TransportFileName += ".enc";
            if (GenericArmEngine.devMode) {
                File.WriteAllBytes(GenericArmEngine.TempPath + "/" + TransportFileName, ContentForTransport);
            }
            return true;
        }

        public bool decrypt(X509Certificate2Collection rcptCerts)
        {
            RennefenLogger.infoDevMode("Пытаемся расшифровать " + FileName);
            if (!IsEncrypted) {
                RennefenLogger.infoDevMode("Документ " + FileName + " не зашифрован.");
                return false;
            }
            EnvelopedCms ecms;
            // Both fields receive the decrypted bytes, so decompress, which reads
            // ContentForTransport, sees the gzip data; the returned EnvelopedCms is not used.
            DocContent = ContentForTransport = CryptUtils.decrypt(ContentForTransport, rcptCerts, out ecms);
            IsEncrypted = false;
            // Trace: a parsed a.xml.gz.enc becomes a.xml.gz here and a.xml after decompress.
            if (FileName.EndsWith(".enc")) {
                FileName = FileName.Substring(0, FileName.LastIndexOf("."));
            }
            return true;
        }

        /// <summary>
        /// Writes the stored name, suffixes included, and the compression flag; encryption is
        /// recorded only at container level.
        /// </summary>
        public XmlNode generateXml(XmlNode parent)
        {
            XmlElement doc = XmlUtil.AppendNode(parent, DOC_TAG);
            XmlUtil.AppendNode(doc, DOC_CODE_TAG, DocCode);
            XmlUtil.AppendNode(doc, FILENAME_TAG, TransportFileName);
            XmlUtil.AppendNode(doc, FILE_TYPE_TAG, ContentType);
            XmlUtil.AppendNode(doc, COMPRESSION_TAG, IsCompressed? "1":"0");
            return doc;
        }
        
        /// <summary>
        /// Strips .enc while still encrypted, then .gz while still compressed, without changing any
        /// state; a.xml.gz.enc with both flags gives a.xml.
        /// </summary>
        public string guessOriginalFileName() {
            string result = FileName;
            if (IsEncrypted && result.ToLower().EndsWith(".enc")) {
                result = result.Substring(0, result.LastIndexOf(".enc"));
            }
            if (IsCompressed && result.ToLower().EndsWith(".gz")) {
                result = result.Substring(0, result.LastIndexOf(".gz"));
            }
            return result;
        }
    }
}
