/*
 * Imports a tax-reporting file as an outgoing draft document. import reads the file and lets
 * parseFile and the preview form fill in the recipient and internal name. It then runs the name,
 * duplicate and tax-office-code checks, inserts the document, stores its bytes and writes its XML
 * content and history. Virtual hooks that do nothing here (parseFileName,
 * checkIfAccountWarrantNeeded, checkSignerType, addServiceAttachments, afterDocumentInserted,
 * importExtraFiles) let subclasses add steps at fixed points of that sequence. For a
 * representative, checkForWarrantNeeded decides whether a warrant is needed and whether it is
 * imported or generated, keeping that choice in importWarrant, and addWarrantDocument later
 * attaches the matching XML. Imported warrants are cached per principal INN/KPP, generated ones
 * come from the principal's registry record, and both pass XSD, content and KPP checks before
 * attaching.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace Courier.NET.standard_plugins.nalog
{
    [CourierDocPlugin]
    public partial class ImportNalogDocPlugin : DefaultImportDocPlugin
    {
        /// <summary>
        /// Key under which findPredstLico keeps the Id of the principal chosen in the dialog inside
        /// multiDocContext, so later documents can reuse that choice when the
        /// RememberLastSelectedDover setting is on.
        /// </summary>
        public const string LAST_SELECTED_DOVERITEL_ID = "LAST_SELECTED_DOVERITEL_ID";

        protected string originalFileName;
        /// <summary>
        /// File identifiers and tax-office codes of the imported file; checkImportAvailability
        /// compares TaxCode1, TaxCode2, IdPol and senderINNKPP and dereferences IdPol and
        /// senderINNKPP, so they must hold values by the time it runs.
        /// </summary>
        protected string IdFile;
        protected string IdDoc;
        protected string IdPol;
        protected string TaxCode1;
        protected string TaxCode2;
        protected string senderINNKPP;
        protected bool isWarrantNeeded;
        protected CourierAbonent doveritel;

        /// <summary>
        /// Number of digits in the numeric tail of the internal file name and the extension put
        /// after it; both feed the instance overload of generateInternalFileName.
        /// </summary>
        protected int FILE_NAME_NUM_LEN = 8;
        protected string SUFFIX = ".txt";
        /// <summary>
        /// Preview form created anew on each import call; its recipient box and file name box are
        /// read back after the dialog closes.
        /// </summary>
        protected DefaultImportDocForm cdf = null;
        protected bool isEditingGeneratedFileNameAllowed = false;
        protected bool isPreviewDocEnabled = false;
        /// <summary>
        /// Regular expression that must match somewhere in the internal name, ignoring case; the
        /// default accepts any name containing a Latin letter.
        /// </summary>
        protected string filemask = "[a-zA-Z]";
        protected string innNP = "";
        protected string kppNP = "";
        protected bool mode141 = true;
        protected bool isTesterApplicable = true;
        /// <summary>
        /// Passed to WarrantUtils.generateWarrant whenever a warrant is generated.
        /// </summary>
        protected string doverFilenamePrefix = "NO_DOVER_";
        /// <summary>
        /// Signer name taken from the warrant or from the local organization by
        /// updateUPFIOFromWarrantInHeaders and written as the УПФИО header.
        /// </summary>
        protected string warrantAccountantFIO = "";
        protected string warrantTaxpayerFLFIO = "";
        /// <summary>
        /// Prepended to INN+KPP in the cache file name used by checkIfWarrantExists.
        /// </summary>
        protected string cachedDoverPrefix = "";
        public bool forceAddWarrant = false;
        /// <summary>
        /// Parsed warrant; replaced by checkDovFile, addWarrantDocument and
        /// generateWarrantInternal, and read by updateUPFIOFromWarrantInHeaders.
        /// </summary>
        public WarrantDoc warrantDoc = null;
        /// <summary>
        /// True when the warrant is taken from an existing file rather than generated; set in
        /// checkForWarrantNeeded and read by addWarrantDocument, so the first must run before the
        /// second.
        /// </summary>
        protected bool importWarrant = false;
        /// <summary>
        /// Path of the warrant file chosen for import, normally its copy in the cache folder.
        /// </summary>
        protected string importWarrantFileName = "";

        /// <summary>
        /// Russian culture used to parse dd.MM.yyyy dates for the warrant selection list.
        /// </summary>
        private static CultureInfo nfi = CultureInfo.GetCultureInfo("ru-ru");

        /// <summary>
        /// Runs the whole import of one file and returns true only when a document was inserted.
        /// User cancellations, failed checks and a RegularExceptionWithMessage from any step end it
        /// with false after a message. Other exceptions thrown outside the checking loop propagate
        /// to the caller.
        /// </summary>
        public override bool import(string filename)
        {
            FullFileName = filename;
            try
            {
                FLKWarnings = "";
                checkRecipientEmailDomain = true;
                // Both Debug switches count as on only when the setting equals "true" in any
                // letter case; silent mode later skips the dialog and the folder refresh.
                silentMode = engine.getSetting("Debug", "SilentImport").Equals("true", StringComparison.OrdinalIgnoreCase);
                noFLKMode = engine.getSetting("Debug", "NoFLC").Equals("true", StringComparison.OrdinalIgnoreCase);
                originalFileName = filename;
                cdf = new DefaultImportDocForm();
                cdf.checkWithTesterLink.Visible = isTesterApplicable;
                if (!isPreviewDocEnabled)
                    cdf.previewDocLabel.Enabled = false;
                cdf.EditFileNameBtn.Enabled = isEditingGeneratedFileNameAllowed;
                cdf.plugin = this;
                docstr = null;
                cdf.MsgTextBox.BackColor = Color.BlanchedAlmond;
                cdf.Text = getFormTitle();
                // An empty recipient list stops the import before the file is even read.
                rcpts = fillRecipientsList(cdf.RcptBox);
                if (rcpts.Count == 0)
                {
                    engine.getGUI().showErrorMessage("Не найдено абонентов для такого типа сообщений!");
                    return false;
                }
                // The whole file is kept in content because the same bytes are later written to
                // the filestore.
                content = File.ReadAllBytes(filename);
                string shortName = Path.GetFileName(filename);
                // parseFile may leave its own text in docstr; a false result aborts here without a
                // further message.
                if (!parseFile(Path.GetFileName(shortName), content))
                    return false;
                // Recipient preselection relies on TaxCode1 and IdPol, so it must follow
                // parseFile; onSelectedRecipientChanged is then called explicitly with the
                // resulting index.
                chooseDefaultRecipient();
                onSelectedRecipientChanged(cdf.RcptBox.SelectedIndex);
                internalName = generateInternalFileName(shortName);
                if (docstr == null)
                {
                    // When parsing supplied no text, at most 1048577 bytes are decoded, so a 5 MB
                    // file yields only its first mebibyte plus one byte of preview text.
                    if (content.Length > 1048576)
                        docstr = encoding.GetString(content, 0, 1048577);
                    else
                        docstr = encoding.GetString(content);
                }
                // The text box shows at most 4096 characters, followed by a note that only the
                // first 4 KB are displayed.
                cdf.MsgTextBox.Text = docstr.Length > 4096 ? docstr.Substring(0, 4096) + "\r\n[Выведены первые 4кб файла]" : docstr;
                cdf.SubjectBox.Text = generateDescription();
                cdf.FileInfoPanel.Text = "Файл: " + shortName;
                cdf.FileNameBox.Text = internalName;
                // A null errors list counts as passed; warnings turn the label brown and are shown
                // once more in a message box.
                bool checkPassed = errors == null || errors.Count == 0;
                cdf.flkResultLabel.Visible = true;
                cdf.flkResultLabel.Text = checkPassed ? "Документ прошел встроенный ФЛК (ошибки не обнаружены)" : "Документ не прошел встроенный ФЛК (обнаружены ошибки)";
                cdf.flkResultLabel.ForeColor = checkPassed ? Color.Green : Color.Red;
                if (checkPassed && !string.IsNullOrEmpty(FLKWarnings))
                {
                    cdf.flkResultLabel.ForeColor = Color.Brown;
                    cdf.flkResultLabel.Text = "Имеются предупреждения";
                    CourierGUI.Instance.showWarningMessage("Напоминаем, что при импорте выдавались следующие предупреждения:\r\n" + FLKWarnings);
                }
                // Each pass either shows the dialog, takes the user's recipient and possibly
                // edited file name and runs the checks, or ends the import; a failed check
                // disposes the form and returns false.
                bool repeat = true;
                while (repeat)
                {
                    // In silent mode or under the auto-script runner the dialog is skipped and the
                    // preselected values are used.
                    if (!silentMode && !AutoScripterSettings.IsAutoScriptRunning && cdf.ShowDialog() != DialogResult.OK)
                    {
                        cdf.Dispose();
                        return false;
                    }
                    // Recipient and name are read from the form only now, so
                    // checkImportAvailability sees the user's final choice.
                    recipient = rcpts[cdf.RcptBox.SelectedIndex];
                    internalName = cdf.FileNameBox.Text;
                    try
                    {
                        // The name and duplicate checks run before the warrant and signer hooks,
                        // and any of them throwing cancels the import before anything is written.
                        checkImportAvailability();
                        checkIfAccountWarrantNeeded();
                        checkSignerType();
                        repeat = false;
                    }
                    catch (Exception ex)
                    {
                        RennefenLogger.error("Ошибка импорта", ex);
                        engine.getGUI().showWarningMessage("Файл не может быть импортирован: " + ex.Message);
                        cdf.Dispose();
                        return false;
                    }
                }
                // Nothing is stored before this point; from here the document is inserted and then
                // filled.
                document = new CourierDocument(engine.getDBConnection(), engine);
                // The second argument is true only when the built-in check found no errors and
                // produced no warnings.
                initDocument(internalName, checkPassed && string.IsNullOrEmpty(FLKWarnings));
                selectGroupForPrimaryDocument(false, isDocGroupAutoSelectable());
                // insert must come before writeFile, since the stored file is keyed by the new
                // document's Id.
                document.insert();
                ICourierFilestore filestore = CourierEngine.Instance.getFileStore();
                filestore.writeFile(document.Id, internalName, content);
                addServiceAttachments();
                XmlDocument xmlContent = generateXmlContent();
                // If the content XML cannot be stored, the method returns false without writing
                // history or calling the later hooks.
                if (!document.insertDocContentXML(xmlContent))
                    return false;
                document.addDocHistoryItem("INFO", "IMPORT", "Документ импортирован из файла " + filename);
                // History records whether the check failed or the user went past warnings.
                if (!checkPassed)
                    document.addDocHistoryItem("WARN", "CHECK", "Импортированный документ не прошел форматно-логический контроль!");
                else if (!string.IsNullOrEmpty(FLKWarnings))
                    document.addDocHistoryItem("WARN", "CHECK", "При импорте имелись предупреждения, проигнорированные пользователем!");
                afterDocumentInserted();
                cdf.Dispose();
                importExtraFiles();
                if (!silentMode)
                {
                    // Refreshes the draft folder counters and stores the new document's Id as the
                    // last selected one.
                    engine.getGUI().MainFoldersTree.refreshHotCount(new string[] { "DRAFT", "DRAFT_ALL" });
                    engine.getGUI().lastSelectedDocId = document.Id;
                }
                return true;
            }
            catch (RegularExceptionWithMessage ex)
            {
                CourierGUI.Instance.showWarningMessage("При импорте файла произошла ошибка:\r\n" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Hook called once the document, its file, attachments, XML and history exist; empty here.
        /// </summary>
        protected virtual void afterDocumentInserted()
        {
        }

        /// <summary>
        /// Hook run last among the checks in the dialog loop; throwing from it cancels the import
        /// with a warning.
        /// </summary>
        protected virtual void checkSignerType()
        {
        }

        /// <summary>
        /// Hook run after the form is disposed; empty here.
        /// </summary>
        protected virtual void importExtraFiles()
        {
        }

        /// <summary>
        /// Hook run between the name checks and the signer check; throwing from it shows the
        /// message and cancels the import.
        /// </summary>
        protected virtual void checkIfAccountWarrantNeeded()
        {
        }

        /// <summary>
        /// Caption of the preview form.
        /// </summary>
        protected virtual string getFormTitle()
        {
            return "Импорт файла налоговой отчетности";
        }

        /// <summary>
        /// Hook called right after the file is written to the filestore and before the XML content
        /// is generated.
        /// </summary>
        public virtual void addServiceAttachments()
        {
        }

        public override string getXmlContent()
        {
            return "";
        }

        /// <summary>
        /// Builds the SQL WHERE fragment for candidate tax-office recipients: an optional
        /// one-window code filter, type НО, an optional e-mail domain filter, and neither deleted
        /// nor blocked.
        /// </summary>
        protected override string getTargetAbonentsQuery()
        {
            string query = "";
            string email = engine.LocalOrganization.email;
            if (string.IsNullOrEmpty(email))
            {
                throw new Exception("Учетная запись не настроена (обнаружено незаполненное поле \"Системное Имя\"). Обратитесь, пожалуйста, в Центр поддержки клиентов!");
            }
            // An address without '@' or starting with it has no usable domain, so the query cannot
            // be built.
            int atPos = email.IndexOf("@");
            if (atPos <= 0)
                throw new Exception("Ошибка в поле \"Системное Имя\" абонента в настройках, невозможно определить домен для отбора возможных НО-получателей!");
            // The domain keeps its leading '@', so the filter matches e-mails ending in '@' plus
            // the same domain; apostrophes are stripped because the value is pasted into a SQL
            // literal.
            string domain = email.Substring(email.IndexOf("@")).Replace("'", "");
            query += getAbnFilterForOneWindowMode();
            string domainFilter = " AND ABN_EMAIL LIKE '%" + domain + "' ";
            // When the domain check is switched off, recipients from any domain qualify.
            if (!DefaultCreateDocPlugin.isCheckRcptByDomainNeeded())
                domainFilter = "";
            // SQLFALSE supplies the database adapter's literal for false.
            return query + "ABN_TYPE='НО' " + domainFilter + "AND ABN_DELETED=" + engine.dbAdapter.SQLFALSE + " AND ABN_BLOCKED=" + engine.dbAdapter.SQLFALSE;
        }

        /// <summary>
        /// In one-window mode only the office whose code equals the local organization's КодНО
        /// property qualifies; the fragment ends in AND so it can precede the ABN_TYPE condition.
        /// </summary>
        protected virtual string getAbnFilterForOneWindowMode()
        {
            if (isOneWindowMode())
            {
                string taxCode = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");
                return " ABN_CODE='" + taxCode.Replace("'", "") + "' AND ";
            }
            return "";
        }

        /// <summary>
        /// Preselects and locks the recipient whose code equals TaxCode1, or IdPol when TaxCode1 is
        /// empty; if none matches, the box stays editable with whatever selection it already had.
        /// </summary>
        protected virtual void chooseDefaultRecipient()
        {
            string code = TaxCode1;
            if (string.IsNullOrEmpty(code))
                code = IdPol;
            for (int i = 0; i < rcpts.Count; i++)
            {
                CourierAbonent abonent = rcpts[i];
                if (abonent.code == code)
                {
                    cdf.RcptBox.SelectedIndex = i;
                    cdf.RcptBox.Enabled = false;
                    cdf.AutoRcptInfoLabel.Visible = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Numbers the internal name starting from 1.
        /// </summary>
        public static string generateInternalFileName(string filename, int fileNameLength, string suffix)
        {
            return generateInternalFileName(filename, fileNameLength, suffix, 1);
        }

        /// <summary>
        /// Replaces the last fileNameLength characters before a four-character extension with the
        /// next free number for that prefix and appends suffix. With length 8 and suffix .txt,
        /// REP_A_00000005.xml gives prefix REP_A_ and a LIKE pattern of REP_A_, eight underscores
        /// and .txt. If the largest stored name is REP_A_00000041.txt the result is
        /// REP_A_00000042.txt, and with no usable match it is REP_A_00000001.txt.
        /// </summary>
        public static string generateInternalFileName(string filename, int fileNameLength, string suffix, int startFromNumber)
        {
            string placeholder = "";
            string number = startFromNumber.ToString();
            // Builds one underscore per digit for the LIKE pattern, where each underscore matches
            // any single character, and left-pads the start number with zeros to the same width.
            for (int i = 0; i < fileNameLength; i++)
            {
                placeholder += "_";
                if (number.Length < fileNameLength)
                    number = "0" + number;
            }
            // Assumes the name ends with the numeric part plus a four-character extension such as
            // .xml.
            string prefix = filename.Substring(0, filename.Length - 4 - fileNameLength);
            string pattern = prefix + placeholder + suffix;
            string result = prefix + number + suffix;
            try
            {
                // MAX over the text column acts as a numeric maximum only because all candidates
                // carry equally wide zero-padded numbers.
                string maxName = DBHelper.executeScalar<string>("SELECT MAX(DOC_FILENAME) FROM DOCS WHERE DOC_FILENAME LIKE @param1", new object[] { pattern });
                int numPos = maxName.Length - 4 - fileNameLength;
                // The parsed tail plus one is zero-padded back to the same width; any exception in
                // this block, from a failed lookup or a non-numeric tail, leaves result as the
                // name built from startFromNumber.
                string next = (int.Parse(maxName.Substring(numPos, fileNameLength)) + 1).ToString();
                while (next.Length < fileNameLength)
                    next = "0" + next;
                result = prefix + next + suffix;
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Applies the class's digit count and suffix, which subclasses can change through
        /// FILE_NAME_NUM_LEN and SUFFIX.
        /// </summary>
        protected override string generateInternalFileName(string filename)
        {
            return generateInternalFileName(filename, FILE_NAME_NUM_LEN, SUFFIX);
        }

        /// <summary>
        /// Rejects the chosen name and file before anything is stored; each failure throws
        /// RegularExceptionWithMessage, which the dialog loop in import turns into a warning and a
        /// false result.
        /// </summary>
        protected override void checkImportAvailability()
        {
            Regex mask = new Regex(filemask, RegexOptions.IgnoreCase);
            if (!mask.IsMatch(internalName))
                throw new RegularExceptionWithMessage("Имя файла " + internalName + " не подчиняется форматной маске!", "WARN");
            // Runs after the mask check and before the comparisons, so an override sees the final,
            // possibly edited internal name.
            parseFileName();
            // A non-purged document from this organization with the same file name blocks the
            // import, whatever its state.
            int byName = DBHelper.executeScalar<int>("select count(*) from DOCS where DOC_FILENAME=@param1 and DOC_PURGED=CAST(0 as bit) AND DOC_SENDER_ABN_ID=@param2", new object[] { internalName, engine.LocalOrganization.Id });
            if (byName > 0)
            {
                throw new RegularExceptionWithMessage("Документ с таким именем файла уже импортирован в программу.\r\nВ случае, если уже импортированный файл еще не отправлен или не получен ответ - доведите документооборот до конца.\r\nЕсли он удален в корзину, чтобы импортировать новую версию - удалите его из корзины (невосстановимо)\r\nЕсли же файл был отвергнут в НО, то попытайтесь заново выгрузить его из программы подготовки - это приведет к генерации нового имени/ИдФайл.", "WARN");
            }
            // ИдФайл must be unique among this organization's documents that are not purged,
            // deleted or rejected, so a rejected file can be imported again with the same ИдФайл.
            int byIdFile = DBHelper.executeScalar<int>("select count(*) from DOC_HEADERS\r\n                join DOCS on DOC_ID = HEADER_DOC_ID\r\n                where HEADER_NAME='ИдФайл'\r\n                    and HEADER_VALUE=@param1 and DOC_PURGED=CAST(0 as bit)\r\n                    and DOC_STATE!='DELETED'\r\n                    and DOC_EXT_STATE!='REJECTED' AND DOC_SENDER_ABN_ID=@param2", new object[] { IdFile, engine.LocalOrganization.Id });
            if (byIdFile > 0)
                throw new RegularExceptionWithMessage("документ с таким ИдФайл уже существует", "WARN");
            // For names starting with ДОХОД_, the receiver id is taken from TaxCode1 instead of
            // the parsed value.
            if (internalName.StartsWith("ДОХОД_"))
                IdPol = TaxCode1;
            // The receiving office in the file must equal the final office code in the name.
            if (!IdPol.Equals(TaxCode2))
                throw new RegularExceptionWithMessage("ИдПол [" + IdPol + "] в файле не соответствует коду НО в имени файла [" + TaxCode2 + "]", "WARN");
            // Different intermediate and final office codes are accepted only in one-window mode
            // or when isION503FakeOneWindow returns true.
            if (!isOneWindowMode() && TaxCode1 != TaxCode2 && !isION503FakeOneWindow())
            {
                throw new RegularExceptionWithMessage("Коды промежуточного НО " + TaxCode1 + " и конечного НО " + TaxCode2 + " не совпадают, что допускается только в режиме Одного Окна!", "WARN");
            }
            // The sender part of the name must begin with the local organization's code.
            if (!senderINNKPP.StartsWith(engine.LocalOrganization.code))
                throw new RegularExceptionWithMessage("В имени файла не присутствует ИНН Вашей организации: " + engine.LocalOrganization.code, "WARN");
            // The selected recipient must be the intermediate office unless the ION503 override
            // applies.
            if (!recipient.code.Equals(TaxCode1) && !isION503FakeOneWindow())
                throw new RegularExceptionWithMessage("Код НО выбранного получателя [" + recipient.code + "] не совпадает с первым кодом НО в имени файла: " + TaxCode1, "WARN");
        }

        /// <summary>
        /// Override hook that relaxes both office-code checks above; false here.
        /// </summary>
        protected virtual bool isION503FakeOneWindow()
        {
            return false;
        }

        /// <summary>
        /// Hook called inside checkImportAvailability after the mask check; empty here.
        /// </summary>
        protected virtual void parseFileName()
        {
        }

        /// <summary>
        /// Finds the imported warrant for a principal INN/KPP and leaves its cache path in
        /// importWarrantFileName, throwing RegularExceptionWithMessage when none can be obtained. A
        /// cached copy is checked first and, if ConfirmCached allows, shown for confirmation.
        /// Without a usable copy the file is found automatically under auto-script or picked by the
        /// user, then copied into the cache and checked once more.
        /// </summary>
        protected virtual void checkIfWarrantExists(string doveritelINN, string doveritelKPP)
        {
            string warrantsDir = Application.StartupPath + "\\warrants\\";
            // The cache name is cachedDoverPrefix + INN + KPP + .xml, one file per principal and
            // KPP.
            string cachedFile = warrantsDir + cachedDoverPrefix + doveritelINN + doveritelKPP + ".xml";
            if (!Directory.Exists(warrantsDir))
                Directory.CreateDirectory(warrantsDir);
            CourierGUI gui = CourierEngine.Instance.getGUI();
            string selectedFile = null;
            importWarrantFileName = null;
            byte[] dovContent = null;
            if (File.Exists(cachedFile))
            {
                importWarrantFileName = cachedFile;
                dovContent = File.ReadAllBytes(cachedFile);
                // An invalid cached file is deleted only with the user's consent; if kept, it is
                // not replaced and goes on to the final check below.
                if (!checkDovFile(cachedFile, dovContent, doveritelINN, doveritelKPP))
                {
                    if (gui.showConfirmDlg("Удалить ошибочную доверенность из кэша (Вы сможете затем выбрать актуальную из файловой системы)?"))
                        File.Delete(cachedFile);
                }
                else
                {
                    // Under the auto-script runner a valid cached file is accepted without being
                    // shown.
                    bool confirmCached = CourierEngine.Instance.getBoolSetting("Dover", "ConfirmCached", true);
                    if (confirmCached && !AutoScripterSettings.IsAutoScriptRunning)
                    {
                        MNSFileViewerUtil.viewXMLMNSFile(cachedFile, dovContent, true, "");
                        // Cancel deletes the cached copy so the next block asks for another file.
                        if (!gui.showConfirmDlg("Подтвердите, что эта доверенность - актуальная (или нажмите \"Отмена\" для удаления ее из кэша и выбора другой)."))
                            File.Delete(cachedFile);
                    }
                }
            }
            // Reached both when no cache existed and when the block above has just deleted it.
            if (!File.Exists(cachedFile))
            {
                if (AutoScripterSettings.IsAutoScriptRunning)
                {
                    // Auto-script mode looks in a Warrants subfolder next to the imported file,
                    // preferring an INN_KPP and then an INN subfolder when they exist.
                    string importDir = Path.GetDirectoryName(FullFileName);
                    string searchDir = importDir + "\\Warrants";
                    if (!Directory.Exists(searchDir))
                        throw new RegularExceptionWithMessage("Не обнаружен подкаталог Warrants в каталоге импорта [" + importDir + "], из которого должна быть импортирована доверенность!", "WARN");
                    string candidateDir = searchDir + "/" + doveritelINN + "_" + doveritelKPP;
                    if (Directory.Exists(candidateDir))
                        searchDir = candidateDir;
                    else
                    {
                        candidateDir = searchDir + "/" + doveritelINN;
                        if (Directory.Exists(candidateDir))
                            searchDir = candidateDir;
                    }
                    // The open-dialog filter is turned into file masks; a file matched by several
                    // masks is listed once.
                    string fileMask = FileUtils.getMaskFromFilter(getDoverFilenameFilter());
                    List<string> found = new List<string>();
                    foreach (string singleMask in fileMask.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        foreach (string file in Directory.EnumerateFiles(searchDir, singleMask))
                        {
                            if (!found.Contains(file))
                                found.Add(file);
                        }
                    }
                    if (found.Count == 0)
                        throw new RegularExceptionWithMessage("В подкаталоге [" + searchDir + "] не обнаружили ни одной подходящей доверенности по маске " + fileMask, "WARN");
                    // With several matches the first one found is used, and the count is only
                    // logged.
                    if (found.Count > 1)
                        RennefenLogger.info("Обнаружили доверенностей: " + found.Count + ", используем первую...");
                    selectedFile = found[0];
                    RennefenLogger.info("Используем файл доверенности " + selectedFile);
                    dovContent = File.ReadAllBytes(selectedFile);
                }
                else
                {
                    // Interactive mode repeats until the user confirms a viewed file or declines
                    // to choose again, which throws.
                    while (true)
                    {
                        CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
                        string kpp = localOrg.getExtProperty("КПП");
                        string kppText = string.IsNullOrEmpty(kpp) ? "" : " КПП " + kpp;
                        // The hint about the INN-only filter is added only when the organization
                        // has a КПП.
                        string hint = string.IsNullOrEmpty(kpp) ? "" : "Если Вы не видите в списке ни одной доверенности, значит, у Вас нет файла с нужной парой ИННКПП УП в имени. Вы можете выбрать второй фильтр, без КПП, но в этом случае с большой вероятностью документ будет отвергнут в НО.\r\n";
                        selectedFile = GenericArmGUI.showOpenFileDlg("Выберите файл доверенности для ИНН " + localOrg.code + kppText, getDoverFilenameFilter());
                        if (string.IsNullOrEmpty(selectedFile))
                        {
                            if (!gui.showWarningDlgYesNo("Вы не указали файл доверенности.\r\n" + hint + "Хотите выбрать доверенность заново?"))
                                throw new RegularExceptionWithMessage("Не выбран файл доверенности, импорт прерван пользователем.", "WARN");
                        }
                        else
                        {
                            dovContent = File.ReadAllBytes(selectedFile);
                            MNSFileViewerUtil.viewXMLMNSFile(selectedFile, dovContent, true, "");
                            if (gui.showConfirmDlg("Подтвердите, что Вы выбрали нужную доверенность (или нажмите \"Отмена\" для выбора другой)."))
                                break;
                        }
                    }
                }
                // The chosen file becomes the cached copy, so later imports for this principal
                // find it first.
                File.Copy(selectedFile, cachedFile);
                importWarrantFileName = cachedFile;
            }
            // Every path that gets here is checked; a failure removes the cached copy so the next
            // attempt asks for a file again.
            if (!checkDovFile(selectedFile, dovContent, doveritelINN, doveritelKPP))
            {
                File.Delete(cachedFile);
                throw new RegularExceptionWithMessage("Не смогли приложить сведения о доверенности из-за ошибок в ней!", "WARN");
            }
        }

        /// <summary>
        /// Builds an open-file filter of description|mask pairs for files named ON_DOV_*_&lt;INN or
        /// INN+KPP&gt;_*.xml. A 12-digit code gets one INN filter. Otherwise the first filter uses
        /// the code plus КПП, or the fifth underscore-separated part of internalName when it has at
        /// least five parts, and the second accepts the code followed by any nine characters.
        /// </summary>
        protected virtual string getDoverFilenameFilter()
        {
            CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
            string innKpp = localOrg.code + (localOrg.code.Length == 10 ? localOrg.getExtProperty("КПП") : "");
            if (localOrg.code.Length == 12)
                return "Файлы доверенности|ON_DOV_*_" + localOrg.code + "_*.xml";
            if (!string.IsNullOrEmpty(internalName))
            {
                string[] parts = internalName.Split("_".ToCharArray());
                if (parts.Length >= 5)
                    innKpp = parts[4];
            }
            return "Файлы доверенности (совпадение ИНН-КПП УП)|ON_DOV_*_" + innKpp + "_*.xml|Файлы доверенности (совпадение ИНН УП)|ON_DOV_*_" + localOrg.code + "?????????_*.xml";
        }

        /// <summary>
        /// Validates the warrant against the XSD in the schema folder; with schema errors the user
        /// decides whether to go on, and any exception during the check gives false.
        /// </summary>
        public virtual bool checkDovFileWithXSD(byte[] dovcontent)
        {
            try
            {
                List<string> xsdErrors = XmlUtil.xsdCheck(dovcontent, Path.Combine(CourierEngine.Instance.XsdFolderPath, getWarrantXsdName()), null);
                if (xsdErrors.Count > 0)
                {
                    string text = "";
                    foreach (string error in xsdErrors)
                        text = text + "- " + error + "\r\n";
                    return GenericArmGUI.getInstance().showWarningDlg("В сведениях о доверенности найдены ошибки (файл неверно сгенерирован сторонним ПО либо использованы некорректные данные для генерации):\r\n" + text + "\r\nВсе равно использовать файл доверенности (вероятен отказ в приеме отчетности на стороне НО)?");
                }
                return true;
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showErrorMessage("В ходе проверки файла сведений о доверенности произошла ошибка", ex);
                return false;
            }
        }

        /// <summary>
        /// Schema file name, relative to XsdFolderPath.
        /// </summary>
        protected virtual string getWarrantXsdName()
        {
            return WarrantUtils.DOVER_SCHEMA_NAME;
        }

        /// <summary>
        /// Runs the XSD check, then WarrantDoc.checkWarrant against the expected principal INN/KPP;
        /// the parsed warrant lands in warrantDoc before the error text is examined.
        /// </summary>
        public virtual bool checkDovFile(string fname, byte[] dovcontent, string doveritelINN, string doveritelKPP)
        {
            if (!checkDovFileWithXSD(dovcontent))
                return false;
            AbonentInfo principal = new AbonentInfo();
            principal.inn = doveritelINN;
            principal.kpp = doveritelKPP;
            string errorText = WarrantDoc.checkWarrant(dovcontent, principal, out warrantDoc);
            if (!string.IsNullOrEmpty(errorText))
            {
                GenericArmGUI.getInstance().showErrorMessage("В ходе проверки файла доверенности выявлены следующие ошибки:\r\n" + errorText);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shorthand that passes signer type "1".
        /// </summary>
        public virtual bool checkForWarrantNeeded(string innNP, string kppNP, string podpFIO, out CourierAbonent doveritel, bool showInfoMsg = true)
        {
            return checkForWarrantNeeded(innNP, kppNP, podpFIO, "1", out doveritel, showInfoMsg);
        }

        /// <summary>
        /// Decides whether the document needs a warrant and prepares it, returning false when none
        /// is needed. A foreign INN requires representative mode (РежимУП) unless
        /// isCheckINNNPBypassed; an own INN needs one only when isWarrantToMyOwnDocsNeeded says so.
        /// Dover/Action, or the user when it is neither generate nor import, picks importing a file
        /// (doveritel stays null) or generating from a principal record, whose dates are checked
        /// here.
        /// </summary>
        public virtual bool checkForWarrantNeeded(string innNP, string kppNP, string podpisantFIO, string signerType, out CourierAbonent doveritel, bool showInfoMsg = true)
        {
            CourierEngine courierEngine = CourierEngine.Instance;
            bool ownWarrantNeeded = isWarrantToMyOwnDocsNeeded(courierEngine, podpisantFIO, signerType);
            IFormatProvider culture = CultureInfo.GetCultureInfo("en-US");
            doveritel = null;
            // An empty INN becomes twelve zeros, so it is handled like a foreign INN unless the
            // organization code is that same string.
            if (string.IsNullOrEmpty(innNP))
                innNP = "000000000000";
            // With the bypass on, a foreign INN is treated like the organization's own and reaches
            // the own-warrant decision.
            if (innNP != courierEngine.LocalOrganization.code && !isCheckINNNPBypassed())
            {
                bool representativeMode = courierEngine.LocalOrganization.getExtProperty("РежимУП").ToLower() == "true";
                if (!representativeMode)
                    throw new RegularExceptionWithMessage("ИНН " + innNP + " не совпадает с ИНН Вашей организации, это допускается только в режиме Уполномоченного Представителя!", "WARN");
            }
            else if (!ownWarrantNeeded)
            {
                return false;
            }
            importWarrantFileName = null;
            // Action is compared in lower case: generate or import fixes the choice, and any other
            // value asks the user each time.
            string action = courierEngine.getSetting("Dover", "Action").ToLower();
            if (action.Equals("generate"))
                importWarrant = false;
            else if (action.Equals("import"))
                importWarrant = true;
            else
                importWarrant = CourierGUI.Instance.showConfirmDlgYesNo("Если хотите импортировать и приложить к отчётности уже созданный файл доверенности, нажмите кнопку \"Да\".\r\nВ противном случае нажмите кнопку \"Нет\", и программа сама создаст файл доверенности на основании введённых данных (сведения об УП и Представляемом Лице обязаны быть заполнены полностью и корректно!).");
            if (importWarrant)
            {
                // Import path: only the file is found and checked here; it is attached later by
                // addWarrantDocument.
                checkIfWarrantExists(innNP, kppNP);
                return true;
            }
            // Generate path: findPredstLico throws when no principal exists and may return null
            // when the selection is cancelled.
            doveritel = findPredstLico(innNP, kppNP, podpisantFIO);
            if (doveritel == null)
                throw new Exception("Не выбран абонент (Представляемое Лицо)");
            string fromDateText = doveritel.getExtProperty("WarrantFromDate");
            if (string.IsNullOrEmpty(fromDateText))
            {
                throw new Exception("Предположительно, данные доверенности для представляемого лица с ИНН " + innNP + " не заполнены!");
            }
            string warrantNum = doveritel.getExtProperty("WarrantNum");
            // A warrant without a number is reported as БН.
            if (string.IsNullOrEmpty(warrantNum))
                warrantNum = "БН";
            DateTime fromDate = DateTime.ParseExact(fromDateText, "dd.MM.yyyy", culture);
            string toDateText = doveritel.getExtProperty("WarrantToDate");
            DateTime? toDate = null;
            if (!string.IsNullOrEmpty(toDateText))
                toDate = DateTime.ParseExact(toDateText, "dd.MM.yyyy", culture);
            // The warrant is valid from its start date through its end date inclusive, so one
            // ending today still passes; without an end date only the start is checked.
            if (fromDate > DateTime.Now.Date || (toDate.HasValue && toDate.Value < DateTime.Now.Date))
            {
                throw new Exception("Срок действия доверенности истек либо еще не наступил:\r\nДоверенность №" + warrantNum + ", период действия с " + fromDate.ToString("dd.MM.yyyy") + (toDate.HasValue ? " по " + toDate.Value.ToString("dd.MM.yyyy") : "") + " от представляемого лица ИНН " + innNP + " " + doveritel.Name);
            }
            // The never-ask key is built per principal INN and KPP, so hiding the notice for one
            // principal does not hide it for others.
            string neverAskKey = "DOVER_INFO_MSG" + innNP + "_" + kppNP;
            if (showInfoMsg && courierEngine.getBoolSetting("Dover", "ConfirmGenerated", true))
            {
                CourierEngine.Instance.getGUI().showMessage("Отправляем отчетность согласно доверенности №" + warrantNum + ", период действия с " + fromDate.ToString("dd.MM.yyyy") + (toDate.HasValue ? " по " + toDate.Value.ToString("dd.MM.yyyy") : "") + " от представляемого лица ИНН " + innNP + " " + doveritel.Name,
                    new CustomDialogBox.NeverAskAgainInfo { Key = neverAskKey, Text = "Не выводить больше сообщение по доверенности ПЛ ИНН " + innNP + (string.IsNullOrEmpty(kppNP) ? "" : " КПП " + kppNP) });
            }
            return true;
        }

        /// <summary>
        /// Override hook that lets a foreign INN pass without representative mode; false here.
        /// </summary>
        protected virtual bool isCheckINNNPBypassed()
        {
            return false;
        }

        /// <summary>
        /// Chooses the principal (ПредстЛицо) record for an INN, KPP and signer name. Records are
        /// first filtered by KPP in up to two passes, then narrowed to those whose signer name
        /// matches. A single survivor is returned at once; otherwise a remembered earlier choice or
        /// the selection dialog decides.
        /// </summary>
        public virtual CourierAbonent findPredstLico(string innNP, string kppNP, string podpisantFIO)
        {
            List<CourierAbonent> candidates;
            CourierAbonent selected = null;
            // Without a KPP, every active record with the INN is a candidate.
            if (string.IsNullOrEmpty(kppNP))
            {
                candidates = AGenericDBRecord.getAll<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE='ПредстЛицо' AND ABN_DELETED=0 AND ABN_BLOCKED=0", "ABN_ID", new object[] { innNP });
            }
            else
            {
                List<CourierAbonent> all = AGenericDBRecord.getAll<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE='ПредстЛицо' AND ABN_DELETED=0 AND ABN_BLOCKED=0", "ABN_ID", new object[] { innNP });
                candidates = new List<CourierAbonent>();
                foreach (CourierAbonent dov in all)
                {
                    if (isPredstLicSuitableByKPP(dov, kppNP, false))
                    {
                        // A candidate's КПП property may be replaced by the requested one here;
                        // see fixDoverKPPIfNeeded.
                        fixDoverKPPIfNeeded(dov, kppNP);
                        candidates.Add(dov);
                    }
                }
                // The second pass also admits records with KPP 000000000 and no KPP list, and runs
                // only when the stricter pass found none.
                if (candidates.Count == 0)
                {
                    foreach (CourierAbonent dov in all)
                    {
                        if (isPredstLicSuitableByKPP(dov, kppNP, true))
                        {
                            fixDoverKPPIfNeeded(dov, kppNP);
                            candidates.Add(dov);
                        }
                    }
                }
            }
            RennefenLogger.infoDevMode(string.Format("ФИО подписанта из файла: {0}, найдено доверенностей без фильтрации по ФИО: {1}", podpisantFIO, candidates.Count));
            if (candidates.Count == 0)
            {
                string message = "Не обнаружен абонент (Представляемое Лицо) с ИНН " + innNP + (string.IsNullOrEmpty(kppNP) ? "" : " и КПП " + kppNP);
                throw new Exception(message);
            }
            List<CourierAbonent> bySigner = new List<CourierAbonent>();
            if (!string.IsNullOrEmpty(podpisantFIO))
            {
                RennefenLogger.infoDevMode("Пытаемся найти доверенность для подписанта " + podpisantFIO);
                // Commas in the signer name become spaces, so Last,First,Middle equals Last First
                // Middle, ignoring case.
                string signerFIO = podpisantFIO.Replace(',', ' ').Trim();
                CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
                string defaultFIO = (localOrg.getExtProperty("ExtInfo/LastName1") + " " + localOrg.getExtProperty("ExtInfo/FirstName1") + " " + localOrg.getExtProperty("ExtInfo/MiddleName1")).Trim();
                foreach (CourierAbonent dov in candidates)
                {
                    string signerRef = dov.getExtProperty("ПодписантУП");
                    CourierRefEntry person = CourierEngine.Instance.Reference.get(signerRef, "Физлица");
                    // A record whose ПодписантУП reference is not found in Физлица is compared
                    // with the organization's own head name.
                    string dovFIO = person == null ? defaultFIO : (person.Value + " " + person.Val2 + " " + person.Val3).Trim();
                    if (signerFIO.Equals(dovFIO, StringComparison.InvariantCultureIgnoreCase))
                    {
                        bySigner.Add(dov);
                        RennefenLogger.infoDevMode("Добавили доверенность #" + dov.getExtProperty("WarrantNum") + " для подписанта");
                    }
                    else
                    {
                        RennefenLogger.infoDevMode("Пропустили доверенность #" + dov.getExtProperty("WarrantNum") + " для подписанта, по ФИО " + dovFIO);
                    }
                }
                RennefenLogger.infoDevMode(string.Format("Найдено доверенностей после фильтрации по ФИО: {0}", bySigner.Count));
            }
            // If no record matches the signer, all KPP-matched candidates remain.
            if (bySigner.Count > 0)
            {
                RennefenLogger.infoDevMode("Нашли доверенности для подписанта, отбираем только их...");
                candidates = bySigner;
            }
            if (candidates.Count == 1)
            {
                selected = candidates[0];
            }
            else
            {
                object lastDoveritelId;
                // With RememberLastSelectedDover on, a choice stored by an earlier call is reused
                // without asking when it is among the current candidates.
                if (CourierEngine.Instance.getBoolSetting("Dover", "RememberLastSelectedDover", false) && multiDocContext.TryGetValue(LAST_SELECTED_DOVERITEL_ID, out lastDoveritelId))
                {
                    CourierAbonent remembered = candidates.Where(p => p.Id == (int)lastDoveritelId).FirstOrDefault();
                    if (remembered != null)
                        return remembered;
                }
                // A cancelled dialog yields null, which is returned and not stored.
                selected = selectDover(candidates, podpisantFIO);
                if (selected != null)
                    multiDocContext[LAST_SELECTED_DOVERITEL_ID] = selected.Id;
            }
            return selected;
        }

        /// <summary>
        /// For a principal with KPP 000000000 or the ДоверПодменаКПП flag set, puts the document's
        /// KPP into its КПП property, so later reads on this object return that KPP.
        /// </summary>
        private static void fixDoverKPPIfNeeded(CourierAbonent dov, string kppNP)
        {
            string kpp = dov.getExtProperty("КПП");
            if (kpp == "000000000" || dov.getExtProperty("ДоверПодменаКПП").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                dov.setExtInfoProperty("КПП", kppNP, false);
            }
        }

        /// <summary>
        /// Tells whether a principal fits the document KPP. An equal KPP or the SelectOtherKPP
        /// setting accepts at once; otherwise the ДоверСписокКПП list is tried. In zero-KPP mode a
        /// record with KPP 000000000 and an empty list also fits.
        /// </summary>
        private bool isPredstLicSuitableByKPP(CourierAbonent dov, string kppNP, bool isZeroKPPMode)
        {
            string kpp = dov.getExtProperty("КПП");
            bool suitable = kpp == kppNP || engine.getBoolSetting("Dover", "SelectOtherKPP", false);
            if (suitable)
                return true;
            // The list may be separated by semicolons, commas or line breaks; empty entries are
            // dropped.
            List<string> kppList = dov.getExtProperty("ДоверСписокКПП").Split(";,\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            if (isZeroKPPMode && kpp == "000000000" && kppList.Count() == 0)
                return true;
            if (kppList.Count() > 0)
            {
                foreach (string pattern in kppList)
                {
                    // Patterns containing * become anchored regexes with * as any run and ? as one
                    // character, so 7701* matches 770101001; patterns without * must equal the KPP
                    // exactly.
                    if (pattern.IndexOf("*") >= 0)
                    {
                        string regex = "^" + Regex.Escape(pattern).Replace("\\?", ".").Replace("\\*", ".*") + "$";
                        if (Regex.IsMatch(kppNP, regex))
                            suitable = true;
                    }
                    else if (pattern == kppNP)
                    {
                        suitable = true;
                    }
                    if (suitable)
                        break;
                }
            }
            return suitable;
        }

        /// <summary>
        /// Lists the candidates with warrant number, KPP, office code, signer name and dates; the
        /// result of selectItem is cast with as, so anything other than a principal record gives
        /// null.
        /// </summary>
        public static CourierAbonent selectDover(List<CourierAbonent> dovs, string podpisantFIO)
        {
            using (SelectListItemForm form = new SelectListItemForm())
            {
                form.fillColumns(new string[] { "Номер доверенности", "КПП", "Код НО", "ФИО", "Начало", "Конец" });
                foreach (ColumnHeader column in form.list.Columns)
                {
                    column.TextAlign = HorizontalAlignment.Center;
                }
                CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
                string defaultFIO = (localOrg.getExtProperty("ExtInfo/LastName1") + " " + localOrg.getExtProperty("ExtInfo/FirstName1") + " " + localOrg.getExtProperty("ExtInfo/MiddleName1")).Trim();
                foreach (CourierAbonent dov in dovs)
                {
                    ListViewItem item = new ListViewItem(dov.getExtProperty("WarrantNum"));
                    string signerRef = dov.getExtProperty("ПодписантУП");
                    item.SubItems.Add(dov.getExtProperty("КПП"));
                    item.SubItems.Add(dov.getExtProperty("КодНО"));
                    CourierRefEntry person = CourierEngine.Instance.Reference.get(signerRef, "Физлица");
                    string fio = person == null ? defaultFIO : (person.Value + " " + person.Val2 + " " + person.Val3).Trim();
                    ListViewItem.ListViewSubItem subItem = item.SubItems.Add(fio);
                    // A signer name matching the file's signer is shown in blue.
                    if (!string.IsNullOrEmpty(podpisantFIO) && podpisantFIO.Replace(',', ' ').Equals(fio, StringComparison.InvariantCultureIgnoreCase))
                    {
                        subItem.ForeColor = Color.Blue;
                    }
                    string fromDate = dov.getExtProperty("WarrantFromDate");
                    subItem = item.SubItems.Add(fromDate);
                    // The parsed date, or null, is kept in the sub-item's Tag alongside the
                    // displayed text.
                    subItem.Tag = getDateSafe(fromDate);
                    // Dates that make the warrant not yet valid or expired, or that cannot be
                    // read, are shown in red.
                    if (!checkDate(fromDate, true, false))
                        subItem.ForeColor = Color.Red;
                    string toDate = dov.getExtProperty("WarrantToDate");
                    subItem = item.SubItems.Add(toDate);
                    subItem.Tag = getDateSafe(toDate);
                    if (!checkDate(toDate, false, true))
                        subItem.ForeColor = Color.Red;
                    item.Tag = dov;
                    form.list.Items.Add(item);
                }
                return form.selectItem() as CourierAbonent;
            }
        }

        /// <summary>
        /// Parses dd.MM.yyyy and returns null for empty or unparsable text instead of throwing.
        /// </summary>
        private static DateTime? getDateSafe(string date)
        {
            try
            {
                if (string.IsNullOrEmpty(date))
                    return null;
                return DateTime.ParseExact(date, "dd.MM.yyyy", nfi);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true for an empty date; a start date must not lie after today, an end date must
        /// not lie before it, and unparsable text counts as invalid.
        /// </summary>
        private static bool checkDate(string date, bool isFrom, bool isTo)
        {
            if (string.IsNullOrEmpty(date))
                return true;
            try
            {
                DateTime value = DateTime.ParseExact(date, "dd.MM.yyyy", nfi);
                if (isFrom)
                    return value.CompareTo(DateTime.Today) <= 0;
                if (isTo)
                    return value.CompareTo(DateTime.Today) >= 0;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Delegates to CourierAbonentNP.isAddOwnWarrantNeeded with the local organization, signer
        /// name and signer type.
        /// </summary>
        protected virtual bool isWarrantToMyOwnDocsNeeded(CourierEngine engine, string signerFIO, string signerType)
        {
            bool needed = CourierAbonentNP.isAddOwnWarrantNeeded(CourierEngine.Instance.LocalOrganization, signerFIO, signerType);
            return needed;
        }

        /// <summary>
        /// Attaches the warrant to the inserted document using the mode chosen earlier in
        /// checkForWarrantNeeded. Import mode reloads the stored file, gives it a fresh ИдФайл and
        /// target office code, and checks its representative data. Generate mode builds it from the
        /// principal record, validates it, saves a copy and may ask for confirmation. Both then
        /// write the УПФИО header, compare file-name KPPs and attach the file named after its
        /// ИдФайл.
        /// </summary>
        public virtual void addWarrantDocument(CourierAbonent predstLico, string taxcode1, string taxcode2)
        {
            if (importWarrant)
            {
                string warrantFile = importWarrantFileName;
                // When a principal is given, the file is read from the warrants folder under the
                // working directory by code plus КПП, instead of from the remembered import path.
                if (predstLico != null)
                {
                    warrantFile = ".\\warrants\\" + predstLico.code + predstLico.getExtProperty("КПП") + ".xml";
                }
                XmlDocument xml = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched while loading.
                xml.XmlResolver = null;
                xml.Load(warrantFile);
                string idFile = xml.DocumentElement.Attributes["ИдФайл"].Value;
                // ИдФайл is split on underscores and must have at least five parts.
                string[] parts = idFile.Split(new char[] { '_' });
                if (parts.Length < 5)
                    throw new RegularExceptionWithMessage("ИдФайл доверенности [" + idFile + "] не содержит нужное количество элементов!", "WARN");
                // With seven parts, parts 0 and 1 stay, 2 and 3 become the two office codes, 4 the
                // INN/KPP from the document's file name, 5 today's date as yyyyMMdd and 6 a new
                // GUID, giving every attachment a new identifier.
                parts[parts.Length - 1] = Guid.NewGuid().ToString();
                parts[parts.Length - 2] = DateTime.Now.ToString("yyyyMMdd");
                parts[2] = taxcode1;
                parts[3] = taxcode2;
                parts[4] = WarrantUtils.getINNKPPFromFilename(document.filename);
                idFile = "";
                // Parts are rejoined with underscores; the leading one is cut off below.
                foreach (string part in parts)
                {
                    idFile = idFile + "_" + part;
                }
                idFile = idFile.Substring(1);
                xml.DocumentElement.Attributes["ИдФайл"].Value = idFile;
                XmlNodeList docNodes = xml.GetElementsByTagName("Документ");
                if (docNodes.Count > 0)
                {
                    // Only the first Документ element gets the final office code.
                    docNodes[0].Attributes["КодНО"].Value = taxcode2;
                }
                RennefenLogger.info("Сгенерировали уникальный ИдФайл доверенности " + idFile);
                // The file is saved in Windows-1251 and reparsed, so warrantDoc reflects the
                // rewritten content.
                byte[] warrantBytes = XmlUtil.getXmlByteArray(xml, Encoding.GetEncoding("Windows-1251"), false, " ");
                warrantDoc = new WarrantDoc();
                warrantDoc.parse(warrantBytes);
                string representativeInnKpp = parts[4];
                // The representative's INN inside the warrant must equal the organization's code.
                if (warrantDoc.accRepresentative != null && !warrantDoc.accRepresentative.inn.Equals(engine.LocalOrganization.code))
                {
                    throw new RegularExceptionWithMessage(string.Format("Расхождение ИНН УП {0} внутри доверенности и в учетной записи АРМ {1}!", warrantDoc.accRepresentative.inn, engine.LocalOrganization.code), "WARN");
                }
                if (!representativeInnKpp.StartsWith(engine.LocalOrganization.code))
                {
                    throw new RegularExceptionWithMessage(string.Format("Расхождение ИНН/КПП УП {0} в имени файла доверенности и в учетной записи АРМ {1}!", representativeInnKpp, engine.LocalOrganization.code), "WARN");
                }
                // A 19-character INN/KPP (10-digit INN plus 9-digit KPP) must end with the
                // representative's KPP from inside the file, or the user must agree to go on.
                if (representativeInnKpp.Length == 19 && warrantDoc.accRepresentative != null && !representativeInnKpp.EndsWith(warrantDoc.accRepresentative.kpp))
                {
                    if (!GenericArmGUI.getInstance().showWarningDlg("ИННКПП в имени доверенности (" + representativeInnKpp + ") не соответствует КПП УП внутри файла (" + warrantDoc.accRepresentative.kpp + ").\r\nЭто скорее всего приведет к отказу в приеме отчетности. Рекомендуется повторить процедуру, указав новую доверенность. Продолжить с имеющейся?"))
                    {
                        throw new RegularExceptionWithMessage("Расхождение данных в доверенности (КПП в имени файла и внутри доверенности).", "WARN");
                    }
                }
                updateUPFIOFromWarrantInHeaders();
                checkKPPInDover(document.filename, idFile + ".xml");
                checkDovFileExtra(warrantBytes);
                document.attachFile(idFile + ".xml", warrantBytes, "доверенность", TextUtils.getGUIDNoDashes(), true);
            }
            else
            {
                IFormatProvider culture = CultureInfo.GetCultureInfo("en-US");
                string toDate = predstLico.getExtProperty("WarrantToDate");
                // An end date before the current moment triggers a warning the user can override.
                if (!string.IsNullOrEmpty(toDate) && DateTime.ParseExact(toDate, "dd.MM.yyyy", culture).CompareTo(DateTime.Now) < 0)
                {
                    if (!CourierGUI.Instance.showWarningDlg("Скорее всего, доверенность просрочена (срок действия истек " + toDate + ").\r\nВсе равно продолжить?"))
                        throw new Exception("Срок действия доверенности, согласно введенным данным Предст.Лица, истек!");
                }
                MemoryFile warrantFile = generateWarrantInternal(predstLico, taxcode1, taxcode2);
                // The generated file goes through the same XSD check as imported ones, and a false
                // result stops the import.
                if (!checkDovFileWithXSD(warrantFile.Content))
                    throw new Exception("Ошибка в сгенерированном файле доверенности - внимательно проверьте все данные организации УП и Предст.Лица, в особенности Адреса, ФИО Руководителя, номер доверенности и т.д., а затем повторите импорт!");
                checkDovFileExtra(warrantFile.Content);
                string warrantsDir = Path.Combine(CourierEngine.Instance.ProgramDirectory, "warrants");
                if (!Directory.Exists(warrantsDir))
                    Directory.CreateDirectory(warrantsDir);
                // The saved copy is named only by the principal's code, so each generation
                // overwrites it.
                string savedFile = Path.Combine(warrantsDir, predstLico.code + ".xml");
                File.WriteAllBytes(savedFile, warrantFile.Content);
                if (!AutoScripterSettings.IsAutoScriptRunning && engine.getBoolSetting("Dover", "ConfirmGenerated", true))
                {
                    string kpp = predstLico.getExtProperty("КПП");
                    string neverAskKey = "CHECK_DOVER_ASK" + predstLico.code + "_" + kpp;
                    DialogResult storedAnswer;
                    // A stored OK answer for this principal and KPP skips viewing; otherwise any
                    // other stored answer is removed before asking again.
                    if (CustomDialogBox.NeverAskAgainStore.TryGetValue(neverAskKey, out storedAnswer) && storedAnswer == DialogResult.OK)
                    {
                        RennefenLogger.info("Считаем корректной доверенность для " + predstLico.code + " " + kpp + ", поскольку клиент установил флажок запоминания положительного ответа!");
                    }
                    else
                    {
                        CustomDialogBox.NeverAskAgainStore.Remove(neverAskKey);
                        MNSFileViewerUtil.viewXMLMNSFile(savedFile, warrantFile.Content, true, "");
                        if (!CourierGUI.Instance.showConfirmDlg("Подтвердите, что данные в сгенерированной доверенности верны (или нажмите \"Отмена\", тогда импорт будет прерван, и Вы сможете внести уточнения в регистрационные данные УП и Представляемого Лица (если же в цепочке участвуют Удостоверитель и/или Доверитель - то проблема может быть и в них)).",
                            new CustomDialogBox.NeverAskAgainInfo { Key = neverAskKey, Text = "Запомнить положительный ответ для ПЛ ИНН " + predstLico.code + (string.IsNullOrEmpty(kpp) ? "" : " КПП " + kpp) }))
                        {
                            // Cancelling removes the stored answer and the saved file before
                            // aborting.
                            CustomDialogBox.NeverAskAgainStore.Remove(neverAskKey);
                            File.Delete(savedFile);
                            throw new RegularExceptionWithMessage("Актуальность данных в доверенности не подтверждена при визуальной сверке.", "WARN");
                        }
                    }
                }
                updateUPFIOFromWarrantInHeaders();
                RennefenLogger.infoDevMode("ФИО УП из доверенности: " + warrantAccountantFIO);
                checkKPPInDover(document.filename, warrantFile.FileName);
                // The generated file is attached under its own name, built from its ИдФайл.
                document.attachFile(warrantFile.FileName, warrantFile.Content, "доверенность", TextUtils.getGUIDNoDashes(), true);
            }
        }

        /// <summary>
        /// Hook for extra checks of the final warrant bytes; empty here.
        /// </summary>
        protected virtual void checkDovFileExtra(byte[] content)
        {
        }

        /// <summary>
        /// Compares the fifth underscore-separated part of the document and warrant file names; the
        /// user is asked only when both are 19 characters long (INN plus KPP) and differ, and the
        /// KPPs shown are the characters after the tenth.
        /// </summary>
        protected virtual void checkKPPInDover(string docfilename, string dovfilename)
        {
            string docInnKpp = docfilename.Split(new char[] { '_' })[4];
            string dovInnKpp = dovfilename.Split(new char[] { '_' })[4];
            if (docInnKpp.Length == 19 && dovInnKpp.Length == 19 && docInnKpp != dovInnKpp)
            {
                if (!CourierGUI.Instance.showWarningDlg(string.Format("КПП {0} в имени импортируемого файла не соответствует КПП {1} в имени информационного сообщения о доверенности, что, скорее всего, приведет к отказу в приеме отчетности.\r\nПродолжить?", docInnKpp.Substring(10), dovInnKpp.Substring(10))))
                {
                    throw new RegularExceptionWithMessage("Расхождение КПП ПЛ в сведениях о доверенности (возможно, Вам нужно создать Представляемое Лицо с нужной парой ИНН-КПП).", "WARN");
                }
            }
        }

        /// <summary>
        /// Sets warrantAccountantFIO from the warrant's representative signer, or from the
        /// organization's head when no warrant or signer has been parsed, and writes it into the
        /// document XML as the УПФИО header; an empty name leaves the headers untouched.
        /// </summary>
        protected void updateUPFIOFromWarrantInHeaders()
        {
            if (warrantDoc == null || warrantDoc.accRepSigner == null)
            {
                CourierAbonent localOrg = CourierEngine.Instance.LocalOrganization;
                warrantAccountantFIO = (localOrg.getExtProperty("ExtInfo/LastName1") + " " + localOrg.getExtProperty("ExtInfo/FirstName1") + " " + localOrg.getExtProperty("ExtInfo/MiddleName1")).Trim();
            }
            else
            {
                AbonentInfo.FIO signerFIO = warrantDoc.accRepSigner.fio;
                warrantAccountantFIO = (signerFIO.lastName + " " + signerFIO.firstName + " " + signerFIO.middleName).Trim();
                // The represented person's name is kept only when the warrant carries it.
                if (warrantDoc.representedPayer != null && warrantDoc.representedPayer.fio != null)
                {
                    warrantTaxpayerFLFIO = (warrantDoc.representedPayer.fio.firstName + " " + warrantDoc.representedPayer.fio.lastName + " " + warrantDoc.representedPayer.fio.middleName).Trim();
                }
            }
            if (!string.IsNullOrEmpty(warrantAccountantFIO))
            {
                XmlNode docNode = document.getDocumentXmlNode();
                document.addXmlDocHeader(docNode, "УПФИО", warrantAccountantFIO, true);
                RennefenLogger.infoDevMode("ФИО УП в заголовках: " + warrantAccountantFIO);
                document.updateDocContentXML(docNode.OwnerDocument);
            }
        }

        /// <summary>
        /// Generates the principal's warrant, serializes it, parses the bytes into warrantDoc and
        /// returns them named after the warrant's ИдФайл plus .xml.
        /// </summary>
        protected virtual MemoryFile generateWarrantInternal(CourierAbonent predstLico, string taxcode1, string taxcode2)
        {
            global::WarrantDocument warrant = null;
            try
            {
                // The target office is taxcode2 in one-window mode or when there is no recipient,
                // and the recipient's code otherwise; a taxcode2 of 0000 always wins.
                string finalTaxCode = isOneWindowMode() ? taxcode2 : (document.recipient == null ? taxcode2 : document.recipient.code);
                if (taxcode2 == "0000")
                    finalTaxCode = taxcode2;
                warrant = WarrantUtils.generateWarrant(document, predstLico, taxcode1, finalTaxCode, doverFilenamePrefix);
            }
            catch (Exception ex)
            {
                // Generation errors are rethrown with a prefix, keeping the original as the inner
                // exception.
                throw new Exception("Ошибка генерации файла доверенности!\r\n" + ex.Message, ex);
            }
            byte[] warrantBytes = XmlUtil.serialize(warrant);
            warrantDoc = new WarrantDoc();
            warrantDoc.parse(warrantBytes);
            string fileName = warrant.ИдФайл + ".xml";
            return new MemoryFile(fileName, warrantBytes);
        }
    }
}
