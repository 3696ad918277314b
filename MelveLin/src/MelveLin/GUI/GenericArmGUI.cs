/*
 * Coordinates the program's GUI. It connects a main form to the engine, builds the folder tree and
 * controls, and provides helpers for icons, progress, message boxes, text input, file dialogs,
 * XSLT previews and document selection. The constructor stores itself in the static instance, so
 * getInstance and the static progress and status helpers use the most recently constructed object.
 * setMainForm must run before the tree, list and status features do anything, because several
 * helpers return early or use empty defaults while armMainForm is null. Helpers that touch
 * controls re-invoke themselves through mainForm.Invoke when called off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Courier.NET;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.util;

namespace MelveLin.GUI
{
    /// <summary>
    /// Интерфейс АРМа: главная форма, дерево папок, список документов, диалоги, прогресс и ошибки.
    /// Один экземпляр на программу (getInstance).
    /// </summary>
    public class GenericArmGUI
    {
        /// <summary>
        /// Null until the first GenericArmGUI is constructed, then overwritten by every constructor
        /// call.
        /// </summary>
        protected static GenericArmGUI instance;

        protected GenericArmEngine engine;
        protected IGenericArmMainForm armMainForm;

        public static Form mainForm;
        public static SplashForm splash;
        protected static ProgressForm progressForm;
        public static IconsCache iconsCache = new IconsCache();
        public static GenericArmActions ActionList
        {
            get { return GenericArmEngine.ActionList; }
            set { GenericArmEngine.ActionList = value; }
        }

        public static bool HideInactiveButtons = true;
        public static Font BoldToolbarFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);

        public FoldersTreeView MainFoldersTree;
        public GenericGUIControls GUIControls;
        public GenericArmFolder currentFolder;
        /// <summary>
        /// Returns the current folder only when it has a non-empty sqlQuery. A folder without a
        /// query counts as having no document list and yields null.
        /// </summary>
        public GenericArmFolder currentListView { get { return currentFolder != null && !String.IsNullOrEmpty(currentFolder.sqlQuery) ? currentFolder : null; } }
        /// <summary>
        /// Set by selectGUIFolder whenever a docId is given; nothing in this class clears it.
        /// </summary>
        public int? lastSelectedDocId;
        public bool abortCurrentListFilling;

        /// <summary>
        /// Документы, показанные в списке, по Id (для getSelectedDocs/getAllDocs).
        /// </summary>
        protected Dictionary<int, IGenericArmDocument> listedDocs = new Dictionary<int, IGenericArmDocument>();

        /// <summary>
        /// Registering this object as the static instance here is what makes the static helpers
        /// such as showState find the main form.
        /// </summary>
        public GenericArmGUI(GenericArmEngine engine)
        {
            this.engine = engine;
            instance = this;
        }

        public static GenericArmGUI getInstance()
        {
            return instance;
        }

        public GenericArmEngine getEngine()
        {
            return engine;
        }

        /// <summary>
        /// Подключение главной формы: дерево папок, действия меню и панели инструментов.
        /// </summary>
        public virtual void setMainForm(IGenericArmMainForm form)
        {
            armMainForm = form;
            mainForm = form as Form;
            // Both the tree wrapper and the controls object are rebuilt each time a form is
            // attached, so neither exists before the first call.
            MainFoldersTree = new FoldersTreeView(form.getMainTreeView(), engine, this);
            GUIControls = new GenericGUIControls(engine);
        }

        public IGenericArmMainForm getMainForm()
        {
            return armMainForm;
        }

        /// <summary>
        /// Runs the delegate on the main form's thread when the caller is on another thread.
        /// Otherwise, or when the form handle is not created yet, it runs directly on the caller's
        /// thread. DynamicInvoke is given no arguments, so the delegate must take none.
        /// </summary>
        public object Invoke(Delegate method)
        {
            if (mainForm != null && mainForm.IsHandleCreated && mainForm.InvokeRequired)
                return mainForm.Invoke(method);
            return method.DynamicInvoke();
        }

        #region Картинки

        public static Image OKBtnImg { get { return iconsCache.getIcon("ok.png", 16); } }
        public static Image CancelBtnImg { get { return iconsCache.getIcon("cancel.png", 16); } }
        public static Image RetryBtnImg { get { return iconsCache.getIcon("reload.png", 16); } }
        public static Image NOBtnImg { get { return iconsCache.getIcon("no.png", 16); } }
        public static Image IgnoreBtnImg { get { return iconsCache.getIcon("forward.png", 16); } }

        public static Image ToolbarGradientImage
        {
            get
            {
                // The path is built by appending "/images/..." to StartupPath. A missing file
                // yields null rather than an exception.
                string fn = Application.StartupPath + "/images/toolbar_gradient.png";
                return File.Exists(fn) ? IconsCache.loadBitmapNoLock(fn) : null;
            }
        }

        public static void setFormIconAsMainform(Form form)
        {
            if (mainForm != null && mainForm.Icon != null)
                form.Icon = mainForm.Icon;
        }

        protected ImageList smallIcons;
        protected ImageList icons32;

        public ImageList getSmallIconImageList()
        {
            // Created lazily on the first call. If no main form is attached yet, an empty
            // ImageList is stored and kept even after setMainForm is called later.
            if (smallIcons == null)
                smallIcons = armMainForm != null ? armMainForm.getDocImageList() : new ImageList();
            return smallIcons;
        }

        public ImageList getIconImageList32()
        {
            if (icons32 == null)
            {
                icons32 = armMainForm != null ? armMainForm.getDocImageList32() : new ImageList();
                // The 32x32 size is forced on whichever list was picked, including the form's own
                // list.
                icons32.ImageSize = new Size(32, 32);
            }
            return icons32;
        }

        /// <summary>
        /// Индекс иконки 16x16 в общем списке картинок, с подгрузкой из images/16x16.
        /// -1, если файла нет.
        /// </summary>
        public int getSmallIconIndex(string iconName)
        {
            return getIconIndex(getSmallIconImageList(), iconName, 16);
        }

        public int getIconIndex32(string iconName)
        {
            return getIconIndex(getIconImageList32(), iconName, 32);
        }

        protected int getIconIndex(ImageList list, string iconName, int size)
        {
            if (string.IsNullOrEmpty(iconName))
                return -1;
            // Keys are stored in lower case, so "OK.png" and "ok.png" share one slot in the list.
            string key = iconName.ToLower();
            int idx = list.Images.IndexOfKey(key);
            if (idx >= 0)
                return idx;
            Bitmap img = iconsCache.getIcon(iconName, size);
            // The bitmap is compared by reference with the cache's EMPTY_ICON sentinel, which
            // signals that no file was found. In that case nothing is added and the method returns
            // -1.
            if ((object)img == (object)IconsCache.EMPTY_ICON)
                return -1;
            list.Images.Add(key, img);
            // The index is looked up again by key after adding, rather than assumed to be the last
            // position.
            return list.Images.IndexOfKey(key);
        }

        #endregion

        #region Прогресс

        public static void showProgressForm(string state)
        {
            showProgressForm(state, -1);
        }

        /// <summary>
        /// Показывает окно прогресса; percent &lt; 0 - без шкалы.
        /// </summary>
        public static void showProgressForm(string state, int percent)
        {
            showProgress(state, percent, false);
        }

        /// <summary>
        /// То же с ссылкой "Отмена"; возвращает true, если пользователь прервал операцию.
        /// </summary>
        public static bool showProgressFormWithCancel(string state, int percent)
        {
            showProgress(state, percent, true);
            // The flag is reset to false only when the form is shown anew, so once set it stays
            // true for every call while the form remains visible.
            return progressForm != null && progressForm.isCancelled;
        }

        protected static void showProgress(string state, int percent, bool withCancel)
        {
            try
            {
                // Off the UI thread, the method calls itself through Invoke with the same
                // arguments and returns; the real work happens in that nested call.
                if (mainForm != null && mainForm.IsHandleCreated && mainForm.InvokeRequired)
                {
                    mainForm.Invoke(new MethodInvoker(() => showProgress(state, percent, withCancel)));
                    return;
                }
                // The window is created lazily and recreated after it has been closed and
                // disposed. The log list is hidden only on a new instance.
                if (progressForm == null || progressForm.IsDisposed)
                {
                    progressForm = new ProgressForm();
                    progressForm.hideLogList();
                }
                progressForm.StateLabel.Text = state;
                progressForm.cancelLabel.Visible = withCancel;
                // A negative percent switches the bar to marquee. Other values are clamped to
                // 0..100, so 150 shows as 100.
                if (percent < 0)
                {
                    progressForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    progressForm.ProgressBar.Style = ProgressBarStyle.Continuous;
                    progressForm.ProgressBar.Value = Math.Max(0, Math.Min(100, percent));
                }
                // Cancellation is reset only when the window goes from hidden to shown, not on
                // every update.
                if (!progressForm.Visible)
                {
                    progressForm.isCancelled = false;
                    progressForm.Show();
                }
                // When a main form is attached, the same text and percent are mirrored into its
                // status bar.
                if (armMainFormStatic() != null)
                    showState(state, percent);
                // DoEvents lets the window paint and lets the cancel link be clicked while the
                // caller keeps the UI thread busy.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                // Display failures are only logged, so the operation that reports progress is
                // never interrupted by them.
                RennefenLogger.warn("Ошибка отображения прогресса: " + ex.Message);
            }
        }

        private static IGenericArmMainForm armMainFormStatic()
        {
            return instance == null ? null : instance.armMainForm;
        }

        /// <summary>
        /// Does nothing unless a progress window exists and is not disposed; it updates only the
        /// sub-label.
        /// </summary>
        public static void showSubProgress(string state)
        {
            if (progressForm != null && !progressForm.IsDisposed)
            {
                progressForm.SubProgressLabel.Text = state;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// The window is hidden, not disposed, so the next showProgress call reuses it. The
        /// sub-label is cleared so old text does not reappear.
        /// </summary>
        public static void hideProgressForm()
        {
            try
            {
                if (mainForm != null && mainForm.IsHandleCreated && mainForm.InvokeRequired)
                {
                    mainForm.Invoke(new MethodInvoker(hideProgressForm));
                    return;
                }
                if (progressForm != null && !progressForm.IsDisposed)
                {
                    progressForm.Hide();
                    progressForm.SubProgressLabel.Text = "";
                }
                if (armMainFormStatic() != null)
                    showState("", -1);
            }
            catch { }
        }

        public static void hideProgressAndSplash()
        {
            hideProgressForm();
            // The splash is closed only while it is visible.
            if (splash != null && splash.Visible)
                splash.closeSplash();
        }

        /// <summary>
        /// Состояние в строке статуса главного окна.
        /// </summary>
        public static void showState(string state)
        {
            showState(state, -1);
        }

        /// <summary>
        /// A negative percent hides the status-bar progress bar. Otherwise the value is clamped, so
        /// 42 shows as 42 and 120 as 100.
        /// </summary>
        public static void showState(string state, int percent)
        {
            IGenericArmMainForm f = armMainFormStatic();
            if (f == null)
                return;
            f.getStateLabel().Text = state;
            ToolStripProgressBar bar = f.getProgressBar();
            bar.Visible = percent >= 0;
            if (percent >= 0)
                bar.Value = Math.Max(0, Math.Min(100, percent));
        }

        #endregion

        #region Сообщения и диалоги

        public void showErrorMessage(string msg)
        {
            showErrorMessage(msg, null, null);
        }

        public void showErrorMessage(string msg, Exception ex)
        {
            showErrorMessage(msg, ex, null);
        }

        /// <summary>
        /// Ошибки показываются через ErrorBox и пишутся в лог.
        /// </summary>
        public virtual void showErrorMessage(string msg, Exception ex, string faqURL)
        {
            if (ex != null)
                RennefenLogger.error(msg, ex);
            else
                RennefenLogger.error(msg);
            if (mainForm != null && mainForm.IsHandleCreated && mainForm.InvokeRequired)
            {
                mainForm.Invoke(new MethodInvoker(() => showErrorMessage(msg, ex, faqURL)));
                return;
            }
            // The modeless progress window is hidden before the modal ErrorBox opens. The same is
            // done before every other dialog in this region.
            hideProgressForm();
            using (ErrorBox box = new ErrorBox())
            {
                box.showErrorMessage(msg, ex, faqURL);
            }
        }

        public void showWarningMessage(string msg, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            RennefenLogger.warn(msg);
            if (mainForm != null && mainForm.IsHandleCreated && mainForm.InvokeRequired)
            {
                mainForm.Invoke(new MethodInvoker(() => showWarningMessage(msg, neverAskAgain)));
                return;
            }
            hideProgressForm();
            // Returns only after the OK-only warning box is dismissed.
            new CustomDialogBox().showWarningBox(msg, MessageBoxButtons.OK, neverAskAgain);
        }

        public void showMessage(string msg, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            hideProgressForm();
            CustomDialogBox.showInfoBox(msg, neverAskAgain);
        }

        public bool showWarningDlg(string msg, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            hideProgressForm();
            // Returns true only for OK; Cancel or closing the box gives false. The Yes/No variants
            // below likewise return true only for Yes.
            return new CustomDialogBox().showWarningBox(msg, MessageBoxButtons.OKCancel, neverAskAgain) == DialogResult.OK;
        }

        public bool showWarningDlg(string msg, string caption, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            hideProgressForm();
            return new CustomDialogBox().showBox(SystemIcons.Warning, caption, msg, MessageBoxButtons.OKCancel, neverAskAgain) == DialogResult.OK;
        }

        public bool showWarningDlgYesNo(string msg, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            hideProgressForm();
            return new CustomDialogBox().showWarningBox(msg, MessageBoxButtons.YesNo, neverAskAgain) == DialogResult.Yes;
        }

        public bool showConfirmDlg(string msg, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            hideProgressForm();
            return CustomDialogBox.showConfirmBox(msg, MessageBoxButtons.OKCancel, neverAskAgain) == DialogResult.OK;
        }

        public bool showConfirmDlgYesNo(string msg, CustomDialogBox.NeverAskAgainInfo? neverAskAgain = null)
        {
            hideProgressForm();
            return CustomDialogBox.showConfirmBox(msg, MessageBoxButtons.YesNo, neverAskAgain) == DialogResult.Yes;
        }

        /// <summary>
        /// Ошибка с вопросом о продолжении: true - продолжить.
        /// </summary>
        public bool showErrorDlg(string msg, string caption = null)
        {
            RennefenLogger.error(msg);
            hideProgressForm();
            return new CustomDialogBox().showErrorBox(msg, MessageBoxButtons.OKCancel) == DialogResult.OK;
        }

        public bool showErrorDlgYesNo(string msg)
        {
            RennefenLogger.error(msg);
            hideProgressForm();
            return new CustomDialogBox().showErrorBox(msg, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        /// <summary>
        /// Подсказка по ошибке, найденная ErrorBox: ссылка "#cc_action_..." в подсказке запускает действие.
        /// </summary>
        public virtual void processErrorHint(ErrorHintsHelper.ErrorHint hint)
        {
        }

        /// <summary>
        /// Uses no caption, no length limit, no required text and no hint, and returns null on
        /// cancel.
        /// </summary>
        public static string getSimpleTextInputFromUser(string title, string defaultValue)
        {
            return getSimpleTextInputFromUser(title, null, 0, false, defaultValue, null);
        }

        /// <summary>
        /// Однострочный ввод; null при отмене.
        /// </summary>
        public static string getSimpleTextInputFromUser(string title, string caption, int maxLength, bool required, string defaultValue, string hint)
        {
            return getTextInput(title, caption, defaultValue, hint, maxLength, false, required);
        }

        /// <summary>
        /// Многострочный ввод; "" при отмене.
        /// </summary>
        public static string getSimpleMultilineTextInputFromUser(string title, string defaultValue = "", string hint = "", int maxLength = 0)
        {
            // A cancelled multiline dialog returns null, which is turned into an empty string
            // here.
            return getTextInput(title, null, defaultValue, hint, maxLength, true, false) ?? "";
        }

        protected static string getTextInput(string title, string caption, string defaultValue, string hint, int maxLength, bool multiline, bool required)
        {
            // Progress and splash are hidden so they do not cover the modal input dialog.
            hideProgressAndSplash();
            using (Form f = new Form())
            {
                // The caption falls back from the caption argument to GenericArmEngine.ProductName
                // and then to the literal "Ввод".
                f.Text = string.IsNullOrEmpty(caption) ? (string.IsNullOrEmpty(GenericArmEngine.ProductName) ? "Ввод" : GenericArmEngine.ProductName) : caption;
                f.StartPosition = FormStartPosition.CenterParent;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.MinimizeBox = f.MaximizeBox = false;
                f.ClientSize = new Size(420, multiline ? 230 : 130);
                Label l = new Label { Text = title, Left = 10, Top = 10, Width = 400, Height = 30 };
                TextBox tb = new TextBox { Left = 10, Top = 42, Width = 400, Text = defaultValue ?? "", Multiline = multiline };
                if (multiline) { tb.Height = 120; tb.ScrollBars = ScrollBars.Vertical; tb.AcceptsReturn = true; }
                if (maxLength > 0) tb.MaxLength = maxLength;
                // The hint sits 2px below the text box's actual bottom. Multiline height is set
                // just above, so a multiline box at top 42 with height 120 puts the hint at 164.
                Label h = new Label { Text = hint ?? "", Left = 10, Top = tb.Bottom + 2, Width = 400, Height = 16, ForeColor = Color.Gray };
                // The buttons sit 32px above the client bottom: at 98 for the 130-high single-line
                // form and at 198 for the 230-high multiline form.
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 250, Top = f.ClientSize.Height - 32, Width = 75 };
                Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 335, Top = f.ClientSize.Height - 32, Width = 75 };
                f.Controls.AddRange(new Control[] { l, tb, h, ok, cancel });
                // The multiline form has no accept button, so Enter inserts a new line
                // (AcceptsReturn) instead of closing the dialog.
                f.AcceptButton = multiline ? null : ok;
                f.CancelButton = cancel;
                // Pressing OK with blank text in required mode reopens the dialog. Cancel or close
                // leaves the loop with null. Accepted text is returned untrimmed.
                while (f.ShowDialog(mainForm) == DialogResult.OK)
                {
                    if (!required || tb.Text.Trim().Length > 0)
                        return tb.Text;
                }
                return null;
            }
        }

        public static string showOpenFileDlg(string title, string filter)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = title;
                if (!string.IsNullOrEmpty(filter)) dlg.Filter = filter;
                // Returns null when the dialog is cancelled.
                return dlg.ShowDialog(mainForm) == DialogResult.OK ? dlg.FileName : null;
            }
        }

        public static string[] showMultiselectOpenFileDlg(string title, string filter)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = title;
                dlg.Multiselect = true;
                if (!string.IsNullOrEmpty(filter)) dlg.Filter = filter;
                return dlg.ShowDialog(mainForm) == DialogResult.OK ? dlg.FileNames : null;
            }
        }

        public static string showSaveFileDlg(string title, string filter, string fileName)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = title;
                if (!string.IsNullOrEmpty(filter)) dlg.Filter = filter;
                // A null file name is replaced with an empty string before it is assigned to the
                // dialog.
                dlg.FileName = fileName ?? "";
                return dlg.ShowDialog(mainForm) == DialogResult.OK ? dlg.FileName : null;
            }
        }

        #endregion

        #region Автоскрипт

        /// <summary>
        /// Forwards to AutoScripterSettings, so every reader shares one static cancel flag.
        /// </summary>
        public static bool IsAutoScripterCancelled
        {
            get { return AutoScripterSettings.IsAutoScripterCancelled; }
            set { AutoScripterSettings.IsAutoScripterCancelled = value; }
        }

        public static bool isAutoScriptRunning()
        {
            return AutoScripterSettings.IsAutoScriptRunning;
        }

        #endregion

        #region Браузер и просмотр

        public static void navigate(WebBrowser browser, string url)
        {
            try
            {
                // Navigation errors are logged and swallowed, so callers never see an exception
                // from here.
                browser.Navigate(url);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка перехода на " + url + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Открывает страницу в окне предпросмотра главного окна.
        /// </summary>
        public void openUrl(string url)
        {
            // Without a main form, the URL is handed to GenericArmEngine.viewInShell instead of
            // the preview pane.
            if (armMainForm != null)
                navigate(armMainForm.getPreviewArea(), url);
            else
                GenericArmEngine.viewInShell(url);
        }

        public static void clearTmpFolder()
        {
            try
            {
                // Only files directly in TempPath are deleted; subfolders stay. Each failed delete
                // is ignored on its own so the others still go, and the outer catch covers
                // failures while listing the folder.
                foreach (string f in Directory.GetFiles(GenericArmEngine.TempPath))
                {
                    try { File.Delete(f); } catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// XSLT-преобразование в html-файл во временной папке; возвращает его имя (null при ошибке).
        /// filename - имя xml-файла (если content == null) или имя для показа.
        /// </summary>
        public string createHtmlFile(string filename, byte[] content, byte[] xsl, bool compiled, bool silent, string outHtmlFileName)
        {
            try
            {
                // When no bytes are given, filename is read as the XML source. Otherwise filename
                // is used only in the error text.
                if (content == null)
                    content = File.ReadAllBytes(filename);
                XslCompiledTransform transform = new XslCompiledTransform();
                // The stylesheet is parsed with DTDs ignored and no resolver. XsltSettings(true,
                // true) enables the document() function and embedded script blocks, and
                // XmlUrlResolver resolves imports and includes.
                using (XmlReader xslReader = XmlReader.Create(new MemoryStream(xsl), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    transform.Load(xslReader, new XsltSettings(true, true), new XmlUrlResolver());
                }
                // Without a name every call writes view.htm, so consecutive previews overwrite one
                // another in TempPath.
                if (string.IsNullOrEmpty(outHtmlFileName))
                    outHtmlFileName = "view.htm";
                string outPath = Path.Combine(GenericArmEngine.TempPath, outHtmlFileName);
                // FileMode.Create truncates any existing file of that name before the transform
                // writes to it.
                using (XmlReader r = XmlReader.Create(new MemoryStream(content), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                using (FileStream fs = new FileStream(outPath, FileMode.Create))
                {
                    transform.Transform(r, null, fs);
                }
                return outPath;
            }
            catch (Exception ex)
            {
                // silent changes only where the error goes (dialog or log); the method returns
                // null either way.
                if (!silent)
                    showErrorMessage("Ошибка XSLT-преобразования " + Path.GetFileName(filename ?? ""), ex);
                else
                    RennefenLogger.error("Ошибка XSLT-преобразования", ex);
                return null;
            }
        }

        /// <summary>
        /// Просмотр документа по xsl-шаблону (шаблоны "*.saxon" - тоже через XslCompiledTransform).
        /// doc - документ (IGenericArmDocument) или имя файла.
        /// </summary>
        public void showWithSaxon(object doc, byte[] content, byte[] xsl, bool isSaxon = true, bool showForm = true, bool editable = false, string outHtmlFileName = "", string appendHtml = "")
        {
            // The name comes from the document's filename or from a string argument. Any other
            // object gives a null name.
            string name = doc is IGenericArmDocument ? (doc as IGenericArmDocument).filename : doc as string;
            // The transform always runs non-silently here, so failures show an error dialog before
            // the method returns.
            string html = createHtmlFile(name, content, xsl, isSaxon, false, outHtmlFileName);
            if (html == null)
                return;
            if (!string.IsNullOrEmpty(appendHtml))
                File.AppendAllText(html, appendHtml);
            // With showForm false, the HTML file is still produced in TempPath and only the window
            // is skipped.
            if (!showForm)
                return;
            ViewDocForm view = new ViewDocForm();
            view.Filename = name;
            view.Xml = content;
            view.Xslt = xsl;
            view.IsDocEditable = editable;
            view.Text = name;
            navigate(view.WebBrowser, "file://" + html);
            view.ShowDialog(mainForm);
        }

        #endregion

        #region Папки и документы

        public virtual void selectFolder(string folderName)
        {
            selectGUIFolder(folderName, null);
        }

        public void selectGUIFolder(string folderName)
        {
            selectGUIFolder(folderName, null);
        }

        /// <summary>
        /// Выбирает папку в дереве (и тем самым заполняет список), затем выделяет документ docId.
        /// </summary>
        public virtual void selectGUIFolder(string folderName, int? docId)
        {
            // docId is recorded before any tree checks, so it is kept even when the tree is
            // missing or the folder is not found.
            if (docId.HasValue)
                lastSelectedDocId = docId;
            if (MainFoldersTree == null)
                return;
            TreeNode node = FoldersTreeView.findNodeByTag(MainFoldersTree.FoldersTree.Nodes, folderName, true);
            if (node == null)
                return;
            // If the node is already selected, the list is refreshed directly. Otherwise, changing
            // SelectedNode is left to trigger the refill.
            if (MainFoldersTree.FoldersTree.SelectedNode == node)
                refreshDocList();
            else
                MainFoldersTree.FoldersTree.SelectedNode = node;
        }

        /// <summary>
        /// Перезаполняет список документов текущей папки.
        /// </summary>
        public virtual void refreshDocList()
        {
        }

        /// <summary>
        /// Simply calls refreshDocList, so a subclass override of refreshDocList also applies here.
        /// </summary>
        public virtual void refreshDocList1()
        {
            refreshDocList();
        }

        public virtual void previewDocument(IGenericArmDocument doc)
        {
        }

        public virtual void setFolderWarnings(string warnings)
        {
            if (armMainForm == null)
                return;
            LinkLabel l = armMainForm.getWarningsLabel();
            // The label is shown only for non-empty text; null or "" hides it.
            l.Visible = !string.IsNullOrEmpty(warnings);
            // части "{текст|#cc_action_X}" - ссылки с текстом "текст" (LinkData - адрес после '|'), остальное - как есть
            List<LinkLabel.Link> links = new List<LinkLabel.Link>();
            string w = warnings ?? "", text = "";
            int last = 0;
            // Trace for "Check {settings|#cc_action_open} first": the match starts at 6, so text
            // is "Check " and a link is added at start 6 with length 8 and LinkData
            // "#cc_action_open". text then becomes "Check settings" and last = 6 + 26 = 32. The
            // label ends up as "Check settings first". Braces that do not match the pattern stay
            // literal.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(w, @"\{([^{}|]*)\|([^{}]*)\}"))
            {
                text += w.Substring(last, m.Index - last);
                links.Add(new LinkLabel.Link(text.Length, m.Groups[1].Length, m.Groups[2].Value));
                text += m.Groups[1].Value;
                last = m.Index + m.Length;
            }
            l.Text = text + w.Substring(last);
            // Existing links are dropped so that only the ranges computed for the new text remain.
            l.Links.Clear();
            foreach (LinkLabel.Link link in links)
                l.Links.Add(link);
        }

        protected IGenericArmDocument docOfItem(ListViewItem item)
        {
            // A list item must carry the document Id as a boxed int in Tag. A missing or non-int
            // Tag, or an Id not in listedDocs, yields null.
            if (item == null || !(item.Tag is int))
                return null;
            IGenericArmDocument doc;
            return listedDocs.TryGetValue((int)item.Tag, out doc) ? doc : null;
        }

        public List<IGenericArmDocument> getSelectedDocs()
        {
            List<IGenericArmDocument> res = new List<IGenericArmDocument>();
            if (armMainForm == null)
                return res;
            // The order follows SelectedItems, and items that do not map to a document are
            // skipped.
            foreach (ListViewItem item in armMainForm.getDocList().SelectedItems)
            {
                IGenericArmDocument doc = docOfItem(item);
                if (doc != null) res.Add(doc);
            }
            return res;
        }

        public IGenericArmDocument getSelectedDocument()
        {
            List<IGenericArmDocument> docs = getSelectedDocs();
            // Returns the first selected document, or null when nothing is selected or no main
            // form is attached.
            return docs.Count > 0 ? docs[0] : null;
        }

        public List<IGenericArmDocument> getAllDocs()
        {
            List<IGenericArmDocument> res = new List<IGenericArmDocument>();
            if (armMainForm == null)
                return res;
            foreach (ListViewItem item in armMainForm.getDocList().Items)
            {
                IGenericArmDocument doc = docOfItem(item);
                if (doc != null) res.Add(doc);
            }
            return res;
        }

        public List<IGenericArmDocument> getAllDocsByState(List<string> states)
        {
            // Matching is exact, case-sensitive string equality of each document's state against
            // the given list.
            return getAllDocs().FindAll(d => states.Contains(d.state));
        }

        #endregion
    
        /// <summary>
        /// Прокси для HTTP-запросов по настройкам программы (раздел Updater)
        /// </summary>
        public void setProxySettings()
        {
            // Delegates entirely to UpdatesLoader.setProxySettings; this class keeps no proxy
            // state.
            Courier.NET.updates.UpdatesLoader.setProxySettings();
        }
}
}
