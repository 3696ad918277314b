/*
 * Imports an inventory of requested documents and gathers every file it lists from the same
 * folder: scans, formalized XML files, their signatures and, for ON_DOCNPNO inventories, notary
 * signatures. checkImportAvailability runs addOpisAttachments, which checks scan images, reports
 * missing files, creates absent .sgn files with a certificate chosen once, rejects duplicate names
 * and shows the final list. The found names go into attFilesToImport, which importExtraFiles later
 * attaches. addExtraHeaders links the inventory to the stored requirement named in ИдФайлОсн,
 * copies its number, KND and date into the headers and marks the requirement as answered.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.DB;
using static CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229.FZ229InfSoobDoc;
using Courier.NET.engine;
using Courier.NET.Utils;
using MelveLin.util;
using MelveLin.mns;
using MelveLin.GUI;
using System.IO.Compression;
using System.Security.Cryptography.Pkcs;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    /// <summary>
    /// Описи и сопроводы
    /// </summary>
    public class ImportUT229OpisDocPlugin : ImportUT229Plugin534
    {
        /// <summary>
        /// Bare file names, without folder, relative to the folder of the imported file. Filled by
        /// addOpisAttachments and read by verboseAndCheckAttachmentsList and importExtraFiles.
        /// </summary>
        protected List<string> missedFiles = new List<string>();
        protected List<string> attFilesToImport = new List<string>();
        /// <summary>
        /// KND codes for which a missing signature is created only after the user confirms; for any
        /// other code it is created without asking.
        /// </summary>
        protected List<string> KNDS = new string[] { "1115101", "1115108", "1175006", "1175004", "1115125", "1115126", "1115127", "1115128" }.ToList();
        /// <summary>
        /// The requirement document found by addExtraHeaders. It stays null when ИдФайлОсн is
        /// absent or no stored document matches.
        /// </summary>
        protected CourierDocument trebDoc = null;

        protected override void init()
        {
            base.init();
            code = "1165034";
            filemask = @"^ON_OPDOCNO_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
        }

        public override String getFileDialogFilter()
        {
            return "XML-файлы описи истребованных документов|ON_OPDOCNO_*_" + engine.LocalOrganization.code + "*.xml";
        }

        protected override void createXMLHeaderReader(String filename)
        {
            hr = new MNSSFOpisParser("XDesc");
        }

        public override Type getFileParsingFilterType()
        {
            DefaultFileParsingFilter dpfp = new UT229OpisParsingFilterPlugin();
            return dpfp.GetType();
        }

        /// <summary>
        /// The extension given in fname is dropped, and each extension is tried in the order
        /// passed, an empty one meaning no extension. For example, "scan.pdf" with ("jpg", "pdf")
        /// first tries dir/scan.jpg, then dir/scan.pdf. Returns only the name of the first existing
        /// file, returns null when none exists, and throws for an empty file.
        /// </summary>
        protected string findFileByName(string dir, string fname, params string[] extensions)
        {
            RennefenLogger.infoDevMode("Ищем файл-вложение " + fname);
            fname = Path.GetFileNameWithoutExtension(fname);
            string origName = dir + "/" + fname;
            foreach (string ext in extensions)
            {
                string fullName = origName + (ext == "" ? "" : "." + ext);
                if (File.Exists(fullName))
                {
                    FileInfo fi = new FileInfo(fullName);
                    if (fi.Length == 0) throw new Exception("Файл " + fullName + " имеет нулевую длину и не может быть приложен!");
                    return fi.Name;
                }
            }
            return null;
        }

        //Подковырка на наличие файлов-вложений из описи
        //А также подписание дополнительных файлов-вложений.
        protected override void checkImportAvailability()
        {
            base.checkImportAvailability();
            // Other header readers carry no attachment list, so there is nothing to collect.
            if (!(hr is MNSSFOpisParser)) return;
            addOpisAttachments();
        }

        /// <summary>
        /// Finds the XML document a signature belongs to: the first name in attXMLNames whose base
        /// name, ignoring case, is a prefix of the signature's base name; e.g. "doc1_sgn.sgn"
        /// matches "doc1.xml". ".xml" is appended when the listed name lacks it, and null is
        /// returned when nothing matches.
        /// </summary>
        protected virtual string findFormalizedFile(MNSSFOpisParser sfo, string signFile)
        {
            string sgnBaseName = Path.GetFileNameWithoutExtension(signFile).ToLower();
            foreach (string formFileBase in sfo.attXMLNames)
            {
                string formBase = Path.GetFileNameWithoutExtension(formFileBase).ToLower();
                if (sgnBaseName.StartsWith(formBase))
                {
                    var relationFile = formFileBase.EndsWith(".xml") ? formFileBase : formFileBase + ".xml";
                    formBase = relationFile;
                    return relationFile;
                }
            }
            return null;
        }

        protected virtual void addOpisAttachments()
        {
            MNSSFOpisParser sfo = hr as MNSSFOpisParser;
            string path = Path.GetDirectoryName(originalFileName);
            //Проверяем наличие всех файлов!
            if (sfo.attScanNames.Count == 0 && sfo.attXMLNames.Count == 0) throw new MelveLin.util.RegularExceptionWithMessage("Опись не содержит ни одного документа!");
            var grays = new List<string>();
            foreach (var sa in sfo.attScanNames)
            {
                // All scans are first checked as one group by ImageChecker. The user may accept
                // failing images or cancel the import.
                grays.Add(path + "/" + findFileByName(path, sa, "jpg", "tif", "tiff", "jpeg", "pdf", "png"));
            }
            var findUnattributes = ImageChecker.checkImagesPack(grays);
            if (findUnattributes.Count > 0)
            {
                if (!CourierEngine.Instance.getGUI().showWarningDlg("Некоторые файлы отсканированных документов не прошли проверку на соответствие требованиям ФНС:\r\n" + ImageChecker.dictionaryToString(findUnattributes) + " Все равно выполнить импорт файлов?", "Найдены некорректные сканы документов!"))
                    throw new MelveLin.util.RegularExceptionWithMessage("Импорт файла был отменен!");
            }
            foreach (string file in sfo.attScanNames)
            {
                string fn = findFileByName(path, file, "jpg", "tif", "tiff", "jpeg", "pdf", "png");
                // Missing files are collected instead of thrown one at a time, so a single message
                // names all of them.
                if (fn == null) missedFiles.Add(file); else attFilesToImport.Add(fn);
            }
            foreach (string file in sfo.attXMLNames)
            {
                string fn = findFileByName(path, file, "xml");
                if (fn == null) missedFiles.Add(file); else attFilesToImport.Add(fn);
            }
            if (missedFiles.Count != 0)
            {
                missedFiles.ForEach(a => TextUtils.truncateFileName(a));
                throw new MelveLin.util.RegularExceptionWithMessage("Не обнаружены перечисленные в описи файлы вложения " + String.Join("\n", missedFiles.ToArray()));
            }
            // The certificate is chosen at most once, and its store copy loaded at most once, per
            // call. Every signature generated in the loop below therefore uses the same
            // certificate.
            CourierCert cert_1 = null;
            X509Certificate2 x509cert_1 = null;
            //Найдем в каталоге ЭП док-тов и сверим, что они есть в списке документов
            //кроме того, сверим, что некоторых ЭП хватает
            //если нет - то создадим их
            checkFormalizedSignaturesSet(sfo);
            // Both lists are sorted before the loop, which also fixes which XML name
            // findFormalizedFile meets first.
            sfo.attXMLNames.Sort();
            sfo.attSignNames.Sort();
            foreach (string sig in sfo.attSignNames)
            {
                string fn = findFileByName(path, sig, "sgn");
                var hasError = false;
                // For a missing signature, one is created here from the matching XML document and
                // then added like a found one.
                if (fn == null)
                {
                    var suitable = false;
                    //Комплекта файлов нет, сгенерируем документы средствами АРМ (если формат поддерживается системой).
                    string origXml = findFormalizedFile(sfo, sig);
                    string mainKND = origXml;
                    // When an underscore stands at index 7, the KND is taken from the name, e.g.
                    // "1234567_x.xml" gives "1234567". With no underscore, or one before index 6,
                    // it is read from the XML header and must have 7 characters. An underscore at
                    // index 6 or past index 7 gives an empty KND.
                    if (mainKND.IndexOf("_") < 6)
                    {
                        var headerInfo = new MNSXmlFileHeaderInfo("XDesc");
                        headerInfo.parse(path + "/" + origXml);
                        mainKND = headerInfo.KND;
                        if (mainKND.Length != 7) throw new RegularExceptionWithMessage("Не найден либо найден неверный КНД: " + mainKND + ".\r\nСкорее всего, документ не подчиняется форматным требованиям!", "WARN");
                    }
                    else if (mainKND.IndexOf("_") == 7)
                    {
                        mainKND = mainKND.Substring(0, 7);
                    }
                    else
                    {
                        mainKND = "";
                    }
                    suitable = !KNDS.Contains(mainKND);
                    if (!suitable)
                    {//подходит для генерации в АРМ
                        if (!CourierEngine.Instance.getGUI().showConfirmDlg("Для документа\r\n" + origXml + "\r\nв каталоге импорта не найдена ЭП:\r\nСформировать для этих документов подпись средствами АРМ?"))
                            throw new RegularExceptionWithMessage("Не обнаружен перечисленный в описи XML-файл вложения (ЭП) " + sig);
                    }
                    // The first dialog offers certificates filtered by chooseCertHandlerCondition.
                    // If that yields nothing, an unfiltered dialog follows, and with no choice at
                    // all the import fails.
                    if (cert_1 == null) cert_1 = chooseCertificate("Выберите сертификат для подписи", (l, c, c2) => chooseCertHandlerCondition(new List<CourierSignature>(), l, c), out hasError);
                    if (cert_1 == null) cert_1 = chooseCertificate("Выберите сертификат для подписи согласно описи");
                    if (cert_1 == null) throw new Exception("Без данной ЭП импортировать полный комплект невозможно!");
                    if (x509cert_1 == null) x509cert_1 = CryptUtils.getCertFromStore(cert_1.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
                    string fileName = findFileByName(path, origXml, "xml");
                    RennefenLogger.info("Определили исходный файл xml как " + fileName + " для ЭП " + sig);
                    if (fileName == null)
                    {
                        throw new RegularExceptionWithMessage("Не найден основной файл для отсутствующей подписи (по правилам, они должны иметь одинаковое имя и отличаться только расширением)!");
                    }
                    // The generated signature takes the inventory's signature name with its
                    // extension replaced by .sgn and is written into the import folder, so a later
                    // import finds it instead of generating it again.
                    fn = Path.GetFileNameWithoutExtension(sig) + ".sgn";
                    SignedCms cms;
                    byte[] sgndata = CryptUtils.sign(File.ReadAllBytes(path + "/" + fileName), x509cert_1, out cms, true);
                    RennefenLogger.info("Сгенерировали доп. ЭП для описи: " + fn);
                    File.WriteAllBytes(path + "/" + fn, sgndata);
                }
                attFilesToImport.Add(fn);
            }
            //Дополнительные ЭП для нотариальных документов из НП
            if (sfo is ONDOCNPNOParser)
            {
                var np = sfo as ONDOCNPNOParser;

                for (int i = 0; i < np.attScanSignNames.Count; i++)
                {
                    string nasig = np.attScanSignNames[i];
                    if (string.IsNullOrEmpty(nasig)) continue;
                    string fn = findFileByName(path, nasig, "sgn");
                    if (fn != null) attFilesToImport.Add(fn);
                    else Courier.NET.GUI.CourierGUI.Instance.showWarningMessage("Упомянутая в описи ЭП нотариуса " + TextUtils.truncateFileName(nasig) + " не обнаружена в файловой системе!\r\nРекомендуется или приложить данную ЭП и повторить импорт, или удалить упоминание о ней из описи.");
                }
            }
            // Throws on duplicate names before the list is shown to the user.
            var str = verboseAndCheckAttachmentsList();
            GenericArmGUI.getInstance().showMessage("Найдены в соответствии с описью и будут приложены следующие файлы:\r\n" + str);
        }

        /// <summary>
        /// File names are compared ignoring case and folder, so "A.xml" and "a.xml" count as
        /// duplicates and throw. Above 15 names, only the first 10 and last 5 are listed, with a
        /// total; e.g. 20 files give 10 names, "...", 5 names and "Всего(20)".
        /// </summary>
        protected string verboseAndCheckAttachmentsList()
        {
            var pool = new Dictionary<string, string>();
            foreach (var att in attFilesToImport)
            {
                var nm = Path.GetFileName(att).ToLower();
                if (pool.ContainsKey(nm)) throw new MelveLin.util.RegularExceptionWithMessage("В описи вложений обнаружен дубликат: " + Path.GetFileName(att));
                pool.Add(nm, nm);
            }
            string str = "";
            if (pool.Count > 15)
            {
                str = String.Join("\r\n", pool.Keys.Take(10));
                str += "\r\n...\r\n";
                str += String.Join("\r\n", pool.Keys.Skip(pool.Count - 5));
                str = str + "\r\n Всего(" + pool.Count.ToString() + ")";
            }
            else str = String.Join("\r\n", pool.Keys);
            return str;
        }

        /// <summary>
        /// Only checks that there are at least as many signatures as formalized XML files; more
        /// signatures than XML files still pass.
        /// </summary>
        protected virtual void checkFormalizedSignaturesSet(MNSSFOpisParser sfo)
        {
            if (sfo.attXMLNames.Count > sfo.attSignNames.Count) throw new MelveLin.util.RegularExceptionWithMessage("Количество прилагаемых ЭП меньше количества формализованных документов!");
        }

        protected override XmlDocument addExtraHeaders(XmlDocument xml)
        {
            base.addExtraHeaders(xml);//добавляем основные заголовки перемещаемого документа
            XmlNode docNode = document.getDocumentXmlNode(xml);
            //Добавляем заголовки ответного документа
            //Ищем имя головного файла ответного
            XmlDocument doc = new XmlDocument();
            // The answer headers come from the imported document bytes in content, not from xml.
            // The first ИдФайлОсн element names the requirement being answered.
            doc.Load(new MemoryStream(content));
            XmlNodeList fn = doc.GetElementsByTagName("ИдФайлОсн");
            if (fn.Count == 0)
            {
                RennefenLogger.infoDevMode("Не нашли имя файла-основания");
                // Each lookup that fails returns xml with only the base headers and leaves the
                // document without a related requirement.
                return xml;
            }
            string pmName = fn[0].InnerText;
            //Ищем в базе этот документ, т.е. сам РНТ (требование)
            trebDoc = UT229OpisUtils.findOrigTrebDoc(pmName);
            if (trebDoc == null)
            {
                RennefenLogger.warn("Не нашли исходное требование по имени файла-основания " + pmName + "!");
                return xml;
            }
            //Ищем к данному требованию Инф.Сообщение
            InfSoobData data = UT229OpisUtils.getTrebNumberAndDate(trebDoc, pmName);
            if (data == null)
            {
                RennefenLogger.warn("Не нашли ИнфСообДок по имени файла-основания " + pmName + "!");
                return xml;
            }
            RennefenLogger.info(data.DocNumber + " от " + data.DocDate.ToString("dd.MM.yyyy") + " КНД " + data.DocKND);
            document.addXmlDocHeader(docNode, "НомФайлДок", data.DocNumber, true);
            document.addXmlDocHeader(docNode, "КНД_Док", data.DocKND, true);
            document.addXmlDocHeader(docNode, "ДатаФайлДок", data.DocDate.ToString("dd.MM.yyyy"), true);
            //Добавляем отношение
            document.relatedDocId = trebDoc.Id;
            trebDoc.updateExtStateByPriority("ANSWER_CREATED", ExchangeDocPlugin534Base.getStatePriority, true);
            trebDoc.addDocHistoryItem("INFO", "IMPORT", "Импортирована ответная опись", document.Id);
            return xml;
        }

        protected override void importExtraFiles()
        {
            // Only inventories use attFilesToImport; other header types fall back to the base
            // behaviour.
            if (!(hr is MNSSFOpisParser))
            {
                base.importExtraFiles();
            }
            else
            {
                string path = Path.GetDirectoryName(originalFileName);
                string firstName = Path.GetFileNameWithoutExtension(originalFileName);
                List<String> attFiles = attFilesToImport;
                IDocumentPlugin ddp = document.getDocPlugin();
                if (attFiles.Count > 0)
                {
                    string atts = "";
                    foreach (string fn in attFiles)
                    {
                        // Files are read again from the import folder. An empty file is skipped
                        // with a warning instead of stopping the import.
                        FileInfo fi = new FileInfo(path + "/" + fn);
                        if (fi.Length == 0)
                        {
                            GenericArmGUI.getInstance().showWarningDlg("Файл " + fi.Name + " имеет нулевую длину и не будет добавлен как вложение!");
                            continue;
                        }
                        (ddp as DefaultDocumentPlugin).attachFile(path + "/" + fn);
                    }
                }
            }
        }
    }
}
