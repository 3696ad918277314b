/*
 * Sends documents to the social fund portal and later polls it for protocols and receipts on what
 * was sent. The transfer loop takes the site address from the first document's recipient and hands
 * each document to a dispatcher. The dispatcher picks a route by document code: the document
 * plugin's own action, the Form 4 web upload, or a client utility class. Each route records the
 * assigned identifier on the document and moves it to SENT. The receive pass then queries the
 * database for SENT documents awaiting a final state and asks each plugin for its protocol. A
 * timeout flag set during sending decides whether the user is asked before polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;

using MelveLin.engine;
using MelveLin.util;
using MelveLin.transport;
using MelveLin.GUI;

using Courier.NET.engine;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.standard_actions;
using Courier.NET.updates;
using Courier.NET.GUI;

using CourierPluginNalogPFR.Utils;
using CourierPluginNalogPFR.standard_plugins.fss;

namespace CourierPluginNalogPFR.standard_actions
{
    public class FSSExchangeAction : StandardExchangeAction
    {
        /// <summary>
        /// Base address of the portal site, with any trailing slash removed; it is set at the start
        /// of each transfer and read only by the Form 4 upload.
        /// </summary>
        private string fssURLF4 = null;

        /// <summary>
        /// Label placed in error messages and log lines; each route overwrites it before doing
        /// network work, so a failure is reported under the service that was running.
        /// </summary>
        protected string currentServiceName = "Старые сервисы СФР";

        /// <summary>
        /// Set when a send failed with a WebException after more than 10 seconds; receiveMail reads
        /// it to warn the user before polling again.
        /// </summary>
        private bool errorTimeoutOccured = false;

        protected override bool initExchangeEngine()
        {
            // Proxy settings are applied before the base initialisation, so the engine starts with
            // them already in place.
            UpdatesLoader.setProxySettings();

            bool initialized = base.initExchangeEngine();

            // Turns off the base class's notice for a session in which nothing was transferred.
            this.showMsgIfNothingTransferred = false;

            this.ExchangeServerName = "Портал СФР";

            return initialized;
        }

        protected override string getLocalAbonentType()
        {
            return "КлиентФСС";
        }

        /// <summary>
        /// Sends the documents in order and returns false as soon as the user stops or a final
        /// failure is reported; otherwise it returns true, even when some documents failed.
        /// </summary>
        protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
        {
            errorTimeoutOccured = false;
            // The site is read once from the first document's recipient and used for every
            // document in the batch, so the caller must pass at least one document.
            fssURLF4 = docsToSend[0].getRecipient().getExtProperty("FSSSite");

            if (fssURLF4.EndsWith("/")) fssURLF4 = fssURLF4.Substring(0, fssURLF4.Length - 1);

            int sentCount = 0;

            for (int i = 0; i < docsToSend.Count; i++)
            {
                updateCurrentState(
                    "Отправка сообщения " + (i + 1).ToString() + " из " +
                    docsToSend.Count.ToString(),
                    i, docsToSend.Count);

                CourierDocument curDoc = docsToSend[i];

                RennefenLogger.info("Отправка файла на сайт СФР");
                GenericArmGUI.showProgressForm("Отправка файла на сайт СФР", -1);

                // Start time of this document's send; the catch block compares against it to guess
                // whether the failure was a timeout.
                DateTime timeStamp = DateTime.Now;

                bool bDocSent = false;
                try
                {
                    bDocSent = sendDocument(curDoc);

                    // A route may return false without throwing, as the Form 4 upload does on a
                    // portal error; such a document is neither counted nor added to the sent
                    // subjects.
                    if (bDocSent)
                    {
                        this.sentMsgSubjects.Add(curDoc.description);
                        sentCount++;
                    }
                }
                catch (System.Exception ex)
                {
                    // The progress form shown for this document is closed before any dialog opens.
                    GenericArmGUI.hideProgressForm();

                    // Only network exceptions that took more than 10 seconds count as timeouts; a
                    // refused connection fails fast and leaves the flag unchanged.
                    if ((DateTime.Now.Subtract(timeStamp).TotalSeconds > 10) &&
                        ex is System.Net.WebException)
                    {
                        RennefenLogger.info("Судя по интервалу времени, ошибка была связана с таймаутом!");
                        errorTimeoutOccured = true;
                    }

                    curDoc.addDocHistoryItem("ERROR", "MAIL", "Ошибка отправки (попробуйте позже): " + ex.Message);

                    bool proxyErrorPossible = RennefenLogger.isProxyErrorPossible(ex);

                    string msg = "Ошибка отправки через портал/сервис СФР (" + currentServiceName + "), попробуйте позже.";

                    if (proxyErrorPossible)
                        msg += "\r\nЕсли в Вашей организации выход в Internet осуществляется через Proxy, зайдите в настройки и убедитесь, что настройки Proxy заданы корректно (при возникновении трудностей, обратитесь к Вашему сисадмину).";

                    // With 3 documents, a failure on the first gives 0 >= 2, which is false, so
                    // the user is asked whether to continue. A single document gives 0 >= 0, and
                    // with 2 documents, a failure on the second after one success gives 1 >= 1. In
                    // both of those cases the error is shown and the method returns false without
                    // asking.
                    if (sentCount >= docsToSend.Count - 1)
                    {
                        GenericArmGUI.getInstance().showErrorMessage(msg, ex);
                        return false;
                    }

                    RennefenLogger.error("Ошибка отправки документа (" + currentServiceName + ")", ex);

                    // If the user declines, the method returns at once and the rest of the batch
                    // is left unsent.
                    if (!GenericArmGUI.getInstance().showErrorDlg(msg + "\r\n" + ex.Message + "\r\nПродолжить отправку других документов?"))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses the sending route by document code and sets currentServiceName first. ЭЛН and
        /// ОКВЭД documents are sent by their plugin's SEND_TO_SERVER action, and both Form 4 codes
        /// go through their own methods. Every other code falls to the older SOAP route.
        /// </summary>
        protected virtual bool sendDocument(CourierDocument doc)
        {
            bool sendRslt;
            switch (doc.Code)
            {
                case "ЭЛН_Ответ":
                    currentServiceName = "ЭЛН";
                    sendRslt = ((IGenericArmDocumentPlugin)doc.getDocPlugin()).performAction("SEND_TO_SERVER");
                    break;

                case "ОКВЭД_Заяв":
                    currentServiceName = "ОВЭД";
                    sendRslt = ((IGenericArmDocumentPlugin)doc.getDocPlugin()).performAction("SEND_TO_SERVER");
                    break;

                case "Форма4":
                    currentServiceName = "Форма 4";
                    // Relies on fssURLF4, which transferOutcomingDocuments sets, so this route
                    // only works when called from that loop.
                    sendRslt = this.sendForm4(doc, fssURLF4);
                    break;

                case "Форма_4":
                    currentServiceName = "Форма 4 (новая)";
                    sendRslt = this.sendFSS4(doc);
                    break;

                default:
                    currentServiceName = "Старые SOAP-сервисы СФР";
                    sendRslt = this.sendFSS(doc);
                    break;
            }

            return sendRslt;
        }

        /// <summary>
        /// Reads the container file from the file store, uploads it through the client utility, and
        /// writes the returned identifier into the history, the header and the document XML before
        /// marking the document SENT. It returns true on every path that does not throw.
        /// </summary>
        protected virtual bool sendFSS(CourierDocument doc)
        {
            FSSClientUtil util = new FSSClientUtil();

            ICourierFilestore fileStore = engine.getFileStore();

            // The stored file name keeps its base name but takes the container extension that
            // FSSDocPlugin chooses for this document.
            string filename = Path.GetFileNameWithoutExtension(doc.filename) + FSSDocPlugin.getFileContainerExt(doc);
            byte[] xmlSrc = fileStore.readFile(doc.Id, filename, true);

            // The DoverGUID header is passed along with the file; the identifier returned by the
            // service is used as-is, with no length or format check.
            string docID = util.sendFile(filename, xmlSrc, doc.getHeader("DoverGUID"));

            doc.addDocHistoryItem("INFO", "MAIL", "Файлу присвоен идентификатор " + docID);
            doc.setHeader("Идентификатор", docID);

            XmlNode docNode = doc.getDocumentXmlNode();

            doc.addXmlDocHeader(docNode, "Идентификатор", docID, true);
            // The XML header is added to the node's owner document, and then that whole document
            // is saved back as the content.
            doc.updateDocContentXML(docNode.OwnerDocument);

            doc.updateDocStateWithDate("SENT", "DOC_TRANSFER_DATE");
            
            return true;
        }

        /// <summary>
        /// Same steps as sendFSS, but the upload goes through FSS4ClientUtil for the new Form 4
        /// code.
        /// </summary>
        private bool sendFSS4(CourierDocument doc)
        {
            FSS4ClientUtil util = new FSS4ClientUtil();

            ICourierFilestore fileStore = engine.getFileStore();

            string filename = Path.GetFileNameWithoutExtension(doc.filename) + FSSDocPlugin.getFileContainerExt(doc);
            byte[] xmlSrc = fileStore.readFile(doc.Id, filename, true);

            string docID = util.sendFile(filename, xmlSrc, doc.getHeader("DoverGUID"));

            doc.addDocHistoryItem("INFO", "MAIL", "Файлу присвоен идентификатор " + docID);
            doc.setHeader("Идентификатор", docID);

            XmlNode docNode = doc.getDocumentXmlNode();

            doc.addXmlDocHeader(docNode, "Идентификатор", docID, true);
            doc.updateDocContentXML(docNode.OwnerDocument);

            doc.updateDocStateWithDate("SENT", "DOC_TRANSFER_DATE");
            
            return true;
        }

        /// <summary>
        /// Posts the file as multipart HTTP to the site's upload page and parses the returned HTML.
        /// It returns true only when an identifier of 8 characters or more, other than the all-zero
        /// value, is found. In every failure branch the raw response is shown in the preview area.
        /// </summary>
        private bool sendForm4(CourierDocument doc, string fssURL)
        {
            // "https://сайт/uploadfile"
            string sendURL =
                fssURL + "/uploadfile";

            ICourierFilestore fileStore = engine.getFileStore();

            string filename = Path.GetFileNameWithoutExtension(doc.filename) + FSSDocPlugin.getFileContainerExt(doc);

            byte[] xmlSrc = fileStore.readFile(doc.Id, filename, true);

            RennefenLogger.info("URL отправки: " + sendURL);

            // The Expect100 and Http10 settings of the FSS section are copied into static FSSUtils
            // flags just before posting; they default to true and false respectively.
            FSSUtils.setExpect100Continue = ((GenericArmEngine)engine).getBoolSetting("FSS", "Expect100", true);
            FSSUtils.setHttpVersion10 = ((GenericArmEngine)engine).getBoolSetting("FSS", "Http10", false);

            // отправка данных на сервер
            WebResponse resp
                = FSSUtils.sendMultipartHTTPPost(filename, sendURL, xmlSrc);

            RennefenLogger.info("Получение ответа...");
            GenericArmGUI.showProgressForm("Получение ответа...", -1);

            Stream resStream = resp.GetResponseStream();

            string responseStr = FSSUtils.getResponse(resStream);

            if (GenericArmEngine.devMode)
                RennefenLogger.info(responseStr);

            // The response is read into a string first, so it can be closed before parsing.
            resp.Close();

            int pos = responseStr.IndexOf("<span id=\"error\">");

            // An error span found in the page takes priority over any identifier in the page.
            if (pos > 0)
            {
                string descr = responseStr.Substring(pos);

                //забираем сообщение
                //<span id="error">сообщение об ошибке</span>
                descr = descr.Substring(descr.IndexOf(">") + 1);
                // From <span id="error">Bad file</span>, the first step keeps the text after ">",
                // and this step cuts it at the next "<", leaving "Bad file".
                descr = descr.Substring(0, descr.IndexOf("<"));

                GenericArmGUI.getInstance().showErrorDlg("Портал вернул ошибку: " + descr);

                // The document is stored as SENT with extended state ERROR. ERROR is not in the
                // list that receiveMail polls, so the portal is not asked about this document
                // again.
                doc.updateDocStateWithDate("SENT", "DOC_TRANSFER_DATE");
                doc.updateDocExtState("ERROR");
                doc.addDocHistoryItem("ERROR", "MAIL",
                   "Портал вернул ошибку: " + descr);

                (GenericArmGUI.mainForm as CourierNETMainForm).PreviewArea.DocumentText = responseStr;
                return false;
            }
            else
            {
                // "id=15067321-257227-2351109689-803";
                Regex regEx = new Regex(@"id=\d{2,8}-\d{2,8}(-\d{2,12})+");

                // Every identifier-like match in the page is examined, because the page can
                // contain several.
                MatchCollection matchColl = regEx.Matches(responseStr);

                int maxLen = 0;
                string docID = "";

                foreach (System.Text.RegularExpressions.Match m in matchColl)
                {
                    // A Match has one capture for the whole match, so this loop runs once per
                    // match. The longest value wins, and among matches of equal length the first
                    // is kept.
                    foreach (Capture c in m.Captures)
                    {
                        RennefenLogger.info("Нашли вхождение: " + docID);

                        if (maxLen < c.Value.Length)
                        {
                            docID = c.Value;
                            maxLen = docID.Length;

                            if (GenericArmEngine.devMode)
                                RennefenLogger.info("Выбрали вхождение: " + docID);
                        }
                    }
                }

                // Keeps only the identifier; for example "id=15067321-257227-2351109689-803"
                // becomes "15067321-257227-2351109689-803".
                if (docID.StartsWith("id="))
                    docID = docID.Substring(3);

                GenericArmGUI.hideProgressForm();

                bool sentWithoutError = false;

                // Also covers the case of no match at all, where docID is still empty.
                if (docID.Length < 8)
                {
                    RennefenLogger.info("Самое длинное совпадение: " + docID);
                    GenericArmGUI.getInstance().showErrorDlg("Не удалось определить присвоенный файлу идентификатор, исходя из ответа портала, попробуйте повторить отправку позже!");
                    doc.addDocHistoryItem("ERROR", "MAIL", "При отправке файла на портал не удалось получить его идентификатор, попробуйте повторить отправку позже!");
                    (GenericArmGUI.mainForm as CourierNETMainForm).PreviewArea.DocumentText = responseStr;
                }
                else if (docID == "00000000-0000-0000-0000-000000000000")
                {
                    GenericArmGUI.getInstance().showErrorMessage("Портал вернул нулевой идентификатор: " + docID);
                    doc.addDocHistoryItem("ERROR", "MAIL", "Портал вернул нулевой идентификатор: " + docID);
                    (GenericArmGUI.mainForm as CourierNETMainForm).PreviewArea.DocumentText = responseStr;
                }
                else
                {
                    doc.addDocHistoryItem("INFO", "MAIL", "Файлу присвоен идентификатор " + docID);
                    doc.setHeader("Идентификатор", docID);

                    XmlNode docNode = doc.getDocumentXmlNode();

                    doc.addXmlDocHeader(docNode, "Идентификатор", docID, true);
                    doc.updateDocContentXML(docNode.OwnerDocument);

                    doc.updateDocStateWithDate("SENT", "DOC_TRANSFER_DATE");

                    // Opens the portal's status page for this identifier in the browser, so the
                    // user can follow processing at once.
                    GenericArmGUI.getInstance().openUrl(fssURL + "/fss/statusreport?service=3&id=" + docID);
                    GenericArmGUI.getInstance().showMessage("Файл " + doc.filename + " отправлен через портал, ему присвоен идентификатор:\r\n" +
                        docID +  " (записан в журнале).\r\nДля просмотра статуса обработки, а также получения протокола/квитанции, выполните обмен с сервером спустя некоторое время.");
                    sentWithoutError = true;
                }

                // A response was parsed, so the connection works; the timeout flag is cleared even
                // when no identifier was found.
                errorTimeoutOccured = false;

                return sentWithoutError;
            }
        }

        /// <summary>
        /// Polls the portal for each sent social fund document of the current account whose
        /// extended state is empty, REGISTERED, CONFIRMED or DELIVERED. It returns false when only
        /// the mailbox is being checked or when the user declines after a timeout; otherwise it
        /// returns true, even if the user stopped partway.
        /// </summary>
        protected override bool receiveMail()
        {
            if (checkMailboxOnly) return false;

            this.ExchangeServerName = "Портал СФР";

            // SENT documents marked ERROR, or in any other extended state outside this list, are
            // left out, so the portal is not asked about them.
            List<CourierDocument> docsToUpdate = CourierDocument.getAll<CourierDocument>("DOC_SENDER_ABN_ID=@param1 AND DOC_STATE='SENT' AND DOC_EXT_STATE IN ('', 'REGISTERED', 'CONFIRMED', 'DELIVERED') AND " +
                "DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE='ФСС')", "DOC_ID", currentAccount.Id);

            if (docsToUpdate.Count > 0)
            {
                // After a timeout during sending, each poll may hang again, so the user decides
                // first whether to go on.
                if (errorTimeoutOccured)
                {
                    if (!GenericArmGUI.getInstance().showWarningDlg("При отправке документов имелись ошибки, вызванные проблемами со связью или неверными настройками соединения.\r\nПопытаться, тем не менее, получить ответы на уже отправленные сообщения (скорее всего, вызовет повторное \"подвисание\" АРМ на 15-30с)?"))
                        return false;
                }

                foreach (CourierDocument curDoc in docsToUpdate)
                {
                    try
                    {
                        // Saved so that a protocol counts as received only when the action
                        // actually changed the document's extended state.
                        string prevExtState = curDoc.extState;

                        DefaultDocumentPlugin plugin = (curDoc.getDocPlugin() as DefaultDocumentPlugin);

                        // Reset for each document, so an error message names this document's
                        // service rather than the previous one's.
                        currentServiceName = "Старые сервисы СФР";

                        // ЭЛН answers need no step of their own and go straight to the protocol
                        // request below.
                        if (curDoc.Code == "ЭЛН_Ответ")
                        {
                        }
                        else if (curDoc.Code == "ОКВЭД_Заяв")
                        {
                            currentServiceName = "ОВЭД";
                            // The ОКВЭД processing result is fetched first; if the plugin leaves a
                            // non-empty string in ExtraData, that string is recorded as a received
                            // subject.
                            plugin.performAction("QUERY_PROCESS_RESULT");

                            if (!string.IsNullOrEmpty(plugin.ExtraData as string))
                            {
                                receivedMsgSubjects.Add(plugin.ExtraData as string);
                            }
                        }

                        // Every document, whatever its code, goes through the silent protocol
                        // request after any code-specific step.
                        if (plugin.performAction("FSS_GETPROTOCOL", "SILENT") && prevExtState != curDoc.extState)
                        {
                            currentServiceName = "Протоколы/квитанции по старым ДО";

                            // The subject is chosen in this order: a string in ExtraData, then an
                            // error protocol when the file name contains "error", and otherwise a
                            // receipt.
                            if (plugin.ExtraData != null && plugin.ExtraData is string)
                                receivedMsgSubjects.Add(plugin.ExtraData as string);
                            else if (curDoc.filename.Contains("error"))
                                receivedMsgSubjects.Add("Протокол об ошибке от СФР");
                            else
                                receivedMsgSubjects.Add("Квитанция СФР");
                        }
                    }
                    catch (Exception exc)
                    {
                       // Built from currentServiceName, which shows how far this document's
                       // processing got before the exception.
                       string errMsg = "Ошибка получения ответа " + currentServiceName + " по документу " + curDoc.filename;

                        RennefenLogger.error(errMsg, exc);

                        bool proxyErrorPossible = RennefenLogger.isProxyErrorPossible(exc);

                        if (proxyErrorPossible)
                            errMsg += "\r\nЕсли в Вашей организации выход в Internet осуществляется через Proxy, зайдите в настройки и убедитесь, что настройки Proxy заданы корректно (при возникновении трудностей, обратитесь к Вашему сисадмину).";

                        if (!GenericArmGUI.getInstance().showErrorDlgYesNo(errMsg + ": " + exc.Message + "\r\nПродолжить обмен?"))
                        {
                            // Declining stops polling the remaining documents, but the method
                            // still returns true.
                            break;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// An existing dial-up connection is reused; otherwise the base class opens one.
        /// </summary>
        protected override bool openExchangeSession()
        {
            if (this.ras != null)
                return true;

            return base.openRASConnection();
        }
    }
}
