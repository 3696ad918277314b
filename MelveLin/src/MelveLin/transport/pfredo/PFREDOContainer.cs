/*
 * Builds and reads a zipped transport container that holds several documents and one XML
 * description file. On sending, documents are added first. createContainer then appends their XML
 * signatures, gzips them, encrypts them when recipient certificates are given, writes a
 * description listing them, optionally signs it, and zips everything, adding the first recipient
 * certificate when encryption happened. On receiving, the file-name constructor unzips the
 * archive, or only the description in shallow mode, and parses it into participants, service data
 * and PFREDODocument objects that take their bytes from ZippedFiles; decryptAll, decompressAll and
 * extractAllAttachedSignatures then restore each document. The container-level IsEncrypted flag
 * and recipient certificates are shared by the description and by every document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelveLin.util;
using MelveLin.engine;

namespace MelveLin.transport.pfredo
{
    public class PFREDOContainer
    {
        public const string EDOPFR_TAG = "ЭДПФР";
        public const string OSP_TAG = "ОСП";
        public const string DOC_TAG = "Документ";
        public const string AUX_DOCS_TAG = "ДополнительныеДокументы";
        public const string SERVICE_INFO_TAG = "СлужебнаяИнформация";
        public const string GUID_TAG = "GUID";
        public const string DATE_TIME_TAG = "ДатаВремя";
        public const string ENCRYPTED_TAG = "Зашифровано";
        public const string RCPT_CERT_TAG = "ФайлСерт";

        public string ContainerFileName;
        
        public List<PFREDODocument> Docs = new List<PFREDODocument>();
        /// <summary>
        /// Read from the service-info GUID when parsing; generateServiceInfo replaces it with a new
        /// random GUID each time a description is built, so a value passed to the constructor does
        /// not reach the output.
        /// </summary>
        public string DocGuid;
        /// <summary>
        /// GUID обмена - присваивается ОП и не меняется до конца существования обмена
        /// </summary>
        public string ExchangeId; 
        public DateTime ContainerDate;
        public PFREDOAbnStrahovatel Strahovatel;
        public PFREDOAbonent Pfr;
        public PFREDOAbnOperator SpecOperator;
        public bool IsEncrypted;
        /// <summary>
        /// When true, building the description stamps the current local time into the service info
        /// and also stores it in ContainerDate.
        /// </summary>
        public bool IsTimestampNeeded;
        public XmlDocument DescXml;
        public string XmlDescFileName;
        /// <summary>
        /// Set by encryptAll and decryptAll; only its first certificate is used, to name the
        /// certificate entry in the description and in the archive.
        /// </summary>
        protected X509Certificate2Collection rcptCerts;
        /// <summary>
        /// Holds every archive entry after full parsing and the produced entries after
        /// createContainer; stays null after shallow parsing, so parsed documents then get no
        /// content.
        /// </summary>
        public List<MemoryFile> ZippedFiles;
        public XmlNode ospNode;
        public XmlNode servInfoNode;

        /// <summary>
        /// The zzz part writes the UTC offset with a colon, such as +03:00, and the same pattern
        /// parses ContainerDate back.
        /// </summary>
        private const string TIMESTAMP_FORMAT = "yyyy-MM-ddTHH:mm:sszzz";
        private CultureInfo nfi = CultureInfo.GetCultureInfo("RU-ru");


        public PFREDOContainer()
        {

        }

        public PFREDOContainer(string messageId, PFREDOAbnStrahovatel strahovatel, PFREDOAbonent pfr, PFREDOAbnOperator specOperator)
        {
            DocGuid = messageId;
            Strahovatel = strahovatel;
            Pfr = pfr;
            SpecOperator = specOperator;
        }

        public PFREDOContainer(string filename, byte[] content, bool shallowParsing=false)
        {
            // The parser throws unless the name without extension has six underscore-separated
            // parts starting with EDPFR, so a bad name fails before any content is read;
            // ExchangeId is the fifth part.
            PFREDOFileNameParser fparser = new PFREDOFileNameParser(filename);
            ExchangeId = fparser.DocExchangeGUID;
            ContainerFileName = filename;
            if (shallowParsing) {
                // Only the description entry is decompressed and ZippedFiles stays null.
                DescXml = extractDescXmlOnly(content);
            } else {
            ZippedFiles = ZipUtils.unzipToMemory(new System.IO.MemoryStream(content));
            // The description is the first entry whose name contains _ОСП_, the same marker
            // generateOSPFileName puts into outgoing names.
            MemoryFile descFile = findDescFile(ZippedFiles);
            XmlDescFileName = descFile.FileName;
            DescXml = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the description
            // refers to.
            DescXml.XmlResolver = null;
            DescXml.Load(new System.IO.MemoryStream(descFile.Content));
            }
            // Runs after ZippedFiles is filled because each parsed document looks up its bytes
            // there by transport file name.
            parseXmlDescFile(DescXml);
        }
        
        /// <summary>
        /// Returns the zip bytes; null or empty rcptCerts skips encryption and a null
        /// descriptionSignCert leaves the description unsigned. Documents are transformed in place,
        /// so afterwards their state reflects signing, compression and encryption.
        /// </summary>
        public byte[] createContainer(X509Certificate2Collection rcptCerts, X509Certificate2 descriptionSignCert) {
            ZippedFiles = prepareContainerInternal(rcptCerts, descriptionSignCert);
            return ZipUtils.zipToMemory(ZippedFiles);
        }
        
        /// <summary>
        /// The step order is required: XML signatures go in first because appendXmlSignatures
        /// throws once a document is compressed or encrypted, compression precedes encryption
        /// because compress refuses encrypted documents, and entries are collected afterwards so
        /// they carry the final bytes and the .gz and .enc suffixes.
        /// </summary>
        private List<MemoryFile> prepareContainerInternal(X509Certificate2Collection rcptCerts, X509Certificate2 descriptionSignCert)
        {
            List<MemoryFile> containerContent = new List<MemoryFile>();

            // шаг 1. Доаппендить подписи
            appendXmlSignaturesToAllXml();
            // шаг 2. сжать, если требуется все
            compressAll();
            // шаг 3. Зашифровать все
            if (rcptCerts != null && rcptCerts.Count > 0) {
                encryptAll(rcptCerts);
            }

            // шаг 4. зафигачить контейнер
            foreach(PFREDODocument doc in Docs){
                containerContent.Add(new MemoryFile(doc.TransportFileName, doc.ContentForTransport));
            }
            // Built after encryption so the encryption flag, certificate file name, transport
            // names and compression flags in the description match the entries just collected.
            DescXml = generatePackageDescription();
            
            // подписать описание выгрузки
            if (descriptionSignCert != null)
            {
                // The enveloped transform leaves the signature element out of the signed content,
                // which is then canonicalized, so the signature can be appended into the very
                // document it covers.
                List<System.Security.Cryptography.Xml.Transform> ts = new List<System.Security.Cryptography.Xml.Transform>
                    { new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform(),
                    new System.Security.Cryptography.Xml.XmlDsigC14NTransform()
                    };
                XmlElement sigNode = SignedXmlCryptUtil.generateXmlSignature(DescXml, descriptionSignCert, "", "", "", ts, "http://www.w3.org/2001/10/xml-exc-c14n#");
                DescXml.DocumentElement.AppendChild(sigNode);
            }
            // Each call yields a new name because generateOSPFileName embeds a random GUID and the
            // current date.
            XmlDescFileName = generateOSPFileName();
            containerContent.Add(new MemoryFile(XmlDescFileName, XmlUtil.getXmlByteArray(DescXml, System.Text.Encoding.UTF8, false, " ")));

            // добавили сертификат получателя ( то ли «плавающий», то ли фиксированный - не понятное поле)
            if (IsEncrypted)
            {
                // Matches the name that generatePackageDescription writes under RCPT_CERT_TAG;
                // X509ContentType.Cert exports the certificate alone in DER form.
                X509Certificate2 rcptCert = rcptCerts[0];
                byte[] cert = rcptCert.Export(X509ContentType.Cert);
                containerContent.Add(new MemoryFile(rcptCert.Thumbprint + ".der", cert));
            }
            
            return containerContent;
        }

        /// <summary>
        /// Order matters: the first document added is written as the main document and the rest go
        /// under the auxiliary list.
        /// </summary>
        public void addDocument(PFREDODocument doc)
        {
            Docs.Add(doc);
        }

        /// <summary>
        /// Генерация имени файла, которое указывается отправителем (анлогия с именованием файлов 534 на примере ПФР).
        /// ПФР_<regnum отпр> _ <regnum по кот.выгр> _ОСП_<YYYYMMDD>_ <GUID транспортного контейнера>.xml
        /// </summary>
        public string generateOSPFileName()
        {
            // For example, a Pfr.RegNum of 123-456 contributes 123456, while Strahovatel.RegNum is
            // used as is; the date is the local date and the GUID is new on every call.
            return "ПФР_" + Strahovatel.RegNum + "_" + Pfr.RegNum.Replace("-", "")  + "_ОСП_" + DateTime.Today.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString() + ".xml";
        }

        

        public void appendXmlSignaturesToAllXml()
        {
            foreach (PFREDODocument doc in Docs)
            {
                doc.appendXmlSignatures();
            }
        }

        /// <summary>
        /// Tries every document even after a failure and returns false if any document refused,
        /// which compress does when it is already compressed or encrypted.
        /// </summary>
        public bool compressAll(){
            bool res = true;
            foreach (PFREDODocument doc in Docs){
                bool currRes = doc.compress();
                if (!currRes) {
                    res = false;
                    RennefenLogger.warn("Не смогли сжать документ " + doc.FileName + " (возможно, уже сжат?)");
                }
            }
            return res;
        }

        public bool decompressAll()
        {
            bool res = true;
            foreach (PFREDODocument doc in Docs)
            {
                bool currRes = doc.decompress();
                if (!currRes) {
                    res = false;
                    RennefenLogger.warn("Не смогли разархивировать документ " + doc.FileName + " (возможно, уже разархивирован или еще не расшифрован?)");
                }
            }
            return res;
        }

        /// <summary>
        /// Marks the container encrypted and records the certificates even when some documents
        /// refused, since a refusal means that document was already encrypted.
        /// </summary>
        public bool encryptAll(X509Certificate2Collection rcptCerts)
        {
            bool res = true;
            foreach (PFREDODocument doc in Docs) {
                bool currRes = doc.encrypt(rcptCerts);
                if (!currRes) {
                    res = false;
                    RennefenLogger.warn("Не смогли зашифровать документ " + doc.FileName + " (возможно, уже зашифрован?)");
                }
            }
            this.rcptCerts = rcptCerts;
            IsEncrypted = true;
            return res;
        }

        public bool decryptAll(X509Certificate2Collection rcptCerts)
        {
            bool res = true;
            foreach (PFREDODocument doc in Docs) {
                bool currRes = doc.decrypt(rcptCerts);
                if (!currRes) {
                    res = false;
                    RennefenLogger.warn("Не смогли расшифровать документ " + doc.FileName + " (возможно, уже расшифрован?)");
                }
            }
            this.rcptCerts = rcptCerts;
            IsEncrypted = false;
            return res;
        }

        /// <summary>
        /// Call after decryptAll and decompressAll, since a document that is still compressed or
        /// encrypted throws here.
        /// </summary>
        public void extractAllAttachedSignatures()
        {
            foreach (PFREDODocument doc in Docs)
            {
                doc.extractAttachedSignatures();
            }
        }

        private void addPFRNamespaces(XmlNode root)
        {
            XmlUtil.addNameSpace(root, "АФ4", "http://пф.рф/АФ/2017-08-21");
            XmlUtil.addNameSpace(root, "УТ2", "http://пф.рф/УТ/2017-08-21");
        }

        /// <summary>
        /// DescXml
        /// </summary>
        public XmlDocument generatePackageDescription()
        {
            XmlDocument outXml = new XmlDocument();
            XmlElement root = XmlUtil.AppendNodeWithNamespace(outXml, EDOPFR_TAG, "http://пф.рф/ОСП/2019-11-14");
            addPFRNamespaces(root);
            ospNode = XmlUtil.AppendNode(root, OSP_TAG);
            
            // The operator is optional, while Strahovatel must be set because its XML is always
            // written.
            if (SpecOperator != null) {
                SpecOperator.generateXml(ospNode);
            }
            Strahovatel.generateXml(ospNode);

            generateDocsXml(ospNode);

            XmlUtil.AppendNode(ospNode, ENCRYPTED_TAG, IsEncrypted? "1" : "0");
            if (IsEncrypted) {
                // Uses the certificates recorded by encryptAll, so this branch depends on
                // encryption having run first.
                XmlUtil.AppendNode(ospNode, RCPT_CERT_TAG, rcptCerts[0].Thumbprint + ".der");
            }

            generateServiceInfo(root);
            
            return outXml;
        }

        /// <summary>
        /// With three documents, Docs[0] goes directly under OSP and Docs[1] and Docs[2] under one
        /// AUX_DOCS_TAG element; with one document no auxiliary element is written. Virtual so a
        /// subclass can lay documents out differently.
        /// </summary>
        protected virtual void generateDocsXml(XmlNode osp) {
            if (Docs.Count == 0) return;
            Docs[0].generateXml(osp);

            if (Docs.Count > 1)
            {
                XmlElement docs = XmlUtil.AppendNode(osp, AUX_DOCS_TAG);
                for (int i = 1; i < Docs.Count; i++)
                {
                    Docs[i].generateXml(docs);
                }
            }
        }

        private XmlNode generateServiceInfo(XmlElement root)
        {
            servInfoNode = XmlUtil.AppendNode(root, SERVICE_INFO_TAG);
            DocGuid = System.Guid.NewGuid().ToString();
            XmlUtil.AppendNodeWithNamespace(servInfoNode, GUID_TAG, "http://пф.рф/АФ/2017-08-21", DocGuid);
            if (IsTimestampNeeded) {
                ContainerDate = DateTime.Now;
                XmlUtil.AppendNodeWithNamespace(servInfoNode, DATE_TIME_TAG, "http://пф.рф/АФ/2017-08-21", ContainerDate.ToString(TIMESTAMP_FORMAT));
            }
            return servInfoNode;
        }
        
        public static MemoryFile findDescFile(List<MemoryFile> files) {
            foreach (MemoryFile mf in files) {
                if (mf.FileName.Contains("_ОСП_")) return mf;
            }
            return null;
        }

        public static string findDescFileName(List<string> files)
        {
            foreach (string str in files)
            {
                if (str.Contains("_ОСП_")) return str;
            }
            return null;
        }

        /// <summary>
        /// Reads only the archive's table of contents and decompresses just the description entry;
        /// throws when no entry name contains the marker.
        /// </summary>
        public static XmlDocument extractDescXmlOnly(byte[] zip) {
            List<string> toc = ZipUtils.getTOC(zip);
            string descFileName = findDescFileName(toc);
            if (string.IsNullOrEmpty(descFileName)) {
                throw new Exception("Файл описания не обнаружен в контейнере!");
            }
            byte[] descFileContent = ZipUtils.unzipToMemory(zip, new List<string>() { descFileName }) [0].Content;
            XmlDocument DescXml = new XmlDocument();
            DescXml.XmlResolver = null;
            DescXml.Load(new System.IO.MemoryStream(descFileContent));
            return DescXml;
        }


        /// <summary>
        /// Fills participants, service data and Docs from a description. Pfr is not read, Operator
        /// or Strahovatel stay null when their elements are absent, and Docs is appended to rather
        /// than cleared.
        /// </summary>
        public void parseXmlDescFile(XmlDocument xmlDesc) {
            ospNode = XmlUtil.getFirstSubnodeByTagLocalName(xmlDesc.DocumentElement, OSP_TAG);
            XmlNode operator_node = XmlUtil.getFirstSubnodeByTagLocalName(ospNode, "Оператор");
            SpecOperator = operator_node != null ? new PFREDOAbnOperator(operator_node) : null;
            XmlNode strahovatel_node = XmlUtil.getFirstSubnodeByTagLocalName(ospNode, "Страхователь");
            Strahovatel = strahovatel_node != null ? new PFREDOAbnStrahovatel(strahovatel_node) : null;

            servInfoNode = XmlUtil.getFirstSubnodeByTagLocalName(xmlDesc.DocumentElement, SERVICE_INFO_TAG);
            DocGuid = getTagTextSafe(servInfoNode, GUID_TAG);
            try {
                // A missing element or a value not in TIMESTAMP_FORMAT is only logged, leaving
                // ContainerDate unchanged.
                ContainerDate = DateTime.ParseExact(XmlUtil.getFirstSubnodeByTagLocalName(servInfoNode, DATE_TIME_TAG).InnerText, TIMESTAMP_FORMAT, nfi);
            } catch (Exception e) {
                RennefenLogger.warn("Не смогли извлечь дату контейнера: " + e.Message);
            }
            // Encryption is flagged once for the whole container and handed to each document,
            // which has no flag of its own in the description.
            IsEncrypted = isFlagSet(getTagTextSafe(ospNode, ENCRYPTED_TAG));
            
            // Main documents are read first and auxiliary ones after, mirroring generateDocsXml,
            // so Docs[0] remains the main document on a round trip.
            List<XmlNode> docs_nodes = XmlUtil.getSubnodesByLocalName(ospNode, DOC_TAG);

            foreach (XmlNode n in docs_nodes)
            {
                Docs.Add(new PFREDODocument(this, n, IsEncrypted));
            }
            XmlNode aux_docs_node = XmlUtil.getFirstSubnodeByTagLocalName(ospNode, AUX_DOCS_TAG);
            if (aux_docs_node != null) {
                docs_nodes = XmlUtil.getSubnodesByLocalName(aux_docs_node, DOC_TAG);

                foreach (XmlNode n in docs_nodes)
                {
                    Docs.Add(new PFREDODocument(this, n, IsEncrypted));
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the element is missing, otherwise its trimmed text, so
        /// callers never receive null.
        /// </summary>
        public static string getTagTextSafe(XmlNode parent, string tagName) {
            XmlNode result = XmlUtil.getFirstSubnodeByTagLocalName(parent, tagName);
            if (result == null || result.InnerText == null) return "";
            return result.InnerText.Trim();
        }

        /// <summary>
        /// For example, "1", "TRUE" and "true" give true, while "0", "yes" and the empty string
        /// from a missing tag give false.
        /// </summary>
        public static bool isFlagSet(string val) {
            return val == "1" || val.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
