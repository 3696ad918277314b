/*
 * Checks tax reporting files on background threads and collects the errors into a list. The caller
 * learns that a check has finished by polling CheckCompleted. Each check method resets that flag
 * and starts a thread that calls the internal checker. The thread turns a null result, an empty
 * result or a lone NOERROR entry into an empty list, turns any exception into a single error
 * entry, and sets the flag again in its finally block. checkXMLFile can follow the main check with
 * a second validation through checkWithVSAX. That method picks one of two validator libraries from
 * the static VSAXDllVersion and appends what it finds to the same error list. The constructor
 * either reuses one static internal checker or creates its own.
 */
using System;
using System.Runtime.CompilerServices;
using MelveLin.GUI;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Schema;
using MelveLin.engine;
using com.rennefen.mns.formatchecker;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.util;
using com.rennefen.mns.xmlchecker;

namespace MelveLin.mns
{
    public class MNSFileParser
    {
        /// <summary>
        /// Created lazily by the first instance built with the folder name "XDesc", then shared by
        /// every later instance built with that name.
        /// </summary>
        private static MNSFileParserInternal XDescParser = null;
        public static string KladrDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Schematron Validator\\Kladr\\";
        /// <summary>
        /// Default for whether checkXMLFile runs the extra VSAX validation; a non-null useVSAX
        /// argument to that call overrides it.
        /// </summary>
        public static bool UseVSAX = true;
        /// <summary>
        /// Selects the validator that checkWithVSAX calls; any value other than Ver3 goes to the
        /// Ver4 path.
        /// </summary>
        public static VSAXVersion VSAXDllVersion = VSAXVersion.Ver4;
        private MNSFileParserInternal fileParser;
        /// <summary>
        /// Each check thread replaces this with a new list, so callers should read Errors only
        /// after CheckCompleted becomes true.
        /// </summary>
        private List<IMNSFormatError> errors;
        /// <summary>
        /// Error code that the checker returns as a lone entry to mean success; such a result
        /// becomes an empty error list.
        /// </summary>
        public const string NOERROR = "NOERROR";

        /// <summary>
        /// Cleared when a check method is called and set in the worker thread's finally block, so
        /// it becomes true even when the check throws.
        /// </summary>
        public bool CheckCompleted { get; set; }

        /// <summary>
        /// Ошибки контроля при последнем вызове checkMNSFile(...) или checkXMLFile(...)
        /// </summary>
        public List<IMNSFormatError> Errors
        {
            get { return errors; }
        }

        /// <summary>
        /// Folder given to the constructor, used by checkWithVSAX to resolve bare schema names.
        /// </summary>
        protected string xDescFolder;
               
        public MNSFileParser(string XDescFolder)
        {
            xDescFolder = XDescFolder;
            // Only the exact name "XDesc" (in any case) shares the static checker; any other
            // string, such as a full path that ends in XDesc, gets its own instance.
            if (XDescFolder.Equals("XDesc", StringComparison.OrdinalIgnoreCase))
            {
                if (XDescParser == null)
                {
                    XDescParser = new MNSFileParserInternal(XDescFolder);
                }
                fileParser = XDescParser;
            }
            else
            {
                fileParser = new MNSFileParserInternal(XDescFolder);
            }
            // This is a static field set on the checker class, so every construction resets it for
            // all instances.
            MNSXMLChecker.jsOptimizationLevel = -1;
        }

        /// <summary>
        /// For "XDesc" instances this returns the shared static object, so changes to it affect
        /// every such instance.
        /// </summary>
        public MNSFileParserInternal getInternalJavaParser()
        {
            return fileParser;
        }
        
        public static string getMnsXmlCheckerVersion()
        {
            return MNSXMLChecker.getVersion();
        }

        /// <summary>
        /// Set only by checkXMLFile when no explicit schema is given, so getCurrentPosition can
        /// follow that run.
        /// </summary>
        protected MNSXMLFileParser Parser;

        /// <summary>
        /// Вызывается не обработчиком событий! Невызывающий код должен сам отслеживать CheckCompleted.
        /// </summary>
        /// <param name="file"></param>
        public void checkMNSFile(byte[] file)
        {
            // Reset before the thread starts, so a caller that polls right after this call never
            // sees the previous check's completion.
            this.CheckCompleted = false;
            new Thread(delegate()
            {
                // Content whose first significant byte is '<' goes to the checker unchanged;
                // anything else is treated as the old text format and converted to pseudo-XML
                // first.
                try
                {
                    // Отчетность старого текстового формата проверяется в виде псевдо-xml
                    IMNSFormatError[] errors_ = this.fileParser.checkMNSFile(isXmlContent(file) ? file : LegacyMNSFormatUtil.generatePseudoXmlForFormat3(file));
                    // Example of the three outcomes: null or [] gives an empty list, [NOERROR]
                    // gives an empty list, and [NOERROR, E1] has length 2, so both entries are
                    // kept, including the NOERROR one.
                    if (errors_ == null || errors_.Length == 0)
                    {
                        this.errors = new List<IMNSFormatError>();
                    }
                    else
                        if (errors_.Length == 1 && errors_[0].getErrorCode().Equals(MNSFileParser.NOERROR))
                    {
                        this.errors = new List<IMNSFormatError>();
                    }
                    else
                    {
                        this.errors = new List<IMNSFormatError>(errors_);
                    }
                }
                catch (Exception e)
                {
                    // Any exception discards the checker's result and leaves a single entry that
                    // holds only the exception message, with an empty id and an empty code.
                    errors = new List<IMNSFormatError>();
                    errors.Add(new MNSFormatError("", "", e.Message, 0));
                }
                finally
                {
                    this.CheckCompleted = true;
                }
            }).Start();
        }
        /// <summary>
        /// XML-документ (первый значащий символ - "&lt;"), а не файл старого текстового формата
        /// </summary>
        private static bool isXmlContent(byte[] content)
        {
            // Skips the UTF-8 byte order mark bytes and ASCII whitespace, then decides on the
            // first other byte. For example, "\r\n<Файл" gives true and "  ABC" gives false. Each
            // skipped value is tested on its own, so these bytes are skipped in any order.
            foreach (byte b in content)
            {
                if (b == 0xEF || b == 0xBB || b == 0xBF || b == ' ' || b == '\t' || b == '\r' || b == '\n')
                    continue;
                return b == '<';
            }
            // Empty content, or content made only of skipped bytes, counts as not XML.
            return false;
        }

        /// <summary>
        /// Вызывается не обработчиком событий! Невызывающий код должен сам отслеживать CheckCompleted.
        /// То же, что и checkMNSFile(byte[] file).
        /// </summary>
        /// <param name="file"></param>
        public void checkMNSFile(String file)
        {
            this.CheckCompleted = false;
            new Thread(delegate()
            {
                try
                {
                    // Unlike the byte overload, this passes the string straight to the checker,
                    // with no XML or old-format detection.
                    IMNSFormatError[] errors_ = this.fileParser.checkMNSFile(file);
                    if (errors_ == null || errors_.Length == 0)
                    {
                        this.errors = new List<IMNSFormatError>();
                    }
                    else
                    if (errors_.Length == 1 && errors_[0].getErrorCode().Equals(MNSFileParser.NOERROR))
                    {
                        this.errors = new List<IMNSFormatError>();
                    }
                    else
                    {
                        this.errors = new List<IMNSFormatError>(errors_);
                    }
                }
                catch (Exception e)
                {
                    errors = new List<IMNSFormatError>();
                    errors.Add(new MNSFormatError("", "", e.Message, 0));
                }
                finally
                {
                    this.CheckCompleted = true;
                }
            }).Start();

            
        }        

        public long getCurrentPosition()
        {
            // Returns 0 until a checkXMLFile call without an explicit schema has created Parser.
            if (this.Parser != null)
            {
                return this.Parser.getCurrentPosition();
            }
            return 0;
        }

        public void checkWithVSAX(string file, string schemaName, List<IMNSFormatError> errorsList)
        {
            try
            {
                // Only a bare name, with no backslash and not rooted, is resolved against the
                // constructor's folder; for example "a.xsd" with folder "XDesc" becomes
                // "XDesc\a.xsd".
                if (!schemaName.Contains("\\") && !Path.IsPathRooted(schemaName))
                {
                    schemaName = Path.Combine(xDescFolder, schemaName);
                }
                switch (MNSFileParser.VSAXDllVersion)
                {                    
                    case VSAXVersion.Ver3:
                        checkWithVSAX3(file, schemaName, errorsList);
                        break;
                    case VSAXVersion.Ver4:
                    default:
                        checkWithVSAX4(file, schemaName, errorsList);
                        break;
                }
            }
            catch (Exception exc)
            {
                // Any failure becomes one FATAL entry appended to the caller's list, so entries
                // added earlier stay in place; the exception is also logged.
                errorsList.Add(new MNSFormatError("", "FATAL", "Ошибка отработки VSAX: " + exc.Message, 0));
                RennefenLogger.error("Ошибка отработки VSAX", exc);
            }
        }

        public enum VSAXVersion
        {
            Ver3,Ver4
        }        

        /// <summary>
        /// Opens the file, loads the schema into a schema set with an empty target namespace, and
        /// validates the stream. It then copies each reported error into errorsList, adding the
        /// value and the XPath to the text.
        /// </summary>
        private static void checkWithVSAX3(string file, string schemaName, List<IMNSFormatError> errorsList)
        {
            RennefenLogger.info("Используем схему " + schemaName);
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {                                        
                XmlSchemaSet schemaSet = new XmlSchemaSet();                
                schemaSet.Add("", Path.GetFullPath(schemaName));
                VSAX3.SnpXmlValidatingReader vsaxReader = new VSAX3.SnpXmlValidatingReader();
                vsaxReader.ValidatingType = VSAX3.EVsaxValidateType.vvtStandard;
                vsaxReader.ErrorCounter = 100;
                vsaxReader.Validate(fs, Path.GetFileName(file), schemaSet);                
                VSAX3.IVsaxErrorHandler errorHandler = vsaxReader.ErrorHandler;                
                foreach (VSAX3.ErrorsStruct err in errorHandler.Errors)
                {                    
                    // Every copied error gets zeros for the two numeric arguments and false for
                    // the flag, whatever the validator reported.
                    errorsList.Add(new MNSFormatError(err.IdDocNaim, err.ErrorCode, err.ErrorText + "(значение: " + err.Value + ", путь: " + err.XPath + ")",0,0,false));
                }

                vsaxReader.Close();
            }
        }

        /// <summary>
        /// Builds standard XmlReaderSettings that validate against the schema set, wraps them in
        /// the validator's own settings, and hands the validator the file as a Uri.
        /// </summary>
        private static void checkWithVSAX4(string file, string schemaName, List<IMNSFormatError> errorsList)
        {
            RennefenLogger.info("Используем схему " + schemaName);
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {                                        
                XmlSchemaSet schemaSet = new XmlSchemaSet();                
                schemaSet.Add("", Path.GetFullPath(schemaName));                

                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.ValidationType = System.Xml.ValidationType.Schema;
                settings.Schemas = schemaSet;

                Snp.VSAX3.BF.Xml.Schema.Schematron.Extensions.SnpXmlValidatorSettings validatorSettings = new Snp.VSAX3.BF.Xml.Schema.Schematron.Extensions.SnpXmlValidatorSettings();
                validatorSettings.ValidatingType = Snp.VSAX3.Contract.Xml.Schema.EValidateType.vttStandard;
                validatorSettings.ErrorsLimit = 100;
                validatorSettings.Settings = settings;

                Snp.VSAX3.BF.Xml.Schema.Schematron.Extensions.SnpXmlValidator validator = new Snp.VSAX3.BF.Xml.Schema.Schematron.Extensions.SnpXmlValidator(validatorSettings);                
                // new Uri needs an absolute path here; for a relative one it throws
                // UriFormatException, which checkWithVSAX turns into a FATAL entry.
                Snp.VSAX3.Contract.Xml.Schema.IVResult result = validator.Validate(new Uri(file));

                System.Collections.Generic.IList<Snp.VSAX3.Contract.Xml.Schema.Schematron.Extensions.IVError> errors = result.Errors;
                foreach (Snp.VSAX3.Contract.Xml.Schema.Schematron.Extensions.IVError err in errors)
                {
                    errorsList.Add(new MNSFormatError(err.IdDocName, err.ErrorCode, err.Message + "(значение: " + err.Value + ", путь: " + err.XPath + ")", 0, 0, false));
                }                                               
            }
        }

        /// <summary>
        /// Вызывается не обработчиком событий! Невызывающий код должен сам отслеживать CheckCompleted.
        /// Просто проверяет по XSD-схеме.
        /// Если схема указана явно, то она берется из XDesc и не зависит от заголовка проверяемого файла.
        /// Последняя схема запоминается в объекте MNSFileParser.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="barr">содержимое если нужно передать другое содержимое файла</param>
        /// <param name="xsdSchema">если передается, проверка согласно заголовку файла осуществляться не будет</param>
        /// <param name="useVSAX">действует, только если xsdSchema не указан. Указывать для переопределения значения общего свойства.</param>
        public void checkXMLFile(String file, byte[] barr, string xsdSchema = "", bool? useVSAX = null)
        {
            this.CheckCompleted = false;
            new Thread(delegate()
            {
                try
                {
                    IMNSFormatError[] errors_ = null;
                    // Without an explicit schema, a fresh parser is stored in Parser so
                    // getCurrentPosition tracks this run, and the checker picks the schema itself.
                    if (String.IsNullOrEmpty(xsdSchema))
                    {
                        this.Parser = fileParser.createParser();
                        errors_ = this.fileParser.checkXMLFile(this.Parser, file, barr);                        
                    }
                    else
                    {
                        // With an explicit schema the content is loaded from disk when it was not
                        // passed, so barr is non-null from here on, and the VSAX step below then
                        // works on a temporary copy.
                        if (barr == null)
                        {
                            barr = System.IO.File.ReadAllBytes(file);
                        }
                        errors_ = this.fileParser.checkXMLFile(file, barr, xsdSchema);                        
                    }
                    // In dev mode, every diagnostic entry from the checker's logger is written to
                    // the log before the results are handled.
                    if (GenericArmEngine.devMode)
                    {
                        RennefenLogger.info("======Диагностическая информация MNSXMLChecker======");
                        SimpleFormatCheckLogger logger = this.fileParser.getLogger();
                        java.util.Iterator diagIterator = logger.getDiagInfo().iterator();
                        while (diagIterator.hasNext())
                        {
                            RennefenLogger.info(diagIterator.next().ToString());
                        }                        
                    }
                    // Same three-way handling as checkMNSFile: null, empty or a lone NOERROR gives
                    // an empty list.
                    if (errors_ == null || errors_.Length == 0)
                    {
                        errors = new List<IMNSFormatError>();
                    }
                    else
                        if (errors_.Length == 1 && errors_[0].getErrorCode().Equals(MNSFileParser.NOERROR))
                    {
                        errors = new List<IMNSFormatError>();
                    }
                    else
                    {
                        errors = new List<IMNSFormatError>(errors_);
                    }
                    // A null argument falls back to the static UseVSAX as it stands when the
                    // thread runs, not when the method was called.
                    if (useVSAX == null)
                    {
                        useVSAX = UseVSAX;
                    }
                    if (useVSAX==true)
                    {
                        // Without an explicit schema, the VSAX step uses the schema name the
                        // checker last resolved; if that is empty too, it shows a warning and
                        // skips VSAX.
                        if (string.IsNullOrEmpty(xsdSchema))
                        {
                            xsdSchema = fileParser.getLastSchemaFileName();
                        }
                        if (!string.IsNullOrEmpty(xsdSchema))
                        {
                            string fileToCheck = file;
                            bool deleteAfter = false;
                            // The validators read from a path, so content held in memory is
                            // written under the original file name into a new folder with a GUID
                            // name in the temp directory. Afterwards the file and the folder are
                            // removed.
                            if (barr != null)
                            {
                                fileToCheck = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, Path.GetFileName(file));
                                File.WriteAllBytes(fileToCheck, barr);
                                deleteAfter = true;
                            }
                            // VSAX errors are appended to the list already built from the
                            // checker's result, so both sets are reported together.
                            checkWithVSAX(fileToCheck, xsdSchema, errors);
                            if (deleteAfter)
                            {
                                File.Delete(fileToCheck);
                                Directory.Delete(Path.GetDirectoryName(fileToCheck));
                            }
                        }
                        else
                        {
                            GenericArmGUI.getInstance().showWarningMessage("Поскольку парсер не смог определить имя необходимой XSD-схемы, дополнительные проверки Schematron запущены не будут.");
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception at any step, including writing the temporary file, discards
                    // everything collected so far in favour of one message entry.
                    errors = new List<IMNSFormatError>();
                    errors.Add(new MNSFormatError("", "", e.Message, 0));
                }
                finally
                {
                    this.CheckCompleted = true;
                }

            }).Start();
        }

        /// <summary>
        /// Возможные варианты формата для указанного знгачения элемента Файл.Документ@КНД и периода, по XSD-схеме, без учета перветсветверсий.
        /// </summary>
        /// <returns></returns>
        public List<string> findFormatVersionsForPeriod(string knd, DateTime periodEnd, int corrNum)
        {
            // The period end goes to the checker as eight digits (year, month, day), formatted
            // with the Russian culture.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.GetCultureInfo("ru-RU");
            string periodEndStr = periodEnd.ToString("yyyyMMdd", culture);
            java.util.List formats = fileParser.findSuitableFormatVersionsForPeriod(knd, periodEndStr, corrNum);
            List<string> formatsManaged = new List<string>();
            // Copies the Java list item by item into a managed list, using ToString on each item.
            for (int i = 0; i < formats.size(); i++)
            {
                formatsManaged.Add(formats.get(i).ToString());
            }
            return formatsManaged;
        }

        public string getXsdName(string knd, string formatVersion)
        {
            return fileParser.getSchemaName(knd, formatVersion);
        }

        /// <summary>
        /// Сцепляем атрибуты ФИО у надлежащего узла.
        /// </summary>
        /// <param name="fioNode"></param>
        /// <returns></returns>
        public static string getFIOFromNode(System.Xml.XmlNode fioNode)
        {
            // Joins surname, given name and patronymic with single spaces and trims only the ends.
            // If a middle value is empty, its two spaces stay inside the result; for example a
            // missing given name leaves a double space.
            return (XmlUtil.getAttrValue(fioNode, "Фамилия") + " "
                + XmlUtil.getAttrValue(fioNode, "Имя") + " "
                + XmlUtil.getAttrValue(fioNode, "Отчество")).Trim();
        }

    }
}
