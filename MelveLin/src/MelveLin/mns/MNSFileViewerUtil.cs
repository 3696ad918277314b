/*
 * Chooses how to show or edit a tax reporting file from its name and content, then renders it.
 * Most paths build an XSL file name from values such as the KND, the format version and an
 * optional index. They look for it in the application's xml folder, prefer a precompiled .saxon
 * copy, and pass content and stylesheet to the GUI's Saxon viewer. Files in the old text format go
 * to an external viewer process with an .mnx template, unless a stylesheet exists for their KND
 * and version, in which case they are first turned into pseudo-XML. isInsideFolder keeps composed
 * paths inside their folders. When no header or stylesheet is found, the file is usually opened
 * through the shell instead.
 */
using MelveLin.GUI;
using MelveLin.engine;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using MelveLin.util;

namespace MelveLin.mns
{
    public class MNSFileViewerUtil
    {
        /// <summary>
        /// Shows the first payer and the first form.
        /// </summary>
        public static bool viewMNSFile(string filename, byte[] content)
        {
            return viewMNSFile(filename, content, 1, 1);
        }

        /// <summary>
        /// Always returns true; the results of the viewers it dispatches to are not used.
        /// </summary>
        public static bool viewFile(string filename, byte[] content, bool modal, string appendHtmlToBody = "")
        {
            bool result = true;
            // Matching ignores case because the name is upper-cased once here and compared with
            // upper-case prefixes and suffixes.
            string fileNameUpper = Path.GetFileName(filename).ToUpper();
            int num;
            string ext = Path.GetExtension(filename);
            if (ext.Length > 1) ext = ext.Substring(1);
            // True for a .TXT extension or any extension that parses as an integer; for example
            // "OX.123" gives ext "123", which parses, so the value is true.
            bool isTxtOrForm3 = fileNameUpper.EndsWith(".TXT") || Int32.TryParse(ext, out num);
            // The order of checks decides the viewer. Name prefixes are tested before the .XML
            // suffix, so "NP_NO_x.xml" goes to the NPNO viewer and "ДОХОД_x.xml" to the income
            // viewer, not the generic XML viewer.
            if ((fileNameUpper.StartsWith("O") || 
                fileNameUpper.StartsWith("A")) & isTxtOrForm3 )
            {
                viewMNSFile(filename, content, 1, 1);
            }
            else
                if (fileNameUpper.StartsWith("ДОХОД_"))
                {
                    viewNDFLFile(filename, content, modal);
                }
                else
                    if (fileNameUpper.StartsWith("NP_NO_") || fileNameUpper.StartsWith("NO_NP_") 
                        || fileNameUpper.StartsWith("NP_PT_")
                        || fileNameUpper.StartsWith("NP_NPNO_")
                        || fileNameUpper.StartsWith("IU_")
                        || fileNameUpper.StartsWith("UVOT_ION_"))
                    {
                        viewNPNOFile(filename, content, modal, "");
                    }
                    else
                        if (fileNameUpper.EndsWith(".XML"))
                        {
                            viewXMLMNSFile(filename, content, modal, appendHtmlToBody);
                        }
                        else
                            if (fileNameUpper.StartsWith("IV") || (fileNameUpper.StartsWith("Z") & isTxtOrForm3) )
                            {
                                // "IV" matches any extension, but "Z" only with a text or numeric
                                // extension, because a Z file ending in .xml was already handled
                                // above.
                                viewMNSZIVFile(filename, content);
                            }
                            else 
                            {
                                // A name that matches no rule opens in the shell with its default
                                // handler.
                                GenericArmEngine.viewInShell(filename, content);
                            }
            return result;
        }

        /// <summary>
        /// Prefers VersionAttr over Version, as the view path does, and renders silently with
        /// barcodes. Returns false when no stylesheet exists, when the HTML result is empty, or on
        /// any exception.
        /// </summary>
        public static bool generateHtmlFromXmlIfPossible(string xmlFileName, byte[] content, string htmlFileName)
        {
            try
            {
                MNSXmlFileHeaderInfo header = getHeader(xmlFileName, content);
                string knd = header.KND;
                string version = header.VersionAttr;
                if (string.IsNullOrEmpty(version))
                {
                    version = header.Version;
                }
                RennefenLogger.infoDevMode("КНД " + knd + ", ВерсФорм " + version + ", Индекс (если есть) " + header.Index);
                string file = viewXMLMNSFileOnlyHtml(xmlFileName, content, knd, version, header.Index, true, htmlFileName, true);
                if (string.IsNullOrEmpty(file))
                {
                    return false;
                }
                else
                {                    
                    return true;
                }
            }
            catch (Exception err)
            {
                RennefenLogger.error("Ошибка генерации просмотра xml-файла отчетности", err);
                return false;
            }
        }

        /// <summary>
        /// Overwrites a temporary copy and starts the external viewer on it with payer and form 1.
        /// The template depends on the first character; the test is case-sensitive, so a name
        /// starting with lower-case 'z' gets the other template.
        /// </summary>
        public static bool viewMNSZIVFile(string filename, byte[] content)
        {
            File.Delete(GenericArmEngine.TempPath + "/" + filename);
            File.WriteAllBytes(GenericArmEngine.TempPath + "/" + filename, content);
            System.Diagnostics.Process pp;
            pp = new System.Diagnostics.Process();
            pp.StartInfo.FileName = "MNSFormView.exe";
            pp.StartInfo.WorkingDirectory = Application.StartupPath;
            pp.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            string template = filename[0] == 'Z' ? "templates/ЗАЯВИНФВЫПИС.2.00000.mnx" : "templates/1182034.2.00000.mnx";
            template = Application.StartupPath + "/" + template;
            pp.StartInfo.Arguments = "\"" + GenericArmEngine.TempPath + "/" + filename + "\" \"" + template + "\" " + 1 + " " + 1;



            // Process.Start returns false when no new process was started; the user is then shown
            // an error.
            if (!pp.Start())
            {
                 GenericArmGUI.getInstance().showErrorMessage("Не удалось запустить утилиту просмотра!");
                 return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the KND and version from the old-format document and uses them to build both the
        /// .mnx template path and the compiled stylesheet path.
        /// </summary>
        public static bool viewMNSFile(string filename, byte[] content, int payerNum, int formNum)
        {
            MNSSimpleDocumentOld msd = new MNSSimpleDocumentOld(content);
            string knd = msd.KND;
            string version = msd.FormatVersion;
            string template =  Application.StartupPath + "/templates/" + knd + "." + version + ".mnx";
            string xlsFile = Application.StartupPath + "/xml/" + knd + "_" + version + ".xsl.saxon";            
            // The KND and version come from file content, so the path is checked to stay inside
            // the xml folder before it is used. Only the compiled .saxon stylesheet is looked for
            // on this path.
            if (isInsideFolder(xlsFile, Application.StartupPath + "/xml") && File.Exists(xlsFile))
            {
                byte[] buffXml = LegacyMNSFormatUtil.generatePseudoXmlForFormat3(content);
                //сервисный файл для контроля работы парсера отчетности формата 3.
                if (GenericArmEngine.devMode)
                {   
                    File.WriteAllBytes(GenericArmEngine.TempPath + "/" + Path.GetFileNameWithoutExtension(filename) + ".xml", buffXml);
                }
                // Shows the pseudo-XML modally with no index; the file name passed is still the
                // original one.
                return viewXMLMNSFile(filename, buffXml, true, knd, version, "", "");
            }
            // The .mnx template is used only when no compiled stylesheet exists, and it gets the
            // same folder check.
            if (!isInsideFolder(template, Application.StartupPath + "/templates") || !File.Exists(template))
            {
                GenericArmGUI.getInstance().showErrorMessage("Не обнаружен шаблон просмотра файла " + filename
                        + " КНД " + knd + " версия " + version);
                return false;
            }
            // Deleting first gives a fresh copy; File.Delete does not throw when the file is
            // missing.
            File.Delete(GenericArmEngine.TempPath + "/" + filename);
            File.WriteAllBytes(GenericArmEngine.TempPath + "/" + filename, content);
            System.Diagnostics.Process pp;
            pp = new System.Diagnostics.Process();
            pp.StartInfo.FileName = "MNSFormView.exe";
            pp.StartInfo.WorkingDirectory = Application.StartupPath;
            pp.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            // The viewer gets the quoted file path, the quoted template path, then the payer and
            // form numbers.
            pp.StartInfo.Arguments = "\"" + GenericArmEngine.TempPath + "/" + filename + "\" \"" + template + "\" "
                                        + payerNum + " " + formNum;
            if (!pp.Start())
            {
                GenericArmGUI.getInstance().showErrorMessage("Не удалось запустить утилиту просмотра!");                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the content as Windows-1251 text, so any encoding declared inside the XML does
        /// not change how the bytes are decoded. The default stylesheet is named after the root
        /// element.
        /// </summary>
        public static void viewNPNOFile(string filename, byte[] content, bool modal, string appendHtmlToBody = "")
        {
            GenericArmGUI.showProgressForm("Парсинг заголовков...", -1);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Encoding.GetEncoding(1251).GetString(content));
            string idDocName = doc.DocumentElement.Name;
            string xslName = idDocName + ".xsl";
            try
            {
                // For roots starting with "K2" the name comes from the first ТипИнф and ВерсФорм
                // elements. If either is missing, the resulting exception is swallowed and the
                // root-based name stays.
                if (idDocName.StartsWith("K2"))
                {
                    string tipInf = doc.GetElementsByTagName("ТипИнф")[0].InnerText;
                    string version = doc.GetElementsByTagName("ВерсФорм")[0].InnerText;
                    xslName = tipInf + "_" + version + ".xsl";
                }
            }
            catch(Exception)
            {

            }
            if (idDocName.Equals("Файл"))
            {
                string version = XmlUtil.getAttrValue(doc.DocumentElement, "ВерсФорм");
                // A "Файл" root with a format version starting with 5 or higher goes through the
                // header-based KND viewer. Older versions use ТипИнф_version.xsl.
                if (version.Length>0 && version[0] >= '5')
                {
                    viewXMLMNSFile(filename, content, modal, "");
                    return;
                }
                // If ВерсФорм is empty, the name becomes "<ТипИнф>_.xsl".
                xslName = XmlUtil.getAttrValue(doc.DocumentElement, "ТипИнф") + "_" + version + ".xsl";
            }
			string xslPath = Application.StartupPath + "/xml/" + xslName;
			string xslCompiledPath = Application.StartupPath + "/xml/" + xslName + ".saxon";
            // Hidden before any message appears; on the early return above, the progress form is
            // closed in viewXMLMNSFile's finally block instead.
            GenericArmGUI.hideProgressForm();
            // When the stylesheet is missing or the path leaves the xml folder, the user sees an
            // error and the file opens in the shell.
            if (!isInsideFolder(xslPath, Application.StartupPath + "/xml") || (!File.Exists(xslPath) && !File.Exists(xslCompiledPath)))
            {
                GenericArmGUI.getInstance().showErrorMessage("Не обнаружен шаблон просмотра " + xslPath);
                GenericArmEngine.viewInShell(filename, content);
                return;
            }
            // When both files exist the compiled one wins, and the flag tells the viewer which
            // kind it receives.
            bool compiled = false;
            if (File.Exists(xslCompiledPath))
            {
				xslPath = xslCompiledPath;
                compiled = true;
            }
            byte[] xsl = File.ReadAllBytes(xslPath);
            GenericArmGUI.getInstance().showWithSaxon(filename, content, xsl, compiled, modal, false, "", appendHtmlToBody);            
        }

        /// <summary>
        /// Просмотр файла 2НДФЛ из старого меню, не как просмотр документа формата ФНС
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content"></param>
        /// <param name="modal"></param>
        public static void viewNDFLFile(string filename, byte[] content, bool modal)
        {
            GenericArmGUI.showProgressForm("Парсинг заголовков...", -1);
            // Uses the relative folder "XDesc", whereas getHeader uses the one under the startup
            // path.
            MNSXmlFileHeaderInfo header = new MNSXmlFileHeaderInfo("XDesc");
            header.parse(filename, content);
            string version = header.Version;
            string xslName = "2ndfl2006.xsl";
            // Only the exact version "4.00" selects the 2005 stylesheet; any other value,
            // including an empty one, selects the 2006 stylesheet.
            if (version.Equals("4.00"))
            {
                xslName = "2ndfl2005.xsl";
            }
            string xslPath = Application.StartupPath + "/xml/" + xslName;
            string xslCompiledPath = Application.StartupPath + "/xml/" + xslName + ".saxon";
            GenericArmGUI.hideProgressForm();            
            if (!File.Exists(xslPath) && !File.Exists(xslCompiledPath))
            {
                GenericArmGUI.getInstance().showErrorMessage("Не обнаружен шаблон просмотра " + xslPath);
                GenericArmEngine.viewInShell(filename, content);
                return;
            }
            bool compiled = false;            
            if (File.Exists(xslCompiledPath))
            {
                xslPath = xslCompiledPath;
                compiled = true;
            }
            byte[] xsl = File.ReadAllBytes(xslPath);            
            GenericArmGUI.getInstance().showWithSaxon(filename, content, xsl, compiled, modal, false, "", "");
        }

      
        public static MNSXmlFileHeaderInfo getHeader(string filename, byte[] content)
        {
            MNSXmlFileHeaderInfo header = new MNSXmlFileHeaderInfo(Application.StartupPath + "/XDesc");
            // Null content makes the header parser read the file from disk by name.
            if (content == null)
            {
                header.parse(filename);
            }
            else
            {
                header.parse(filename, content);
            }
            return header;
        }

        public static void viewXMLMNSFile(string filename, byte[] content)
        {
            viewXMLMNSFile(filename, content, true);
        }

        /// <summary>
        /// The progress form stays up through header parsing and is closed in finally on every
        /// path.
        /// </summary>
        public static void viewXMLMNSFile(string filename, byte[] content, bool modal, string appendHtmlToBody = "")
        {
            GenericArmGUI.showProgressForm("Парсинг заголовков...", -1);
            try
            {
                MNSXmlFileHeaderInfo header = null;
                try
                {
                    header = getHeader(filename, content);
                }
                catch (Exception exRead)
                {
                    // Outside dev mode, or for any other message, the exception is swallowed and
                    // header stays null. header.KND then throws, and the outer catch shows a
                    // warning and falls back to the shell.
                    if (GenericArmEngine.devMode)
                    {
                        if (exRead.Message.Contains("The markup in the document preceding the root element must be well-formed"))
                        {
                            if (GenericArmGUI.getInstance().showWarningDlg("Ошибка разбора заголовков файла. Попытаться прочитать в других кодировках? Документ потеряет формальную юрзначимость."))
                            {
                                if (content == null)
                                {
                                    content = File.ReadAllBytes(filename);
                                }
                                // Reinterprets the bytes as UTF-16 and re-encodes them as UTF-8
                                // before parsing again; this content is then used for viewing.
                                content = Encoding.UTF8.GetBytes(Encoding.Unicode.GetString(content));
                                header = getHeader(filename, content);
                            }
                        }
                    }
                }
                string knd = header.KND;
                string version = header.VersionAttr;
                if (string.IsNullOrEmpty(version))
                {
                    version = header.Version;
                }
                // The file goes to the shell only when both values are empty. If either one is
                // present, a stylesheet is tried first and the shell is used only when none is
                // found.
                if (string.IsNullOrEmpty(knd) && string.IsNullOrEmpty(version))
                {
                    viewInShell(filename, content);
                }
                else
                {
                    if (!viewXMLMNSFile(filename, content, modal, knd, version, header.Index, appendHtmlToBody))
                    {
                        viewInShell(filename, content);
                    }
                }
            }
            catch (Exception err)
            {
                RennefenLogger.error("Ошибка просмотра xml-файла отчетности", err);
                GenericArmGUI.getInstance().showWarningMessage("Ошибка открытия xml-файла как документа формата ФНС.\r\nПытаемся открыть как обычный xml!");
                viewInShell(filename, content);
            }
            finally
            {
                GenericArmGUI.hideProgressForm();
            }
        }

        /// <summary>
        /// Both paths are normalised with GetFullPath, and a trailing separator is added so a
        /// sibling such as "xml2" does not match "xml". For example, "App/xml/../a.xsl" becomes
        /// "App\a.xsl", which is not inside "App\xml". Invalid paths throw and give false.
        /// </summary>
        private static bool isInsideFolder(string path, string folder)
        {
            try
            {
                string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void viewInShell(string filename, byte[] content)
        {
            if (content != null)
            {
                // The GUID prefix keeps repeated views of the same name from clashing in the temp
                // folder.
                string tmpFile = System.IO.Path.GetTempPath() + "\\" + TextUtils.getGUIDNoDashes() + "_" + filename;
                System.IO.File.WriteAllBytes(tmpFile, content);
                GenericArmEngine.viewInShell(tmpFile);
            }
            else
            {
                // Without content the original path is opened directly.
                GenericArmEngine.viewInShell(filename, true);
            }
        }

        public static void editXMLMNSFile(string filename, byte[] content, bool modal)
        {
            GenericArmGUI.showProgressForm("Парсинг заголовков...", -1);
            try
            {
                MNSXmlFileHeaderInfo header = new MNSXmlFileHeaderInfo(Application.StartupPath + "/XDesc");
                header.parse(filename, content);
                string knd = header.KND;
                // This uses Version only and no index, unlike the view path, which prefers
                // VersionAttr and passes the header index.
                string version = header.Version;
                if (!editXMLMNSFile(filename, content, modal, knd, version))
                {
                    if (content != null)
                    {
                        GenericArmEngine.viewInShell(filename, content);
                    }
                    else
                    {
                        GenericArmEngine.viewInShell(filename, false);
                    }
                }
            }
            catch (Exception err)
            {
                RennefenLogger.error("Ошибка просмотра xml-файла отчетности", err);
                GenericArmGUI.getInstance().showWarningMessage("Ошибка открытия xml-файла как документа формата ФНС.\r\nПытаемся открыть как обычный xml!");
                if (content != null)
                {
                    GenericArmEngine.viewInShell(filename, content);
                }
                else
                {
                    GenericArmEngine.viewInShell(filename, false);
                }
            }
        }

        /// <summary>
        /// Builds "&lt;knd&gt;-&lt;index&gt;_&lt;version&gt;.xsl" and its .saxon variant in the xml
        /// folder; for example K, 2 and 5.01 give "K-2_5.01.xsl". It returns null when neither file
        /// exists or the path leaves the folder. The silent flag decides whether the user is told
        /// or only a warning is logged.
        /// </summary>
        private static byte[] getXsl(out bool compiled, string filename, byte[] content,
            bool modal, string knd, string version, bool silent,
            string index = "")
        {
            // The dash is added only for a non-empty index, so an empty index gives
            // "<knd>_<version>.xsl".
            if (index != "")
            {
                index = "-" + index;
            }
            string xslPath = Application.StartupPath + "/xml/" + knd + index + "_" + version + ".xsl";
            string xslCompiledPath = Application.StartupPath + "/xml/" + knd + index + "_" + version + ".xsl.saxon";
            GenericArmGUI.hideProgressForm();
            compiled = false;
            byte[] xsl;
            if (!isInsideFolder(xslPath, Application.StartupPath + "/xml") || (!File.Exists(xslPath) && !File.Exists(xslCompiledPath)))
            {
                string msg = "Не обнаружен шаблон просмотра файла " + filename
                        + " КНД " + knd + " версия " + version
                        + (index == "" ? "" : ", индекс " + index);
                if (silent)
                {
                    RennefenLogger.warn(msg);
                }
                else
                {
                    GenericArmGUI.getInstance().showErrorMessage(msg);                    
                }
                return null;
            }            
            if (File.Exists(xslCompiledPath))
            {
                xslPath = xslCompiledPath;
                compiled = true;
            }
            xsl = File.ReadAllBytes(xslPath);            
            return xsl;
        }

        /// <summary>
        /// Returns the path of the created HTML file, or "" when there is no stylesheet or no HTML
        /// was produced; barcodes are added to that file only when asked for.
        /// </summary>
        public static string viewXMLMNSFileOnlyHtml(string filename, byte[] content, string knd, string version, string index, bool silent = true, string outHtmlFileName = "", bool withBarCodes = false)
        {            
            bool compiled;            
            byte[] xsl = getXsl(out compiled, filename, content, true, knd, version, silent, index);
            if (xsl == null)
            {
                return "";
            }
            string result = GenericArmGUI.getInstance().createHtmlFile(filename, content, xsl, compiled, silent, outHtmlFileName);
            if (string.IsNullOrEmpty(result))
            {
                return "";
            }
            if (withBarCodes)
            {
                BarcodeCreator barcodeCreator = new BarcodeCreator(result);
                barcodeCreator.generate();
            }
            return result;
        }

        /// <summary>
        /// Returns false only when getXsl finds no stylesheet. The user has already been told,
        /// because silent is false here.
        /// </summary>
        public static bool viewXMLMNSFile(string filename, byte[] content, bool modal, string knd, string version, string index = "", string appendHtmlToBody = "")
        {            
            bool compiled;            
            byte[] xsl = getXsl(out compiled, filename, content, modal, knd, version, false, index);
            if (xsl == null)
            {
                return false;
            }
            GenericArmGUI.getInstance().showWithSaxon(filename, content, xsl, compiled, modal, false,"",appendHtmlToBody);
            return true;
        }

        /// <summary>
        /// Finds the stylesheet the same way getXsl does, but always reports a missing one to the
        /// user.
        /// </summary>
        public static bool editXMLMNSFile(string filename, byte[] content, bool modal, string knd, string version, string index = "")
        {
            if (index != "")
            {
                index = "-" + index;
            }
            string xslPath = Application.StartupPath + "/xml/" + knd + index + "_" + version + ".xsl";
            string xslCompiledPath = Application.StartupPath + "/xml/" + knd + index + "_" + version + ".xsl.saxon";
            GenericArmGUI.hideProgressForm();
            if (!isInsideFolder(xslPath, Application.StartupPath + "/xml") || (!File.Exists(xslPath) && !File.Exists(xslCompiledPath)))
            {
                GenericArmGUI.getInstance().showErrorMessage("Не обнаружен шаблон просмотра файла " + filename
                        + " КНД " + knd + " версия " + version);
                return false;
            }
            bool compiled = false;
            if (File.Exists(xslCompiledPath))
            {
                xslPath = xslCompiledPath;
                compiled = true;
            }
            byte[] xsl = File.ReadAllBytes(xslPath);            
            // Differs from the view calls only in the sixth argument, which is true here and false
            // in every view path.
            GenericArmGUI.getInstance().showWithSaxon(filename, content, xsl, compiled, modal, true, "", "");
            return true;
        }


    }
}
