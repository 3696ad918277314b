/*
 * Wraps one entry of a legacy envelope as a document. The constructor copies the name and content
 * and may rewrite a name that has "_2" at positions 5–6. It then classifies the entry by its name
 * alone and collects the matching signature entries from the sibling list. Compression and
 * decryption do nothing, and checkSignature relies on the static crypto instance held by
 * UniContanerOld.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveLin.util;

namespace MelveLin.transport
{
    public class UniDocumentOld : IUniFormDocument
    {
        /// <summary>
        /// The files list should hold the entry's sibling signature entries; UniContanerOld passes
        /// its whole unzip list.
        /// </summary>
        public UniDocumentOld(MemoryFile file, List<MemoryFile> files)
        {
            this.DocFileName = file.FileName;
            this.OriginalDocFileName = file.FileName;
            // The length check keeps Substring(5,2) and Substring(11) in range. Example:
            // "xxxxx_2yyyy_rest_of_name.xml" becomes "ДОХОД_2НДФЛ_rest_of_name.xml", because its
            // first 11 characters are replaced.
            if (this.OriginalDocFileName.Length > 20 && this.OriginalDocFileName.Substring(5, 2).Equals("_2"))
            {
                OriginalDocFileName = "ДОХОД_2НДФЛ" + OriginalDocFileName.Substring(11);
                // DocFileName takes the new name too, so setTypes and findSignatures work with the
                // renamed form.
                DocFileName = OriginalDocFileName;
            }
            this.DocContent = file.Content;
            setTypes();
            ISignList = new List<IDigitalSignInfo>();
            findSignatures(files);
        }

        /// <summary>
        /// Takes siblings whose lowercased name starts with the document name followed by ".sgn",
        /// ".gni.sgn" or ".nlp.sgn"; for "report.xml" that includes "report.xml.sgn1" and
        /// "report.xml.gni.sgn".
        /// </summary>
        private void findSignatures(List<MemoryFile> files)
        {
            string docname = DocFileName.ToLower();
            foreach (MemoryFile f in files)
            {
                string cur_filename = f.FileName.ToLower();
                if (cur_filename.Contains(".sgn"))
                {
                    if (cur_filename.StartsWith(docname + ".sgn")
                        || cur_filename.StartsWith(docname + ".gni.sgn")
                        || cur_filename.StartsWith(docname + ".nlp.sgn"))
                    {
                        ISignList.Add(UniFormContainerFactory.getSignature(f, ""));
                    }
                }
            }
        }

        /// <summary>
        /// The first matching branch wins. An xml name starting with "no_" or "доход_" is a
        /// declaration, "np_no_x.xml" is a request, and any other .xml is a generic XML document.
        /// </summary>
        protected void setTypes()
        {
            string lowerName = this.DocFileName.ToLower();
            if (lowerName.EndsWith(".desc"))
            {
                this.DocType = "описание";
                this.DocContentType = "plain1251";
            }
            else
                if ((lowerName.StartsWith("no_") || lowerName.StartsWith("доход_")) && lowerName.EndsWith(".xml"))
                {
                    this.DocType = "декларация";
                    this.DocContentType = "xml";
                }
                else
                    if ((lowerName.StartsWith("np_no_") || lowerName.StartsWith("доход_")) && lowerName.EndsWith(".xml"))
                    {
                        this.DocType = "запрос";
                        this.DocContentType = "xml";
                    }
                    else
                        if (lowerName.EndsWith(".xml"))
                        {
                            this.DocType = "XML-документ";
                            this.DocContentType = "xml";
                        }
                        else
                            if (lowerName.StartsWith("o") && (lowerName.EndsWith(".txt") || lowerName.Length == 12))
                            {
                                this.DocType = "декларация";
                                this.DocContentType = "plain866";
                            }
                            else
                                if (lowerName.StartsWith("t") && (lowerName.EndsWith(".doc") || lowerName.Length == 12))
                                {
                                    this.DocType = "письмо";
                                    this.DocContentType = "plain1251";
                                }
                                else
                                    if (lowerName.Length == 12 && lowerName.StartsWith("z"))
                                    {
                                        this.DocType = "запрос";
                                        this.DocContentType = "plain866";
                                    }
                                    else
                                        if (lowerName.Length == 12 && (lowerName.StartsWith("iv") || lowerName.StartsWith("p")))
                                        {
                                            this.DocType = "протокол/выписка";
                                            this.DocContentType = "plain866";
                                        }
                                        else
                                            if (lowerName.EndsWith(".log"))
                                            {
                                                this.DocType = "Протокол обработки";
                                                this.DocContentType = "plain1251";
                                            }
                                            else
                                                if (lowerName.EndsWith(".rcpt"))
                                                {
                                                    this.DocType = "Квитанция";
                                                    this.DocContentType = "plain1251";
                                                }
                                                else
                                                {
                                                    this.DocType = "документ (прочее)";
                                                    this.DocContentType = "unknown";
                                                }
        }

        #region IUniFormDocument Members

        /// <summary>
        /// Always false, and decompress and decryptDummy do nothing, so the content stays exactly
        /// as read from the envelope.
        /// </summary>
        public bool Compressed
        {
            get { return false; }
        }

        public void decompress()
        {
            //не реализовано
        }

        public void decryptDummy()
        {
            //не реализовано
        }

        public byte[] DocContent
        {
            get;
            set;
        }

        public string DocContentType
        {
            get;
            set;
        }

        public string DocFileName
        {
            get;
            set;
        }

        public string DocGUID
        {
            get;
            set;
        }

        public string DocType
        {
            get;
            set;
        }

        public string OriginalDocFileName
        {
            get;
            set;
        }

        public List<IDigitalSignInfo> ISignList
        {
            get;
            set;
        }

        /// <summary>
        /// Checks DocContent against the signature's data with the shared crypto from
        /// UniContanerOld; nothing is returned to the caller.
        /// </summary>
        public void checkSignature(IDigitalSignInfo signature)
        {
            UniContanerOld.crypto.verifySignature(this.DocContent,
                                               signature.SignData);
        }

        /// <summary>
        /// Only shows a GUI warning and changes no state.
        /// </summary>
        public void setCompressedDummy()
        {
            GUI.GenericArmGUI.getInstance().showWarningMessage(
                    "Для данного типа контейнеров опция неприменима!");
        }

        /// <summary>
        /// The certificates are ignored.
        /// </summary>
        public void decrypt(System.Security.Cryptography.X509Certificates.X509Certificate2Collection certs)
        {
            decryptDummy();
        }
        #endregion
    }
}
