/*
 * Imports files as documents. It parses a space-separated parameter of up to six fields and
 * resolves an import plugin for type/code/version. After checking that the local organization may
 * use that plugin, it takes file names from a folder or from a file dialog. Scanned images are
 * checked, and the user may stop if errors are found. A single-file plugin gets a plugin requested
 * anew for each file. A multi-file plugin gets all names joined by "|" in one call. The filling
 * wizard is offered only when exactly one document results and WizardMode is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.DB;
using MelveLin.GUI;
using System.IO;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Utils;

namespace Courier.NET.standard_actions
{
    /// <summary>
    /// Стандартный плагин импорта документов в папку "Черновики".
    /// 
    /// </summary>
    [Plugin]
    public class StandardImportDocAction : IActionPluginExt
    {
        /// <summary>
        /// When non-null, its Id is copied as parentDocId into every DefaultImportDocPlugin that
        /// execute uses.
        /// </summary>
        public CourierDocument parentDoc = null;

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                ((GenericArmGUI)engine.getGUI()).openUrl(System.Windows.Forms.Application.StartupPath + @"/html/importdocument.htm");
                return false;
            }

            //Разобрать тип документа code version
            string[] parms = parameter.Split(new char[] { ' ' }); //separate into parameters
            string type = "";
            string code = "";
            string version = "";
            string folder = "";
            string mask = "*.*";
            string extra = "";
            
            try
            {
                type = parms[0];

                code = parms[1];
                if (code == "*") code = ""; //aliases

                version = parms[2];
                if (version == "*") version = ""; //aliases

                folder = parms[3];
                if (folder == ".") folder = "";
                mask = parms[4];
                extra = parms[5];
            }
            catch (System.Exception)
            { }

            IImportDocPlugin plugin = engine.PluginsManager.getImportDocPlugin(type, code, version);
            CourierAbonent abn = engine.LocalOrganization ;
            
            string auxErrorText = "";
            // If the plugin gives no reason of its own, a generic warning naming the raw parameter
            // and the organization is shown.
            if (!plugin.isAvailableForAbonent(abn, out auxErrorText))
            {
                if (string.IsNullOrEmpty(auxErrorText))
                    auxErrorText = "Импорт данного типа (" + parameter + ") документов недоступен для выбранной организации-отправителя "
                        + abn.type + " " + abn.code + " " + abn.Name;
                ((GenericArmGUI)engine.getGUI()).showWarningMessage(auxErrorText);
                return false;
            }

            bool isMultiFile = plugin.isMultiFile(); 
            // The filter type decides which dialog selectFiles opens; null selects the standard
            // multi-select dialog.
            Type parsingFilterType = plugin.getFileParsingFilterType(); //плагин разбора данных из файлов
            customizeParsingFilterPlugin(); //может задать специфические для процесса обмена настройки
            // An empty folder, including ".", means interactive selection; otherwise every file in
            // that folder matching the mask is taken.
            string[] fileNames = string.IsNullOrEmpty(folder) ? selectFiles(plugin, isMultiFile, parsingFilterType) : selectFromFolder(folder, mask); //плагин не умеет сам определять имена файлов - их нужно передавать
            // A cancelled dialog (null) or an empty folder ends the action with false before
            // anything is imported.
            if (fileNames == null || fileNames.Length == 0) return false;

            // All chosen files are checked as one pack; on any error the user decides whether to
            // import anyway.
            Dictionary<string, string> fileImgCheckErrors = ImageChecker.checkImagesPack(new List<string>(fileNames));
            if (fileImgCheckErrors.Count > 0)
            {
                if (!((GenericArmGUI)CourierEngine.Instance.getGUI()).showWarningDlg("Некоторые файлы отсканированных документов не прошли проверку на соответствие требованиям ФНС:\r\n" + ImageChecker.dictionaryToString(fileImgCheckErrors) + " Все равно выполнить импорт файлов?", "Найдены некорректные сканы документов!"))
                    return false;
            }


            bool result = false;
            List<CourierDocument> docsWaPlugin = new List<CourierDocument>();
            // Single-file mode requests a plugin from the manager again for each file rather than
            // reusing the one checked above.
            if (!isMultiFile)
            {
                if (fileNames.Length > 1 && !((GenericArmGUI)engine.getGUI()).showConfirmDlg("Вы выбрали более одного файла. Импортировать все выбранные?"))
                    return false;
                for (int i = 0; i < fileNames.Length; i++)
                {
                    // A cancelled auto-script stops the loop between files.
                    if (MelveLin.GUI.GenericArmGUI.isAutoScriptRunning() && MelveLin.GUI.GenericArmGUI.IsAutoScripterCancelled) break;
                    bool fileRes = false;
                    IImportDocPlugin newPlugin = engine.PluginsManager.getImportDocPlugin(type, code, version);
                    if (newPlugin is DefaultImportDocPlugin)
                    {
                        if (parentDoc != null) (newPlugin as DefaultImportDocPlugin).parentDocId = parentDoc.Id;
                        (newPlugin as DefaultImportDocPlugin).ExtraParams = extra;
                    }
                    fileRes = newPlugin.import(fileNames[i]);
                    // result is true if at least one file imported. For files A, B and C where
                    // only B succeeds, result is true and docsWaPlugin holds only B's document.
                    result = result || fileRes;
                    // After a failed file the user is asked whether to continue, except after the
                    // last file, where i equals Length - 1.
                    if (fileRes)
                    {
                        docsWaPlugin.Add(newPlugin.getDocument() as CourierDocument);
                    }
                    else if (i < fileNames.Length - 1 && !((GenericArmGUI)CourierGUI.Instance).showWarningDlg("Продолжить импорт оставшихся файлов?"))
                        break;
                }
            }
            else
            {
                // Every name gets a trailing separator, so a.xml and b.xml become "a.xml|b.xml|".
                string commonFileNames = "";
                foreach (string fn in fileNames)
                    commonFileNames += fn + "|";
                if (plugin is DefaultImportDocPlugin)
                {
                    if (parentDoc != null) (plugin as DefaultImportDocPlugin).parentDocId = parentDoc.Id;
                    (plugin as DefaultImportDocPlugin).ExtraParams = extra;
                }
                result = plugin.import(commonFileNames);
                if (result)
                {
                    //у плагина должны быть созданы документы в нужном количестве - взять их оттуда!
                    List<CourierDocument> docs = ((DefaultImportDocPlugin)plugin).getImportedDocs() ;
                    // If the plugin's list is empty, its current document is used, so docsWaPlugin
                    // has at least one entry after success.
                    if (docs.Count == 0) docs.Add(plugin.getDocument() as CourierDocument);
                    docsWaPlugin = docs;
                }
            }

            // WizardMode defaults to "true" when unset and is compared case-insensitively.
            if (result && engine.getSetting("GUI", "WizardMode", "true").Equals("true", System.StringComparison.OrdinalIgnoreCase) && docsWaPlugin.Count == 1) //если было импортировано более одного документа, то запускать Помощника не нужно
            {
                for (int i = 0; i < docsWaPlugin.Count; i++)
                {
                    CourierDocument doc = docsWaPlugin[i];
                    string state = doc.state;
                    // A document in STORED state skips the wizard; any other state gets it, and
                    // askForStart is true only for the first document.
                    if (state != "STORED")
                    {
                        CourierDocWizard wzd = new CourierDocWizard(doc) { askForStart = (i == 0) }; //не забыть выполнить action после завершения работы мастера, чтобы правильно вывести документ и запустить автоскриптер, если надо
                        // The document list is refreshed only when the wizard reports completion.
                        if (wzd.Run())
                            ((GenericArmGUI)engine.getGUI()).refreshDocList();
                    }
                    else
                        if (i < docsWaPlugin.Count - 1)
                            if (!((GenericArmGUI)CourierGUI.Instance).showConfirmDlg(((CourierGUI)CourierGUI.Instance).GetDocAliases("R_DOC", false, null) + " не прошел 2-ой уровень проверок ФЛК.\r\nЗапустить Помощника для остальных " + ((CourierGUI)CourierGUI.Instance).GetDocAliases("R_DOC", false, null) + " ?"))
                                break;
                }
                plugin = null; //чтобы не висел в памяти после выгрузки формы
            }

            // result reflects only the import; the wizard's outcome does not change it.
            return result;
        }
        /// <summary>
        /// Выбор файлов в указанном процессом обмена каталоге
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        protected virtual string[] selectFromFolder(string folder, string mask)
        {
            // Directory.EnumerateFiles with a mask searches only the top directory, and files come
            // in the order the file system returns them.
            List<string> fileNames = new List<string>();

            //Просмотр каталога
            RennefenLogger.info("Просмотр каталога " + folder);
            fileNames.AddRange(Directory.EnumerateFiles(folder, mask));

            return fileNames.ToArray();
        }

        /// <summary>
        /// Выбор файлов интерактивно (порядок выбора сохранен)
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="multi"></param>
        /// <param name="parsingFilterType"></param>
        protected virtual string[] selectFiles(IImportDocPlugin plugin, bool multi, Type parsingFilterType)
        {
            // Stays null if the extended dialog is cancelled, which execute treats as nothing to
            // import.
            string[] fileNames = null;
            if (parsingFilterType == null)
            {
                fileNames = MelveLin.GUI.GenericArmGUI.showMultiselectOpenFileDlg(multi ? "Импорт файлов (для выбора нескольких используйте Ctrl и Shift)" : "Импорт файла", plugin.getFileDialogFilter());
            }
            else
            {
                // The extended dialog allows multiple selection even for single-file plugins;
                // execute then asks for confirmation when more than one file is chosen.
                ExtChooseFileDlg dlg = new ExtChooseFileDlg() { IsMultiSelect = true };
                if (dlg.execute(plugin.getFileDialogFilter(), parsingFilterType))
                    fileNames = dlg.FileNames.ToArray()  ;
            }
            return fileNames;
        }

        /// <summary>
        /// Модифицировать плагин разбора данных из импортируемого файла (задать специфические настройки процесса обмена)
        /// </summary>
        protected virtual void customizeParsingFilterPlugin()
        {
        }

        public bool isAvailableInCurrentMode()
        {
            // Import is unavailable only when the local organization's type equals this literal;
            // this reads CourierEngine.Instance, not an engine passed in.
            return CourierEngine.Instance.LocalOrganization.type != "Нотариат";
        }
    }
}
