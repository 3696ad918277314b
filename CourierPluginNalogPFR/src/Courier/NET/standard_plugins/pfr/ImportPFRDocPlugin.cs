/*
 * Imports one or more '|'-separated files as a single outgoing document for a fund office, then
 * records it in the database and file store. import splits and extends the path list, then warns
 * about file names already attached to live documents and runs the format-logical check unless it
 * is switched off. It then shows an editable preview, creates the document with content XML,
 * attachments and history, and writes the main content to the file store. Subclasses steer this
 * through virtual hooks: parseInputFiles fills attTypes and description, and generateDescriptor
 * fills attGUIDs, both before attachDocFiles reads them. isPFREDOMode makes the first file itself
 * the main content instead of a generated descriptor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Text;
using MelveLin.GUI;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.pfr;
using MelveLin.pfr;

namespace Courier.NET.standard_plugins.pfr
{
    /// <summary>
    /// Thrown by checkImportAvailability when the user declines to continue after the
    /// duplicate-name warning; import catches it and returns false.
    /// </summary>
    public class ImportCancelException : Exception
    {
        public ImportCancelException() { }
    }


    [CourierDocPlugin]
    public class ImportPFRDocPlugin : DefaultImportDocPlugin
    {
        /// <summary>
        /// Filled from the local organization's code before the preview is built, so descriptor
        /// builders in subclasses can read it.
        /// </summary>
        protected string senderFPRCode = "";

        /// <summary>
        /// One value per plugin instance: it becomes the document GUID and, outside PFREDO mode,
        /// the internal file name.
        /// </summary>
        protected string guid = TextUtils.getGUIDNoDashes();

        /// <summary>
        /// Full file path to attachment type; attachDocFiles indexes it with every attached path,
        /// so a missing key throws.
        /// </summary>
        protected Dictionary<string, string> attTypes = new Dictionary<string, string>();

        /// <summary>
        /// Full file path to attachment GUID, read by attachDocFiles alongside attTypes.
        /// </summary>
        protected Dictionary<string, string> attGUIDs = new Dictionary<string, string>();
        protected string description;

        /// <summary>
        /// Bare file names (no directory), used as parameters in the duplicate lookup.
        /// </summary>
        private string[] attFileNames = null;
        private const int MAX_FILES_IN_WARNING=10;
        /// <summary>
        /// When true, the first file is the main document itself and is stored as content rather
        /// than attached.
        /// </summary>
        protected bool isPFREDOMode = false;
        protected bool isMainFileDescription = true;
        protected string[] attnames;

        public override bool import(string filename)
        {
            FullFileName = filename;
            noFLKMode = !isFormatCheckEnabled();
            // Empty segments are dropped, e.g. "a.xml||b.xml|" yields two paths.
            attnames = filename.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            attnames = appendExtraFiles(attnames);
            attFileNames = Array.ConvertAll<string, string>(attnames, filePath => Path.GetFileName(filePath));

            try
            {
                // Throws ImportCancelException if the user refuses to import files that were
                // imported before.
                checkImportAvailability();
            }
            catch (ImportCancelException)
            {
                return false;
            }

            GenericArmGUI.showProgressForm("Проверка документов", -1);
            bool hasNotices = false;
            // With the check disabled, check is true and hasNotices stays false, so neither
            // warning dialog appears.
            bool check = noFLKMode || PfrCheckPlugin.checkXMLPFR(attnames, null, out hasNotices);
            if (hasNotices && check)
            {
                if (!CourierGUI.Instance.showWarningDlg("В ходе проверки ПО форматно-логического контроля выдало предупреждения, не являющиеся ошибками.\r\nТем не менее, советуем обратить на них внимание." +
                    "Вы все равно хотите импортировать данный пакет документов?", null))
                {
                    return false;
                }
            }
            if (!check)
            {
                if (!CourierGUI.Instance.showWarningDlg("Форматно-логический контроль выявил ошибки в импортируемых документах.\r\nВсе равно импортировать, игнорируя ошибки (категорически не рекомендуется)?", null))
                {
                    return false;
                }
            }
            GenericArmGUI.hideProgressForm();
            senderFPRCode = getPFRCode();
            using (DefaultImportDocForm frm = new DefaultImportDocForm())
            {
                frm.CheckComplectBox.Visible = true;
                docstr = null;
                frm.MsgTextBox.BackColor = System.Drawing.Color.BlanchedAlmond;
                frm.Text = "Импорт файлов СФР (пачки и комплекты пачек)";
                frm.SetEnableViewFormLink = false;
                // The returned list is indexed later by the box's selected index, so its order
                // must match the box items.
                List<CourierAbonent> recips = fillRecipientsList(frm.RcptBox);

                if (recips.Count == 0)
                {
                    engine.getGUI().showErrorMessage("Не найдено абонентов для такого типа сообщений!");
                    return false;
                }

                frm.RcptBox.Enabled = false;
                // Must run before getMainDocString: subclasses fill attTypes, description and the
                // placeholder document here.
                parseInputFiles(attnames);

                docstr = getMainDocString();

                string fileName = generateInternalFileName(filename);
                byte[] content = getMainDocContent();


                frm.FileNameBox.Text = fileName;

                // Fallback when no main string was produced: decode the bytes as Windows-1251.
                if (docstr == null) docstr = Encoding.GetEncoding(1251).GetString(content);

                // Only the preview is truncated to 4096 characters; the full content is still
                // stored.
                frm.MsgTextBox.Text = docstr.Length > 4096 ? docstr.Substring(0, 4096) + "\r\n[Выведены первые 4кб файла]" : docstr;
                // In PFREDO mode the subject is rebuilt from version; otherwise the value set
                // during parsing is kept.
                if (isPFREDOMode)
                    description = generateDescription(version);
                frm.SubjectBox.Text = description;

                // During automatic scripting the dialog is skipped and the prefilled values are
                // used as if OK was pressed.
                if (!AutoScripterSettings.IsAutoScriptRunning)
                {
                    if (frm.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                }

                if (frm.CheckComplectBox.Checked)
                    checkDocComplectExt();

                // Example: check passed with notices and no errors gives isCorrectlyChecked true
                // but status DRAFT; any error or a skipped check gives false.
                bool isCorrectlyChecked = check && (errors == null || errors.Count == 0) && !noFLKMode;
                string docStatus = isCorrectlyChecked && !hasNotices ? "CHECKED" : "DRAFT";
                // Without a check the user may still mark the document CHECKED; declining aborts
                // the whole import.
                if (!isCorrectlyChecked && noFLKMode)
                {
                    if (CourierGUI.Instance.showWarningDlg("Форматно-логический контроль не производился (не выбрана программа ФЛК).\r\nТем не менее, если Вы уверены в корректности импортируемых документов, Вы можете их импортировать.\r\nПродолжить?", null))
                    {
                        docStatus = "CHECKED";
                    }
                    else {
                        return false;
                    }
                }
                // Read back so edits the user made in the dialog are saved.
                description = frm.SubjectBox.Text;

                document = new CourierDocument(this.engine.getDBConnection(), this.engine);
                document.init(docType, code, version,
                                 fileName, description, this.engine.LocalOrganization.Id,
                                 recips[frm.RcptBox.SelectedIndex].Id, docStatus);
                // extState NOFLK distinguishes documents marked CHECKED without any check from
                // checked ones.
                if (docStatus == "CHECKED" && noFLKMode)
                    document.extState = "NOFLK";
                document.GUID = guid;

                selectGroupForPrimaryDocument(false, isDocGroupAutoSelectable());

                // The record is inserted before its content XML and attachments are stored, and
                // update then rewrites the main record.
                document.insert();
                XmlDocument descrDoc = generateXmlContent();
                XmlNode descr = document.getDocumentXmlNode(descrDoc);

                if (!document.insertDocContentXML(descrDoc))
                    return false;

                attachDocFiles();

                // обновить главную запись о документе
                document.update();
                document.addDocHistoryItem("INFO", "IMPORT", "Документ импортирован из файла " + filename);
                // A NOFLK confirmation and a failed check get different history warnings.
                if (!isCorrectlyChecked)
                {
                    if (noFLKMode && docStatus == "CHECKED")
                    {
                        document.addDocHistoryItem("WARN", "CHECK", "Форматно-логический контроль не производился!");
                    }
                    else {
                        document.addDocHistoryItem("WARN", "CHECK", "Импортированный документ не прошел форматно-логический контроль!");
                    }
                }
                ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();

                engine.getGUI().MainFoldersTree.refreshHotCount(new string[] { "DRAFT", "DRAFT_ALL" });
                engine.getGUI().lastSelectedDocId = document.Id;
                importedDocs.Add(document);
                // The main content goes to the file store under the new document id and the
                // internal file name.
                fileStore.writeFile(document.Id, fileName, content);

            }
            return true;
        }

        protected virtual bool isFormatCheckEnabled()
        {
            // A false setting turns on noFLKMode for the whole import.
            return this.engine.getBoolSetting("CheckPFR", "enabled", true);
        }

        /// <summary>
        /// Attaches every input path with its type and GUID, skipping the first path when it is the
        /// main document (PFREDO mode or isMainFileDescription false).
        /// </summary>
        protected virtual void attachDocFiles()
        {
            bool isFirst = true;
            foreach (string att in attnames)
            {
                if (isFirst && (isPFREDOMode || !isMainFileDescription))
                {
                    isFirst = false;
                    continue;
                }
                document.attachFile(att, attTypes[att], attGUIDs[att]);
                isFirst = false;
            }

        }

        /// <summary>
        /// PFREDO mode returns the first file's raw bytes; otherwise docstr must already be set,
        /// since it is encoded as Windows-1251.
        /// </summary>
        protected virtual byte[] getMainDocContent()
        {
            if (isPFREDOMode)
            {
                return File.ReadAllBytes(attnames[0]);
            }
            else
            {
                return Encoding.GetEncoding(1251).GetBytes(docstr);
            }
        }

        /// <summary>
        /// PFREDO mode re-serializes the first file as Windows-1251 XML; otherwise a subclass
        /// descriptor for all paths is serialized.
        /// </summary>
        protected virtual string getMainDocString()
        {
            if (isPFREDOMode)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(attnames[0]);
                return XmlUtil.getXmlString(doc, Encoding.GetEncoding(1251));
            }
            else
            {
                return XmlUtil.getXmlString(generateDescriptor(attnames), Encoding.GetEncoding(1251), true);
            }
        }

        /// <summary>
        /// Hook for subclasses to add files; runs before file names are derived, so added files
        /// also take part in the duplicate lookup.
        /// </summary>
        protected virtual string[] appendExtraFiles(string[] attFileNames)
        {
            return attFileNames;
        }

        protected virtual void checkDocComplectExt() { }
        
        protected override string generateInternalFileName(string filename)
        {
            // PFREDO mode keeps the name of the imported path; otherwise the instance GUID is
            // used.
            return isPFREDOMode ? Path.GetFileName(filename) : guid;
        }

        protected virtual void parseInputFiles(string[] attnames) { }

        protected virtual string generateDescription(string firstDocType)
        {
            return docType + " " + code + " - " + PFRFileParser.getPacketDescription(firstDocType);
        }

        protected string getPFRCode()
        {
            return this.engine.LocalOrganization.code;
        }

        /// <summary>
        /// The base has no descriptor; any subclass that imports outside PFREDO mode must override
        /// this.
        /// </summary>
        protected virtual XmlDocument generateDescriptor(string[] attnames)
        {
            throw new NotSupportedException();
        }

        public override string getXmlContent()
        {
            return "";
        }

        /// <summary>
        /// Requires document to be set, since the GUID attribute is read from it.
        /// </summary>
        protected override XmlDocument generateXmlContent()
        {
            XmlDocument xml = base.generateXmlContent();
            XmlNode descr = document.getDocumentXmlNode(xml);
            XmlUtil.setAttrValue(descr, "идентификаторДокументооборота", document.GUID);
            return xml;
        }

        public override bool isAvailableForAbonent(CourierAbonent abn, out string errorMessage)
        {
            errorMessage = "";
            return abn.type.Equals("Страхователь");
        }

        public override bool isMultiFile()
        {
            return true;
        }

        protected override string getTargetAbonentsQuery()
        {
            // Quotes are stripped because the code is inserted into a quoted SQL literal; the
            // query selects fund-type abonents that are neither deleted nor blocked.
            string targetCode = getTargetPFRCode(isPFREDOMode).Replace("'","");
            string query = "ABN_TYPE='ПФР' AND ABN_DELETED=" + engine.dbAdapter.SQLFALSE +
                " AND ABN_BLOCKED=" + engine.dbAdapter.SQLFALSE + " AND ABN_CODE='" + targetCode + "'";
            return query;

        }

        public static string getTargetPFRCode(bool isPFREDOMode)
        {
            CourierEngine eng =  CourierEngine.Instance;
            // PFREDO mode takes the registration number from settings; otherwise the local
            // organization's КодУчасткаПФР property.
            return isPFREDOMode ? eng.getSetting("PFRParams", "EDPFRRegNum", "101-000") : eng.LocalOrganization.getExtProperty("КодУчасткаПФР");
        }

        protected override void init()
        {
            docType = "СведенияПФР";
            AvailableRecipientType = "ПФР";
        }

        protected virtual void checkAttTypes(Dictionary<string, int> types, string first)
        {
        }

        /// <summary>
        /// Warns when any input file name is already attached to a document that is neither deleted
        /// nor purged, and throws ImportCancelException if the user declines.
        /// </summary>
        protected override void checkImportAvailability()
        {
            string attsList = "";
            object[] queryParams = new object[attFileNames.Length];
            for (int i = 0; i < attFileNames.Length; ++i)
            {
                queryParams[i] = attFileNames[i];
                // Builds the placeholder list, e.g. three files give "@param1,@param2,@param3"
                // bound to queryParams in order.
                if (i != attFileNames.Length - 1)
                    attsList += "@param" + (i + 1) + ",";
                else
                    attsList += "@param" + (i + 1);
            }
            string query = @"select * from DOC_ATTACHMENTS
                join DOCS on ATT_DOC_ID=DOC_ID
                where 
                    ATT_FILENAME in (" + attsList + ") AND NOT (DOC_STATE='DELETED' OR DOC_PURGED=1)";
            var dump = DBHelper.executeQuery(query, queryParams);
            string duffers = "";
            string restDuff = "";
            int filenum = 0;
            foreach (var row in dump)
            {
                string filename = row["ATT_FILENAME"].ToString();
                string state = VerbosePfrDocStatePlugin.verboseState(row["DOC_STATE"].ToString());
                string ext_state = VerbosePfrExtDocStatePlugin.verboseExtState(row["DOC_EXT_STATE"].ToString());
                // Trim removes the extra space when either verbose state is empty.
                state = (state + " " + ext_state).Trim ();
                string dfmsg = filename + " [" + row["ATT_DOC_TYPE"]?.ToString() + "] (" + state + ")\r\n"; 
                // Only the first MAX_FILES_IN_WARNING rows go into the dialog; later rows are
                // collected for the log.
                if (filenum < MAX_FILES_IN_WARNING)
                    duffers += dfmsg;
                else
                    restDuff += dfmsg;
                filenum++;
            }
            // Example: 14 duplicates show 10 in the dialog with a note on the total, and the other
            // 4 are logged.
            if (restDuff != "")
            {
                duffers += "(всего " + TextUtils.verboseFileNum(filenum)
                    + ", выведены первые " 
                    + MAX_FILES_IN_WARNING.ToString() + ", остальные в логе)\r\n";
                RennefenLogger.warn("Файлы-дубликаты, не вошедшие в основное предупреждение:\r\n" + restDuff);
            }

            if (!string.IsNullOrEmpty(duffers))
            {
                if (
                    !CourierGUI.Instance.showWarningDlg("Файлы с именами:\r\n" + duffers +
                        "уже импортировались ранее.\r\nПродолжить импорт?", null))
                    throw new ImportCancelException();
            }
        }
    }
}
