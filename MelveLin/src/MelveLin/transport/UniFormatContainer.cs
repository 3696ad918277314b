/*
 * Builds and reads zip transport containers whose packageDescription.xml lists the exchange, the
 * parties and every document. A received zip goes through parse: it is unzipped in memory, the
 * description is found and read into the properties, and createDocument turns each "документ" node
 * into a UniFormDocument over the same file list. For sending, documents are added and then signed
 * or encrypted in bulk. createContainer then gathers each document's files, regenerates the
 * description and zips everything. PackageDescription holds the description bytes last read or
 * last written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// Transport container in the unified format: a zip holding the documents (each with its
    /// signatures) and the package description "packageDescription.xml", which names the
    /// exchange, transaction, sender, recipient and every file. Built from documents for sending
    /// (createContainer) or read from a received zip.
    /// </summary>
    public class UniFormatContainer : IUniFormatContainer
    {
        /// <summary>
        /// parse matches this name ignoring case; createContainer always writes it exactly as given
        /// here.
        /// </summary>
        public const string DESCRIPTION_FILE = "packageDescription.xml";
        /// <summary>
        /// The 'T' is copied literally, and there are no fractions or zone, so parse accepts only
        /// values in exactly this shape.
        /// </summary>
        public const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// Program name and version written into every description made in this process.
        /// </summary>
        public static string ProgramVersionLocal = "";

        /// <summary>
        /// Root tag of the description; "пакет" for the Rosstat and PFR formats.
        /// </summary>
        public string ROOT_TAG = "транспортнаяИнформация";

        /// <summary>
        /// Only a default for new containers: parse overwrites it with the root attribute, which
        /// becomes "" when that attribute is absent.
        /// </summary>
        protected string formatVersion = "ФНС:1.0";
        /// <summary>
        /// Kept in insertion order, which is also the order the documents appear in a generated
        /// description.
        /// </summary>
        protected List<UniFormDocument> docs = new List<UniFormDocument>();

        public UniFormatContainer()
        {
            // Sender and Recipient start as empty objects, so the description always gets those
            // two elements. SenderSystem and SpecOperator start null and are left out unless they
            // are set or parsed.
            Sender = new UniFormatAbonent();
            Recipient = new UniFormatAbonent();
        }

        public UniFormatContainer(UniFormatAbonent sender, UniFormatAbonent recipient, string exchangeId, string exchangeType, string transactionType)
            : this()
        {
            Sender = sender;
            Recipient = recipient;
            ExchangeId = exchangeId;
            ExchangeType = exchangeType;
            TransactionType = transactionType;
        }

        /// <summary>
        /// The whole file is read into memory. FileName keeps only the name part, which the
        /// missing-description error reports.
        /// </summary>
        public UniFormatContainer(string file)
            : this(Path.GetFileName(file), File.ReadAllBytes(file))
        {
        }

        public UniFormatContainer(string name, byte[] content)
            : this()
        {
            FileName = name;
            // Runs after this(), so a party tag missing from the description leaves the empty
            // default abonent in place.
            parse(content);
        }

        public string ExchangeId { get; set; }
        public string ExchangeType { get; set; }
        public string ExchangeTypeCode { get; set; }
        public string TransactionType { get; set; }
        public string TransactionTypeCode { get; set; }
        public string FileName { get; set; }
        public UniFormatAbonent Sender { get; set; }
        public UniFormatAbonent Recipient { get; set; }
        public UniFormatAbonent SpecOperator { get; set; }
        public UniFormatAbonent SenderSystem { get; set; }
        public string CryptoSystem { get; set; }
        public byte[] PackageDescription { get; set; }

        /// <summary>
        /// Date and time the received container was made, from its description; null if absent.
        /// </summary>
        public DateTime? ReceiptDate { get; protected set; }

        public string FormatVersion
        {
            get { return formatVersion; }
            set { formatVersion = value; }
        }

        public List<UniFormDocument> Docs
        {
            get { return docs; }
        }

        public List<IUniFormDocument> IDocs
        {
            // Builds a new list on every call, so adding to or removing from it does not change
            // docs; Docs gives the live list.
            get { return docs.ConvertAll<IUniFormDocument>(d => d); }
        }

        public void addDocument(UniFormDocument doc)
        {
            // A null document is ignored rather than stored.
            if (doc != null) docs.Add(doc);
        }

        public UniFormDocument getDocByType(string type)
        {
            // Returns the first document whose DocType equals type exactly (case-sensitive), or
            // null when none does.
            return docs.Find(d => d.DocType == type);
        }

        public UniFormDocument getDocByTypeCode(string typeCode)
        {
            return docs.Find(d => d.DocTypeCode == typeCode);
        }

        IUniFormDocument IUniFormatContainer.getDocByType(string type)
        {
            return getDocByType(type);
        }

        /// <summary>
        /// Makes the document object for a "документ" node of a received description.
        /// </summary>
        protected virtual UniFormDocument createDocument(XmlNode node, List<MemoryFile> files)
        {
            // Gets the full unzipped file list so that a subclass, or the document itself, can
            // pick out the files the node refers to.
            return new UniFormDocument(node, files);
        }

        protected void parse(byte[] content)
        {
            List<MemoryFile> files = ZipUtils.unzipToMemory(content, null);
            // Case-insensitive, so a description stored as "PackageDescription.XML" is still
            // found.
            MemoryFile desc = files.Find(f => f.FileName.Equals(DESCRIPTION_FILE, StringComparison.OrdinalIgnoreCase));
            if (desc == null)
                throw new Exception("Файл описания " + DESCRIPTION_FILE + " не обнаружен в контейнере " + FileName);
            PackageDescription = desc.Content;
            XmlDocument xml = new XmlDocument();
            // With no resolver, a description that references an external DTD or entity does not
            // make the loader fetch it.
            xml.XmlResolver = null;
            xml.Load(new MemoryStream(desc.Content));
            XmlElement root = xml.DocumentElement;
            // GetAttribute returns "" for an absent attribute, so after parsing these properties
            // are "" rather than null.
            formatVersion = root.GetAttribute("версияФормата");
            ExchangeType = root.GetAttribute("типДокументооборота");
            ExchangeTypeCode = root.GetAttribute("кодТипаДокументооборота");
            TransactionType = root.GetAttribute("типТранзакции");
            TransactionTypeCode = root.GetAttribute("кодТипаТранзакции");
            ExchangeId = root.GetAttribute("идентификаторДокументооборота");
            CryptoSystem = root.GetAttribute("криптосистема");
            DateTime d;
            // On success this is the stated time, with no zone applied. A missing attribute, or
            // one with fractions or an offset, leaves ReceiptDate null.
            if (DateTime.TryParseExact(root.GetAttribute("датаВремяФормирования"), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                ReceiptDate = d;
            // Only direct element children are read and unknown tags are skipped. If a party tag
            // is repeated, the last one wins.
            foreach (XmlNode n in root.ChildNodes)
            {
                if (n.NodeType != XmlNodeType.Element) continue;
                switch (n.LocalName)
                {
                    case "отправитель": Sender = UniFormatAbonent.fromXml(n); break;
                    case "получатель": Recipient = UniFormatAbonent.fromXml(n); break;
                    case "системаОтправителя": SenderSystem = UniFormatAbonent.fromXml(n); break;
                    case "спецоператор": SpecOperator = UniFormatAbonent.fromXml(n); break;
                    // Appends to docs without clearing it, so calling parse twice on one object
                    // doubles the document list.
                    case UniFormDocument.DOC_TAG: docs.Add(createDocument(n, files)); break;
                }
            }
        }

        private static void appendAbonent(XmlElement root, string tag, UniFormatAbonent abn)
        {
            // A null party writes nothing, which is how SenderSystem and SpecOperator are left
            // out.
            if (abn == null) return;
            XmlElement e = root.OwnerDocument.CreateElement(tag);
            // Both attributes are always written, with "" for null; the department attribute
            // appears only when it has a value.
            e.SetAttribute("идентификаторСубъекта", abn.subjectIdentifier ?? "");
            e.SetAttribute("типСубъекта", abn.subjectType ?? "");
            if (!string.IsNullOrEmpty(abn.departmentIdentifier))
                e.SetAttribute("идентификаторПодразделения", abn.departmentIdentifier);
            root.AppendChild(e);
        }

        /// <summary>
        /// The package description of the documents as they are now.
        /// </summary>
        public virtual XmlDocument generatePackageDescription()
        {
            XmlDocument xml = new XmlDocument();
            xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = xml.CreateElement(ROOT_TAG);
            xml.AppendChild(root);
            // Version, exchange type, transaction type and id are always present, even if empty;
            // the code attributes and криптосистема appear only when non-empty.
            root.SetAttribute("версияФормата", formatVersion ?? "");
            root.SetAttribute("типДокументооборота", ExchangeType ?? "");
            if (!string.IsNullOrEmpty(ExchangeTypeCode)) root.SetAttribute("кодТипаДокументооборота", ExchangeTypeCode);
            root.SetAttribute("типТранзакции", TransactionType ?? "");
            if (!string.IsNullOrEmpty(TransactionTypeCode)) root.SetAttribute("кодТипаТранзакции", TransactionTypeCode);
            root.SetAttribute("идентификаторДокументооборота", ExchangeId ?? "");
            // Stamped with the local time of each call, so two generations of the same container
            // differ here.
            root.SetAttribute("датаВремяФормирования", DateTime.Now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(CryptoSystem)) root.SetAttribute("криптосистема", CryptoSystem);
            if (!string.IsNullOrEmpty(ProgramVersionLocal))
            {
                XmlElement soft = xml.CreateElement("программноеОбеспечение");
                soft.SetAttribute("названиеИВерсия", ProgramVersionLocal);
                root.AppendChild(soft);
            }
            // Fixed element order: software, sender, sender system, special operator, recipient,
            // and then the documents.
            appendAbonent(root, "отправитель", Sender);
            appendAbonent(root, "системаОтправителя", SenderSystem);
            appendAbonent(root, "спецоператор", SpecOperator);
            appendAbonent(root, "получатель", Recipient);
            foreach (UniFormDocument d in docs)
                d.generateXml(root);
            return xml;
        }

        public byte[] createContainer()
        {
            return createContainer(null);
        }

        /// <summary>
        /// Packs the documents, their signatures and the description into a zip. With a
        /// certificate the description is signed too (packageDescription.xml.sig).
        /// </summary>
        public virtual byte[] createContainer(X509Certificate2 descriptionSignCert)
        {
            // The zip lists the document files first, then the description, then its signature if
            // there is one.
            List<MemoryFile> files = new List<MemoryFile>();
            foreach (UniFormDocument d in docs)
                files.AddRange(d.getContainerFiles());
            XmlDocument desc = generatePackageDescription();
            using (MemoryStream ms = new MemoryStream())
            {
                // UTF-8 without a byte order mark, matching the encoding named in the XML
                // declaration.
                using (XmlTextWriter w = new XmlTextWriter(ms, new UTF8Encoding(false)))
                {
                    w.Formatting = Formatting.Indented;
                    desc.Save(w);
                }
                // PackageDescription is replaced with the exact bytes that go into the zip, so the
                // signature below covers precisely what is stored.
                PackageDescription = ms.ToArray();
            }
            files.Add(new MemoryFile(DESCRIPTION_FILE, PackageDescription));
            if (descriptionSignCert != null)
            {
                SignedCms cms;
                files.Add(new MemoryFile(DESCRIPTION_FILE + ".sig", CryptUtils.sign(PackageDescription, descriptionSignCert, out cms, true)));
            }
            return ZipUtils.zipToMemory(files);
        }

        /// <summary>
        /// Encrypts every document except those of the listed types.
        /// </summary>
        public void encryptAllDocs(X509Certificate2Collection rcptCerts, string[] exceptTypes)
        {
            foreach (UniFormDocument d in docs)
            {
                // With exceptTypes null, every document is encrypted. Types are compared by exact
                // string equality against DocType.
                if (exceptTypes != null && Array.IndexOf(exceptTypes, d.DocType) >= 0) continue;
                d.encrypt(rcptCerts);
            }
        }

        /// <summary>
        /// Signs every document that is still plain.
        /// </summary>
        public void signAllDocs(X509Certificate2 cert, string role)
        {
            foreach (UniFormDocument d in docs)
            {
                // Compressed or encrypted documents are skipped, so signAllDocs must run before
                // encryptAllDocs for the documents to carry signatures.
                if (d.Compressed || d.Crypted) continue;
                d.signDoc(cert, role);
            }
        }

        public void decryptAllDocs(X509Certificate2Collection certs)
        {
            // Unlike encryptAllDocs there is no type filter; every document is passed to decrypt.
            foreach (UniFormDocument d in docs)
                d.decrypt(certs);
        }

        public void decompressAllDocs()
        {
            foreach (UniFormDocument d in docs)
                d.decompress();
        }
    }
}
