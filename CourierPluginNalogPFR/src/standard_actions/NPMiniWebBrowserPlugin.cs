using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using TcKs.MSOffice.Excel;
using SHDocVw;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_actions
{
    public class NPMiniWebBrowserPlugin : IWebBrowserPlugin
    {
        public GenericArmEngine Engine { get; set; }

        protected object oFSO = null;
        /// <summary>
        /// Set once the handler is attached, so repeated page loads do not attach it again; it
        /// stays false after a failure, so the next module page retries.
        /// </summary>
        protected bool isNavigate2EventSet = false;

        protected WebBrowser Browser = null;
        public List<string> ExportedFiles = new List<string>();

        protected bool isLinkToNPMini(string url)
        {
            // Module pages are local files under the NP/dekl/ program folder; other URLs are
            // ignored.
            return url.StartsWith("file://") && url.Contains("NP/dekl/");
        }

        public void onNavigating(WebBrowser Browser, WebBrowserNavigatingEventArgs e)
        {
            if (!isLinkToNPMini(e.Url.AbsoluteUri))
                return;
            this.Browser = Browser;
        }

        /// <summary>
        /// На странице модуля назначает (один раз) перехват BeforeNavigate2 ActiveX-браузера, через
        /// который модуль сообщает о выгруженных файлах (ссылки vfp://).
        /// </summary>
        public void onDocumentCompleted(WebBrowser Browser, WebBrowserDocumentCompletedEventArgs e)
        {
            if (isNavigate2EventSet || e.Url == null || !isLinkToNPMini(e.Url.AbsoluteUri))
                return;
            this.Browser = Browser;
            try
            {
                dynamic ie = Browser.ActiveXInstance;
                ie.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(ie_BeforeNavigate2);
                isNavigate2EventSet = true;
            }
            catch (Exception ex)
            {
                MelveLin.util.RennefenLogger.warn("Не удалось назначить обработчик навигации модуля НПЮЛ-Мини: " + ex.Message);
            }
        }

        public void ie_BeforeNavigate2(
                    object pDisp,
                    ref object URL,
                    ref object Flags,
                    ref object TargetFrameName,
                    ref object PostData,
                    ref object Headers,
                    ref bool Cancel)
        {
            if (URL != null && URL.ToString().StartsWith("vfp://")) {
                if (URL.ToString().Contains("copyFileToDir")) {
                    dynamic ws = Browser.ActiveXInstance;
                    // The file path comes from the page's own getFileList script function.
                    string doc = ws.Document.Script.getFileList();
                    CourierGUI.Instance.showMessage($"Файл {Path.GetFileName(doc)} успешно выгружен.\r\nВам будет предложено импортировать его сразу по окончании работы с " +
                        $" модулем НПЮЛ-Мини.");
                    ExportedFiles.Add(doc);
                }
                Cancel = true;
            }
        }
    }
}
