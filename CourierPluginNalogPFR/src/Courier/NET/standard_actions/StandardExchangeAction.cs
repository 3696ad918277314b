/*
 * Runs a mail exchange with a server for one local subscriber account or for several. execute
 * takes a machine-wide named mutex. It then either runs one session for the current organization
 * or, for ALL, CHECKMAIL-style and config-generation calls, loops over the user's local accounts:
 * it switches the engine's user and organization for each account, then restores them.
 * exchangeSession loads settings, shows the progress form and calls exchange. exchange opens a
 * session, sends CRYPTED documents, receives mail and processes RECEIVED documents through
 * document plugins, then sends again if new CRYPTED documents appeared. The transport steps are
 * virtual hooks; results build up in shared fields (errors, subject lists, checkMailBoxResultMsg)
 * that are reset at the start of each execute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Threading;
using System.Data.Common;

using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.GUI;
using MelveLin.engine;
using MelveLin.transport;
using MelveLin.GUI;
using MelveLin.util;
using DotRas;

namespace Courier.NET.standard_actions
{
    /// <summary>
    /// Action plugin: the GenericArmEngine entry point forwards to the CourierEngine overload of
    /// execute, which subclasses can override.
    /// </summary>
    [Plugin]
    public class StandardExchangeAction : IActionPlugin
    {

        /// <summary>
        /// Icon keys passed to writeToLog; ICON_ERROR and ICON_WARN also decide whether a log line
        /// is added to errors and which logger level is used.
        /// </summary>
        protected const string ICON_INFO = "documentinfo";
        protected const string ICON_WARN = "messagebox_warning";
        protected const string ICON_OK = "ok";
        protected const string ICON_ERROR = "no";
        
        /// <summary>
        /// Filled by writeToLog for error and warning lines and cleared at the start of execute.
        /// exchangeSession, setAutoMailCheckErrorMsg and fillAutocheckResInfo read it. Lines are
        /// added inside a BeginInvoke delegate, so an entry appears only once the form's thread has
        /// run it.
        /// </summary>
        protected List<string> errors = new List<string>();
        /// <summary>
        /// Created anew by each exchangeSession and may still be null before the first one;
        /// writeToLog and UpdateTransferProgress check for null, but the other form helpers do not.
        /// </summary>
        protected MailExchangeForm mailform;
        protected CourierEngine engine;
        protected List<string> log = new List<string>(); // для накопления лога
        /// <summary>
        /// Cleared at the start of every execute.
        /// </summary>
        protected List<CourierDocument> receivedDocuments = new List<CourierDocument>();
        /// <summary>
        /// Replaced by new lists at the start of each execute; their counts drive the summary text,
        /// the result box and which folder updateGUIFolders selects.
        /// </summary>
        public List<string> sentMsgSubjects = new List<string>();
        public List<string> receivedMsgSubjects = new List<string>();
        
        //сервер отправки и получения
        public string ExchangeServerName { get; set; }
        protected string ExchServerDescription = "";

        /// <summary>
        /// An empty value or "LAN" makes openRASConnection skip dialing; any other value is taken
        /// as a dial-up entry name.
        /// </summary>
        protected string RASEntryName = "";

        //прокси (если есть)
        protected string proxyType = "";
        protected string proxyHost = "";
        protected int proxyPort = 3128;
        protected string proxyLogin = "";
        protected string proxyPwd = "";
        /// <summary>
        /// When false, the result box is shown only if at least one message was sent or received.
        /// </summary>
        protected bool showMsgIfNothingTransferred = true;

        /// <summary>
        /// Set in exchange after incoming processing: true when CRYPTED documents from the current
        /// organization exist, which triggers a second sendMail.
        /// </summary>
        private bool sendConfirmations;
        public static bool IsExchangeActive = false;
        /// <summary>
        /// Принятые документы, которые обработка входящих пропускает (нет прав на их группу доступа)
        /// </summary>
        public static List<int> incomingDocsToSkip = new List<int>();


        /// <summary>
        /// Set by openRASConnection and cleared by closeRASConnection; if it is still set after all
        /// sessions, execute calls closeExchangeSession once more.
        /// </summary>
        public RasConnection ras = null;
        //генратор версии MailAgent 1.7 ограничен 1 модемным соединением, хотя и пингует все организации... 
        public bool dontHangUpModem = false;
        //если true, то происходит только проверка почты, каталоги автоматом не обновляются
        protected bool checkMailboxOnly = false;
        /// <summary>
        /// Set from the GENERATEAUTOCHECKXML parameter; in this mode exchangeSession stops right
        /// after initExchangeEngine and no server traffic happens.
        /// </summary>
        public bool generateConfigOnly = false; // только заполняем настройки в auto_mailcheck.xml
        public bool isGUIFoldersUpdateNeeded = true;
        /// <summary>
        /// Accumulates one block per account, separated by CRLF; it is shown as tray text after a
        /// CHECKMAIL run.
        /// </summary>
        public string checkMailBoxResultMsg = "";
        public bool ShowMsgBoxForResult = true;
        public string ResultMsg = "";
        /// <summary>
        /// True when the account query in execute returns more than one row.
        /// </summary>
        protected bool isMultiAccountExchange = false;
        /// <summary>
        /// The account the current session runs for: set to the local organization in execute and
        /// to each account in the loop. Result texts use its name.
        /// </summary>
        protected CourierAbonent currentAccount;
        /// <summary>
        /// Nullable so the confirmation for "all abonents" is asked once per instance; the first
        /// answer is reused by later execute calls.
        /// </summary>
        public bool? isExchangeForAllConfirmed = null;
        //настройки автопроверки почты (auto_mailcheck.xml), заполняемые в режиме generateConfigOnly
        public XmlDocument checkMailConfigXml = null;
        //размер и исходный текст текущего передаваемого/принимаемого сообщения
        protected long currentMsgSize = 0;
        protected string currentMsgSource = "";
        //замечания плагинов документов после обмена
        protected string ExtraNoticeMsg = "";

        /// <summary>
        /// Denominator for UpdateTransferProgress; virtual so a transport can report the size
        /// another way.
        /// </summary>
        protected virtual long getCurrentMessageSize()
        {
            return currentMsgSize;
        }

        /// <summary>
        /// Ход передачи текущего сообщения (для клиентов SMTP/POP3 и HTTP-портала)
        /// </summary>
        protected void UpdateTransferProgress(long bytesTransferred)
        {
            long size = getCurrentMessageSize();
            // Percent of the current message: for example size 2000 and 500 bytes done gives
            // 100*500/2000 = 25. Values past the size are capped at 100, and a size of 0 or less
            // gives 0 instead of dividing by zero.
            int pc = size > 0 ? (int)Math.Min(100, 100 * bytesTransferred / size) : 0;
            try
            {
                // The progress bar is set on the form's thread through BeginInvoke; any exception
                // from posting is swallowed so progress reporting never stops a transfer.
                if (mailform != null)
                    mailform.BeginInvoke(new MethodInvoker(delegate() { mailform.CurrentProggressBar.Value = pc; }));
            }
            catch { }
        }

        /// <summary>
        /// Документ передан на сервер: состояние SENT, дата передачи, имя вложения в заголовках
        /// </summary>
        protected void updateSentDocumentState(CourierDocument doc, string attName)
        {
            // Sets the transfer date and attachment header first, then the state, then calls
            // update, and last writes a history entry naming the server and attachment.
            doc.transferDate = DateTime.Now;
            doc.setHeader("MailAttachmentName", attName);
            doc.updateDocState("SENT");
            doc.update();
            doc.addDocHistoryItem("INFO", "MAIL", "Отправлен на сервер " + ExchangeServerName + " (вложение " + attName + ")");
        }

        /// <summary>
        /// Уточнение данных отправителя входящего (переопределяется для порталов)
        /// </summary>
        protected virtual CourierAbonent updateSenderInfo(CourierAbonent sender)
        {
            // Hook for portal subclasses; the base returns the sender unchanged.
            return sender;
        }

        /// <summary>
        /// Итоги автопроверки почты; без includeErrors ошибки сессии в итог не попадают
        /// </summary>
        protected bool fillAutocheckResInfo(long totalSize, int totalCount, bool includeErrors)
        {
            // With includeErrors false and nothing waiting, returns true without touching
            // checkMailBoxResultMsg, so session errors are left out of the summary; otherwise the
            // two-argument overload decides.
            if (includeErrors || totalCount > 0) return fillAutocheckResInfo(totalSize, totalCount);
            return true;
        }

        public bool execute(GenericArmEngine engine, string parameter)
        {
            // Uses an "as" cast, so an engine that is not a CourierEngine arrives as null.
            return execute(engine as CourierEngine, parameter);
        }

        protected virtual string getExtraFilterForOutcomingDocs()
        {
            // The returned text is appended directly after the sender condition in the
            // outgoing-document queries, so a non-empty filter must begin with its own " AND".
            return "";
        }

        protected void showErrorMessage(string msg, Exception ex)
        {
            // Interactive runs show a GUI error. Mailbox-check and config-generation runs only
            // log: the full exception goes to the logger in developer mode, otherwise a log line
            // with the message.
            if (!checkMailboxOnly && !generateConfigOnly) //если не ручной вызов проверки почты(автомат или кнопка из кабинета
            {
                engine.getGUI().showErrorMessage(msg, ex);
            }
            else
            {
                if (GenericArmEngine.devMode)
                { //если включен режим разработчика, то добавим детали в лог
                    RennefenLogger.error(msg, ex);
                }
                else
                {
                    writeToLog(msg + ": " + ex.Message, ICON_ERROR);
                }
            }
        }

        protected void showErrorMessage(string msg)
        {
            // Unlike the overload with an exception, this one checks only checkMailboxOnly, so in
            // config-generation mode it still shows a GUI error.
            if (!checkMailboxOnly)
            {
                engine.getGUI().showErrorMessage(msg);
            }
            else
            {
                writeToLog(msg, ICON_ERROR);
            }
        }

        /// <summary>
        /// Counts repeats and writes one line per distinct subject: ["A","B","A"] gives lines "A
        /// (2шт.)" and "B", each ending in CRLF. An empty list gives "".
        /// </summary>
        protected string groupSubjects(List<string> subjects)
        {
            string res = "";
            Dictionary<string, int> uniqueSubjects = new Dictionary<string, int>();
            
            foreach (string subj in subjects)
            {
                int cnt = 0;
                if (uniqueSubjects.TryGetValue(subj, out cnt))
                {
                    cnt++;
                    uniqueSubjects[subj] = cnt;
                }
                else
                {
                    uniqueSubjects.Add(subj, 1);
                }
            }
            foreach (string subj in uniqueSubjects.Keys)
            {
                int cnt = uniqueSubjects[subj];
                res += subj + (cnt > 1 ? " (" + cnt + "шт.)" : "") + "\r\n";
            }
            return res;
        
        }

        protected virtual string getAbonentsFilter()
        {
            // Limits the multi-account query in execute to abonents of the local type; execute
            // wraps a non-empty result in " AND (...)".
            return "ABN_TYPE = '" + getLocalAbonentType() + "'";
        }

        protected virtual string getLocalAbonentType()
        {
            return CourierEngine.Instance.LocalOrganization.type;
        }

        //чтобы можно было бы переопределить и заниматься чем-то, типа актуализации настроек
        public virtual bool execute(CourierEngine engine, string parameter)
        {

            // In config-generation mode, classes other than StandardMailExchangeAction return true
            // at once, before the mutex is taken.
            generateConfigOnly = parameter.Equals("GENERATEAUTOCHECKXML");//если функция запущена с параметром генерации автометки
            if (generateConfigOnly && !(this is StandardMailExchangeAction))
                return true;

            bool ret = true;

            /* Обработка исходящих и входящих сообщений*/
            Mutex exchangeMutex = new Mutex(false, "Courier.NET.CheckMail");

            // The named mutex keeps two exchanges (in this process or another on the machine) from
            // overlapping. The wait gives up after 5 seconds with a warning and false. Each later
            // exit path releases it, including the declined confirmation.
            if (!exchangeMutex.WaitOne(5000, false))
            {
                GenericArmGUI.getInstance().showWarningMessage("В данный момент, уже происходит обмен с сервером (например, автопроверка почты в АРМ либо утититой мониторинга).\r\nПопробуйте повторить попытку еще раз через 10-15 секунд!");
                return false;
            }

            try
            {
                // Stored for the helper methods, which all use the field rather than a parameter.
                this.engine = engine;
                checkMailBoxResultMsg = "";
                currentAccount = engine.LocalOrganization;

                // Both CHECKMAIL and CHECKMAILBOX mean mailbox check only: no mail form, no
                // incoming processing, and errors go to the log instead of dialogs.
                checkMailboxOnly = (parameter.Equals("CHECKMAIL") || parameter.Equals("CHECKMAILBOX"));
                //ручной вызов функции с параметров CHECKMAILBOX (через кабинет Учетная запись),
                //проверяем все организации, только если настройка в ключе MailServer не запрещает это делать
                bool isAutoCheckAllOrgs = engine.getBoolSetting("MailServer", "AutoCheckAll", true)
                    && !parameter.Equals("CHECKMAILBOX");

                // Per-run state is reset here; the form's log list is cleared only if a form
                // remains from an earlier session.
                receivedDocuments.Clear();
                sentMsgSubjects = new List<string>();
                receivedMsgSubjects = new List<string>();
                log.Clear();
                errors.Clear();
                if (mailform != null)
                {
                    mailform.LogList.Clear();
                }

                // Static flags shared with the form; the cancel flag is polled before each account
                // in the loop.
                MailExchangeForm.isCancelPressed = false;
                MailExchangeForm.isExchangeRunning = true;

                // Saved so the engine's user and organization can be restored after the
                // per-account loop switches them.
                CourierAbonent oldLocal = engine.LocalOrganization;
                CourierUser oldUser = engine.User;
                
                this.dontHangUpModem = false; 
                generateConfigOnly = parameter.Equals("GENERATEAUTOCHECKXML");

                //параметр - получить почту из всех и посланную отправить в нужные абонентам
                if (parameter.Equals("ALL")
                    || this.generateConfigOnly
                    || (isAutoCheckAllOrgs && checkMailboxOnly)
                   )
                {
                    // Only interactive runs ask for confirmation. A "no", now or cached from
                    // before, releases the mutex and returns false without exchanging.
                    if (!checkMailboxOnly && !generateConfigOnly)
                    {
                        if (!isExchangeForAllConfirmed.HasValue)
                            isExchangeForAllConfirmed = engine.getGUI().showConfirmDlg("Произвести обмен для всех абонентов?\r\n" +
                                "(Обмен будет произведен для всех организаций типа " + engine.LocalOrganization.type + ", закрепленным за текущим пользователем)");
                        if (isExchangeForAllConfirmed == false)
                        {
                            exchangeMutex.ReleaseMutex();
                            return false;

                        }
                    }
                    string abnFilter = this.getAbonentsFilter();
                    if (!string.IsNullOrEmpty(abnFilter))
                        abnFilter = " AND (" + abnFilter + ")";
                    // Selects non-deleted, non-blocked abonents linked to non-deleted USERS rows
                    // of the current login, passed as @param1, narrowed by the abonent filter.
                    List<CourierAbonent> outLocalAccounts = CourierAbonent.select<CourierAbonent>("SELECT * FROM ABONENTS WHERE ABN_ID IN (SELECT USER_ABN_ID FROM USERS WHERE (USER_LOGIN = @param1) AND USER_DELETED=CAST(0 as bit)) AND ABN_DELETED=0 AND ABN_BLOCKED=0 "
                        + abnFilter
                        , oldUser.login);
                    try
                    {
                        // Counts accounts actually exchanged and drives the progress percent: with
                        // 3 accounts the state shows 0, 33 and 66 before each session.
                        int accCounter = 0;

                        dontHangUpModem = true;
                        isMultiAccountExchange = outLocalAccounts.Count > 1;
                        //цикл по всем исходящим учётным записям
                        foreach (CourierAbonent account in outLocalAccounts)
                        {
                            //выполняем только для локальных абонентов с указанным кодом
                            if (account.isLocal() && !string.IsNullOrEmpty(account.code) && isAbonentSuitable(account))
                            {
                                Courier.NET.Utils.GP3MigratorHelper gp3Helper = new Courier.NET.Utils.GP3MigratorHelper(CourierEngine.Instance);
                                //если true: блокируем проверку/отправку неновых аккаунтов
                                bool lockNewGP3Account = engine.getSetting("GP3", "LockSendMail", "False").Equals("true", StringComparison.CurrentCultureIgnoreCase) && !Courier.NET.Utils.GP3MigratorHelper.isNewGP3Account(account.email);
                                // The organization active before the run is always exchanged;
                                // other accounts only if their AutoCheckMail property is not
                                // "false".
                                if (account.Id == oldLocal.Id
                                    || !account.getExtProperty("AutoCheckMail").ToLower().Equals("false")
                                    )
                                {
                                    if (!lockNewGP3Account)
                                    {
                                        if (MailExchangeForm.isCancelPressed)
                                        {
                                            break;
                                        }

                                        currentAccount = account;

                                        //Для каждого исходящего абонента локальной организации залогинимся
                                        //как под каждым из них и отправим все его отправленные сообщения.
                                        CourierUser user = null;
                                        // For interactive runs the engine logs in as the same
                                        // login under this account, so sessions and queries use
                                        // its identity. Mailbox checks change only currentAccount.
                                        if (!checkMailboxOnly)
                                        {
                                            user = new CourierUser();
                                            user.getByLogin(oldUser.login, account.Id);

                                            engine.setUserWithoutRelogin(user);
                                            engine.setLocalOrganization(account);

                                            GenericArmGUI.showState("Обмен сообщениями от имени " + account.code + " " + account.Name, 100 * accCounter / outLocalAccounts.Count);
                                        }
                                        // A failed session makes the result false. Interactive
                                        // runs ask whether to go on with the remaining accounts;
                                        // other runs just continue.
                                        if (!exchangeSession(engine, parameter))
                                        {
                                            ret = false;
                                            if (!checkMailboxOnly && !generateConfigOnly)
                                            {
                                                if (!engine.getGUI().showErrorDlg("В ходе обмена (уч/зап. [" + account.Name + "][" + account.type + "]) произошла ошибка.\r\nПродолжить для других учетных записей?"))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        accCounter++;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {

                        // An exception anywhere in the loop ends it; the identity restore below
                        // still runs.
                        engine.getGUI().showErrorMessage("Ошибка обмена", e);
                        ret = false;
                    }

                    //в обратном порядке не получится залогиниться - ведь тогда, он уже отправлен, все сделал и зарегистрировался заново :)
                    if (!checkMailboxOnly)
                    {
                        // Restored under the same condition that switched them in the loop.
                        engine.setUserWithoutRelogin(oldUser);
                        engine.setLocalOrganization(oldLocal);
                    }
                    dontHangUpModem = false;
                }
                else
                {
                    // Single-account run: only the current organization, and only if
                    // isAbonentSuitable accepts it.
                    isMultiAccountExchange = false;
                    
                    if (isAbonentSuitable(currentAccount))
                        ret &= exchangeSession(engine, parameter);
                }
                //если мы открыли RAS соединение, то его нужно закрыть
                if (ras != null)
                {
                    // A connection kept open by dontHangUpModem is still set here and gets closed
                    // once for the whole run.
                    closeExchangeSession();
                }
                MailExchangeForm.isExchangeRunning = false;
                GenericArmGUI.showState("Обмен завершен");

                //сообщение об итогах сессии обмена
                string result = ExchangeServerName == null ? "" : "Сессия обмена с сервером \"" + ExchangeServerName + "\" завершена.";
                
                // The summary lists received subjects first, then sent ones, grouped with repeat
                // counts.
                if (receivedMsgSubjects.Count > 0)
                {
                    result += "\r\nПолучены сообщения:\r\n";
                    result += groupSubjects(receivedMsgSubjects);                    
                }

                if (sentMsgSubjects.Count > 0)
                {
                    result += "\r\nОтправлены сообщения:\r\n";
                    result += groupSubjects(sentMsgSubjects);                    
                 }
                this.ResultMsg = result;

                // The box is shown only for interactive runs with ShowMsgBoxForResult set and a
                // non-empty text. If nothing moved, showMsgIfNothingTransferred must also be true.
                if (this.showMsgIfNothingTransferred || receivedMsgSubjects.Count > 0 || sentMsgSubjects.Count > 0)
                {
                    if (!checkMailboxOnly && !generateConfigOnly && ShowMsgBoxForResult && !string.IsNullOrEmpty(ResultMsg))
                    {
                        engine.getGUI().showMessage(ResultMsg);
                    }
                }
                
                // The tray balloon is used only for CHECKMAIL, with the texts collected in
                // checkMailBoxResultMsg; an empty text shows nothing.
                if (!this.dontHangUpModem && parameter != null && parameter.Equals("CHECKMAIL"))
                {
                    showTrayIconInfo(this.checkMailBoxResultMsg, !ret);
                }

                // Runs for every mode, including mailbox checks.
                this.updateGUIFolders(engine, sentMsgSubjects.Count, receivedMsgSubjects.Count);
                //раз закончили выхлоп окна, то запустим таймер убывания времени обмена 
                System.Windows.Forms.Timer timer = (GenericArmGUI.mainForm as CourierNETMainForm).timer1;
                // Turning the main form's timer off and on restarts its interval count from now;
                // mailbox checks leave it alone.
                if (!checkMailboxOnly && timer.Enabled)
                {
                    timer.Enabled = false;
                    timer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                // Unexpected errors are shown, and execution falls through to the mutex release
                // below.
                GenericArmGUI.getInstance().showErrorMessage("Неожиданная ошибка при обмене с сервером", ex);
                ret = false;
            }
            exchangeMutex.ReleaseMutex();
            return ret;
        }
        protected virtual bool isAbonentSuitable(CourierAbonent abn)
        {
            return true;
        }
        /// <summary>
        /// Refreshes counters when anything moved. It selects Unread if mail arrived, else Sent if
        /// mail left, else reselects the folder that was open before (not for mailbox checks). It
        /// then hides the tray icon.
        /// </summary>
        protected void updateGUIFolders(CourierEngine engine, int sentCnt, int rcvCnt)
        {
            string lastGUIfolderName = CourierGUI.Instance.currentFolder.name;
            if ((rcvCnt > 0) || (sentCnt > 0))
            {
                engine.getGUI().MainFoldersTree.refreshHotCount(new string[] { "UNREAD_MESSAGES", "OUTBOX", "SENT" });
            }

            if (rcvCnt > 0)
            {
                engine.getGUI().selectGUIFolder("UNREAD_MESSAGES", null);
            }
            else
                if (sentCnt > 0)
                {
                    engine.getGUI().selectGUIFolder("SENT", null);
                }
                else
                {
                    if (!checkMailboxOnly)
                    {
                        RennefenLogger.info("Выбираем последний активный каталог: " + lastGUIfolderName);
                        ;
                        engine.getGUI().selectGUIFolder(lastGUIfolderName, null); //обновить счетчики                        
                    }
                }
            // скрываем значек в трэе
            try
            {
                (GenericArmGUI.mainForm as CourierNETMainForm).trayIcon.Visible = false;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Hook called from initExchangeEngine to load account credentials; empty in the base.
        /// </summary>
        protected virtual void initAbonentAuthData()
        {
        }

        /**  Открываем сессию с использованием EXTENSION */
        protected virtual bool isExchangeSessionNeeded()
        {
            return true;
        }

        /// <summary>
        /// One session for the current account. It returns true without work when
        /// isExchangeSessionNeeded says no, except when generating config.
        /// </summary>
        private bool exchangeSession(CourierEngine engine, string parameter)
        {
            if (!generateConfigOnly && !isExchangeSessionNeeded())
                return true;
            
            //инициализируем обмен значениями из настроек
            if (!initExchangeEngine())
            {
                // In a mailbox check a failed initialization is not a failure: errors go into
                // checkMailBoxResultMsg and true is returned so other accounts continue.
                if (checkMailboxOnly)
                {
                    this.setAutoMailCheckErrorMsg(false);
                    return true;
                }
                return false;
            }

            //для генератора в 2.6 выходим после генерации настроек т.к. общаться с сервером нет смысла
            if (generateConfigOnly)
            {
                return true;
            }

            MailExchangeForm.isExchangeRunning = true;

            // A new form for each session; it is closed at the end of this method.
            mailform = new MailExchangeForm();
            mailform.LogList.Items.Clear();
            mailform.LogList.SmallImageList = engine.getGUI().getSmallIconImageList();

            //проверяем какой обмен нужен
            bool doSendMail = !parameter.Equals("RECEIVE") && !parameter.Equals("CHECKMAIL") && !parameter.Equals("CHECKMAILBOX");
            // Maps the parameter: SEND only sends; RECEIVE, CHECKMAIL and CHECKMAILBOX only
            // receive; any other value, such as ALL, does both.
            bool doReceiveMail = !parameter.Equals("SEND");
            showMailForm();
            bool res = true;
            try
            {
                res &= this.exchange(engine, doSendMail, doReceiveMail);

                // Every error or warning logged during the session is joined into one message
                // after the exchange.
                if (errors.Count > 0)
                {
                    string msg = "";
                    foreach (string s in errors)
                    {
                        msg += "\r\n" + s;
                    }
                    showErrorMessage("В ходе процесса обмена сообщениями произошла ошибка:" + msg);
                }
            }
            catch (Exception e)
            {
                showErrorMessage("Ошибка соединения с сервером", e);
                res = false;
            }
            // Fills both progress bars before the form is closed.
            updateCurrentState("Сессия завершена", 100, 100);
            if (GenericArmEngine.devMode) writeToLog("Сессия завершена");
            MailExchangeForm.isExchangeRunning = false;
            
            closeMailForm();
            return res;
        }

        /// <summary>
        /// Процедура обмена с провайдером
        /// </summary>
        protected virtual bool exchange(CourierEngine engine, bool doSendMail, bool doReceiveMail)
        {

            //======================================================================            
            bool res = true;

            // If the session cannot be opened, false is returned at once and closeExchangeSession
            // is not called.
            if (!openExchangeSession())
                return false;

            try
            {
                if (doSendMail)
                    res &= sendMail();

                if (doReceiveMail)
                    res &= receiveMail();
                
                // Mailbox checks only look at the server: incoming processing and confirmation
                // sending are skipped.
                if (!checkMailboxOnly)
                {
                    res &= processIncomingMessages();

                  
                    // Repeats the sendMail selection as a count. Processing can create new CRYPTED
                    // documents, such as confirmations, and they are sent in the same session only
                    // if sending is enabled and everything so far succeeded.
                    sendConfirmations =  DBHelper.executeScalar<int>(
                        "SELECT COUNT(*) FROM DOCS WHERE DOC_STATE='CRYPTED"
                        + "' AND DOC_SENDER_ABN_ID=" + engine.LocalOrganization.Id
                        + (getExtraFilterForOutcomingDocs())) > 0;                   
                    
                    //отправляем вновь сгенерированные подтверждения, если такие есть
                    if (sendConfirmations)
                    {
                        if (doSendMail)
                        {
                            if (res)
                                res &= sendMail();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Appends the account name and the first 50 characters of the error to
                // checkMailBoxResultMsg, after a CRLF if it already has text.
                res = false;

                showErrorMessage("Ошибка обмена с сервером " + ExchangeServerName, ex);
                if (checkMailBoxResultMsg != "") checkMailBoxResultMsg += "\r\n";
                checkMailBoxResultMsg += currentAccount.Name + "\r\n";
                checkMailBoxResultMsg += TextUtils.truncateWithEllipsis(ex.Message, 50);
            }
            
            // Runs after both success and a caught exception.
            closeExchangeSession();
            if (checkMailboxOnly) //если проверяем только почту, то дальше в обработку не идем
                return res;

            //обновить счетчики в каталогах
            engine.getGUI().MainFoldersTree.refreshHotCount(new string[0]);
            // Mailbox checks returned just above, so the document list is not refreshed for them.
            engine.getGUI().refreshDocList1();
            
            return res;
        }

        /// <summary>
        /// If errors exist, appends "&lt;account&gt;:" and the first error cut to 50 characters,
        /// and returns false; otherwise returns the res passed in.
        /// </summary>
        protected bool setAutoMailCheckErrorMsg(bool res)
        {
            if (errors.Count > 0)
            {
                if (checkMailBoxResultMsg != "") checkMailBoxResultMsg += "\r\n";
                checkMailBoxResultMsg += currentAccount.Name + ":\r\n";
                checkMailBoxResultMsg += TextUtils.truncateWithEllipsis(errors[0], 50);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Подготовка и показ сообщения о результатах автоматической проверки почты.
        /// вынесено в отдельный метод, чтобы переопределить(например, для СПРАВКИ)
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="isError"></param>
        public static void showTrayIconInfo(string msg, bool isError)
        {
            #region
            // Static and wrapped in try, so a missing or non-CourierGUI instance only writes a log
            // line.
            try
            {
                //информируем о обмене через трэй
                CourierGUI gui = GenericArmGUI.getInstance() as CourierGUI;
                NotifyIcon trayIcon = gui.getTrayIcon();
                // Cleared first, so an empty message leaves no stale tooltip and shows no balloon.
                trayIcon.Text = "";
                if (msg != "")
                {
                    // Invoke runs the flashing start on the GUI thread and waits for it to finish.
                    gui.Invoke(new MethodInvoker(
                     delegate()//этот метод lambda format запускаем в порядке делегата                                               
                     {
                         gui.startTryIconFlashing(60);
                     }));
                    string text = msg;
                    // NotifyIcon text is limited to 63 characters on .NET Framework: an
                    // 80-character message becomes its first 60 characters plus "...", 63 in all.
                    // The balloon still gets the full text.
                    if (text.Length > 63)
                        text = text.Substring(0, 60) + "...";
                    trayIcon.Text = text;
                    trayIcon.BalloonTipTitle = (isError ? "Ошибка проверки почты!" : "Проверьте почтовый ящик!");
                    trayIcon.BalloonTipText = msg;
                    trayIcon.BalloonTipIcon = isError ? ToolTipIcon.Error : ToolTipIcon.Info;
                    if (isError)
                        System.Media.SystemSounds.Exclamation.Play();
                    else
                        System.Media.SystemSounds.Asterisk.Play();

                    // Asks for the balloon to be shown for 10000 ms; the system may shorten this.
                    trayIcon.ShowBalloonTip(10000);
                }
            }
            catch (Exception ex) { RennefenLogger.error("Ошибка показа иконки в трее: " + ex.Message); };
            #endregion

        }
        /// <summary>
        /// Hook for receiving from the server; the base receives nothing and reports success.
        /// </summary>
        protected virtual bool receiveMail()
        {
            return true;
        }
        /// <summary>
        /// Hook for connecting, for example through openRASConnection; returning false makes
        /// exchange fail without closing.
        /// </summary>
        protected virtual bool openExchangeSession()
        {
            return true;
        }


        /** Закрываем сессию с использованием EXTENSION */
        protected virtual void closeExchangeSession()
        {
        }


        /// <summary>
        /// Разбираем входящие сообщения: распаковываем и заносим в базу
        /// </summary>
        protected bool processIncomingMessages()
        {
            setCurrentState("Обработка принятых сообщений");

            // Documents addressed to the current organization in state RECEIVED, whether from this
            // session or left over earlier.
            List<CourierDocument> incomingDocs = CourierDocument.getAll<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 and DOC_STATE=@param2", "", engine.LocalOrganization.Id, "RECEIVED");
            int dc = 0;
            foreach (CourierDocument doc in incomingDocs)
            {
                // Skipped documents do not advance dc, so the last percent can stay below 100.
                if (incomingDocsToSkip.Contains(doc.Id)) continue;
                try
                {
                    dc++;
                    // Progress over all fetched documents: with 4 documents it shows 25, 50, 75,
                    // 100.
                    int pc = 100 * dc / incomingDocs.Count;
                    updateCurrentState("Обработка сообщения " + doc.filename, pc, pc);
                    writeToLog("Обрабатываем входящее сообщение: ID=" + doc.Id + " " + doc.filename + "...");
                    // The container is stored in the file store as "<filename>.zip"; an empty or
                    // missing file is treated as an error for this document.
                    byte[] buf = engine.Filestore.readFile(doc.Id, doc.filename + ".zip", false);
                    if (buf == null || buf.Length == 0) throw new Exception("Полученный файл не найден в хранилище либо имеет нулевую длину!");

                    //класс может переопределяться для конкретного оператора
                    processIncomingMessage(doc, buf);

                    afterIncomingMsgProcessed(doc);
                    writeToLog("Обработка успешно завершена.");
                }
                catch (Exception e)
                {
                    // Any exception marks the document PROCESSING_ERROR and logs the message and
                    // stack trace; the loop goes on, and the method returns true in all cases.
                    doc.updateDocState("PROCESSING_ERROR");

                    writeToLog("Ошибка при обработке сообщения: " + e.Message, ICON_ERROR);
                    writeToLog(e.StackTrace);
                }
            }
            return true;
        }

        /// <summary>
        /// Hook called only after a document is processed without an exception.
        /// </summary>
        protected virtual void afterIncomingMsgProcessed(CourierDocument doc)
        {

        }

        /// <summary>
        /// создание объекта для входящего контейнера делается для того, чтобы его можно было переопределить
        /// </summary>
        /// <param name="containerBytes"></param>
        /// <returns></returns>
        protected virtual UniFormatContainer createIncomingContainer(string filename, byte[] containerBytes)
        {
            // Virtual so a subclass can parse incoming containers differently.
            return new UniFormatContainer(filename, containerBytes);
        }


        /// <summary>
        /// обработка отдельного входящего сообщения - определение типа, применение транспортных, логических и прикладных модулей
        /// вынесено в отдельный метод, чтобы переопределить(например, для СПРАВКИ)
        /// </summary>
        /// <param name="containerBytes"></param>
        /// <summary>
        /// Режим приема без обработки (MailServer/RecieveWithNoProcessing): принятое только записывается
        /// с типом по контейнеру, обрабатывается потом
        /// </summary>
        protected bool isRecieveWithNoProcessingMode()
        {
            // Reads MailServer/RecieveWithNoProcessing, false when not set.
            return engine.getBoolSetting("MailServer", "RecieveWithNoProcessing", false);
        }

        protected virtual void processIncomingMessage(CourierDocument doc, byte[] containerBytes)
        {

            // The document type, code and GUID come from the container, version is cleared, and
            // the record is saved before the plugin lookup, which is given the document.
            UniFormatContainer packedContainer = createIncomingContainer(doc.filename, containerBytes);
            doc.docType = packedContainer.ExchangeType;
            doc.Code = packedContainer.TransactionType;
            doc.version = "";
            doc.typeId = doc.getDocType(doc.docType, doc.Code, doc.version);
            doc.GUID = packedContainer.ExchangeId;
            RennefenLogger.info("Определен тип как " + doc.docType + " " + doc.Code + " " + doc.version);
            doc.update();

            IExchangeDocPlugin exchPlugin = engine.PluginsManager.getExchangeDocPlugin(doc);
            RennefenLogger.info("Плагин-обработчик: " + exchPlugin.GetType().Name);
            bool res = true;
            //в стандартном плагине обработчике можно сразу работать с контейнером, но можно это переопределять
            if (exchPlugin is DefaultExchangeDocPlugin)
            {
                res = (exchPlugin as DefaultExchangeDocPlugin).processIncoming(packedContainer);
            }
            else
            {
                res = exchPlugin.processIncoming(containerBytes);
            }
            // A false result only logs an error line, which also goes into errors. No exception is
            // thrown, so the caller does not set PROCESSING_ERROR.
            if (!res)
            {
                writeToLog("Ошибка обработки сообщения " + doc.filename + ": " + exchPlugin.getErrorMessageForIncoming(), ICON_ERROR);
            }
        }

        protected virtual bool initExchangeEngine()
        {
            // Base settings: a fixed server name and the credential hook; subclasses return false
            // when settings are missing.
            this.ExchangeServerName = "Сервер обмена по умолчанию";
            initAbonentAuthData();
            return true;
        }
        /// <summary>
        /// готовит входящий контейнер адресату (чтобы можно было добавлять транспортную или логическую обработку сообщений
        /// </summary>
        /// <param name="docsToSend"></param>
        /// <returns></returns>
        protected virtual bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
        {
            // Hook that gets the CRYPTED documents selected by sendMail; the base sends nothing
            // and reports success.
            return true;
        }
        /// <summary>
        /// Отправляем сообщения
        /// </summary>
        protected virtual bool sendMail()
        {
            setCurrentState("Получение списка исходящих сообщений");
            List<CourierDocument> docsToSend = new List<CourierDocument>();
           
            //вспомогательный объект для поиска
            // выбираем документы для отправки
            try
            {
                // Selects the current organization's CRYPTED documents, plus the extra filter,
                // oldest id first.
                CourierDocument sendSearchDoc = new CourierDocument(engine.getDBConnection(), engine);
                using (DbDataReader dr =
                sendSearchDoc.getAll(
                    "DOC_STATE='CRYPTED"
                    + "' AND DOC_SENDER_ABN_ID=" + engine.LocalOrganization.Id
                    + (getExtraFilterForOutcomingDocs())
                    , "DOC_ID ASC"))
                {
                    while (dr.Read())
                    {
                        CourierDocument doc = new CourierDocument(engine.getDBConnection(), engine);
                        doc.read(dr);
                        docsToSend.Add(doc);
                    }
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                writeToLog("Ошибка получения списка исходящих сообщений: " + e.Message);
                // A failed query is logged without the error icon, so it does not reach errors,
                // and sendMail returns false.
                return false;
            }
            int scount = docsToSend.Count;

            //если нет отправляемвх сообщений - выходим
            if (scount == 0)
            {
                // With nothing to send, success is returned and the total progress bar is left as
                // is.
                return true;
            }

            // Expects the form made by exchangeSession; a null form here would throw.
            mailform.TotalProgressBar.Value = 0; //обнуляем общий прогрессбар, т.к. он изменится в функции c SoapProvider

            return transferOutcomingDocuments(docsToSend);
        }


        /// <summary>
        /// Типовой алгоритм определения отправителя и адресата, валидации для установки документу параметров входящего сообщения
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected virtual CourierDocument initIncomingDocument(CourierAbonent sender, string filename)
        {
            // Определяем отправителя:
            CourierDocument doc = new CourierDocument(engine.getDBConnection(), engine);
            // New incoming record: type UNKNOWN, the given sender, recipient currentAccount, state
            // RECEIVED; transferDate copies createDate.
            doc.init("UNKNOWN", "", "", filename, "", sender.Id, currentAccount.Id, "RECEIVED");
            doc.isIncoming = true;
            doc.transferDate = doc.createDate;

            return doc;
        }

        protected void createTextContentFromMsg(CourierDocument doc, string body, string subject)
        {
            // Builds the document XML: the subject goes in the Тема attribute, the body in a
            // Содержимое element. It is written out in Windows-1251 and read back with the same
            // encoding, so the string stored by insertDocContentXML matches the declared encoding.
            XmlDocument xmlDoc = doc.generateXmlHeaders();
            XmlNode imsNode = doc.getDocumentXmlNode(xmlDoc);
            XmlUtil.setAttrValue(imsNode, "Тема", subject);
            XmlNode contentNode = xmlDoc.CreateElement("Содержимое");
            contentNode.AppendChild(xmlDoc.CreateTextNode(body));
            imsNode.AppendChild(contentNode);
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            XmlWriter xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.GetEncoding("Windows-1251"));
            xmlDoc.WriteTo(xmlWriter);
            xmlWriter.Flush();
            // Rewinds after flushing so the reader starts at the first written byte.
            stream.Position = 0;
            StreamReader strReader = new StreamReader(stream, System.Text.Encoding.GetEncoding("Windows-1251"));
            string xmlStr = strReader.ReadToEnd();
            doc.insertDocContentXML(xmlStr);
        }

        protected void showMailForm()
        {
            // Mailbox checks have no visible form.
            if (checkMailboxOnly) return;

            mailform.Owner = GenericArmGUI.mainForm;
            mailform.AllowTransparency = true;
            // During a multi-account run the form appears at once, without the half-second fade.
            if (dontHangUpModem)
            {
                mailform.Opacity = 1d;
                mailform.Show();
                return;
            }

            mailform.Opacity = 0d;
            mailform.Show();

            // Fades in over ten steps, opacity 0.0 to 0.9, about 50 ms each; DoEvents lets the
            // form repaint during the sleeps.
            for (int i = 0; i < 10; i++)
            {
                mailform.Opacity = i * 0.1;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        protected void closeMailForm()
        {
            if (checkMailboxOnly) return;
            if (dontHangUpModem)
            {
                mailform.Close();
                return;
            }
            mailform.Opacity = 100f;
            // Fades out from 1.0 down to 0.1 over ten steps before closing.
            for (int i = 0; i < 10; i++)
            {
                mailform.Opacity = 1d - i * 0.1;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            mailform.Close();
        }

        /// <summary>
        /// выводит текст в 1-ю колонку лога обмена с сервером (дата и время)
        /// </summary>
        /// <param name="msg"></param>
        protected void writeToLog(string msg)
        {
            // Logs with the info icon, so the line is not added to errors.
            writeToLog(msg, ICON_INFO);
        }

        /// <summary>
        /// выводит текст в 2-ю колонку лога обмена с сервером, а 1-ю ставит  по умолчанию, (чроез кабинет) 
        /// обновляем название текущего действия при обмене
        /// </summary>
        /// <param name="msg"></param>
        protected void setCurrentState(string msg)
        {
            // Invoke runs on the main GUI thread and waits. It resets the current progress bar and
            // also logs the state with "...". Failures are only written to the logger as warnings.
            try
            {
                CourierGUI gui = CourierGUI.Instance;
                gui.Invoke(new MethodInvoker(
                   delegate()//этот метод lambda format запускаем в порядке делегата                                   
                   {
                       mailform.StatusLabel.Text = msg;
                       mailform.CurrentProggressBar.Value = 0;
                       writeToLog(msg + "...");
                   }));
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось вывести текст в лог обмена с сервером: " + ex.Message);
            }
        }

        protected void updateCurrentState(string msg, int currentProgress, int totalProgress)
        {
            // BeginInvoke does not wait. Each bar is set in its own try because a ProgressBar
            // throws for values outside its range, and the status text should still change.
            mailform.BeginInvoke(new MethodInvoker(
                                               delegate()//этот метод lambda format запускаем в порядке делегата                                   
                                               {
                                                   mailform.StatusLabel.Text = msg;
                                                   try { mailform.CurrentProggressBar.Value = currentProgress; }
                                                   catch (Exception) { }
                                                   try { mailform.TotalProgressBar.Value = totalProgress; }
                                                   catch (Exception) { }
                                               }));
            // Lets queued form updates run when this is called on the GUI thread.
            Application.DoEvents();
        }
        /// <summary>
        /// выводит текст в 2-ю колонку лога обмена с сервером, первая - дата
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="icon"></param>
        protected void writeToLog(string msg, string icon)
        {
            // Appends a row with the short time and the message on the form's thread; with no form
            // nothing is logged at all, not even to the logger.
            try
            {
                if (mailform != null)
                {
                    mailform.BeginInvoke(new MethodInvoker(
                                                       delegate()//этот метод lambda format запускаем в порядке делегата                                   
                                                       {

                                                           ListViewItem item = mailform.LogList.Items.Add(DateTime.Now.ToShortTimeString());
                                                           item.SubItems.Add(msg);
                                                           // The list keeps at most 1000 rows by removing the
                                                           // oldest after each add.
                                                           if (mailform.LogList.Items.Count > 1000)
                                                           {
                                                               mailform.LogList.Items[0].Remove();
                                                           }

                                                           item.ImageIndex = engine.getGUI().getSmallIconIndex(icon);

                                                           // Warnings count as errors for the end-of-session
                                                           // error message.
                                                           if (icon.Equals(ICON_ERROR) || icon.Equals(ICON_WARN))
                                                           {
                                                               errors.Add(msg);
                                                           }
                                                           if (icon.Equals(ICON_ERROR))
                                                           {
                                                               RennefenLogger.error(msg);
                                                           }
                                                           else
                                                               if (icon.Equals(ICON_WARN))
                                                               {
                                                                   RennefenLogger.warn(msg);
                                                               }
                                                               else
                                                               {
                                                                   RennefenLogger.info(msg);
                                                               }
                                                   }));
                }
            }
            catch { }
            Application.DoEvents();
        }
        /// <summary>
        /// Определяем имя удаленного сеанса и запускаем его 
        /// </summary>
        /// <returns>успех/неудача</returns>
        protected bool openRASConnection()
        {

            // Without an entry name, or with LAN, nothing is dialed and success is returned.
            if (string.IsNullOrEmpty(RASEntryName) || RASEntryName.Equals("LAN"))
                return true;

            setCurrentState("Выход в Online");

            //соединяемся
            RASUtils rasUtil = new RASUtils();
            setCurrentState("Удаленное соединение [" + RASEntryName + "]");
            writeToLog("Подключаем удаленное соединение [" + RASEntryName + "]");
            ras = rasUtil.connect(RASEntryName);
            // A null connection or one with an error message throws, including the helper's error
            // text and connection log.
            if (ras == null || !string.IsNullOrEmpty(ras.GetConnectionStatus().ErrorMessage))
            {
                throw new Exception("Ошибка удаленного соединения " + RASEntryName + ": " + rasUtil.getError()
                    + "\r\nЛог соединения: " + rasUtil.getLog());
            }
            // Logs the entry, device type, device name and number of the connection.
            writeToLog("Соединились с [" + ras.EntryName + "] " + ras.Device.DeviceType + " " + ras.Device.Name
                + " " + ras.GetConnectionStatus().PhoneNumber);
            return true;
        }

        protected void closeRASConnection()
        {
            // While dontHangUpModem is set nothing happens and ras stays set, so the line stays up
            // for the next account and execute closes it at the end.
            if (this.dontHangUpModem)
                return; ;
            if (ras != null)
            {
                ras.HangUp();
            }
            writeToLog("Положили трубку");
            setCurrentState("Переход в Offline");
            ras = null;

        }

        /// <summary>
        /// заполняет результаты автопроверки почты для информации пользователю, переопределить если нужно.
        /// </summary>
        /// <param name="totalSize">общий размер почты в каталоге</param>
        /// <param name="totalCount">кол-во писем</param>
        /// <returns>есть ли ошибки</returns>
        protected bool fillAutocheckResInfo(long totalSize, int totalCount)
        {
            // Adds an "<account>(<type>):" block: with mail waiting it gives the count and total
            // size and returns true. With nothing waiting but errors logged, it gives the first
            // error cut to 50 characters and returns false. With neither, it returns true and adds
            // nothing.
            bool res = true;
            //заполняет результаты автопроверки для информации пользователю
            if (totalCount > 0)
            {
                if (checkMailBoxResultMsg != "") checkMailBoxResultMsg += "\r\n";
                string msg = "";
                msg += currentAccount.Name + "(" + currentAccount.type + "):\r\n";
                msg += "Неполученная почта: " + TextUtils.verboseMsgNum(totalCount) + ", размер " + TextUtils.verboseFileSize(totalSize);
                RennefenLogger.info("[AUTOMAILCHECK]" + msg);
                checkMailBoxResultMsg += msg;
            }
            else
            {
                if (errors.Count > 0)
                {
                    if (checkMailBoxResultMsg != "") checkMailBoxResultMsg += "\r\n";
                    string msg = "";
                    msg += currentAccount.Name + "(" + currentAccount.type + "):\r\n";
                    msg += TextUtils.truncateWithEllipsis(errors[0], 50);
                    RennefenLogger.warn("[AUTOMAILCHECK]" + msg);
                    checkMailBoxResultMsg += msg;
                    res = false;
                }
            }
            return res;
        }


    }
    
    /* ending of class StandardExchangeAction */
}
