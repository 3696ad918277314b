/*
 * Imports one file as a new document of the plugin's type, with the state set to CHECKED or DRAFT.
 * import reads the bytes and decodes at most the first megabyte as Windows-1251 text for display.
 * It lets the parseFile hook fill errors, asks whether to go on if there are errors, and picks a
 * recipient from getAvailableRecipients. Unless it runs silently or under the auto-scripter, it
 * then shows DefaultImportDocForm so the user can change the recipient, internal name and
 * description. After that it inserts the record, stores the raw bytes, the XML content, a .desc
 * attachment and a history entry. The protected virtual hooks are called in this fixed order and
 * share errors, rcpts and recipient as fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using com.rennefen.mns.formatchecker.intf;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин импорта: читает файл, проверяет его (parseFile), создает документ-черновик его типа
    /// с файлом в хранилище и XML-содержимым, выбирает получателя.
    /// </summary>
    public class DefaultImportDocPlugin : CourierDocPlugin, IImportDocPlugin
    {
        /// <summary>
        /// Format-check errors filled by parseFile. import replaces the list at its start, so
        /// errors from an earlier file never carry over. A non-empty list makes the new document
        /// DRAFT instead of CHECKED.
        /// </summary>
        protected List<IMNSFormatError> errors = new List<IMNSFormatError>();
        /// <summary>
        /// Текст файла (для показа)
        /// </summary>
        protected string docstr = "";
        /// <summary>
        /// Имя файла документа в программе
        /// </summary>
        protected string internalName;
        /// <summary>
        /// Whole raw file. It is stored unchanged in the file store and returned by getFileContent.
        /// </summary>
        protected byte[] content;
        /// <summary>
        /// Windows-1251 code page. It decodes docstr and also encodes the original file name
        /// written into the .desc attachment.
        /// </summary>
        protected Encoding encoding = Encoding.GetEncoding(1251);
        /// <summary>
        /// Импорт без форматного контроля
        /// </summary>
        protected bool noFLKMode = false;
        /// <summary>
        /// Предупреждения контроля, показываемые после импорта
        /// </summary>
        protected string FLKWarnings = "";
        /// <summary>
        /// Full path given to import. generateDescription uses it, and so does askToIgnoreErrors
        /// when no file name is passed.
        /// </summary>
        protected string FullFileName;
        /// <summary>
        /// When set, nothing is shown: the import form is skipped, format errors are logged and
        /// refuse the import, showError logs, and the final warnings are dropped.
        /// </summary>
        protected bool silentMode = false;
        protected bool checkRecipientEmailDomain = false;
        /// <summary>
        /// Recipients in the same order as the items added to the form's combo box, so a combo
        /// index maps directly to an element here.
        /// </summary>
        protected List<CourierAbonent> rcpts;
        /// <summary>
        /// Chosen recipient. A value set before import is preselected if it is in rcpts; otherwise
        /// import falls back to rcpts[0].
        /// </summary>
        protected CourierAbonent recipient;
        protected List<string> importedAttachments = new List<string>();
        /// <summary>
        /// Documents created by this instance. import appends one per successful call, and nothing
        /// in this class clears the list.
        /// </summary>
        protected List<CourierDocument> importedDocs = new List<CourierDocument>();
        /// <summary>
        /// Окно импорта (файл, получатель, описание, результат ФЛК); не показывается в тихом режиме
        /// </summary>
        protected DefaultImportDocForm cdf;
        /// <summary>
        /// Доступна ли в окне импорта печатная форма документа
        /// </summary>
        protected bool isPreviewDocEnabled = false;

        /// <summary>
        /// Дополнительный параметр импорта (например, отчетный период)
        /// </summary>
        public string ExtraParams { get; set; }
        /// <summary>
        /// Документ, к которому относится импортируемый
        /// </summary>
        public int? parentDocId { get; set; }

        public List<CourierDocument> getImportedDocs()
        {
            return importedDocs;
        }

        public override void setDocument(IGenericArmDocument document)
        {
            base.setDocument(document);
        }

        #region IImportDocPlugin
        public virtual Type getFileParsingFilterType()
        {
            return typeof(DefaultFileParsingFilter);
        }

        /// <summary>
        /// WinForms "description|pattern" filter for the open-file dialog; the default accepts any
        /// file.
        /// </summary>
        public virtual string getFileDialogFilter()
        {
            return "Все файлы (*.*)|*.*";
        }

        public virtual bool isMultiFile()
        {
            return false;
        }

        public virtual bool isOneWindowMode()
        {
            return CourierEngine.isOneWindowMode();
        }

        /// <summary>
        /// Interface overload: it always reports an empty message and defers to the one-argument
        /// check.
        /// </summary>
        public virtual bool isAvailableForAbonent(CourierAbonent abn, out string errorMessage)
        {
            errorMessage = "";
            return isAvailableForAbonent(abn);
        }

        /// <summary>
        /// Импорт файла в новый документ
        /// </summary>
        public virtual bool import(string filename)
        {
            // Set first, because generateDescription and askToIgnoreErrors read it later in this
            // same call.
            FullFileName = filename;
            errors = new List<IMNSFormatError>();
            // Throws before the file is even read if the local organization may not import this
            // type.
            checkImportAvailability();
            content = File.ReadAllBytes(filename);
            // Only the first 1048576 bytes are decoded. Windows-1251 maps one byte to one
            // character, so docstr holds at most 1048576 characters while content keeps the whole
            // file.
            docstr = encoding.GetString(content, 0, Math.Min(content.Length, 1048576));
            // The form exists before parseFile runs, so parseFile overrides can already use cdf.
            cdf = new DefaultImportDocForm();
            cdf.plugin = this;
            cdf.SetEnableViewFormLink = isPreviewDocEnabled;
            // A false result stops the import before anything is written to the database or file
            // store.
            if (!parseFile(filename, content))
                return false;
            // In noFLK mode the question is skipped, but docChecked below is then always false.
            // Silently, askToIgnoreErrors answers no.
            if (!noFLKMode && errors != null && errors.Count > 0 && !askToIgnoreErrors(errors, content))
                return false;
            internalName = generateInternalFileName(filename);
            // Called after parsing, so getTargetAbonentsQuery overrides can depend on what
            // parseFile found.
            rcpts = getAvailableRecipients();
            if (rcpts == null || rcpts.Count == 0)
            {
                showError("Не найдено абонентов-получателей для документов этого типа!");
                return false;
            }
            if (recipient == null)
                recipient = rcpts[0];
            string description = null;
            // Skipped in silent mode and while the auto-scripter runs. In that case description
            // stays null and the one from initDocument is kept.
            if (!silentMode && !AutoScripterSettings.IsAutoScriptRunning)
            {
                foreach (CourierAbonent r in rcpts) cdf.RcptBox.Items.Add(r.code + " " + r.Name);
                // FindIndex gives -1 when the preselected recipient is not in rcpts; Math.Max
                // turns that into the first item.
                cdf.RcptBox.SelectedIndex = Math.Max(0, rcpts.FindIndex(r => r.Id == recipient.Id));
                cdf.FileInfoPanel.Text = "Файл: " + Path.GetFileName(filename);
                cdf.FileNameBox.Text = internalName;
                cdf.SubjectBox.Text = generateDescription();
                // Preview is capped at 4096 characters plus a note. For example, a 10000-character
                // docstr shows characters 0 to 4095 and then the note.
                cdf.MsgTextBox.Text = docstr.Length > 4096 ? docstr.Substring(0, 4096) + "\r\n[Выведены первые 4кб файла]" : docstr;
                if (cdf.ShowDialog() != DialogResult.OK)
                    return false;
                // Items were added in rcpts order, so the selected index picks the matching
                // abonent.
                recipient = rcpts[cdf.RcptBox.SelectedIndex];
                internalName = cdf.FileNameBox.Text.Trim();
                description = cdf.SubjectBox.Text.Trim();
            }
            // CHECKED only when format control ran and found nothing. Accepted errors or noFLK
            // mode give DRAFT.
            bool docChecked = !noFLKMode && (errors == null || errors.Count == 0);
            // initDocument reads recipient and engine.LocalOrganization, so both must be settled
            // by now.
            initDocument(internalName, docChecked);
            // An empty description from the dialog keeps the one generated by initDocument.
            if (!String.IsNullOrEmpty(description)) document.description = description;
            // Must come first: document.Id is the key for the file, XML content and attachments
            // written next.
            document.insert();
            engine.getFileStore().writeFile(document.Id, internalName, content);
            // A null result means no XML content row is added.
            XmlDocument xml = generateXmlContent();
            if (xml != null)
                document.insertDocContentXML(xml);
            // The .desc attachment keeps the original file name without its directory, since the
            // internal name may have been edited.
            document.attachFile(internalName + ".desc", encoding.GetBytes(Path.GetFileName(filename)), "Описание", false);
            // Hook for extra attachments; the document is already inserted and holds the main
            // file.
            addMoreAttachments();
            document.addDocHistoryItem("INFO", "IMPORT", "Документ импортирован из файла " + filename);
            importedDocs.Add(document);
            // Warnings gathered during parsing are repeated after the document exists, except in
            // silent mode.
            if (!String.IsNullOrEmpty(FLKWarnings) && !silentMode)
                engine.getGUI().showWarningMessage("Напоминаем, что при импорте выдавались следующие предупреждения:\r\n" + FLKWarnings);
            return true;
        }
        #endregion

        /// <summary>
        /// Проверка, можно ли импортировать (исключение, если нельзя)
        /// </summary>
        protected virtual void checkImportAvailability()
        {
            string err;
            // Skipped when there is no local organization. Otherwise the abonent's message, or a
            // generic one when it is empty, becomes the exception text.
            if (engine.LocalOrganization != null && !isAvailableForAbonent(engine.LocalOrganization, out err))
                throw new Exception(String.IsNullOrEmpty(err) ? "Импорт документов этого типа для текущей организации недоступен" : err);
        }

        /// <summary>
        /// Разбор и проверка содержимого; ошибки - в errors
        /// </summary>
        protected virtual bool parseFile(string filename, byte[] content)
        {
            // Base accepts every file and adds no errors.
            return true;
        }

        protected virtual string generateInternalFileName(string filename)
        {
            // Default internal name is the file name without its directory.
            return Path.GetFileName(filename);
        }

        protected virtual string generateDescription()
        {
            return Path.GetFileName(FullFileName);
        }

        /// <summary>
        /// Новая запись документа (не сохраненная)
        /// </summary>
        protected virtual void initDocument(string fname, bool docChecked)
        {
            // Replaces the current document object with an unsaved one. It needs
            // engine.LocalOrganization to be set; with no recipient it stores 0.
            document = new CourierDocument(engine.getDBConnection(), engine);
            document.init(docType, code, version, fname, generateDescription(), engine.LocalOrganization.Id,
                recipient == null ? 0 : recipient.Id, docChecked ? "CHECKED" : "DRAFT");
        }

        protected virtual XmlDocument generateXmlContent()
        {
            // Default content is only the document's XML headers; overrides can return a fuller
            // document or null.
            return document.generateXmlHeaders();
        }

        /// <summary>
        /// Содержимое импортируемого файла (для печатной формы)
        /// </summary>
        public byte[] getFileContent()
        {
            return content;
        }

        public virtual string getXmlContent()
        {
            // Regenerates the XML on each call; an empty string stands for no content.
            XmlDocument x = generateXmlContent();
            return x == null ? "" : x.OuterXml;
        }

        protected virtual string getTargetAbonentsQuery()
        {
            // Empty means getAvailableRecipients falls back to the base list.
            return "";
        }

        /// <summary>
        /// Получатели импортируемого документа: отобранные условием getTargetAbonentsQuery, если плагин его задает
        /// </summary>
        public override List<CourierAbonent> getAvailableRecipients()
        {
            string query = getTargetAbonentsQuery();
            // A non-empty query loads abonents through AGenericDBRecord.getAll, with ABN_NAME as
            // the second argument, instead of the base list.
            return String.IsNullOrEmpty(query) ? base.getAvailableRecipients() : AGenericDBRecord.getAll<CourierAbonent>(query, "ABN_NAME");
        }

        protected virtual void addMoreAttachments()
        {
        }

        protected virtual void chooseDefaultRecipient(ComboBox combo)
        {
            // Only fills an empty selection, so a choice already made is kept.
            if (combo.Items.Count > 0 && combo.SelectedIndex < 0)
                combo.SelectedIndex = 0;
        }

        public virtual void onSelectedRecipientChanged(int index)
        {
            // A negative or out-of-range index, such as -1 while the combo is cleared, leaves
            // recipient unchanged.
            if (rcpts != null && index >= 0 && index < rcpts.Count)
                recipient = rcpts[index];
        }

        public virtual bool isExcludedFromAutoImportAsMainDocument(string filename)
        {
            return false;
        }

        /// <summary>
        /// Показ печатной формы файла
        /// </summary>
        public virtual void showPrintForm(string filename, byte[] content)
        {
            // Default print form hands the raw bytes, under the file's own name, to the shell
            // viewer.
            GenericArmEngine.viewInShell(Path.GetFileName(filename), content);
        }

        /// <summary>
        /// Спросить пользователя, импортировать ли файл с ошибками контроля
        /// </summary>
        protected bool askToIgnoreErrors(List<IMNSFormatError> errors, byte[] content, string fileName = "")
        {
            // A null or empty list counts as consent.
            if (errors == null || errors.Count == 0)
                return true;
            // без имени - импортируемый файл
            if (String.IsNullOrEmpty(fileName))
                fileName = Path.GetFileName(FullFileName ?? "");
            StringBuilder sb = new StringBuilder("Файл " + fileName + " содержит ошибки:\r\n");
            int n = 0;
            foreach (IMNSFormatError e in errors)
            {
                // At most 20 errors are listed. On the 21st, "..." is added and the loop stops, so
                // 35 errors give 20 lines plus "...".
                if (++n > 20) { sb.Append("...\r\n"); break; }
                sb.Append(e.ToString()).Append("\r\n");
            }
            // With no user to ask, the text is logged and the import is refused.
            if (silentMode || AutoScripterSettings.IsAutoScriptRunning)
            {
                RennefenLogger.warn(sb.ToString());
                return false;
            }
            return engine.getGUI().showWarningDlg(sb.ToString() + "Импортировать документ несмотря на ошибки?");
        }

        protected bool askToIgnoreErrors(List<IMNSFormatError> errors, MemoryFile file, string fileName = "")
        {
            // Uses the MemoryFile's own name when none is passed; a null file passes null content
            // and the given name.
            return askToIgnoreErrors(errors, file == null ? null : file.Content, String.IsNullOrEmpty(fileName) && file != null ? file.FileName : fileName);
        }

        protected void showError(string msg)
        {
            // Same rule as askToIgnoreErrors: logged in silent or auto-script mode, shown
            // otherwise.
            if (silentMode || AutoScripterSettings.IsAutoScriptRunning)
                RennefenLogger.error(msg);
            else
                engine.getGUI().showErrorMessage(msg);
        }

        /// <summary>
        /// Действует ли формат 534 для вида документов (настройка NOFormat/534_вид)
        /// </summary>
        protected bool isFormat534Now(string kind)
        {
            // Key is "534_" followed by kind; a missing setting counts as true.
            return engine.getBoolSetting("NOFormat", "534_" + kind, true);
        }

        /// <summary>
        /// Код отделения СФР текущей организации
        /// </summary>
        protected string getSFRCode()
        {
            // Empty when no local organization is set; otherwise its КодУчасткаПФР extended
            // property.
            return engine.LocalOrganization == null ? "" : engine.LocalOrganization.getExtProperty("КодУчасткаПФР");
        }
    }
}
