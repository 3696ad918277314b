/*
 * Hosts a WebBrowser in a form and passes its navigation and load events to a plugin object that
 * is bound to the Courier engine singleton when the form is built. Each time a page finishes
 * loading, the form hooks that page window's script error event. Each script error is logged as a
 * warning. In dev mode the error is also added to a list in the lower split panel, which starts
 * collapsed and opens on the first error. Outside dev mode, each navigation sets the browser's
 * Silent flag, so script error dialogs are suppressed for local files only.
 */
using System;
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.engine;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_actions;
namespace CourierPluginNalogPFR
{
    public class NPMiniWebForm : Form
    {
        public NPMiniWebBrowserPlugin plugin;
        public WebBrowser webBrowser1;
        private SplitContainer splitContainer1;
        protected GroupBox groupBox1;
        private ListView JSErrorBox;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private System.ComponentModel.IContainer components = null;

        public NPMiniWebForm()
        {
            InitializeComponent();

            plugin = new NPMiniWebBrowserPlugin();
            plugin.Engine = CourierEngine.Instance;
            // The error panel takes no space until Window_Error expands it in dev mode.
            splitContainer1.Panel2Collapsed = true;
        }

        private void NPMiniWebForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = false;
                this.Visible = false;
            }
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // назначим обработчики событий для HtmlWindow
            try
            {
                // This runs for each loaded document. Any failure while hooking the event is
                // swallowed, so the plugin's onDocumentCompleted below still runs.
                webBrowser1.Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error);
            }
            catch (Exception) { }

            plugin.onDocumentCompleted(webBrowser1, e);
        }

        void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            // выведем сообщение, которое содержит описание ошибки для пользователя,
            // адрес страницы Url, номер строки LineNumber и собственно ошибку
            RennefenLogger.warn("Ошибка JavaScript: " + e.Description);
            RennefenLogger.warn(e.Url + ", стр." + e.LineNumber);
            if (GenericArmEngine.devMode)
            {
                // отображать в боксе
                ListViewItem item = new ListViewItem("" + e.LineNumber);
                item.SubItems.Add(e.Url.AbsoluteUri);
                item.SubItems.Add(e.Description);
                JSErrorBox.Items.Add(item);
                // The first error opens the hidden panel, and it stays open for later errors.
                splitContainer1.Panel2Collapsed = false;
            }
            // скажем, что мы обработали данную ошибку,
            // чтобы не выводилось стандартное сообщение
            e.Handled = true;
        }

        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // The plugin is notified before the Silent flag is changed.
            plugin.onNavigating(webBrowser1, e);

            if (!GenericArmEngine.devMode)
            {
                var activeX = webBrowser1.ActiveXInstance;
                dynamic object_activeX = activeX;
                // запретим показ скриптовых ошибок для локальных файлов
                object_activeX.Silent = e.Url.IsFile;
            }        
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // вызываем JavaScript-функцию getFileList
            var activeX = webBrowser1.ActiveXInstance;
            dynamic object_activeX = activeX;
            // The call is resolved at run time through the COM document's Script object.
            string result = object_activeX.Document.Script.getFileList();
        }

        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true, not when the method is reached
            // from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NPMiniWebForm));
            this.webBrowser1 = new WebBrowser();
            this.splitContainer1 = new SplitContainer();
            this.groupBox1 = new GroupBox();
            this.JSErrorBox = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(718, 326);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.Navigated += new WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            this.webBrowser1.Navigating += new WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.webBrowser1);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Size = new System.Drawing.Size(718, 496);
            this.splitContainer1.SplitterDistance = 326;
            this.splitContainer1.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.JSErrorBox);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(718, 166);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ошибки JavaScript";
            // 
            // JSErrorBox
            // 
            this.JSErrorBox.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader3,
            this.columnHeader2});
            this.JSErrorBox.Dock = DockStyle.Fill;
            this.JSErrorBox.FullRowSelect = true;
            this.JSErrorBox.Location = new System.Drawing.Point(3, 16);
            this.JSErrorBox.Name = "JSErrorBox";
            this.JSErrorBox.ShowItemToolTips = true;
            this.JSErrorBox.Size = new System.Drawing.Size(712, 147);
            this.JSErrorBox.TabIndex = 0;
            this.JSErrorBox.UseCompatibleStateImageBehavior = false;
            this.JSErrorBox.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Стр.";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Ошибка";
            this.columnHeader2.Width = 404;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "URL";
            this.columnHeader3.Width = 216;
            // 
            // NPMiniWebForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(718, 496);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "NPMiniWebForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Служба Налогоплательщика";
            this.FormClosing += new FormClosingEventHandler(this.NPMiniWebForm_FormClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
