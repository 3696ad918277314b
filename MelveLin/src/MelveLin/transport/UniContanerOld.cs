/*
 * Opens a legacy zip envelope held in memory and turns its entries into UniDocumentOld objects.
 * The constructor unzips the bytes and passes each entry through fixFileName, then sorts the
 * entries. A ".info" entry becomes PackageDescription and fills Sender and Recipient. Signature
 * entries are not made into documents, but every document gets the full entry list so it can find
 * its own signatures. If both a ".desc" entry and a ".doc" or ".txt" entry exist, the description
 * text sets the main document's original name. UniDocumentOld.checkSignature uses the static
 * crypto instance that the first container creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelveLin.util;
using MelveLin.engine;
using System.Windows.Forms;
using System.IO;

namespace MelveLin.transport
{
    public class UniContanerOld : IUniFormatContainer
    {
        /// <summary>
        /// Shared by all instances and created by the first constructor call;
        /// UniDocumentOld.checkSignature depends on it, so signatures can be checked only after at
        /// least one container was built.
        /// </summary>
        public static CryptUtilsLegacy crypto;
        /// <summary>
        /// Cache of readable names, filled on the first successful getReadableContainerName call;
        /// if loading throws it stays null and the next call retries.
        /// </summary>
        protected static Dictionary<string, string> oldContainerNames;

        /// <summary>
        /// Set to the last entry ending in .doc or .txt; later matches replace earlier ones.
        /// </summary>
        protected UniDocumentOld mainDocFile = null;
        protected UniDocumentOld descFile = null;
        protected List<IUniFormDocument> docs = null;
        public UniContanerOld(byte[] content)
        {
            // Both abonents start with an empty id and taxpayer type and are overwritten only when
            // a .info entry is parsed.
            Sender = new UniFormatAbonent();
            Recipient = new UniFormatAbonent();
            if (crypto == null)
                crypto = new CryptUtilsLegacy(GenericArmEngine.TempPath + "/");


            docs = new List<IUniFormDocument>();

            //открываем конверт
            List<MemoryFile> zipFiles = ZipUtils.unzipToMemory(content,null);
            foreach (MemoryFile m in zipFiles)
            {
                fixFileName(m);
            }

            // Every entry, including the .info and .sgn ones, stays in zipFiles, and that full
            // list is handed to each UniDocumentOld for signature lookup.
            foreach (MemoryFile m in zipFiles)
            {
                if (isPackageDescription(m.FileName))
                {
                    this.PackageDescription = m.Content;
                    parsePackageDescription(m.Content);
                    continue;
                }
                if (isSignature(m.FileName))
                    continue;
                UniDocumentOld f = new UniDocumentOld(m, zipFiles);
                docs.Add(f);
                // These suffix checks are case-sensitive, unlike the lowercased .info and .sgn
                // tests, so "LETTER.DOC" does not become mainDocFile.
                if (m.FileName.EndsWith(".doc") || m.FileName.EndsWith(".txt"))
                    mainDocFile = f;
                if (m.FileName.EndsWith(".desc"))
                    descFile = f;
            }

            //если есть файл описания - корректируем имя основного файла   
            if (descFile != null && mainDocFile != null)
            {
                //отрезаем до первого ":"
                String name = System.Text.Encoding.GetEncoding(1251).GetString(descFile.DocContent).Trim();
                // Example: the text "file:C:\docs\report.doc" loses everything up to the first
                // colon, giving "C:\docs\report.doc", and Path.GetFileName then yields
                // "report.doc"; a colon at index 0 is kept because the test is > 0.
                if (name.IndexOf(":") > 0)
                {
                    name = name.Substring(name.IndexOf(":") + 1);
                }

                mainDocFile.OriginalDocFileName = Path.GetFileName(name);
            }


        }

        protected void parsePackageDescription(byte[] content)
        {
            try
            {
                MemoryStream str = new MemoryStream(content);
                // Reads "key:value" lines; any exception, such as a missing key, is swallowed, so
                // fields assigned before the failure keep their new values.
                var props = SimplePropertiesReader.readProperties(str, ':', null);
                Recipient.subjectIdentifier = props["ИдПол"];
                // A four-character identifier is taken as a tax authority and anything else as an
                // abonent, so "7701" gives налоговыйОрган.
                Recipient.subjectType = props["ИдПол"].Length == 4 ? "налоговыйОрган" : "абонент";
                Sender.subjectIdentifier = props["ИдОтпр"];
                Sender.subjectType = props["ИдОтпр"].Length == 4 ? "налоговыйОрган" : "абонент";
                string val = "";
                // Only the presence of ИдРегДок matters; its value is ignored.
                if ((props.TryGetValue("ИдРегДок", out val)))
                {
                    ExchangeType = "Обмен между НО";
                    TransactionType = "Обмен между НО";
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Looks up "TYPEINFO_ARCHTYPE" first, then TYPEINFO alone; for "abc" and "zip" it tries
        /// "ABC_ZIP", then "ABC". Any failure, including a missing key or a null argument, returns
        /// an empty string.
        /// </summary>
        public static string getReadableContainerName(string typeinfo, string archtype)
        {
            try
            {
                if (oldContainerNames == null)
                    oldContainerNames = SimplePropertiesReader.readProperties(Application.StartupPath+"/ref/container.txt");
                string key = typeinfo.ToUpper() + "_" + archtype.ToUpper();

                if (oldContainerNames.ContainsKey(key))
                {
                    return oldContainerNames[key];
                }
                else
                    return oldContainerNames[typeinfo.ToUpper()];
            }
            catch (Exception) {
                return "";
            }

        }

        /// <summary>
        /// Called on every entry before classification; it does nothing here.
        /// </summary>
        protected void fixFileName(MemoryFile file)
        {
        }

        protected bool isPackageDescription(string fname)
        {
            return fname.ToLower().EndsWith(".info");
        }

        /// <summary>
        /// ".sgn" anywhere in the name counts, so "a.xml.sgn.1" is treated as a signature.
        /// </summary>
        protected bool isSignature(string fname)
        {
            return fname.ToLower().Contains(".sgn");
        }

        #region IUniFormatContainer Members

        /// <summary>
        /// Returns the container's own list, so changes made by a caller affect the container.
        /// </summary>
        public List<IUniFormDocument> IDocs
        {
            get { return docs; }

        }

        public string ExchangeType
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }

        public string FormatVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the first document whose DocType matches exactly, or null; the type strings come
        /// from UniDocumentOld.setTypes.
        /// </summary>
        public IUniFormDocument getDocByType(string type)
        {
            foreach (IUniFormDocument f in docs)
            {
                if (f.DocType == type)
                    return f;
            }
            return null;
        }

        public byte[] PackageDescription { get; set; }
        public String TransactionType { get; set; }
        #endregion

        #region IUniFormatContainer Members

        public UniFormatAbonent Sender
        {
            get;
            set;
        }

        public UniFormatAbonent Recipient
        {
            get;
            set;
        }

        #endregion

    }
}
