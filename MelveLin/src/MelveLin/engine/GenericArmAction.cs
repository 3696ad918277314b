/*
 * Runs one configured command either over documents picked in the GUI list or through a single
 * action plugin. loadFromXML fills the flags and defaults from an XML node, and execute routes to
 * one of two paths. On the document path, executeDocumentOriented picks the documents, asks for
 * confirmation and calls executeDocAction for each one, in order or in parallel; each call locks
 * the document if needed, runs the document plugin and collects hot-count folders. Both paths
 * finish in updateGUIFolders, which switches folder and refreshes hot counts. The static flags
 * FolderWasChanged and HotCountsWereUpdated on GenericArmEngine are reset at each step so plugins
 * can set them during a run.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.DB;
using Courier.NET.GUI;

namespace MelveLin.engine {
    /// <summary>
    /// Each instance keeps per-run state in private fields, so a run must finish before the same
    /// action is executed again.
    /// </summary>
    public abstract class GenericArmAction {
        /// <summary>
        /// Key in actionContext for the ids of the selected documents, set only when at least two
        /// of them have this action enabled in their document plugin.
        /// </summary>
        public const string MULTI_DOC_ID_LIST = "MULTI_DOC_ID_LIST";
        public IActionPlugin actionPlugin;

        protected GenericArmActions actionList;
        protected bool actionVisible = true;
        /// <summary>
        /// Shared with every document plugin through multiDocContext, so data put there by one
        /// document's plugin is visible to the next; it is cleared at the start of each
        /// document-oriented run.
        /// </summary>
        protected Dictionary<string, object> actionContext = new Dictionary<string, object>();
        protected bool actionEnabled = true;
        protected bool actionAdvertised;

        protected string actionTagName;
        protected string actionTitle;

        public string abnType;
        protected bool documentOriented;
        protected bool inLocalOrgOnly;
        protected string pluginClassName;
        protected bool multidocAvailable;
        protected bool publiclyAvailable;  //  действие доступно всем (на клиенте учитывается в первую очередь)
        /// <summary>
        /// Filled by isActionPubliclyAvailableByDesign while the XML is loaded, not by a
        /// configuration attribute.
        /// </summary>
        protected bool publiclyAvailableByDesign = false;    //  действие доступно всем (всегда общедоступно, рег. из конфига назначений полномочий только для документных действий)
        protected List<object> controls = new List<object>();

        /// <summary>
        /// Folder path prefixes from the UpdateHotCountFolders attribute; these are refreshed after
        /// every successful run unless hot counts were already updated.
        /// </summary>
        protected List<string> updateHotCountFolders = new List<string>();
        /// <summary>
        /// Paths reported by document plugins during the current run, without those already in
        /// updateHotCountFolders, so merging the two lists in updateGUIFolders adds no duplicates.
        /// </summary>
        public List<string> HotCountFoldersToRefreshForDoc = new List<string>();
        /// <summary>
        /// Static, so it affects every action: when true, documents are processed with
        /// Parallel.ForEach, without document locks, without the progress form and without
        /// MULTI_DOC_ID_LIST.
        /// </summary>
        public static bool IsMultithreadingAllowed = false;

        /// <summary>
        /// Id of the last document whose plugin reported success; updateGUIFolders passes it on
        /// when reselecting a folder.
        /// </summary>
        private int? lastDocId;
        /// <summary>
        /// Count of documents whose plugin reported success in the current run; zero makes
        /// executeDocumentOriented return false.
        /// </summary>
        private int succesfullyExecuted;
        /// <summary>
        /// Set when the user chose to reload the list after another user changed a document.
        /// </summary>
        private bool docsUpdatedByOtherUser;
        /// <summary>
        /// Processed-document counter for the progress percentage, incremented under lock(this).
        /// </summary>
        private int cnt;

        /// <summary>
        /// Конструктор для действия
        /// </summary>
        public GenericArmAction() {

        }

        /// <summary>
        /// конструктор, устанавливающий только свойство actionList - для внешних модулей
        /// </summary>
        /// <param name="actionList"></param>
        public GenericArmAction(GenericArmActions actionList) {
            this.actionList = actionList;
        }

        /// <summary>
        /// Конструктор для встроенного действия
        /// </summary>
        public GenericArmAction(string actionTagName, string actionTitle, bool enabled, bool advertised) {
            this.actionTagName = actionTagName;
            this.actionTitle = actionTitle;
            this.actionEnabled = enabled;
            this.actionAdvertised = advertised;
        }

        public GenericArmActions ActionList {
            get { return actionList; }
        }

        public bool ActionVisible {
            get { return actionVisible; }
            set { actionVisible = value; }
        }

        public bool ActionEnabled {
            get { return actionEnabled; }
            set { actionEnabled = value; }
        }

        public bool ActionAdvertised {
            get { return actionAdvertised; }
            set { actionAdvertised = value; }
        }

        public String Description { get; set;}

        public bool SimpleMode {get; set;}

        public string ActionTagName {
            get { return actionTagName; }
        }

        public string ActionTitle {
            get { return actionTitle; }
        }

        public bool isDocOriented() {
            return documentOriented;
        }

        public bool IsAvailableInLocalOrgOnly() {
            // True only when the ForLocalOrgOnly flag is set and the action also works on
            // documents.
            return inLocalOrgOnly && documentOriented;
        }

        public bool isBlocking {
            get;
            set;
        }

        /// <summary>
        ///  Список компонентов пользовательского интерфейса (кнопок), связанных с данным действием
        /// </summary>
        public List<object> Controls {
            get { return controls; }
        }

        public bool isMultidocAvailable {
            get { return multidocAvailable; }
        }

        public bool isPubliclyAvailable {
            get {
                // && binds tighter than ||, so the Public flag counts only when the database
                // adapter is not multi-user, while publiclyAvailableByDesign always makes the
                // action public. The getter reads actionList, so it needs an action list set.
                return publiclyAvailableByDesign
                    || !actionList.GenericEngine.dbAdapter.isMultiUser && publiclyAvailable; //  действие общедоступно для основных действий в режиме Standalone
            }
        }

        public bool isPubliclyAvailableByDeclaration {
            get {
                // Unlike isPubliclyAvailable, this ignores the database mode and reports only what
                // the configuration and the design rule declare.
                return publiclyAvailableByDesign || publiclyAvailable;
            }
        }

        protected string IconName { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// Builds a parameter-specific icon name: with IconName "print.png" and actionWithParams
        /// "PRINT copies", it returns "print copies.png", if the icon cache has a 16-pixel icon for
        /// that name. Otherwise, and on any exception, it returns IconName.
        /// </summary>
        public virtual string getIconName(string actionWithParams) {
            if (string.IsNullOrWhiteSpace(actionWithParams)) {
                return IconName;
            }
            try {
                int cmdLineSepIdx = actionWithParams.IndexOf(' ');
                // No space, or a space at position 0, means there are no parameters to add to the
                // icon name.
                if (cmdLineSepIdx <= 0) {
                    return IconName;
                }
                actionWithParams = actionWithParams.Substring(cmdLineSepIdx + 1).Trim();
                string iconWithParamsPath = Path.GetFileNameWithoutExtension(IconName) +
                                            " " +
                                            actionWithParams +
                                            Path.GetExtension(IconName);
                // Both sides are cast to object, so this is a reference comparison with the
                // cache's EMPTY_ICON sentinel, which stands for an icon that could not be found.
                if ((object)GenericArmGUI.iconsCache.getIcon(iconWithParamsPath, 16) == (object)IconsCache.EMPTY_ICON) {
                    return IconName;
                }
                return iconWithParamsPath;
            } catch {
                return IconName;
            }
        }

        public string Url { get; set; }
        public string ConfirmationQuestion { get; set; }
        public string ActionResultMsg { get; set; }

        /// <summary>
        /// Папка, в которую нужно переключиться после выполнения действия - если в GoToFolder указан знак '*' в остальных случаях -
        /// указывается имя папки
        /// </summary>
        public string GoToFolder { get; set; }

        /// <summary>
        /// Префиксы путей папок, содержащих папки с Hot Count, которые необходимо обновить, такие префиксы указываются через запятую
        /// </summary>
        public List<string> UpdateHotCountFolders {
            get { return updateHotCountFolders; }
            set { updateHotCountFolders = value; }
        }

        protected virtual bool isActionPubliclyAvailableByDesign() {
            // Only the HELP and FIND actions are public by design; subclasses can override the
            // rule.
            if (actionTagName.Equals("HELP") || actionTagName.Equals("FIND"))
                return true;

            return false;
        }

        /// <summary>
        /// The order of the steps matters: the tag name must be set before the default icon name
        /// and the design rule use it, and documentOriented must be set before the Blocking default
        /// is read.
        /// </summary>
        public void loadFromXML(XmlNode node) {
            actionTagName = XmlUtil.getAttrValue(node, "Name");
            actionTitle = XmlUtil.getAttrValue(node, "Title");
            pluginClassName = XmlUtil.getAttrValue(node, "Plugin");
            this.Description = XmlUtil.getAttrValue(node, "Description");
            this.SimpleMode = XmlUtil.getAttrValue(node, "SimpleMode").Equals("true", StringComparison.OrdinalIgnoreCase);
            if (String.IsNullOrEmpty(this.Description))
                this.Description = this.actionTitle;

            this.IconName = XmlUtil.getAttrValue(node, "Icon");
            if (String.IsNullOrEmpty(this.IconName))
                this.IconName = this.actionTagName.ToLower() + ".png";

            // Any value other than "False" (in any letter case) keeps multidoc and document
            // orientation on, so these flags are opt-out.
            multidocAvailable = !XmlUtil.getAttrValue(node, "Multidoc").Equals("False", StringComparison.OrdinalIgnoreCase);
            documentOriented = !XmlUtil.getAttrValue(node, "DocOriented").Equals("False", StringComparison.OrdinalIgnoreCase);
            inLocalOrgOnly = !XmlUtil.getAttrValue(node, "ForLocalOrgOnly", "True").Equals("False", StringComparison.OrdinalIgnoreCase);
            publiclyAvailableByDesign = isActionPubliclyAvailableByDesign();
            publiclyAvailable = XmlUtil.getAttrValue(node, "Public").Equals("True", StringComparison.OrdinalIgnoreCase);

            this.Url = XmlUtil.getAttrValue(node, "Url");
            // When no Blocking attribute is given, the default is the document orientation as
            // text, so document actions lock their documents by default.
            isBlocking = XmlUtil.getAttrValue(node, "Blocking", isDocOriented().ToString()).Equals("true", StringComparison.OrdinalIgnoreCase);

            this.ConfirmationQuestion = XmlUtil.getAttrValue(node, "Confirmation");

            this.ActionResultMsg = XmlUtil.getAttrValue(node, "ProcessedDocsMsg");

            this.GoToFolder = XmlUtil.getAttrValue(node, "GoToFolder");

            this.abnType = XmlUtil.getAttrValue(node, "AbnType");

            this.Category = XmlUtil.getAttrValue(node, "Category");
            // The later assignments win, so a document-oriented action always lands in the
            // document category, even when it is also public.
            if (String.IsNullOrEmpty(this.Category)) {
                this.Category = "Общие";
                if (publiclyAvailable || publiclyAvailableByDesign) {
                    this.Category = "Доступные всем";
                }
                if (documentOriented) {
                    this.Category = "Действия над документом";
                }
            }

            UpdateHotCountFolders.Clear();
            // "Inbox, Archive" gives ["Inbox", "Archive"]; empty pieces between commas are
            // dropped, and spaces around each piece are trimmed.
            foreach (var hotCountPath in XmlUtil.getAttrValue(node, "UpdateHotCountFolders").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
                UpdateHotCountFolders.Add(hotCountPath.Trim());
            }
        }

        /// <summary>
        /// В случае самого общего, типового действия - работает с массивом выбранных документов (list control внизу),
        /// просматривает его, в случае многодокументного действия - создает список плагинов для всех документов и передает
        /// в их в свойство multiDocContext, в который они могут положить результаты
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected bool executeDocumentOriented(string parameter) {
            // A new list per run, so folders collected in an earlier run are not refreshed again.
            HotCountFoldersToRefreshForDoc = new List<string>();
            GenericArmEngine.FolderWasChanged = false;
            GenericArmEngine.HotCountsWereUpdated = false;
            GenericArmGUI genericGUI = GenericArmGUI.getInstance();

            bool processAllDocs = false;
            string docsToProcessState = "";

            // The parameter must not be null. "ALL" processes every document with an empty
            // parameter; "ALLBYSTATE s1,s2 x" processes documents in states s1 or s2 with
            // parameter x; "ALL x" processes every document with parameter "x"; any other value
            // applies to the selection as it stands.
            if (parameter.Equals("ALL")) {
                processAllDocs = true;
                parameter = "";
            } else if (parameter.StartsWith("ALLBYSTATE ")) {
                processAllDocs = true;
                string[] arr = parameter.Split(" ".ToCharArray());
                docsToProcessState = arr[1];
                parameter = arr.Length > 2 ? arr[2] : "";
            } else if (parameter.StartsWith("ALL ")) {
                processAllDocs = true;
                parameter = parameter.Substring(4);
            }

            List<IGenericArmDocument> docs = processAllDocs
                ? (String.IsNullOrEmpty(docsToProcessState)
                    ? genericGUI.getAllDocs()
                    : genericGUI.getAllDocsByState(new List<string>(docsToProcessState.Split(",".ToCharArray()))))
                : genericGUI.getSelectedDocs();

            // Resets the per-run state before any document is processed.
            lastDocId = null;
            actionContext.Clear();
            var totalCnt = docs.Count;
            cnt = 0;
            // With a question "Delete {0}?", {0} becomes the verbose count for several documents
            // or the first file name cut to 32 characters for one. Declining returns false before
            // any document is touched.
            if (!String.IsNullOrEmpty(this.ConfirmationQuestion) && docs.Count > 0) {
                var firstDocFilename = docs.Count > 1 ? TextUtils.verboseDocNum(docs.Count) : TextUtils.truncateFileName(docs[0].filename, 32);
                string msg = this.ConfirmationQuestion.Replace("{0}", firstDocFilename);
                if (!genericGUI.showConfirmDlg(msg))
                    return false;
            }

            succesfullyExecuted = 0;
            docsUpdatedByOtherUser = false;
            // Cleared before the loop; in the parallel branch, any failed document sets it so the
            // other workers can stop.
            AutoScripterSettings.IsAutoScripterCancelled = false;
            if (IsMultithreadingAllowed) {
                System.Threading.Tasks.Parallel.ForEach(docs, (doc) => {
                    if (!executeDocAction(doc, parameter, totalCnt)) {
                        AutoScripterSettings.IsAutoScripterCancelled = true;
                    }
                });
            } else {
                //  находим документы для множественного выполнения действия
                if (docs.Count > 1) {
                    // Keeps only documents whose plugin enables this action, so the id list holds
                    // only the documents the action can process.
                    List<IGenericArmDocument> docsToProcess = new List<IGenericArmDocument>();   //  документы для которых возможно данное действие
                    foreach (IGenericArmDocument doc in docs) {
                        IGenericArmDocumentPlugin currentDocPlugin = GenericArmEngine.getGenericEngineInstance().GenericPluginsManager.getDocPlugin(doc);
                        if (currentDocPlugin.isActionEnabled(this.actionTagName))
                            docsToProcess.Add(doc);
                    }

                    //  если действие предполагает множественное выполнение - интересуют документы с id выделенные в списке выделения
                    if (docsToProcess.Count > 1) {

                        actionContext[MULTI_DOC_ID_LIST] = new List<int>(docsToProcess.Select<IGenericArmDocument, int>(d => d.Id).ToList<int>());
                    }
                }
                // Runs the documents in list order. After a failure, the user is asked whether to
                // continue, except after the last document; "No" stops the loop.
                for (int docIdx = 0; docIdx < docs.Count; docIdx++) {
                    IGenericArmDocument doc = docs[docIdx];
                    if (!executeDocAction(doc, parameter, totalCnt) &&
                        docIdx < docs.Count - 1) {
                        if (!GenericArmGUI.getInstance().showConfirmDlgYesNo("Продолжить операцию для оставшихся документов?")) {
                            break;
                        }
                    }
                }
            }
            // The progress form is shown only for multi-document runs, so it is hidden only for
            // them.
            if (totalCnt > 1) {
                GenericArmGUI.hideProgressForm();
            }
            // When nothing succeeded, the folder is not switched, hot counts are not refreshed and
            // no result message is shown.
            if (succesfullyExecuted == 0) {
                return false;
            }
            if (docsUpdatedByOtherUser) {
                // Clears a flag a plugin may have set, so updateGUIFolders still refreshes hot
                // counts after the list was reloaded.
                GenericArmEngine.HotCountsWereUpdated = false;
            }
            updateGUIFolders(lastDocId);

            if (!String.IsNullOrEmpty(this.ActionResultMsg)) {
                // {docnum} is filled from the number of documents picked, not from the number that
                // succeeded.
                genericGUI.showMessage(this.ActionResultMsg.Replace("{docnum}", TextUtils.verboseDocNum(totalCnt)));
            }
            return true;
        }

        /// <summary>
        /// Returns false to mean stop (cancelled, aborted or the list reloaded) and true to
        /// continue. A document skipped because its lock was not obtained or its changed state was
        /// ignored also returns true, but it does not count as a success.
        /// </summary>
        protected virtual bool executeDocAction(IGenericArmDocument doc, string parameter, int totalCnt) {
            GenericArmEngine.FolderWasChanged = false;
            GenericArmEngine.HotCountsWereUpdated = false;
            GenericArmGUI genericGUI = GenericArmGUI.getInstance();

            if (AutoScripterSettings.isAutoScripterOperationShouldBreak()) {
                return false;
            }

            // For a blocking action on a document changed by others, "Yes" reloads the current
            // folder and stops the run; "No" skips this document without running the plugin.
            if (this.isBlocking && doc.isDocStateChanged()) {
                if (genericGUI.showWarningDlg("Состояние документа " + TextUtils.truncateFileName(doc.filename, 32) +
                    " (статус либо дата последнего редактирования) изменены другими пользователями.\r\n" +
                    "Рекомендуем обновить список и просмотреть историю документа перед тем, как производить с ним дальнейшие действия.\r\n" +
                    "Обновить список документов сейчас (текущая операция будет прервана)?")) {
                    docsUpdatedByOtherUser = true;
                    //try to refresh folder to reinit doc state and go to docs with updated state
                    try {
                        // Any failure to reload the folder is ignored; the run still stops.
                        genericGUI.selectFolder(genericGUI.currentFolder.name);
                    } catch { }
                    return false;
                }
                return true;
            }

            IGenericArmDocumentPlugin currentDocPlugin = actionList.GenericEngine.GenericPluginsManager.getDocPlugin(doc);
            // Gives the plugin the shared context; it is read back below so the next document's
            // plugin sees any changes.
            currentDocPlugin.multiDocContext = actionContext;

            bool bLockedDoc = false;

            try {
                // Locks are taken only for blocking actions in sequential mode; a refused lock
                // skips the document and lets the loop go on.
                if (this.isBlocking && !IsMultithreadingAllowed) {
                    if (!tryGetLock(doc)) {
                        return true;
                    }
                }

                // Set even when no lock was needed; the finally block checks isBlocking and the
                // mode too, so it unlocks only what was locked here.
                bLockedDoc = true;

                if (currentDocPlugin.performAction(this.actionTagName, parameter)) {

                    RennefenLogger.info("[ACTION][" + this.actionTagName + "][" + parameter + "]" + doc.filename);

                    lastDocId = doc.Id;
                    succesfullyExecuted++;

                    if (currentDocPlugin.HotCountFoldersToRefresh != null) {
                        try {
                            foreach (var hotCountPath in currentDocPlugin.HotCountFoldersToRefresh) {
                                // Skips paths already collected or already in the configured list,
                                // so each path is refreshed once.
                                if (!HotCountFoldersToRefreshForDoc.Contains(hotCountPath) && !updateHotCountFolders.Contains(hotCountPath)) {
                                    HotCountFoldersToRefreshForDoc.Add(hotCountPath);
                                }
                            }
                        } catch { }
                    }
                }
            } finally {
                // Errors while unlocking are swallowed, so they never hide the plugin's result or
                // exception.
                try {
                    if (this.isBlocking && bLockedDoc && !IsMultithreadingAllowed) {
                        removeLock(doc);
                    }
                } catch (Exception) { }
                bLockedDoc = false;
            }

            if (!String.IsNullOrEmpty(currentDocPlugin.GoToFolder)) {
                // A folder set by the plugin replaces the action's GoToFolder and stays on the
                // action after this run.
                GoToFolder = currentDocPlugin.GoToFolder;
            }
            actionContext = currentDocPlugin.multiDocContext;
            // Guards cnt in parallel mode. In sequential mode with four documents, the third
            // reports 100 * 3 / 4 = 75 percent, and pressing cancel stops the run.
            lock (this) {
                cnt++;
                if (totalCnt > 1 && !IsMultithreadingAllowed) {
                    if (GenericArmGUI.showProgressFormWithCancel(actionTitle + " " + currentDocPlugin.getDocument().filename, (100 * (cnt)) / totalCnt)) {
                        return false;
                    }
                }
            }
            // The plugin can stop the rest of a multi-document run through multiDocAbort.
            if (currentDocPlugin.multiDocAbort) {
                return false;
            }
            return true;
        }

        private void removeLock(IGenericArmDocument doc) {
            // A failed unlock only triggers a warning and a stack trace in the developer log; the
            // action's result stands.
            if (!doc.unlockDocument()) {
                GenericArmGUI.getInstance().showWarningMessage("Не удалось снять блокировку, установленную перед осуществлением " +
                                "действия.\r\nОбычно это означает, что другой пользователь насильно снял ее (см. журнал документа).");
                RennefenLogger.infoDevMode(Environment.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Tries once, then up to 5 more times 500 ms apart (about 2.5 seconds), with progress at
        /// 20, 40, 60, 80 and 100 percent. After that, it asks the user whether to force the
        /// unlock.
        /// </summary>
        private bool tryGetLock(IGenericArmDocument doc) {
            IGenericDocBlocking docBlockingInfo = null;
            if (doc.tryLockDocument(this.actionTagName, out docBlockingInfo)) {
                return true;
            }
            int retries = 0;
            int maxRetries = 5;
            while (retries < maxRetries) {
                retries++;
                GenericArmGUI.showProgressForm("Ожидание снятия блокировки...", (100 * (retries)) / maxRetries);
                System.Threading.Thread.Sleep(500);
                if (doc.tryLockDocument(this.actionTagName, out docBlockingInfo)) {
                    GenericArmGUI.hideProgressForm();
                    return true;
                }
            }
            GenericArmGUI.hideProgressForm();
            // With no blocking information, placeholder text is used for the operation and user
            // names, so the message can still be built.
            if (docBlockingInfo == null) {
                docBlockingInfo = new GenericDocBlocking();
                docBlockingInfo.operation = "Неизвестная операция";
                docBlockingInfo.userName = "Неизвестный пользователь";
            } else {
                // Replaces the operation tag stored with the lock by that action's title when the
                // action list knows it.
                GenericArmAction blockingAction = this.ActionList.getAction(docBlockingInfo.operation);
                docBlockingInfo.operation = blockingAction == null || blockingAction.actionTitle == null ? docBlockingInfo.operation : blockingAction.actionTitle;
            }
            if (!GenericArmGUI.getInstance().showWarningDlg("Документ " + TextUtils.truncateFileName(doc.filename, 32) + " заблокирован пользователем [" + docBlockingInfo.userLogin + "] " +
                                docBlockingInfo.userName + " " + docBlockingInfo.time.ToString("dd.MM.yyyy в HH:mm:ss") +
                                "\r\nДля проведения операции [" + docBlockingInfo.operation + "]\r\nВы можете подождать снятия блокировки, либо снять ее принудительно (делайте это только в крайних случаях!)\r\nСнять блокировку (не рекомендуется)?")) {
                // Declining leaves the lock in place and makes the caller skip the document.
                return false;
            } else {
                // A history entry is written only when the forced unlock succeeds; a single new
                // lock attempt follows either way.
                if (doc.unlockDocument(true)) {
                    doc.addDocHistoryItem("WARN", "UNLOCK", "Принудительное снятие блокировки, установленной " + docBlockingInfo.userName + " для действия " + docBlockingInfo.operation);
                }
                if (!doc.tryLockDocument(this.actionTagName, out docBlockingInfo)) {
                    GenericArmGUI.getInstance().showErrorMessage("Не удалось снять блокировку, попытайтесь повторить операцию чуть позже!");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Выполнение действия
        /// </summary>
        /// <param name="parameter">Возможные параметры: ALL - весь List Control, иначе - выделенное в List Control</param>
        /// <returns>Истина, если действие выполнено</returns>
        public bool execute(string parameter) {
            GenericArmEngine.FolderWasChanged = false;
            GenericArmEngine.HotCountsWereUpdated = false;

            if (actionVisible == false || actionEnabled == false) {
                GenericArmGUI.getInstance().showWarningMessage("Действие \"" + actionTitle +
                    (this.isDocOriented() ? "\" в данный момент недоступно!" : "\" недоступно по причине недостатка полномочий у текущего пользователя!"));
                return false;
            }

            if (documentOriented) {
                return executeDocumentOriented(parameter);
            } else {
                // A refused scope lock returns true, the same as a skipped document, without
                // running the plugin.
                if (isBlocking && !tryGetAbnScopeLock()) {
                    return true;
                }
                // Loads the plugin lazily and caches it on first use.
                getActionPlugin();
                if (actionPlugin == null) {
                    GenericArmGUI.getInstance().showWarningMessage("Действие \"" + actionTitle + "\" недоступно по причине отсутствия или некорректного формата плагина-обработчика (см. лог)!");
                    return false;
                }
                
                // Clears folders left by an earlier run, so only the configured list is refreshed
                // after a plugin-only action.
                HotCountFoldersToRefreshForDoc.Clear();
                bool bRes = false;
                try {
                    bRes = actionPlugin.execute(actionList.GenericEngine, parameter);
                } finally {
                    // The scope lock is released even if the plugin throws, and release errors are
                    // swallowed.
                    try {
                        if (this.isBlocking) {
                            removeAbnScopeLock();
                        }
                    } catch (Exception) { }
                }

                if(bRes) {
                    // Folders are switched and hot counts refreshed only when the plugin reports
                    // success; no document id is passed.
                    updateGUIFolders(null);
                }


                return bRes;
            }
        }

        /// <summary>
        /// Default hooks that never block; subclasses can override them to lock a wider scope
        /// around plugin-only actions.
        /// </summary>
        protected virtual bool tryGetAbnScopeLock() {
            return true;
        }
        protected virtual void removeAbnScopeLock() {

        }

        /// <summary>
        /// Skips the folder switch when a plugin already changed the folder. "*" reloads the
        /// current folder, other values open the named folder, and both pass lastDocId to
        /// selectGUIFolder.
        /// </summary>
        protected void updateGUIFolders(int? lastDocId) {
            
            if (!String.IsNullOrEmpty(GoToFolder) && !GenericArmEngine.FolderWasChanged) {
                GenericArmGUI gui = GenericArmGUI.getInstance();
                if (GoToFolder == "*") {
                    gui.selectGUIFolder(gui.currentFolder.name, lastDocId);
                } else {
                    gui.selectGUIFolder(GoToFolder, lastDocId);
                }
            }
            if (!GenericArmEngine.HotCountsWereUpdated) {
                // Adds the configured prefixes to the list collected from plugins and refreshes
                // them, unless a plugin already updated hot counts during the run.
                HotCountFoldersToRefreshForDoc.AddRange(UpdateHotCountFolders);
                if (HotCountFoldersToRefreshForDoc.Count > 0) {
                    GenericArmGUI.getInstance().MainFoldersTree.refreshHotCount(HotCountFoldersToRefreshForDoc.ToArray());
                }
            }
        }

        /// <summary>
        /// Однократный запуск метода в плагине для обновления информации об отмеченной возможности запуска методов в данный момент
        /// (отметить в плагине мог бы тоже обычный метод, однако в случае плагина фильтров - он работает несколько чаще,
        ///  что приводит к лишним вызовам скриптов и проч.)
        /// </summary>
        /// <returns></returns>
        public virtual bool isAvailableInCurrentMode() {
            // Actions without a plugin class, with a plugin that fails to load, or with a plugin
            // that does not implement IActionPluginExt count as available.
            if (pluginClassName == null || pluginClassName == "")
                return true;

            getActionPlugin();

            if (actionPlugin == null || !(actionPlugin is IActionPluginExt))
                return true;

            return (actionPlugin as IActionPluginExt).isAvailableInCurrentMode();
        }

        /// <summary>
        /// Получение ссылки на плагин действия
        /// </summary>
        /// <returns></returns>
        public IActionPlugin getActionPlugin() {
            // With no plugin class configured it returns null. Otherwise the plugin is looked up
            // once and kept in actionPlugin; a failed lookup is retried on the next call because
            // the field stays null.
            if (pluginClassName == null || pluginClassName == "") {
                return null;
            }

            if (actionPlugin == null) {
                actionPlugin = actionList.GenericEngine.GenericPluginsManager.getActionPlugin(pluginClassName);
            }

            return actionPlugin;
        }
    }
}
