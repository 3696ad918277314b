/*
 * Shows a rendered document in an embedded WebBrowser, with print, print preview,
 * open-in-shell-browser and print-to-PDF actions. When IsDocPaged is set, pages come from
 * pageSplitter: each requested page is written to one temp HTML file and navigated to. The 1-based
 * currentPage is kept in step with the combo box and with the enabled state of the navigation
 * buttons. When IsDocEditable is set, links carrying a "#cc_xml_" marker are intercepted to edit
 * one value in the Xml bytes, after which the form closes and the document is rendered again. PDF
 * output temporarily switches the default printer through WMI Win32_Printer queries and restores
 * the previous one afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Management;
using MelveLin.util;
using System.Collections.Generic;
using MelveLin.GUI;
using System.Xml;
using MelveLin.engine;

namespace Courier.NET {
    public partial class ViewDocForm : Form {
        /// <summary>
        /// One more than the combo box SelectedIndex, and the same number that is passed to
        /// getHtmlPage.
        /// </summary>
        private int currentPage = 1;

        /// <summary>
        /// Set by print and by preview; once it is true, the PDF button refuses to run for this
        /// form instance.
        /// </summary>
        public bool wasPrintButtonUsed = false;
        /// <summary>
        /// The edit handler parses these bytes, replaces them with the edited document and passes
        /// them with Xslt to the new rendering.
        /// </summary>
        public byte[] Xml { get; set; }
        public byte[] Xslt { get; set; }
        public string Filename { get; set; }
        public string UnpagedFilename { get; set; }
        public bool IsDocEditable { get; set; }
        public bool IsDocPaged { get; set; }
        public HtmlDocPageSplitter pageSplitter { get; set; }
        /// <summary>
        /// Reset to false on Load and set to true only after the URL has been handed to the shell,
        /// so callers can read it after the form closes.
        /// </summary>
        public bool IsShownInExternalBrowser { get; set; }
        /// <summary>
        /// нужно ли закрывать (при true) данный диалог после того, как пользователь переведет его в режим просмотра в обычном браузере.
        /// Пусть будет дефолтно true, как и раньше.
        /// Используется, в частности, при создании скан-копий — как-то глупо закрывать окно с таким сообщением.
        /// </summary>
        public bool IsFormToBeClosedIfViewInBrowser { get; set; } = true;

        public ViewDocForm() {
            InitializeComponent();
        }

        private void PrintBtn_Click(object sender, EventArgs e) {
            wasPrintButtonUsed = true;
            WebBrowser.ShowPrintDialog();
            // в некоторых браузерах срабатывает ошибка,
            Directory.SetCurrentDirectory(Application.StartupPath);
        }

        private void ViewDocForm_Load(object sender, EventArgs e) {
            IsShownInExternalBrowser = false;
            // Icons, gradient and palette are loaded only at run time, so the designer can open
            // the form without the shared GUI state.
            if (!DesignMode) {
                PrintBtn.Image = GenericArmGUI.iconsCache.getIcon("fileprint.png",16);
                PDFButton.Image = GenericArmGUI.iconsCache.getIcon("pdf.png", 16);
                BrowserBtn.Image = GenericArmGUI.iconsCache.getIcon("browser.png", 16);
                toolStrip1.BackgroundImage = GenericArmGUI.ToolbarGradientImage;
                GenericArmGUI.setFormIconAsMainform(this);
                CustomColorPalette.fixColorPalette(this);
            }
        }

        private void BrowserBtn_Click(object sender, EventArgs e) {
           // Read before Stop so the shell opens what is currently shown; in paged mode this is
           // the temp page file, not the whole document.
           string url= WebBrowser.Url.OriginalString;
            WebBrowser.Stop();
            GenericArmEngine.viewInShell(url);
            IsShownInExternalBrowser = true;
            if (IsFormToBeClosedIfViewInBrowser) {
                Close();
            }
        }

        private void настройкиПечатиToolStripMenuItem_Click(object sender, EventArgs e) {
            WebBrowser.ShowPageSetupDialog();
            // в некоторых браузерах срабатывает ошибка,
            Directory.SetCurrentDirectory(Application.StartupPath);
        }

        private void предпросмотрПечатиToolStripMenuItem_Click(object sender, EventArgs e) {
            wasPrintButtonUsed = true;
            WebBrowser.ShowPrintPreviewDialog();
            // в некоторых браузерах срабатывает ошибка,
            Directory.SetCurrentDirectory(Application.StartupPath);
        }

        private void ViewDocForm_FormClosed(object sender, FormClosedEventArgs e) {
            Directory.SetCurrentDirectory(Application.StartupPath);
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
            // For documents that are not editable, every link navigates normally.
            if (!IsDocEditable) {
                return;
            }
            string url = e.Url.AbsoluteUri;
            int xmlPos = url.IndexOf("#cc_xml_");
            if (xmlPos < 0) {
                return;
            }
            // Keeps the text from the marker on; Substring(8) drops the 8-character "#cc_xml_"
            // prefix and unescapes the rest. Example: "#cc_xml_%2FDATA%2FNAME%40code" gives
            // "/DATA/NAME@code", so path is "/DATA/NAME" and attr is "code".
            url = url.Substring(xmlPos);
            // Cancelling keeps the browser on the current page, so the link works only as an edit
            // trigger.
            e.Cancel = true;
            String xmlinfo = Uri.UnescapeDataString(url.Substring(8));
            GenericArmGUI.getInstance().showMessage("Выбрали для редактирования значение: " + xmlinfo);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(new MemoryStream(Xml));
            // Text after the first '@' names an attribute; without '@', the element's inner text
            // is edited.
            int pos = xmlinfo.IndexOf("@");
            string attr = "";
            string path = xmlinfo;
            if (pos >= 0) {
                path = xmlinfo.Substring(0, pos);
                attr = xmlinfo.Substring(pos + 1);
            }
            // приходит в виде /DATA/
            if (path.EndsWith("/")) {
                // The trailing slash is dropped before the string is used as an XPath, e.g.
                // "/DATA/" becomes "/DATA".
                path = path.Substring(0, path.Length - 1);
            }
            XmlNodeList nodes = xmldoc.SelectNodes(path);
            if (nodes.Count == 0) {
                GenericArmGUI.getInstance().showWarningMessage("Не обнаружили тэг по пути "+path);
                return;
            }
            // Only the first matching node is edited, even when the path selects several.
            XmlNode node = nodes[0];
            string old = string.IsNullOrEmpty(attr) ? node.InnerText : XmlUtil.getAttrValue(node,attr);
            string @new = GenericArmGUI.getSimpleTextInputFromUser("Отредактируйте значение реквизита", old);
            // An empty answer or an unchanged value returns without touching Xml, so a value
            // cannot be cleared through this dialog.
            if (string.IsNullOrEmpty(@new) || @new == old) {
                return;
            }
            if (string.IsNullOrEmpty(attr)) {
                node.InnerText = @new;
            } else {
                XmlUtil.setAttrValue(node, attr, @new);
            }
            // The bytes are also written to edited.xml in the temp folder. This form then closes,
            // and a new view is opened from the updated bytes with the same Filename and Xslt.
            Xml = XmlUtil.saveIn1251(xmldoc);
            File.WriteAllBytes(GenericArmEngine.TempPath + "/edited.xml", Xml);
            Close();
            GenericArmGUI.getInstance().showWithSaxon(Filename, Xml, Xslt, false, true,true);
        }

        private void backBtn_Click(object sender, EventArgs e) {
            // The pre-decrement changes currentPage before the page loads; LockFwrdBackButtons
            // disables this button on page 1.
            showPage(--currentPage);
            LockFwrdBackButtons();
        }

        public void showPage(int pageNum) {
           // Every page goes to the same temp file path, with new content each time.
           WebBrowser.Navigate(getPage(pageNum));
        }

        private void fvrdBtn_Click(object sender, EventArgs e) {
            showPage(++currentPage);
            LockFwrdBackButtons();
        }

        private void LockFwrdBackButtons() {
            // Back and first are enabled except on page 1; forward and last are enabled except on
            // the last page. With 5 pages on page 3, all four are enabled.
            if (currentPage == 1) {
                backBtn.Enabled = false;
                firstPageBtn.Enabled = false;
            } else {
                backBtn.Enabled = true;
                firstPageBtn.Enabled = true;
            }
            if (currentPage == pageSplitter.pages.Count) {
                fvrdBtn.Enabled = false;
                lastPageBtn.Enabled = false;
            } else {
                fvrdBtn.Enabled = true;
                lastPageBtn.Enabled = true;
            }
            // When the index changes, SelectedIndexChanged fires and loads the same page again,
            // found by its title.
            comboBox1.SelectedIndex = currentPage - 1;
        }

        private string getPage(int pageIndex) {
            string path = GenericArmEngine.TempPath + "/tmp_page.html";
            File.WriteAllBytes(path, pageSplitter.getHtmlPage(pageIndex));
            return path;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e) {
            string which = comboBox1.SelectedItem.ToString();
            int i = 0;
            // The counter i is 1-based to match currentPage; with duplicate titles, the first page
            // carrying the title is shown.
            foreach (var page in pageSplitter.pages) {
                i++;
                if (page.Title == which) {
                    showPage(i);
                    currentPage = i;
                    LockFwrdBackButtons();
                    break;
                }
            }
        }

        private void ViewDocForm_Shown(object sender, EventArgs e) {
            if (IsDocPaged) {
                navigatinPanel.Visible = true;
                backBtn.Image = GenericArmGUI.iconsCache.getIcon("1leftarrow.png", 16);
                fvrdBtn.Image = GenericArmGUI.iconsCache.getIcon("1rightarrow.png",16);
                firstPageBtn.Enabled = false;
                firstPageBtn.Enabled = false;
                comboBox1.BeginUpdate();
                foreach (var page in pageSplitter.pages) {
                    comboBox1.Items.Add(page.Title);
                }
                comboBox1.EndUpdate();
                // Setting index 0 raises SelectedIndexChanged, which loads page 1 and sets the
                // button states.
                comboBox1.SelectedIndex = 0;
            }
            navigatinPanel.Visible=IsDocPaged;
        }

        private void firstPageBtn_Click(object sender, EventArgs e) {
            WebBrowser.Navigate(getPage(1));
            currentPage = 1;
            LockFwrdBackButtons();
        }
        
        private void lastPageBtn_Click(object sender, EventArgs e) {
            showPage(pageSplitter.pages.Count);
            currentPage = pageSplitter.pages.Count;
            LockFwrdBackButtons();
        }

        /// <summary>
        /// Находит дефолтный принтер на машине
        /// </summary>
        /// <returns>null, если дефолтного принтера нет, иначе его имя</returns>
        public static String getDefaultPrinterName() {
            // Returns the name of the first WMI printer whose Default property is true; a null
            // Default counts as false.
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_Printer");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            foreach (ManagementObject printer in searcher.Get()) {
                // метод функции Get() возвращает объектные обертки для всех имеющихся принтеров,
                // и важно определить какой из них является дефолтным
                if (((bool?)printer["Default"]).GetValueOrDefault()) {
                    String printerName = printer["Name"].ToString();
                    RennefenLogger.infoDevMode("Принтер по умолчанию: " + printerName); // вывод строки
                    return printerName;
                }
            }
            return null;
        }

        /// <summary>
        /// Попытка установить в качестве дефолтного принтер с заданным именем
        /// </summary>
        public static bool setDefaultPrinter(string printerName) {
            // The name is lowercased to match the lowercase lookup in the set overload.
            return setDefaultPrinter(new HashSet<string>() {printerName.ToLower()});
        }

        /// <summary>
        /// Whitelist entries must be lowercase, because each printer name is lowercased before the
        /// lookup. The first matching printer in WMI order becomes the default, and false means
        /// none matched.
        /// </summary>
        public static bool setDefaultPrinter(HashSet<string> whitelist)
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Printer"))
            {
                using (ManagementObjectCollection printers = searcher.Get())
                {
                    // метод функции Get() возвращает объектные обертки для всех имеющихся принтеров,
                    foreach (ManagementObject printer in printers)
                    {
                        String printerName = printer["Name"].ToString();
                        RennefenLogger.infoDevMode("Найден принтер: " + printerName); // вывод строки
                        if (whitelist.Contains(printerName.ToLower()))
                        {
                            printer.InvokeMethod("SetDefaultPrinter", null);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void сохранитьВPDFToolStripMenuItem_Click(object sender, EventArgs e) {
            if (wasPrintButtonUsed) {
                GenericArmGUI.getInstance().showWarningMessage("Поскольку Вы уже отправляли документ на обычный принтер, для корректной работы виртуального PDF-принтера необходимо закрыть это окно и открыть документ на просмотр заново.");
                return;
            }
            printToPdf();
        }

        private void printToPdf() {
            // Stays empty, or becomes null, when no default printer is found; the finally block
            // then restores nothing.
            string oldPrinter = "";
            try {
                oldPrinter = getDefaultPrinterName();
                // Tries the named PDF printer first, then names from the Debug/PDFPrinters
                // setting, split on ';' or ','. For example, "x;Y,z" becomes {"x", "y", "z"}. An
                // exception is thrown if neither attempt succeeds.
                if (!setDefaultPrinter("Microsoft Print to PDF")) {
                    string[] mayBePdfPrinters = GenericArmEngine.getGenericEngineInstance().getSetting("Debug", "PDFPrinters","PDFCreator").ToLower().Split(";,".ToCharArray());
                    var whitelist = new HashSet<string>() { };
                    foreach (var item in mayBePdfPrinters) {
                        whitelist.Add(item);
                    }
                    if (!setDefaultPrinter(whitelist))
                    {
                        throw new Exception("Не удалось задать дефолтный принтер");
                    }
                }
                // "report.xml" gives "report.pdf", which is placed on the clipboard before
                // printing.
                string suggestedName = Path.GetFileNameWithoutExtension(Filename) + ".pdf";
                Clipboard.SetText(suggestedName);
                // Print uses the default printer without a dialog, which is why the default is
                // switched first.
                WebBrowser.Print();
            } catch (Exception ex) {
                RennefenLogger.error("Ошибка печати в PDF: " + ex.Message);
                GenericArmGUI.getInstance().showErrorMessage("Не удалось отправить файл на виртуальный PDF-принтер.\r\nДля успешной работы данной функции, Вы должны либо использовать ОС Windows 10 со встроенным виртуальным PDF-принтером либо установить иной виртуальный PDF-принтер (например, PDFCreator).");
            } finally {
                // Runs even when printing failed, restoring the working directory and any previous
                // default printer.
                Directory.SetCurrentDirectory(Application.StartupPath);
                if (!string.IsNullOrEmpty(oldPrinter)) {
                    setDefaultPrinter(oldPrinter);
                }
            }
        }
    }
}
