/*
 * Shows a modal error dialog with a headline, the exception message, an optional support hint and
 * a hidden stack trace of the whole exception chain. showErrorMessage is the entry point. It
 * builds the text used to look up a hint, resizes the panels to fit the messages, fills the trace
 * box through getTrace, logs the error and then calls ShowDialog. While the dialog is open, the
 * link and button handlers reuse the text already placed in ErrorLabel and ErrorTraceBox to copy
 * to the clipboard, draft a mailto message, or save a screenshot and an HTML diagnostic file in
 * the logs folder. The faqURL and firstTime fields carry state from showErrorMessage to those
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;
using System.IO;
using MelveLin.engine;
using System.Diagnostics;
using System.Drawing;
using MelveLin.w7;
using System.Security.Permissions;

namespace Courier.NET
{
    public class ErrorBox : GlassedPanelsForm
    {
        /// <summary>
        /// Relative page that FAQLabel_LinkClicked appends to the help base folder.
        /// showErrorMessage sets it from its argument or, when that is empty, from a matched hint.
        /// </summary>
        protected String faqURL;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.LinkLabel DetailsLabel;
        private System.Windows.Forms.Label ErrorLabel;
        private System.Windows.Forms.GroupBox TraceBox;
        private System.Windows.Forms.TextBox ErrorTraceBox;
        private System.Windows.Forms.LinkLabel copyToClipboardLabel;
        private System.Windows.Forms.LinkLabel supportSiteLabel;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button InfoBtn;
        private System.Windows.Forms.Label ErrorDescLabel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel hintPanel;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox lampBox;
        private System.Windows.Forms.LinkLabel FAQLabel;

        /// <summary>
        /// Builds the designer layout first, then loads icons and the toolbar background. Any
        /// failure while loading is swallowed, so the controls are left without images but the
        /// dialog can still be created and shown.
        /// </summary>
        public ErrorBox()
        {
            InitializeComponent();
            // In the designer, the runtime resources below are not loaded.
            if (DesignMode) return;
            try
            {
                button1.Image = GenericArmGUI.iconsCache.getIcon("ok.png", 16);
                InfoBtn.Image = GenericArmGUI.iconsCache.getIcon("help.png", 16);
                lampBox.Image = GenericArmGUI.iconsCache.getIcon("ktip.png", 32);
                panel2.BackgroundImage = MelveLin.GUI.GenericArmGUI.ToolbarGradientImage;
                try
                {
                    MelveLin.GUI.CustomColorPalette.fixColorPalette(this);
                }
                catch 
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns "" when ex is null, or has no source, no message and no inner exception;
        /// showErrorMessage uses that empty result to disable the details link. Otherwise it
        /// returns the message, then the stack trace, then each inner exception in turn, with every
        /// block ending in CRLF. For example, one inner exception gives "msg\r\ntrace\r\n" followed
        /// by the prefixed inner block.
        /// </summary>
        public static string getTrace(Exception ex)
        {
            // Only the outer exception is tested here, so an exception that has a message but an
            // empty Source still yields text.
            if (ex == null || (String.IsNullOrEmpty(ex.Source) && String.IsNullOrEmpty(ex.Message) && ex.InnerException == null))
            {
                return "";
            }
            String tmp = ex.Message + "\r\n" + RennefenLogger.getStackTrace(ex) + "\r\n";

            if (ex.InnerException != null)
            {
                tmp += appendInnerExceptionTrace(ex.InnerException);
            }
            return tmp;
        }
        //рекурсивная функция добавления внутренних ошибок
        private static String appendInnerExceptionTrace(System.Exception innerEx)
        {
            // Recursion depth equals the length of the inner chain, and each level adds a block
            // with a prefix marking it as an inner error.
            String tmp = "Внутренняя ошибка: " + innerEx.Message + "\r\n" + RennefenLogger.getStackTrace(innerEx) + "\r\n";
            if (innerEx.InnerException!=null)
            {
                tmp += appendInnerExceptionTrace(innerEx.InnerException);
            }
            return tmp;
        }

        /// <summary>
        /// error is the headline, ex is optional, and faqURL is an optional relative FAQ page. The
        /// whole body is guarded, so any failure while preparing the dialog falls back to a plain
        /// MessageBox and a log entry.
        /// </summary>
        public void showErrorMessage(String error, Exception ex, String faqURL)
        {
            try
            {
                // The FAQ link is shown only when a page is given here, though a matched hint can
                // switch it on later.
                FAQLabel.Visible = !String.IsNullOrEmpty(faqURL);
                this.faqURL = faqURL;

                if (!string.IsNullOrEmpty(GenericArmEngine.ProductName))
                {
                    // The title includes the product name and version only when a name is set.
                    Text = "Ошибка в " + GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;
                }
                else
                {
                    Text = "Ошибка";
                }

                // Shrinks the client area to panel1 plus panel2 so the hidden, fill-docked
                // TraceBox takes no room. With the designer sizes that is 205 + 46 = 251 instead
                // of 415.
                ClientSize = new Size(panel1.Width, panel1.Height + panel2.Height);

                try
                {
                    pictureBox.Load(Application.StartupPath + "/images/32x32/bug.png");
                }
                catch (Exception) { };

                #region поиск ошибки посложнее для более полного анализа
                // Joins the headline and every message in the chain with spaces, only for hint
                // matching. For example, "Save failed", outer "IO error" and inner "Disk full"
                // give "Save failed IO error Disk full".
                string error_detail = error;
                if (ex != null)
                {
                    error_detail += " " + ex.Message;
                    Exception inner_ex = ex.InnerException;
                    while (inner_ex != null)
                    {
                        error_detail += " " + inner_ex.Message;
                        inner_ex = inner_ex.InnerException;
                    }
                }
                #endregion поиск ошибки посложнее для более полного анализа
                hintPanel.Visible = false; //решение по подсказкам пока неизвестно, пока прячем панель подсказки

                #region сначала поиграем панелями и сложим нашу ошибку таким образом
                //перед сложением проиграем заголовок ошибки
                //пытаемся подтянуть закрывающиеся формы:
                try
                {
                    // Closes the splash screen, and makes this dialog top-most if any visible
                    // top-most form exists, so it is not hidden behind that form.
                    if (GenericArmGUI.splash != null && GenericArmGUI.splash.Visible) { GenericArmGUI.splash.closeSplash(); };
                    foreach (Form frm in Application.OpenForms)
                    {
                        if (frm.TopMost && frm.Visible)
                        {
                            this.TopMost = true;
                            break;
                        }
                    }
                }
                catch { }
                #endregion
                #region ищем наиболее полезную подсказку из имеющихся решений
                // Combined height of the two labels that fits the designer layout (35 + 35).
                // Anything taller grows the form.
                int heightDefault = 70;
                bool is_hint_available = false;
                try
                {
                    // A null result leaves the hint panel hidden.
                    ErrorHintsHelper.ErrorHint? hint = ErrorHintsHelper.getHint(error_detail);
                    is_hint_available = hint.HasValue;                    
                    hintPanel.Visible = is_hint_available; 
                    if (is_hint_available)
                    {
                        ErrorHintsHelper.ErrorHint rec = hint.Value;
                        String s_tip = rec.Text;
                        hintLabel.Text = s_tip;
                        // The hint's URL is used only when the caller gave no FAQ page, so the
                        // caller's page wins.
                        if (!String.IsNullOrEmpty(rec.HelpUrl)
                            && String.IsNullOrEmpty(faqURL)) //создать url сюда, если для ошибки он не был задан
                        {
                            this.faqURL = rec.HelpUrl;
                            FAQLabel.Visible = true;
                        }
                        // The tooltip carries the full hint text, because hintLabel is cut off
                        // with an ellipsis at 60 px high.
                        toolTip1.SetToolTip(hintLabel, s_tip);
                        GenericArmGUI.getInstance().processErrorHint(hint.Value);//дадим возможность самому плагину выдать хитрый хинт, если хочет                            
                    }
                }
                catch (Exception e)
                {
                    // A failure during hint lookup is logged and the dialog continues without a
                    // hint.
                    RennefenLogger.infoDevMode(e.Message);
                } //что-то пошло не так
                #endregion поиск подсказки по ошибке

                //выисляем длину (высоту стоки ошибки или подсказки)
                if (error != null && error.Length > 100)
                {
                    // Headlines longer than 100 characters lose bold, so more text fits in a label
                    // capped at 100 px high.
                    ErrorLabel.Font = new Font(ErrorLabel.Font, FontStyle.Regular);
                }
                ErrorLabel.Text = error;
                // Places the description directly under ErrorLabel, whose AutoSize height now
                // reflects the new text.
                ErrorDescLabel.Top = ErrorLabel.Top + ErrorLabel.Height;                

                //берём полное сообщение с учетом внутренних   
                #region для исключительных ситуаций, когда сообщение об ошибки уж больно большое
                try
                {
                    //обнаружили, что сообщение содержит конфигурацию с 88 Мб - для нормального показа ошибки придётся расширять окно
                    // иначе текст окажется сильно вне экрана
                    if (ex.Message.Length > 200)
                    {
                        // Long messages widen the form to 600 px so the wrapped text stays on
                        // screen.
                        Width = 600;
                    }
                    // Measures the wrapped message at the label width less 5. The label grows to
                    // the measured height plus 10 but never shrinks, and its MaximumSize caps it
                    // at 200. If ex is null, reading Message throws, the catch skips the resize
                    // and the label keeps its height.
                    Size textdim = TextRenderer.MeasureText(ex.Message, ErrorDescLabel.Font, new Size(ErrorDescLabel.ClientSize.Width - 5, 500), TextFormatFlags.WordBreak);
                    if (ErrorDescLabel.Height < textdim.Height + 10)
                    {
                        ErrorDescLabel.Height = textdim.Height + 10;
                    }
                }
                catch { }
                #endregion
                ErrorDescLabel.Text = ex != null ? ex.Message : "";
                // Example: 35 + 35 = 70 equals heightDefault, so nothing grows. If the description
                // grows to 95, the total is 130, and the form and panel1 each grow by 60.
                int totalHeight = ErrorLabel.Height + ErrorDescLabel.Height;
                if (!is_hint_available)
                {
                    // Without a hint, the hint panel's 99 px is removed from both the form and
                    // panel1, so panel3 stays docked right under the labels.
                    Height -= hintPanel.Height;
                    panel1.Height -= hintPanel.Height;
                }
                if (totalHeight > heightDefault)
                {
                    Height += totalHeight - heightDefault;
                    panel1.Height += totalHeight - heightDefault;
                }
                #region закончили с панельками и складыванием ошибки

                // This trace text is reused later by the clipboard, mail and diagnostic handlers.
                ErrorTraceBox.Text = ErrorBox.getTrace(ex);
                //если трейса нет (т.е. ошибка распространенна на пользователя, то не дадим ему смотреть бесполезную 
                //информацию:
                if (String.IsNullOrEmpty(ErrorTraceBox.Text))
                {
                    // An empty trace disables the details link.
                    DetailsLabel.Enabled = false;
                }
                //в дополнение запрещаем копирование в буфер обмена, если режим STAThread != STA (т.е. новый поток)                
                if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
                {
                    // Clipboard access needs an STA thread, so the link is disabled on any other
                    // apartment.
                    copyToClipboardLabel.Enabled = false;
                }

                // The support site link is enabled only when a support address is configured.
                supportSiteLabel.Enabled = !String.IsNullOrEmpty(GenericArmEngine.SupportFAQ);

                //запишем в логи
                RennefenLogger.error(error + ": " + (ex != null ? ex.Message : "") + "\r\n" + ErrorTraceBox.Text);

                // Modal, so this method returns only after the dialog is closed. Logging has
                // already happened by this point.
                this.ShowDialog();
                #endregion
            }
            catch (Exception exc)
            {
                // The fallback message combines the preparation failure, the headline and ex's
                // message.
                MessageBox.Show(Form.ActiveForm, "В ходе подготовки диагностической информации произошла ошибка:\r\n" + exc.Message + "\r\nИсходная ошибка: " + error + "\r\n" + (ex != null ? ex.Message : ""),
                    "Ошибка в " + GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion, MessageBoxButtons.OK, MessageBoxIcon.Error);
                try
                {
                    //не влучив вывод ошибки, попробуем записать хоть в логи
                    RennefenLogger.fatal("Ошибка при показе окна с ошибкой: " + exc.Message);
                    // If the failure came before the trace box was filled, this logs whatever text
                    // the box already holds.
                    RennefenLogger.error("Исходная ошибка: " + error + ": " + (ex != null ? ex.Message : "") + "\r\n" + ErrorTraceBox.Text);
                }
                catch { }
            }
        }

        /// <summary>
        /// Reveals the trace and grows the form by 300 px. The link is then disabled, so a second
        /// click cannot grow the form again.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        { //details click event
            try
            {
                TraceBox.Visible = true;
                Size = new Size(Size.Width, Size.Height + 300);
                DetailsLabel.Enabled = false;
            }
            catch { }
        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        { //copy to clipboard event
            try
            {
                // Copies the headline and the full trace; the trace already begins with the
                // exception message.
                String textToClipboard = ErrorLabel.Text + "\r\n" + ErrorTraceBox.Text;
                Clipboard.SetText(textToClipboard);
                GenericArmGUI.getInstance().showMessage("Информация скопирована в буфер обмена!", null);
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showWarningMessage("Не удалось скопировать трейс в буфер обмена: " + ex.Message, null);
            }
        }

        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        { //написать письмо
            sendMailToSupport();
        }

        //формирует письмо в техподдержку
        private void sendMailToSupport()
        {
            // Uses the support address and the dialog's texts to draft an email through the
            // shell's mailto handler.
            String supportEmail = GenericArmEngine.SupportEmail;
            try
            {
                //попытаемся получить максимальную информацию о пользователе
                String UserKey = "[неизвестно]";
                try
                {
                    // If no identifier can be obtained, the subject keeps the placeholder.
                    UserKey = "[" + GenericArmGUI.getInstance().getEngine().getUserSupportIdentifier() + "]";
                }
                catch { };

                string subject = UserKey + " " + Text;
                string body = ErrorLabel.Text + "\r\n\r\nНе забудьте приложить к письму СНИМОК ЭКРАНА и ДИАГНОСТИЧЕСКУЮ ИНФОРМАЦИЮ и указать КОНТАКТНУЮ ИНФОРМАЦИЮ для обратной связи! \r\nЭто поможет быстрее решить Вашу проблему. \r\nТакже, обязательно убедитесь, что снимок экрана не содержит конфиденциальной информации.";
                // "&" would start a new mailto parameter and cut the body short, so it becomes a
                // space. Line breaks are then encoded as %0D%0A.
                body = body.Replace("&", " ");
                body = body.Replace("\r\n", "%0D%0A");
                String linkUri = String.Format("mailto:{0}?subject={1}&body={2}", supportEmail, subject, body);

                // On the second and later calls, the headline and trace are copied to the
                // clipboard before the mail client is launched.
                if (!firstTime)
                {
                    //если нет времени открывать браузер
                    Clipboard.SetText(ErrorLabel.Text + "\r\n" + ErrorTraceBox.Text);
                }
                // Starting a mailto URI depends on the system's registered mail handler. If it
                // throws, the catch shows instructions to write the mail manually.
                Process.Start(linkUri);
                MessageBox.Show(Form.ActiveForm, "Сообщение в техническую поддержку сформировано.\r\nНе забудьте приложить к нему СНИМОК ЭКРАНА и ДИАГНОСТИЧЕСКУЮ ИНФОРМАЦИЮ, созданные ранее, и отправить его в Центр поддержки клиентов." +
                    "\r\n\r\nВ случае, если возникла ошибка создания/отправки письма (это возможно, если у Вас нестандартный почтовый клиент либо альтернативный Web-браузер), создайте письмо вручную в своём почтовом клиенте для адресата " + supportEmail);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Form.ActiveForm, "Не удалось сформировать сообщение: " + ex.Message + "\r\nЭто возможно, если у Вас нестандартный почтовый клиент либо альтернативный Web-браузер.\r\nСоздайте письмо вручную в своем почтовом клиенте для адресата " + supportEmail);
            }
            // Runs after both success and failure, so every call after the first takes the
            // clipboard path.
            firstTime = false;
        }

        /// <summary>
        /// Starts true and is cleared by sendMailToSupport after its first run.
        /// </summary>
        protected bool firstTime = true; //для того, чтобы предотвратить двойной клик при перезагреженном компьютере (браузер может запускаться долго)

        /// <summary>
        /// Saves a screenshot and an HTML diagnostic file to the logs folder, then offers a mail
        /// draft. The progress form and TopMost are restored on both the success and failure paths.
        /// </summary>
        private void InfoBtn_Click(object sender, EventArgs e)
        {
            GenericArmGUI gov = GenericArmGUI.getInstance();

            // A shared base name built from the current time keeps the PNG and HTML files paired.
            // Because it is precise only to the second, two clicks in the same second reuse the
            // same names.
            String genfile = RennefenLogger.LogsDir + "\\Error" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            String diagfile = genfile + ".html";
            String picfile = genfile + ".png";
            try
            {
                // Dropping TopMost lets other windows be arranged. The dialog itself is still on
                // screen when the capture is taken.
                this.TopMost = false;
                //получим снимок главного экрана            
                Bitmap bitmap = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);
                // Captures the primary screen only, at 16-bit colour.
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.CopyFromScreen(Screen.PrimaryScreen.Bounds.X, Screen.PrimaryScreen.Bounds.Y, 0, 0, Screen.PrimaryScreen.Bounds.Size, CopyPixelOperation.SourceCopy);
                bitmap.Save(picfile, System.Drawing.Imaging.ImageFormat.Png);
                // Shown while the system info is generated, and hidden again after the try block
                // in every outcome.
                GenericArmGUI.showProgressForm("Получение информации о системе...", -1);
                CourierPluginMaintaince.SystemInfoPlugin sp = new CourierPluginMaintaince.SystemInfoPlugin();

                String diaginfo = sp.generateDiagInfo();
                //запишем код по реальной ошибке до замены заглушки
                String realErrorTrace = "<div class=\"page\" ><p class=\"header\">Текст ошибки</p><p style=\"color: red;\" class=\"smallTitle\">" + ErrorLabel.Text + "</p>" +
                    "<p class=\"smallHidden\">" + MelveLin.util.HTMLHelper.filterHTML(ErrorTraceBox.Text) + "</p></div>";
                // Inserts a block holding the headline and the HTML-filtered trace where the
                // generated page has its placeholder comment.
                diaginfo = diaginfo.Replace("<!-- ERRORINFO -->", realErrorTrace);

                // Written with code page 1251 encoding.
                File.WriteAllText(diagfile, diaginfo, System.Text.Encoding.GetEncoding(1251));

                String message = "Диагностическая информация сохранена.\r\nТеперь Вы можете приложить её к письму для Службы Поддержки." +
                    "\r\n\r\nВнимание! Перед отправкой снимка экрана убедитесь, что он не содержит конфиденциальной информации." +
                    "\r\nПри необходимости отредактируйте изображение в любом графическом редакторе (например, в Paint)." ;

                // A mail draft is offered only when an engine exists, its sendLetterToSupport
                // returns false and a support address is set.
                gov.showWarningMessage(message, null);
                //запрашиваем плагин пересылки файлов техподдержке
                if (gov.getEngine() != null && !gov.getEngine().sendLetterToSupport(diagfile, picfile)) //если плагин не запросил письма поддержки
                {
                    if (!String.IsNullOrEmpty(GenericArmEngine.SupportEmail))//и есть куда отправлять письмо
                    {
                        if (gov.showWarningDlg(message+            
                       "\r\n\r\nСформировать письмо для Службы Поддержки через Ваш обычный почтовый клиент" +
                      " (программа создаст черновик письма с описанием проблемы в Вашем почтовом клиенте, он должен быть настроен в системе)?", null))
                        {
                            sendMailToSupport();
                        }
                    }                    
                }                
                // Closes the dialog on success; the catch path leaves it open.
                this.Close();                
            }
            catch (Exception ex)
            {
                MessageBox.Show(Form.ActiveForm, "Возникли проблемы при сборе диагностической информации: " + ex.Message);
            }
            // Runs after both paths, restoring the dialog to full opacity and top-most.
            GenericArmGUI.hideProgressForm();
            this.Opacity = 1;
            this.TopMost = true;
            // Opens Explorer with the screenshot selected. This also runs when saving failed, in
            // which case the file may not exist.
            Process.Start("explorer.exe", "/select, \"" + picfile + "\"");
        }

        /// <summary>
        /// Takes the base help URL from the settings, drops its last path segment and appends
        /// faqURL. A base ending in .../FAQ/index.html becomes .../FAQ/ plus faqURL. This handler
        /// has no guard, so an invalid URL or a missing engine throws from it.
        /// </summary>
        private void FAQLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //используем URL из конфигурационного файла
            Uri maindir = new Uri(MelveLin.GUI.GenericArmGUI.getInstance().getEngine().getSetting("OnlineService", "HelpURL", "http://support.example/files/creport/Spb/CourierNET/help/FAQ/index.html"));
            String url = maindir.AbsoluteUri.Remove(maindir.AbsoluteUri.Length - maindir.Segments.Last().Length) //создадим путь до /FAQ/
                + this.faqURL;
            GenericArmEngine.viewInShell(url);
        }

        private void supportSiteLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                MelveLin.engine.GenericArmEngine.viewInShell(MelveLin.engine.GenericArmEngine.SupportFAQ);
            }
            catch { }
        }

        /// <summary>
        /// Disposes the designer's component container (which holds the tooltip) before the base
        /// form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. panel1 is docked at the top at 205 px and holds hintPanel (99 px) and
        /// panel3 (24 px), both docked at its bottom. panel2 is docked at the form's bottom at 46
        /// px, and TraceBox fills the rest while hidden. showErrorMessage's height arithmetic
        /// depends on these sizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.hintPanel = new System.Windows.Forms.Panel();
            this.FAQLabel = new System.Windows.Forms.LinkLabel();
            this.lampBox = new System.Windows.Forms.PictureBox();
            this.hintLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.DetailsLabel = new System.Windows.Forms.LinkLabel();
            this.copyToClipboardLabel = new System.Windows.Forms.LinkLabel();
            this.supportSiteLabel = new System.Windows.Forms.LinkLabel();
            this.ErrorDescLabel = new System.Windows.Forms.Label();
            this.ErrorLabel = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.TraceBox = new System.Windows.Forms.GroupBox();
            this.ErrorTraceBox = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.InfoBtn = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.hintPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lampBox)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.TraceBox.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.hintPanel);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.ErrorDescLabel);
            this.panel1.Controls.Add(this.ErrorLabel);
            this.panel1.Controls.Add(this.pictureBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(494, 205);
            this.panel1.TabIndex = 0;
            // 
            // hintPanel
            // 
            this.hintPanel.BackColor = System.Drawing.Color.AntiqueWhite;
            this.hintPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.hintPanel.Controls.Add(this.FAQLabel);
            this.hintPanel.Controls.Add(this.lampBox);
            this.hintPanel.Controls.Add(this.hintLabel);
            this.hintPanel.Controls.Add(this.label1);
            this.hintPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hintPanel.Location = new System.Drawing.Point(0, 82);
            this.hintPanel.Name = "hintPanel";
            this.hintPanel.Size = new System.Drawing.Size(494, 99);
            this.hintPanel.TabIndex = 8;
            // 
            // FAQLabel
            // 
            this.FAQLabel.AutoSize = true;
            this.FAQLabel.BackColor = System.Drawing.Color.Transparent;
            this.FAQLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FAQLabel.LinkArea = new System.Windows.Forms.LinkArea(49, 62);
            this.FAQLabel.Location = new System.Drawing.Point(11, 78);
            this.FAQLabel.Name = "FAQLabel";
            this.FAQLabel.Size = new System.Drawing.Size(388, 17);
            this.FAQLabel.TabIndex = 9;
            this.FAQLabel.TabStop = true;
            this.FAQLabel.Text = "Для оперативного решения проблемы своими силами, прочтите FAQ!";
            this.FAQLabel.UseCompatibleTextRendering = true;
            this.FAQLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.FAQLabel_LinkClicked);
            // 
            // lampBox
            // 
            this.lampBox.BackColor = System.Drawing.Color.Transparent;
            this.lampBox.Location = new System.Drawing.Point(11, 31);
            this.lampBox.Name = "lampBox";
            this.lampBox.Size = new System.Drawing.Size(32, 32);
            this.lampBox.TabIndex = 2;
            this.lampBox.TabStop = false;
            // 
            // hintLabel
            // 
            this.hintLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hintLabel.AutoEllipsis = true;
            this.hintLabel.BackColor = System.Drawing.Color.Transparent;
            this.hintLabel.Location = new System.Drawing.Point(52, 16);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new System.Drawing.Size(438, 60);
            this.hintLabel.TabIndex = 1;
            this.hintLabel.Text = "Нет подсказок...";
            this.hintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.label1.Location = new System.Drawing.Point(11, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(210, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Подсказка от Службы Поддержки";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Gainsboro;
            this.panel3.Controls.Add(this.DetailsLabel);
            this.panel3.Controls.Add(this.copyToClipboardLabel);
            this.panel3.Controls.Add(this.supportSiteLabel);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 181);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(494, 24);
            this.panel3.TabIndex = 7;
            // 
            // DetailsLabel
            // 
            this.DetailsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DetailsLabel.AutoSize = true;
            this.DetailsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.DetailsLabel.Location = new System.Drawing.Point(3, 8);
            this.DetailsLabel.Name = "DetailsLabel";
            this.DetailsLabel.Size = new System.Drawing.Size(94, 13);
            this.DetailsLabel.TabIndex = 2;
            this.DetailsLabel.TabStop = true;
            this.DetailsLabel.Text = "Показать детали";
            this.toolTip1.SetToolTip(this.DetailsLabel, "Выводит трейс ошибки (информация для специалистов)");
            this.DetailsLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // copyToClipboardLabel
            // 
            this.copyToClipboardLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.copyToClipboardLabel.AutoSize = true;
            this.copyToClipboardLabel.Location = new System.Drawing.Point(103, 8);
            this.copyToClipboardLabel.Name = "copyToClipboardLabel";
            this.copyToClipboardLabel.Size = new System.Drawing.Size(157, 13);
            this.copyToClipboardLabel.TabIndex = 3;
            this.copyToClipboardLabel.TabStop = true;
            this.copyToClipboardLabel.Text = "Скопировать в буфер обмена";
            this.toolTip1.SetToolTip(this.copyToClipboardLabel, "Копирует текст ошибки в буфер обмена (clipboard)");
            this.copyToClipboardLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            // 
            // supportSiteLabel
            // 
            this.supportSiteLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.supportSiteLabel.AutoSize = true;
            this.supportSiteLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.supportSiteLabel.Location = new System.Drawing.Point(272, 8);
            this.supportSiteLabel.Name = "supportSiteLabel";
            this.supportSiteLabel.Size = new System.Drawing.Size(156, 13);
            this.supportSiteLabel.TabIndex = 4;
            this.supportSiteLabel.TabStop = true;
            this.supportSiteLabel.Text = "Сайт Службы Поддержки";
            this.toolTip1.SetToolTip(this.supportSiteLabel, "Открывает в Веб-браузере страницу FAQ с перечислением актуальных проблем и способов их решения");
            this.supportSiteLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.supportSiteLabel_LinkClicked);
            // 
            // ErrorDescLabel
            // 
            this.ErrorDescLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ErrorDescLabel.BackColor = System.Drawing.Color.Transparent;
            this.ErrorDescLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ErrorDescLabel.ForeColor = System.Drawing.Color.Black;
            this.ErrorDescLabel.Location = new System.Drawing.Point(50, 35);
            this.ErrorDescLabel.MaximumSize = new System.Drawing.Size(390, 200);
            this.ErrorDescLabel.MinimumSize = new System.Drawing.Size(390, 35);
            this.ErrorDescLabel.Name = "ErrorDescLabel";
            this.ErrorDescLabel.Padding = new System.Windows.Forms.Padding(3);
            this.ErrorDescLabel.Size = new System.Drawing.Size(390, 35);
            this.ErrorDescLabel.TabIndex = 6;
            this.ErrorDescLabel.Text = "ErrorDesc";
            this.ErrorDescLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.BackColor = System.Drawing.Color.Transparent;
            this.ErrorLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ErrorLabel.ForeColor = System.Drawing.Color.Brown;
            this.ErrorLabel.Location = new System.Drawing.Point(50, 0);
            this.ErrorLabel.MaximumSize = new System.Drawing.Size(393, 100);
            this.ErrorLabel.MinimumSize = new System.Drawing.Size(393, 35);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Padding = new System.Windows.Forms.Padding(3);
            this.ErrorLabel.Size = new System.Drawing.Size(393, 35);
            this.ErrorLabel.TabIndex = 1;
            this.ErrorLabel.Text = "ErrorLabel";
            this.ErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox.Location = new System.Drawing.Point(12, 12);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            // 
            // TraceBox
            // 
            this.TraceBox.Controls.Add(this.ErrorTraceBox);
            this.TraceBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TraceBox.Location = new System.Drawing.Point(0, 205);
            this.TraceBox.Name = "TraceBox";
            this.TraceBox.Size = new System.Drawing.Size(494, 164);
            this.TraceBox.TabIndex = 1;
            this.TraceBox.TabStop = false;
            this.TraceBox.Text = "Подробности";
            this.TraceBox.Visible = false;
            // 
            // ErrorTraceBox
            // 
            this.ErrorTraceBox.BackColor = System.Drawing.Color.Gainsboro;
            this.ErrorTraceBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ErrorTraceBox.Location = new System.Drawing.Point(3, 16);
            this.ErrorTraceBox.Multiline = true;
            this.ErrorTraceBox.Name = "ErrorTraceBox";
            this.ErrorTraceBox.ReadOnly = true;
            this.ErrorTraceBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ErrorTraceBox.Size = new System.Drawing.Size(488, 145);
            this.ErrorTraceBox.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel2.Controls.Add(this.InfoBtn);
            this.panel2.Controls.Add(this.button1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 369);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(494, 46);
            this.panel2.TabIndex = 2;
            // 
            // InfoBtn
            // 
            this.InfoBtn.Location = new System.Drawing.Point(12, 11);
            this.InfoBtn.Name = "InfoBtn";
            this.InfoBtn.Size = new System.Drawing.Size(305, 23);
            this.InfoBtn.TabIndex = 1;
            this.InfoBtn.Text = "Подготовить информацию для Службы Поддержки";
            this.InfoBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this.InfoBtn, "Получите снимок окна программы в момент ошибки и диагностическую информацию.\r\nПолученные файлы будут сохранены в указанном Вами месте.");
            this.InfoBtn.UseVisualStyleBackColor = true;
            this.InfoBtn.Click += new System.EventHandler(this.InfoBtn_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(407, 11);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button1.UseVisualStyleBackColor = true;
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip1.ToolTipTitle = "Если возникла ошибка...";
            // 
            // ErrorBox
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 415);
            this.Controls.Add(this.TraceBox);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.GlassBottomPanel = this.panel2;
            this.IsGlassEnabled = true;
            this.Name = "ErrorBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ошибка";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.hintPanel.ResumeLayout(false);
            this.hintPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lampBox)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.TraceBox.ResumeLayout(false);
            this.TraceBox.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
