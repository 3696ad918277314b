/*
 * Extends the generic workstation GUI with per-organization document browsing. initMainForm builds
 * menus and the toolbar from config XML, loads the folder tree and limits folder counters to the
 * current organization. openFolderNode sends a folder click to a URL, a page action or the
 * document list. Columns and the filter panel of that list come from the first matching View in
 * doclist.xml; initDocList rebuilds them only when the matched view changes. refreshDocList turns
 * folder query, organization, filter and search into one SQL query. Warnings from folders and from
 * callers are merged and drawn on the UI thread, and tray flashing reuses one lazily created
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;

namespace Courier.NET.GUI
{
    /// <summary>
    /// Интерфейс Courier.NET: к общему интерфейсу АРМа добавляет список организаций,
    /// общие предупреждения, значок в трее и справочники.
    /// </summary>
    public class CourierGUI : GenericArmGUI
    {
        /// <summary>
        /// Created in setMainForm, so it stays null until a main form has been set.
        /// </summary>
        public LocalOrgTreeView LocalOrgTreeView;

        /// <summary>
        /// Общие предупреждения (ключ - текст вида "{текст|#cc_action_X}"), показываются вместе с предупреждениями папок.
        /// </summary>
        protected SortedDictionary<string, string> genericWarnings = new SortedDictionary<string, string>();
        /// <summary>
        /// Holds the last text passed to setFolderWarnings, so showWarnings can merge it again
        /// whenever the generic warnings change.
        /// </summary>
        protected string folderWarnings = "";

        /// <summary>
        /// Created on the first startTryIconFlashing call and reused afterwards; trayFlashTicks
        /// counts the half-second ticks that remain.
        /// </summary>
        protected Timer trayFlashTimer;
        protected int trayFlashTicks;

        public CourierGUI(GenericArmEngine engine) : base(engine)
        {
        }

        public static CourierGUI Instance
        {
            // Null when the shared base instance is a GenericArmGUI of another type.
            get { return instance as CourierGUI; }
        }

        /// <summary>
        /// Hides the base getInstance, so callers typed as CourierGUI get the derived instance
        /// without a cast.
        /// </summary>
        public static new CourierGUI getInstance()
        {
            return Instance;
        }

        public override void setMainForm(IGenericArmMainForm form)
        {
            base.setMainForm(form);
            LocalOrgTreeView = new LocalOrgTreeView();
        }

        /// <summary>
        /// Строка поиска по имени файла (панель поиска главного окна, действие FIND).
        /// </summary>
        public string SearchText = "";

        /// <summary>
        /// Заполняет меню, панель инструментов и контекстное меню списка из файлов config/*.xml,
        /// дерево папок - из config/folders.xml, и открывает стартовую страницу.
        /// </summary>
        public void initMainForm(string configDir)
        {
            IGenericArmMainForm f = getMainForm();
            GenericGUIControls.fillContextMenu(f.getMainMenu().Items, Path.Combine(configDir, "mainmenu.xml"), ActionList);
            GenericGUIControls.fillToolBar(f.getMainToolbar(), Path.Combine(configDir, "toolbar.xml"), ActionList);
            GenericGUIControls.fillContextMenu(f.getDocList().ContextMenuStrip.Items, Path.Combine(configDir, "contextmenu.xml"), ActionList);
            GUIControls.joinGUIControlsToActions(mainForm, f.actionDispatcher, f.getMainToolbar(), f.getMainMenu());
            // утилиты - в меню кнопки UTILS панели инструментов
            foreach (ToolStripItem item in f.getMainToolbar().Items)
                if (item is ToolStripSplitButton && "UTILS".Equals(item.Tag))
                    GUIControls.fillUtilityMenuItems(RunUtilPlugin.getUtilityNodes(), CourierEngine.Instance.LocalOrganization == null ? "" : CourierEngine.Instance.LocalOrganization.type, (ToolStripSplitButton)item);
            XmlDocument foldersXml = new XmlDocument();
            foldersXml.Load(Path.Combine(configDir, "folders.xml"));
            // The folder model is replaced and loaded from folders.xml before the counter filter,
            // the document list and the tree are set up, so those steps see the new folders.
            GenericArmEngine.Folders = new GenericArmFolders();
            GenericArmEngine.Folders.load(foldersXml);
            // The counter filter is set before refreshHotCount, so the counts cover only documents
            // of the current organization.
            MainFoldersTree.hotCounterCurrAbnFilter = currentOrgCondition();
            initDocList();
            MainFoldersTree.loadFoldersTree(Path.Combine(configDir, "folders.xml"));
            MainFoldersTree.setTreeFolderIcons();
            // A failure in counting is only logged, so startup goes on with the counters left as
            // they are.
            try
            {
                MainFoldersTree.refreshHotCount("*");
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка обновления счетчиков папок: " + ex.Message);
            }
            GUIControls.updateActionState();
            updateMainFormCaption();
            // стартовая страница - когда окно уже открыто
            mainForm.Shown += (s, e) =>
            {
                if (MainFoldersTree.FoldersTree.Nodes.Count > 0)
                    MainFoldersTree.FoldersTree.SelectedNode = MainFoldersTree.FoldersTree.Nodes[0];
            };
        }

        #region Список документов

        /// <summary>
        /// The order matches the ListView columns: the first column gives the item text and the
        /// rest give subitems.
        /// </summary>
        protected List<CourierDocListColumn> docColumns = new List<CourierDocListColumn>();
        protected IFilterPlugin docFilter;

        /// <summary>
        /// Условие на документы текущей организации (отправитель или получатель).
        /// </summary>
        protected string currentOrgCondition()
        {
            CourierEngine ce = CourierEngine.Instance;
            if (ce == null || ce.LocalOrganization == null)
                return "";
            // Example: with organization Id 5 this yields "(DOC_SENDER_ABN_ID=5 OR
            // DOC_RECIPIENT_ABN_ID=5)". Without an engine or organization it returns "", and
            // callers then add no condition.
            return "(DOC_SENDER_ABN_ID=" + ce.LocalOrganization.Id + " OR DOC_RECIPIENT_ABN_ID=" + ce.LocalOrganization.Id + ")";
        }

        /// <summary>
        /// Колонки списка документов и панель фильтра (DefaultFilterPlugin) в рамке фильтра.
        /// </summary>
        protected void initDocList()
        {
            ListView list = getMainForm().getDocList();
            IColumnPlugin date = engine.GenericPluginsManager.getColumnFormatterPlugin(typeof(DateColumnPlugin).FullName);
            docColumns.Clear();
            // The matched view is stored so that openFolderNode and refreshAfterAccountSwitch can
            // tell whether the columns need rebuilding.
            docListView = getDocListView(currentFolder == null ? "" : currentFolder.name);
            if (docListView != null)
                foreach (XmlNode c in docListView.SelectNodes("Column"))
                    docColumns.Add(new CourierDocListColumn(XmlUtil.getAttrValue(c, "Field"), XmlUtil.getAttrValue(c, "Title"), Convert.ToInt32(XmlUtil.getAttrValue(c, "Width", "100")),
                        engine.GenericPluginsManager.getColumnFormatterPlugin(XmlUtil.getAttrValue(c, "Plugin"))));
            // When no view matches or the view has no Column nodes, four default columns are used,
            // so docColumns is never empty after this.
            if (docColumns.Count == 0)
            {
                docColumns.Add(new CourierDocListColumn("DOC_FILENAME", "Файл", 220, null));
                docColumns.Add(new CourierDocListColumn("DOC_DESCRIPTION", "Описание", 320, null));
                docColumns.Add(new CourierDocListColumn("DOC_STATE", "Состояние", 110, null));
                docColumns.Add(new CourierDocListColumn("DOC_CREATE_DATE", "Создан", 90, date));
            }
            list.Columns.Clear();
            foreach (CourierDocListColumn c in docColumns)
                list.Columns.Add(c.Title, c.Width);
            string filter = docListView == null ? "" : XmlUtil.getAttrValue(docListView, "Filter");
            // An empty Filter attribute, or no view at all, selects DefaultFilterPlugin.
            docFilter = engine.GenericPluginsManager.getFolderFilterPlugin(filter == "" ? "Courier.NET.standard_plugins.DefaultFilterPlugin" : filter);
            // A plugin that is not a Control is still kept as docFilter, but the filter box is
            // left unchanged.
            Control filterControl = docFilter as Control;
            if (filterControl != null)
            {
                docFilter.init();
                // Unsubscribing first means that repeated initDocList calls leave exactly one
                // refreshDocList handler on ReloadBtn.
                docFilter.ReloadBtn -= refreshDocList;
                docFilter.ReloadBtn += refreshDocList;
                GroupBox box = getMainForm().getDocFilterBox();
                // The box is cleared so it holds only the current filter control, and it is sized
                // to that control plus 20 pixels.
                box.Controls.Clear();
                box.Height = filterControl.Height + 20;
                filterControl.Dock = DockStyle.Fill;
                box.Controls.Add(filterControl);
                box.Visible = true;
            }
        }

        /// <summary>
        /// Документы текущей папки (ее запрос, текущая организация и условия фильтра) в списке.
        /// </summary>
        public override void refreshDocList()
        {
            ListView list = getMainForm().getDocList();
            // BeginUpdate is paired with EndUpdate in the finally block, which also runs on the
            // early returns.
            list.BeginUpdate();
            list.Items.Clear();
            listedDocs.Clear();
            try
            {
                // A folder without an SQL query leaves the list empty.
                if (currentFolder == null || String.IsNullOrEmpty(currentFolder.sqlQuery))
                    return;
                string query = currentFolder.getResolvedQuery();
                string org = currentOrgCondition();
                if (org.Length > 0)
                    query += " AND " + org;
                Dictionary<string, object> prms = null;
                if (docFilter != null)
                {
                    // условие фильтра - с "AND" в начале или без него
                    string cond = docFilter.getSQLFilterExpression().Trim();
                    // Example: a filter text "AND DOC_STATE=1" becomes "DOC_STATE=1" and is
                    // appended as " AND (DOC_STATE=1)". The parentheses keep any OR inside the
                    // filter from joining the other conditions.
                    if (cond.StartsWith("AND ", StringComparison.OrdinalIgnoreCase))
                        cond = cond.Substring(4);
                    if (cond.Length > 0)
                        query += " AND (" + cond + ")";
                    prms = docFilter.getSQLFilterParams();
                }
                if (!String.IsNullOrEmpty(SearchText))
                {
                    query += " AND DOC_FILENAME LIKE @search";
                    if (prms == null)
                        prms = new Dictionary<string, object>();
                    // Example: SearchText "abc" becomes the @search parameter "%abc%", which
                    // matches "abc" anywhere in the file name. A dictionary is created if the
                    // filter gave none.
                    prms["search"] = "%" + SearchText + "%";
                }
                List<string> ids = new List<string>();
                ICourierDBAdapter a = engine.dbAdapter;
                // The first pass reads only the first result column as IDs. The full records are
                // then loaded in one getAll call with an IN list, newest DOC_ID first.
                using (System.Data.Common.DbConnection conn = a.getDBConnection())
                {
                    conn.Open();
                    System.Data.Common.DbCommand cmd = a.createCommand(conn, a.adoptQuery(query));
                    if (prms != null)
                        foreach (KeyValuePair<string, object> p in prms)
                            a.addParameter(cmd, p.Key, p.Value);
                    using (System.Data.Common.DbDataReader r = cmd.ExecuteReader())
                        while (r.Read())
                            ids.Add(Convert.ToString(r[0]));
                }
                // Returning here keeps an empty "DOC_ID IN ()" from being built.
                if (ids.Count == 0)
                    return;
                foreach (CourierDocument doc in AGenericDBRecord.getAll<CourierDocument>("DOC_ID IN (" + String.Join(",", ids.ToArray()) + ")", "DOC_ID DESC"))
                {
                    ListViewItem item = null;
                    foreach (CourierDocListColumn c in docColumns)
                    {
                        CourierDocListColumn.CourierDocListCell cell = c.getColumnValue(doc);
                        if (item == null)
                            item = new ListViewItem(cell.val);
                        else
                            item.SubItems.Add(cell.val);
                    }
                    // Each item's Tag holds the document Id, and listedDocs maps that Id to the
                    // loaded record for later lookups.
                    item.Tag = doc.Id;
                    listedDocs[doc.Id] = doc;
                    list.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the list keeps any items added before the failure.
                RennefenLogger.error("Ошибка заполнения списка документов", ex);
            }
            finally
            {
                list.EndUpdate();
            }
        }

        /// <summary>
        /// Переход по ссылке страницы "ПАПКА [PERIOD дд.мм.гггг дд.мм.гггг] [INIT]": папка в дереве и период ее фильтра
        /// (с INIT остальные условия фильтра сбрасываются)
        /// </summary>
        public void selectFolderByLink(string link)
        {
            // Example: for "NAME PERIOD d1 d2 INIT", p[0] is the folder, i is 1 and the dates are
            // p[2] and p[3].
            string[] p = link.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0)
                return;
            selectGUIFolder(p[0]);
            int i = Array.IndexOf(p, "PERIOD");
            // The folder is selected even when PERIOD is missing or is not followed by two more
            // words.
            if (docFilter == null || i < 0 || i + 2 >= p.Length)
                return;
            // INIT counts only when it comes after PERIOD. init runs before setCustomPeriod so the
            // reset does not erase the new period. ParseExact throws on a date not in dd.MM.yyyy
            // form.
            if (Array.IndexOf(p, "INIT") > i)
                docFilter.init();
            docFilter.setCustomPeriod(DateTime.ParseExact(p[i + 1], "dd.MM.yyyy", null), DateTime.ParseExact(p[i + 2], "dd.MM.yyyy", null));
            refreshDocList();
        }

        #endregion

        /// <summary>
        /// Открытие папки дерева: ссылка ("URL адрес") открывается в окне предпросмотра; папка,
        /// для которой есть одноименное недокументное действие (страница), выполняет его и
        /// показывает tmp/page.htm; иначе - список документов папки.
        /// </summary>
        public void openFolderNode(TreeNode node)
        {
            // The node tag is either a folder name or a "URL ..." string.
            string tag = node.Tag as string;
            if (string.IsNullOrEmpty(tag))
                return;
            CourierNETMainForm f = mainForm as CourierNETMainForm;
            if (tag.StartsWith("URL "))
            {
                // The four characters of "URL " are cut off and the rest is opened in the preview.
                openUrl(tag.Substring(4).Trim());
                return;
            }
            // currentFolder is set before the page check because the page address is read from it.
            // It is null when folders are not loaded.
            currentFolder = GenericArmEngine.Folders == null ? null : GenericArmEngine.Folders.getFolder(tag);
            if (f != null)
                f.setCurrentDocListDescription("ПАПКА " + node.Text.Trim());
            GenericArmAction pageAction = ActionList == null ? null : ActionList.getAction(tag);
            // Doc-oriented actions fall through to the document list.
            if (pageAction != null && !pageAction.isDocOriented())
            {
                getMainForm().getDocList().Items.Clear();
                // The action is not started again while a previous run of it is still going.
                if (f != null && !ActionList.isRunning(tag))
                    f.runAction(tag);
                // страница папки (url - файл от папки программы) или та, что пишет действие
                string page = currentFolder != null && !string.IsNullOrEmpty(currentFolder.url) && !currentFolder.url.Contains("://") ? currentFolder.url : "tmp/page.htm";
                openUrl(Path.Combine(Application.StartupPath, page));
                return;
            }
            // Columns and filter are rebuilt only when the matched view changes, so the filter
            // state survives moves between folders that share a view.
            if (getDocListView(tag) != docListView)
                initDocList();
            refreshDocList();
        }

        /// <summary>
        /// Смена выделения в списке: предпросмотр документа и доступность действий.
        /// </summary>
        public void onDocSelectionChanged()
        {
            IGenericArmDocument doc = getSelectedDocument();
            if (doc != null)
                previewDocument(doc);
            // The action state is updated only once the toolbar exists.
            if (GUIControls != null && GUIControls.MainToolBar != null)
                GUIControls.updateActionState();
        }

        #region Предупреждения

        public void addGenericWarning(string key, string text)
        {
            // Setting an existing key replaces its text. SortedDictionary keeps generic warnings
            // in key order when they are merged.
            genericWarnings[key] = text;
            showWarnings();
        }

        public void clearGenericWarning(string key)
        {
            // The warnings are redrawn only when a key was actually removed.
            if (genericWarnings.Remove(key))
                showWarnings();
        }

        public override void setFolderWarnings(string warnings)
        {
            // Null is stored as "", so showWarnings can skip it.
            folderWarnings = warnings ?? "";
            showWarnings();
            // счетчики папок пересчитаны: заголовок списка - с новым числом документов открытой папки
            Invoke(new MethodInvoker(() =>
            {
                CourierNETMainForm f = mainForm as CourierNETMainForm;
                TreeNode node = MainFoldersTree.FoldersTree.SelectedNode;
                if (f != null && node != null && node.Tag as string == (currentFolder == null ? null : currentFolder.name))
                    f.setCurrentDocListDescription("ПАПКА " + node.Text.Trim());
            }));
        }

        protected void showWarnings()
        {
            List<string> all = new List<string>();
            if (!string.IsNullOrEmpty(folderWarnings))
                all.Add(folderWarnings);
            // The folder warnings come first, then the generic ones in key order, joined by CRLF.
            all.AddRange(genericWarnings.Values);
            // base.setFolderWarnings is called directly because this class's override would
            // overwrite folderWarnings and call showWarnings again.
            Invoke(new MethodInvoker(() => base.setFolderWarnings(string.Join("\r\n", all.ToArray()))));
        }

        #endregion

        #region Трей

        public NotifyIcon getTrayIcon()
        {
            CourierNETMainForm f = mainForm as CourierNETMainForm;
            // Returns null when the main form is not a CourierNETMainForm.
            return f == null ? null : f.trayIcon;
        }

        /// <summary>
        /// Мигание значка в трее seconds секунд (или до активации окна).
        /// </summary>
        public void startTryIconFlashing(int seconds)
        {
            NotifyIcon tray = getTrayIcon();
            if (tray == null || mainForm == null)
                return;
            Icon normal = mainForm.Icon;
            // The timer and its Tick handler are created once. The handler keeps the tray and
            // normal icon captured on the first call.
            if (trayFlashTimer == null)
            {
                trayFlashTimer = new Timer();
                trayFlashTimer.Interval = 500;
                trayFlashTimer.Tick += (s, e) =>
                {
                    trayFlashTicks--;
                    // Flashing stops early as soon as the main form becomes the active form, and
                    // the normal icon is put back.
                    if (trayFlashTicks <= 0 || Form.ActiveForm == mainForm)
                    {
                        trayFlashTimer.Stop();
                        tray.Icon = normal;
                        return;
                    }
                    tray.Icon = trayFlashTicks % 2 == 0 ? normal : SystemIcons.Information;
                };
            }
            // At a 500 ms interval, two ticks make one second. With seconds = 3 there are 6 ticks:
            // counts 5, 3 and 1 show the information icon, 4 and 2 show the normal one, and 0
            // stops. A call during flashing restarts the count.
            trayFlashTicks = seconds * 2;
            tray.Visible = true;
            trayFlashTimer.Start();
        }

        #endregion

        /// <summary>
        /// Заголовок главного окна: программа, версия, текущая организация и пользователь.
        /// </summary>
        public void updateMainFormCaption()
        {
            if (mainForm == null)
                return;
            CourierEngine ce = CourierEngine.Instance;
            // Example: product "P", version "1.0", organization "Org" and user "u" give "P 1.0 -
            // Org [u]".
            string caption = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
            if (ce != null && ce.LocalOrganization != null)
                caption += " - " + ce.LocalOrganization.Name;
            if (ce != null && ce.User != null)
                caption += " [" + ce.User.name + "]";
            mainForm.Text = caption;
        }

        /// <summary>
        /// После смены учетной записи: заголовок окна, счетчики папок и список документов - новой текущей организации
        /// </summary>
        public void refreshAfterAccountSwitch()
        {
            // Skipped when the window is gone or the tree and folders are not loaded yet.
            if (mainForm == null || mainForm.IsDisposed || MainFoldersTree == null || GenericArmEngine.Folders == null)
                return;
            updateMainFormCaption();
            // The filter for the new organization is set before the counters are recomputed.
            MainFoldersTree.hotCounterCurrAbnFilter = currentOrgCondition();
            MainFoldersTree.refreshHotCount("*");
            if (getDocListView(currentFolder == null ? "" : currentFolder.name) != docListView)
                initDocList();
            refreshDocList();
        }

        /// <summary>
        /// Выбор записи справочника категории category; null при отмене.
        /// </summary>
        public CourierRefEntry getReferenceEntry(string category)
        {
            // using disposes the form once the dialog has returned its selection.
            using (ReferenceForm form = new ReferenceForm())
            {
                form.CategoryName = category;
                return form.showSelectSingleDialog();
            }
        }

        /// <summary>
        /// Название документов типа docType во мн. числе ("документы ..."), как его задают
        /// настройки раздела DocAliases; если названия нет - сам тип.
        /// </summary>
        public string GetDocAliases(string docType, bool singular, string defaultAlias)
        {
            // The key is docType, or docType + "_PLURAL" when singular is false. If that setting
            // is empty, defaultAlias is used, then docType itself.
            string alias = CourierEngine.Instance == null ? null
                : CourierEngine.Instance.getSetting("DocAliases", docType + (singular ? "" : "_PLURAL"), null);
            if (string.IsNullOrEmpty(alias))
                alias = string.IsNullOrEmpty(defaultAlias) ? docType : defaultAlias;
            return alias;
        }

        public void showAboutBox()
        {
            showMessage(GenericArmEngine.ProductFullName + "\r\nВерсия " + GenericArmEngine.ProductVersion);
        }

        public void showOrgHistoryForm()
        {
            // история организации - журнал ее документов (страница действия DAILY_JOURNAL; такой папки в дереве нет)
            engine.performAction("DAILY_JOURNAL");
        }

        /// <summary>
        /// Обновляет список вложений документа в окне предпросмотра.
        /// </summary>
        public void fillAttachmentsList(CourierDocument document)
        {
            // Redrawing the preview is what refreshes its attachment list.
            previewDocument(document);
        }

        #region Вид списка документов (config/doclist.xml)

        protected XmlNode docListView;
        protected XmlDocument docListViews;

        /// <summary>
        /// Колонки и фильтр списка для организации и папки: первый View файла config/doclist.xml, у которого
        /// AbnType - тип текущей организации, а Folders (имена папок через запятую) содержит папку или не задан; иначе null
        /// </summary>
        protected XmlNode getDocListView(string folder)
        {
            CourierEngine ce = CourierEngine.Instance;
            // doclist.xml is read once and then cached. If the file is missing, the document stays
            // empty and every lookup returns null.
            if (docListViews == null)
            {
                docListViews = new XmlDocument();
                string file = Path.Combine(Program.ConfigDir, "doclist.xml");
                if (File.Exists(file))
                    docListViews.Load(file);
            }
            if (ce == null || ce.LocalOrganization == null || docListViews.DocumentElement == null)
                return null;
            foreach (XmlNode v in docListViews.DocumentElement.SelectNodes("View"))
            {
                string folders = XmlUtil.getAttrValue(v, "Folders");
                // Folders is split on commas without trimming, so a space after a comma becomes
                // part of the next folder name.
                if (XmlUtil.getAttrValue(v, "AbnType") == ce.LocalOrganization.type
                    && (folders == "" || Array.IndexOf(folders.Split(','), folder) >= 0))
                    return v;
            }
            return null;
        }

        #endregion
    }
}
