/*
 * Holds one document of a unified-format container and moves it between its stored and plain
 * forms. A document comes either from a file, or from a "документ" description node plus the
 * unpacked container files. The compress/encrypt and decrypt/decompress methods rewrite DocContent
 * in place and flip the Compressed and Crypted flags, which also keep a step from running twice.
 * Signing and checking require both flags to be false. generateXml and getContainerFiles use the
 * same file names, so the description node matches the files placed in the container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// A document of a transport container in the unified format. DocContent is the document in
    /// its current state: compress() zips it, encrypt() encrypts it, decrypt() and decompress()
    /// undo that in the reverse order. Signatures are made over the plain content.
    /// </summary>
    public class UniFormDocument : IUniFormDocument
    {
        public const string DOC_TAG = "документ";
        public const string CONTENT_TAG = "содержимое";
        public const string SIGN_TAG = "подпись";

        /// <summary>
        /// When set, the entry inside the compressed zip is named "FILE" instead of the original
        /// file name.
        /// </summary>
        protected bool compressedNameIsFILE = true;

        public UniFormDocument()
        {
            SignList = new List<DigitalSignInfo>();
            // New documents do not write the original file name attribute unless a caller turns
            // this on.
            UseOriginalFileName = false;
        }

        /// <summary>
        /// Загружает документ из файла
        /// </summary>
        public UniFormDocument(string file) : this()
        {
            // Reads the whole file; the content type follows the extension, so "report.xml" gives
            // "xml".
            DocContent = File.ReadAllBytes(file);
            DocFileName = Path.GetFileName(file);
            OriginalDocFileName = DocFileName;
            setDocContentTypeByFilename(DocFileName);
        }

        /// <summary>
        /// Reads a document described by a "документ" node of the package description; content and
        /// signatures are taken from the unpacked files by their names.
        /// </summary>
        public UniFormDocument(XmlNode node, List<MemoryFile> files) : this()
        {
            DocGUID = attr(node, "идентификаторДокумента");
            DocType = attr(node, "типДокумента");
            DocTypeCode = attr(node, "кодТипаДокумента");
            DocContentType = attr(node, "типСодержимого");
            // Only the exact lowercase "true" sets a flag; anything else, a missing attribute
            // included, gives false.
            Compressed = attr(node, "сжат") == "true";
            Crypted = attr(node, "зашифрован") == "true";
            OriginalDocFileName = attr(node, "исходноеИмяФайла");
            // A node carrying an original file name keeps writing it when regenerated.
            UseOriginalFileName = !string.IsNullOrEmpty(OriginalDocFileName);
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.NodeType != XmlNodeType.Element) continue;
                string fname = attr(n, "имяФайла");
                MemoryFile mf = files.Find(f => f.FileName.Equals(fname, StringComparison.OrdinalIgnoreCase));
                // A content element whose file is missing throws, while a signature element whose
                // file is missing is skipped; with several content elements, the last one wins.
                if (n.LocalName == CONTENT_TAG)
                {
                    DocFileName = fname;
                    if (mf == null)
                        throw new Exception("В контейнере нет файла " + fname + " документа " + DocType);
                    DocContent = mf.Content;
                }
                else if (n.LocalName == SIGN_TAG && mf != null)
                {
                    SignList.Add(new DigitalSignInfo(mf.Content, attr(n, "роль"), fname));
                }
            }
            // Without the attribute, the content file name serves as the original name.
            if (string.IsNullOrEmpty(OriginalDocFileName))
                OriginalDocFileName = DocFileName;
        }

        private static string attr(XmlNode node, string name)
        {
            // Missing attributes read as empty strings, never null.
            XmlAttribute a = node.Attributes == null ? null : node.Attributes[name];
            return a == null ? "" : a.Value;
        }

        public string DocType { get; set; }
        public string DocTypeCode { get; set; }
        public byte[] DocContent { get; set; }
        public string DocContentType { get; set; }
        public string DocFileName { get; set; }
        public string DocGUID { get; set; }
        public string OriginalDocFileName { get; set; }
        public bool UseOriginalFileName { get; set; }
        public bool Compressed { get; set; }
        public bool Crypted { get; set; }

        /// <summary>
        /// The zip made by the last compress (null before).
        /// </summary>
        public byte[] DocZippedContent { get; protected set; }

        public List<DigitalSignInfo> SignList { get; protected set; }

        public List<IDigitalSignInfo> ISignList
        {
            // Builds a new list on each read, so adding to it does not change SignList.
            get { return SignList.ConvertAll<IDigitalSignInfo>(s => s); }
        }

        /// <summary>
        /// Rights of the document's signers, the CourierCert.SignRights flags OR-ed; 0 when none
        /// is known.
        /// </summary>
        public int SignRightFlags { get; set; }

        public void setDocContentTypeByFilename(string filename)
        {
            // Example: "scan.TIF" gives "tiff", "a.pdf" gives "pdf", and a name without an
            // extension gives "binary".
            string ext = Path.GetExtension(filename ?? "").ToLowerInvariant().TrimStart('.');
            switch (ext)
            {
                case "xml": DocContentType = "xml"; break;
                case "txt": DocContentType = "plain"; break;
                case "jpg": DocContentType = "jpeg"; break;
                case "tif": DocContentType = "tiff"; break;
                case "": DocContentType = "binary"; break;
                default: DocContentType = ext; break;
            }
        }

        public string guessOriginalFileName()
        {
            if (!string.IsNullOrEmpty(OriginalDocFileName)) return OriginalDocFileName;
            string name = DocFileName ?? "";
            // With no original name recorded, "doc.bin" of type "xml" gives "doc.xml", and with
            // any other type just "doc".
            if (name.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4) + (DocContentType == "xml" ? ".xml" : "");
            return name;
        }

        protected string entryName()
        {
            // Used only as the name of the single zip entry.
            return compressedNameIsFILE ? "FILE" : guessOriginalFileName();
        }

        public void compress()
        {
            // Calling this again has no effect.
            if (Compressed) return;
            // The zip holds one entry, named "FILE" or the guessed original name, and is also kept
            // in DocZippedContent.
            DocZippedContent = ZipUtils.zipToMemory(new List<MemoryFile> { new MemoryFile(entryName(), DocContent) });
            DocContent = DocZippedContent;
            Compressed = true;
        }

        public void compressFromStream(Stream stream, string filename, long size)
        {
            if (Compressed) return;
            // The capacity hint is used only for a positive size below int.MaxValue; either way
            // the whole stream is read into memory before zipping.
            MemoryStream ms = new MemoryStream(size > 0 && size < int.MaxValue ? (int)size : 0);
            stream.CopyTo(ms);
            DocContent = ms.ToArray();
            // The given name is recorded only when no original name is set yet; it then becomes
            // the entry name when compressedNameIsFILE is false.
            if (string.IsNullOrEmpty(OriginalDocFileName)) OriginalDocFileName = filename;
            compress();
        }

        public void decompress()
        {
            // Encrypted content must be decrypted first; while Crypted is set this returns without
            // changes.
            if (!Compressed || Crypted) return;
            List<MemoryFile> files = ZipUtils.unzipToMemory(DocContent, null);
            if (files.Count == 0)
                throw new Exception("Пустой архив документа " + DocFileName);
            // The zip is kept, so DocZippedContent still holds the compressed form after
            // unpacking.
            DocZippedContent = DocContent;
            // Only the first zip entry becomes the content; any other entries are dropped.
            DocContent = files[0].Content;
            Compressed = false;
        }

        public void decompressDummy()
        {
            // Only the flag changes; DocContent is left as it is, as in setCompressedDummy and
            // decryptDummy.
            Compressed = false;
        }

        public void setCompressedDummy()
        {
            Compressed = true;
        }

        public void encrypt(X509Certificate2Collection rcptCerts)
        {
            if (Crypted) return;
            // Encrypts whatever DocContent holds, so running compress first encrypts the zip.
            DocContent = CryptUtils.encrypt(DocContent, rcptCerts);
            Crypted = true;
        }

        public void decrypt(X509Certificate2Collection certs)
        {
            if (!Crypted) return;
            EnvelopedCms ecms;
            // Yields the zip if the document was compressed before encryption, in which case
            // decompress must follow.
            DocContent = CryptUtils.decrypt(DocContent, certs, out ecms);
            Crypted = false;
        }

        public void decryptDummy()
        {
            Crypted = false;
        }

        protected string signFileName(int n)
        {
            // Example: DocFileName "doc.bin" with n 2 gives "doc.sign2.bin"; without a file name
            // the GUID is used, and without both, "doc".
            string baseName = DocFileName ?? DocGUID ?? "doc";
            if (baseName.EndsWith(".bin", StringComparison.OrdinalIgnoreCase)) baseName = baseName.Substring(0, baseName.Length - 4);
            return baseName + ".sign" + n + ".bin";
        }

        public void appendSignature(byte[] signature, string role)
        {
            // Numbered from 1 by the current count, so the first signature gets ".sign1.bin".
            SignList.Add(new DigitalSignInfo(signature, role, signFileName(SignList.Count + 1)));
        }

        /// <summary>
        /// Signs the plain content (before compression and encryption) with the certificate.
        /// </summary>
        public void signDoc(X509Certificate2 cert, string role)
        {
            // For sending, the order is sign, then compress, then encrypt.
            if (Compressed || Crypted)
                throw new Exception("Подписывать можно только несжатый и незашифрованный документ");
            SignedCms cms;
            // The signature is kept as a separate file, and checkSignature verifies it as a
            // detached signature against DocContent.
            appendSignature(CryptUtils.sign(DocContent, cert, out cms, true), role);
        }

        /// <summary>
        /// Throws when the signature does not match the document's plain content.
        /// </summary>
        public void checkSignature(IDigitalSignInfo signature)
        {
            // For receiving, the order is decrypt, then decompress, then check.
            if (Compressed || Crypted)
                throw new Exception("Подпись проверяется по расшифрованному и распакованному документу");
            SignedCms cms;
            CryptUtils.checkDetachedSignature(DocContent, signature.SignData, out cms);
        }

        /// <summary>
        /// Appends the "документ" node describing this document to the package description.
        /// </summary>
        public virtual XmlElement generateXml(XmlElement parent)
        {
            XmlDocument xml = parent.OwnerDocument;
            XmlElement doc = xml.CreateElement(DOC_TAG);
            parent.AppendChild(doc);
            doc.SetAttribute("идентификаторДокумента", DocGUID ?? "");
            doc.SetAttribute("типДокумента", DocType ?? "");
            // The type code attribute is omitted when empty; the other attributes are always
            // written, with "" for null.
            if (!string.IsNullOrEmpty(DocTypeCode)) doc.SetAttribute("кодТипаДокумента", DocTypeCode);
            doc.SetAttribute("типСодержимого", DocContentType ?? "");
            // Flags are written as "true" or "false", matching what the reading constructor
            // expects.
            doc.SetAttribute("сжат", Compressed ? "true" : "false");
            doc.SetAttribute("зашифрован", Crypted ? "true" : "false");
            if (UseOriginalFileName && !string.IsNullOrEmpty(OriginalDocFileName))
                doc.SetAttribute("исходноеИмяФайла", OriginalDocFileName);
            XmlElement content = xml.CreateElement(CONTENT_TAG);
            // This name must match the one used in getContainerFiles so a reader can find the
            // content file.
            content.SetAttribute("имяФайла", DocFileName);
            doc.AppendChild(content);
            foreach (DigitalSignInfo s in SignList)
            {
                XmlElement sign = xml.CreateElement(SIGN_TAG);
                sign.SetAttribute("роль", s.Role ?? "");
                sign.SetAttribute("имяФайла", s.FileName);
                doc.AppendChild(sign);
            }
            return doc;
        }

        /// <summary>
        /// Files of this document for the container: content and signatures.
        /// </summary>
        public virtual List<MemoryFile> getContainerFiles()
        {
            List<MemoryFile> res = new List<MemoryFile>();
            // The content is the current DocContent, so it is the compressed and encrypted bytes
            // if those steps ran, while the signatures cover the plain content.
            res.Add(new MemoryFile(DocFileName, DocContent));
            foreach (DigitalSignInfo s in SignList)
                res.Add(new MemoryFile(s.FileName, s.SignData));
            return res;
        }
    }
}
