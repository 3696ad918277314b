/*
 * Hosts the main window and routes user input to named actions. Menu, toolbar, tray and timer
 * events, preview-page links and warning links are each reduced to an "NAME params" string and
 * passed to runAction. runAction runs the string through the shared action list, always hides the
 * progress form, then refreshes action states. Folder, list and search events go to the CourierGUI
 * object, and preview browser events go to every registered browser plugin. The getters expose the
 * designer-built controls through IGenericArmMainForm so other code can fill them. Several
 * handlers check gui and engine for null, since the parameterless constructor leaves them unset.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;

namespace Courier.NET
{
    /// <summary>
    /// Главное окно: дерево папок с счетчиками, список документов, панель фильтра, окно
    /// предпросмотра, меню, панель инструментов и контекстное меню (из файлов config/*.xml).
    /// </summary>
    public partial class CourierNETMainForm : Form, IGenericArmMainForm
    {
        /// <summary>
        /// Prefixes are found anywhere in a URL with an ordinal search, so whatever comes before
        /// them (scheme, page address) is ignored. Everything after the prefix is unescaped and
        /// trimmed.
        /// </summary>
        public const string CC_ACTION = "#cc_action_";
        public const string CC_VIEW_ATTACHMENT = "#cc_view_attachment_";
        public const string CC_SELECT_FOLDER = "#cc_select_folder_";

        /// <summary>
        /// Both stay null when the form is built through the parameterless constructor.
        /// </summary>
        protected CourierGUI gui;
        protected GenericArmEngine engine;
        protected string currentDocListDescription = "";

        /// <summary>
        /// Used alone, this leaves engine and gui null; several handlers below test for that before
        /// using them.
        /// </summary>
        public CourierNETMainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before engine and gui are
        /// stored.
        /// </summary>
        public CourierNETMainForm(GenericArmEngine engine, CourierGUI gui) : this()
        {
            this.engine = engine;
            this.gui = gui;
        }

        #region IGenericArmMainForm

        public TreeView getMainTreeView() { return FoldersTree; }
        public MenuStrip getMainMenu() { return MainMenu; }
        public ToolStrip getMainToolbar() { return MainToolBar; }
        public GroupBox getDocFilterBox() { return FilterBox; }
        public WebBrowser getPreviewArea() { return PreviewArea; }
        public ListView getDocList() { return DocList; }
        public ImageList getDocImageList() { return imageList16; }
        public ImageList getDocImageList24() { return imageList24; }
        public ImageList getDocImageList32() { return imageList32; }
        public ImageList getStateImageList() { return stateImageList; }
        public ToolStripProgressBar getProgressBar() { return ProgressBar; }
        public ToolStripLabel getStateLabel() { return StateLabel; }
        public LinkLabel getWarningsLabel() { return WarningsLabel; }
        public SplitContainer getRightSplitContainer() { return splitContainer3; }

        /// <summary>
        /// Never null, because the setter replaces null with an empty string.
        /// </summary>
        public string getCurrentDocListDescription()
        {
            return currentDocListDescription;
        }

        public void setCurrentDocListDescription(string description)
        {
            // Keeps the stored text and the label above the document list in step.
            currentDocListDescription = description ?? "";
            DocListLabel.Text = currentDocListDescription;
        }

        /// <summary>
        /// Диспетчер действий: sender.Tag = "ИМЯ параметры".
        /// </summary>
        public void actionDispatcher(object sender, EventArgs e)
        {
            // The tag is read from whichever control kind raised the event. Senders of other
            // types, and tags that are not non-empty strings, run no action.
            object tag = null;
            if (sender is ToolStripItem)
                tag = (sender as ToolStripItem).Tag;
            else if (sender is Control)
                tag = (sender as Control).Tag;
            else if (sender is MenuItem)
                tag = (sender as MenuItem).Tag;
            string action = tag as string;
            if (string.IsNullOrEmpty(action))
                return;
            runAction(action);
        }

        #endregion

        /// <summary>
        /// Выполнение действия по строке "ИМЯ параметры" с обновлением состояния кнопок.
        /// </summary>
        public bool runAction(string action)
        {
            // Returns false when the action throws, after the error is shown; otherwise returns
            // the action list's own result.
            bool res = false;
            try
            {
                res = GenericArmGUI.ActionList.performAction(action);
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка выполнения действия " + action, ex);
            }
            finally
            {
                // Runs even on failure, so a progress form opened by the action does not stay on
                // screen.
                GenericArmGUI.hideProgressForm();
            }
            // Kept in a separate try so a failure while refreshing button states only logs a
            // warning and never hides the action's result or error.
            try
            {
                if (gui.GUIControls != null && gui.GUIControls.MainToolBar != null)
                    gui.GUIControls.updateActionState();
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка обновления состояния действий: " + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Действие из ссылки вида "...#cc_action_ИМЯ%20параметры"; null, если ссылка не на действие.
        /// </summary>
        public static string getActionFromUrl(string url)
        {
            // Example: "page.htm#cc_action_SEND%20ALL" gives "SEND ALL". A null or empty URL, or
            // one without the prefix, gives null.
            if (string.IsNullOrEmpty(url))
                return null;
            int pos = url.IndexOf(CC_ACTION, StringComparison.Ordinal);
            if (pos < 0)
                return null;
            return Uri.UnescapeDataString(url.Substring(pos + CC_ACTION.Length)).Trim();
        }

        /// <summary>
        /// Ссылки страниц окна предпросмотра: "#cc_action_ИМЯ параметры" - действие, "#cc_view_attachment_ВЛОЖЕНИЕ_ДОКУМЕНТ" -
        /// просмотр вложения (0 - файла самого документа), "#cc_select_folder_ПАПКА [PERIOD с по] [INIT]" - папка с фильтром.
        /// false - ссылка не из них.
        /// </summary>
        public bool followPageLink(string url)
        {
            // Prefixes are tried in a fixed order: action, attachment, then folder; the first that
            // matches wins.
            string action = getActionFromUrl(url);
            if (action != null)
            {
                // BeginInvoke defers the work until the Navigating handler has returned, so the
                // caller cancels the navigation first and the action does not run inside the
                // browser event.
                BeginInvoke(new MethodInvoker(() => runAction(action)));
                return true;
            }
            string link = getLinkFromUrl(url, CC_VIEW_ATTACHMENT);
            // Example: "#cc_view_attachment_12_345" opens attachment 12 of document 345. Anything
            // that does not split into exactly two integers, such as "12_345_6", falls through to
            // the folder check.
            string[] ids = link == null ? null : link.Split('_');
            int attId, docId;
            if (ids != null && ids.Length == 2 && Int32.TryParse(ids[0], out attId) && Int32.TryParse(ids[1], out docId))
            {
                BeginInvoke(new MethodInvoker(() => viewDocFile(attId, docId)));
                return true;
            }
            link = getLinkFromUrl(url, CC_SELECT_FOLDER);
            if (link == null)
                return false;
            // The unescaped folder text, including any PERIOD and INIT parts, is passed whole to
            // gui.selectFolderByLink.
            BeginInvoke(new MethodInvoker(() => gui.selectFolderByLink(link)));
            return true;
        }

        private static string getLinkFromUrl(string url, string prefix)
        {
            int pos = url == null ? -1 : url.IndexOf(prefix, StringComparison.Ordinal);
            return pos < 0 ? null : Uri.UnescapeDataString(url.Substring(pos + prefix.Length)).Trim();
        }

        /// <summary>
        /// Просмотр файла документа (attId = 0) или его вложения плагином просмотра документа
        /// </summary>
        protected void viewDocFile(int attId, int docId)
        {
            try
            {
                // A missing document, or one with no edit plugin, ends in a warning naming the
                // file, or the id when the record is not found. Exceptions are shown as errors
                // instead of escaping the deferred call.
                CourierDocument doc = AGenericDBRecord.getById<CourierDocument>(docId);
                IEditDocPlugin edit = doc == null ? null : CourierEngine.Instance.PluginsManager.getEditDocPlugin(doc);
                if (edit == null)
                    gui.showWarningMessage("Просмотр документа " + (doc == null ? docId.ToString() : doc.filename) + " не предусмотрен");
                else if (attId == 0)
                    edit.view();
                else
                    edit.viewAttachment(AGenericDBRecord.getById<CourierAttachment>(attId), "");
            }
            catch (Exception ex)
            {
                gui.showErrorMessage("Ошибка просмотра документа", ex);
            }
        }

        private void PreviewArea_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Internal links cancel the navigation and are never passed to plugins; all other URLs
            // go to every browser plugin in turn.
            if (followPageLink(e.Url == null ? null : e.Url.OriginalString))
            {
                e.Cancel = true;
                return;
            }
            if (engine == null || engine.GenericPluginsManager == null)
                return;
            foreach (IWebBrowserPlugin plugin in engine.GenericPluginsManager.webBrowserPlugins)
            {
                // Each plugin runs in its own try, so one failing plugin is logged and the rest
                // still run.
                try
                {
                    plugin.onNavigating(PreviewArea, e);
                }
                catch (Exception ex)
                {
                    RennefenLogger.error("Ошибка плагина браузера " + plugin.GetType(), ex);
                }
            }
        }

        private void PreviewArea_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (engine == null || engine.GenericPluginsManager == null)
                return;
            foreach (IWebBrowserPlugin plugin in engine.GenericPluginsManager.webBrowserPlugins)
            {
                // Same isolation as in Navigating: a failing plugin is logged and the loop
                // continues.
                try
                {
                    plugin.onDocumentCompleted(PreviewArea, e);
                }
                catch (Exception ex)
                {
                    RennefenLogger.error("Ошибка плагина браузера " + plugin.GetType(), ex);
                }
            }
        }

        private void WarningsLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only link data carrying the action prefix runs anything; other links are ignored.
            string action = getActionFromUrl(e.Link.LinkData as string);
            if (action != null)
                runAction(action);
        }

        private void FoldersTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (gui != null && e.Node != null)
                gui.openFolderNode(e.Node);
        }

        private void DocList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (gui == null)
                return;
            gui.onDocSelectionChanged();
        }

        private void DocList_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with nothing selected does nothing.
            if (DocList.SelectedItems.Count > 0)
                runAction("VIEW");
        }

        private void DocList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // A comparer already set on the list is reused, so its column and direction persist
            // between clicks.
            DefaultListItemComparer cmp = DocList.ListViewItemSorter as DefaultListItemComparer;
            if (cmp == null)
            {
                cmp = new DefaultListItemComparer();
                // Starting from false means that if a new comparer's column already equals the
                // clicked one, the toggle below yields ascending. Any other column also starts
                // ascending, so the first sort is always ascending.
                cmp.SortAscending = false;
            }
            // Clicking the same column again flips the direction; clicking a different column
            // resets it to ascending.
            cmp.SortAscending = cmp.SortColumnIndex == e.Column ? !cmp.SortAscending : true;
            cmp.SortColumnIndex = e.Column;
            DocList.ListViewItemSorter = cmp;
            DocList.Sort();
        }

        private void FindBtn_Click(object sender, EventArgs e)
        {
            splitContainer2.Panel1Collapsed = !splitContainer2.Panel1Collapsed;
            if (!splitContainer2.Panel1Collapsed)
            {
                // панель поиска - в одну строку, список остается виден
                splitContainer2.SplitterDistance = 30;
                SearchBox.Focus();
            }
            else if (gui != null && gui.SearchText != "")
            {
                // закрытая панель поиска больше не отбирает документы
                gui.SearchText = "";
                gui.refreshDocList();
            }
            // действие FIND доступно, пока панель поиска открыта
            if (gui != null && gui.GUIControls != null && gui.GUIControls.MainToolBar != null)
                gui.GUIControls.updateActionState();
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && gui != null)
            {
                // The trimmed text is stored on gui before FIND runs, so the action sees the
                // current query. Keys other than Enter are ignored.
                gui.SearchText = SearchBox.Text.Trim();
                runAction("FIND");
            }
        }

        /// <summary>
        /// Fires every 600000 ms (ten minutes) as set in the designer. The check runs only when an
        /// engine is present and a MAIL action is registered.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Автоматическая проверка почтового ящика
            if (engine != null && GenericArmGUI.ActionList != null && GenericArmGUI.ActionList.getAction("MAIL") != null)
                runAction("MAIL CHECKMAIL");
        }

        private void trayIcon_DoubleClick(object sender, EventArgs e)
        {
            // Restores a minimized window, then brings the form to the front.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
        }
    }
}
