/*
 * Runs one exchange session by choosing and chaining transport actions, then reports the outcome
 * in the GUI. With the parameter "GENERATEAUTOCHECKXML" it also builds an AutoMailCheck XML
 * document holding the connection and proxy settings. That document is handed to each action,
 * which may add account data, and is written to config/AutoMailCheck.xml at the end. When file
 * exchange is enabled, only the file action runs. Otherwise the HTTP portal action runs if it is
 * enabled, and then the mail action runs every time. Sent and received counts and result texts are
 * summed across the actions and decide which folder gets selected afterwards.
 */
using System;
using System.Drawing.Printing;
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;

using System.IO;
using Courier.NET.DB;
using MelveLin.transport;
using System.Net.Mail;
using MelveLin.network;
using System.Threading;
using Courier.NET.standard_actions;
using CourierNETLib;
using System.Xml;
using Courier.NET;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.egrul;
using System.Windows.Forms;
using CourierPluginNalogPFR.Utils;
using DotRas;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class FNSEGRNExchangeAction : IActionPlugin
    {
        /// <summary>
        /// Generic entry point. The `as` cast gives null when the engine is not a CourierEngine,
        /// and the overload below then receives null.
        /// </summary>
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return execute(engine as CourierEngine, parameter);
        }

        /// <summary>
        /// Filled here only in config-generation mode. It is passed to every action through
        /// checkMailConfigXml so they can append their account nodes before the file is written.
        /// </summary>
        public XmlDocument autocheckConfigXml = null;

        public bool execute(CourierEngine engine, string parameter)
        {
            // parameter must not be null, because Equals is called on it directly.
            bool generateConfigOnly = parameter.Equals("GENERATEAUTOCHECKXML");
            // Captured before the exchange so the same folder can be selected again when nothing
            // was sent or received.
            string currentFolder = ((GenericArmGUI)CourierGUI.Instance).currentFolder.name;
            if (generateConfigOnly)
            {
                autocheckConfigXml = new XmlDocument();
                var accounts = autocheckConfigXml.CreateElement("AutoMailCheck");
                autocheckConfigXml.AppendChild(accounts);
                XmlUtil.setAttrValue(accounts, "ProxyType", engine.getSetting("Connection", "ProxyType"));
                XmlUtil.setAttrValue(accounts, "ProxyHost", engine.getSetting("Connection", "ProxyHost"));
                XmlUtil.setAttrValue(accounts, "ProxyPort", engine.getSetting("Connection", "ProxyPort"));
                XmlUtil.setAttrValue(accounts, "ProxyLogin", engine.getSetting("Connection", "ProxyLogin"));
                // The HTTP proxy attributes come from the Updater section, with defaults "SYSTEM"
                // and "auto". The proxy login is added only when Updater/Authenticate is true,
                // which is also its default.
                XmlUtil.setAttrValue(accounts, "HttpProxyHost", engine.getSetting("Updater", "Proxy", "SYSTEM"));
                XmlUtil.setAttrValue(accounts, "UseHttpProxy", engine.getSetting("Updater", "UseProxy", "auto"));
                if (engine.getBoolSetting("Updater", "Authenticate", true))
                    XmlUtil.setAttrValue(accounts, "HttpProxyLogin", CourierNETLib.Properties.Settings.Default.WebProxyLogin);
                // Falls back to 15000 when MailServer/Timeout is not set.
                XmlUtil.setAttrValue(accounts, "Timeout", engine.getSetting("MailServer", "Timeout", "15000"));                
                XmlUtil.setAttrValue(accounts, "ProxyPwd", DBLoginForm.Obfuscate(engine.getSetting("Connection", "ProxyPwd")));
                
            }
            bool result = true;
            try
            {
                
                {
                    int sentDocsCount = 0, receivedDocsCount = 0;
                    // Mailbox-only polling. It suppresses the summary message box and routes the
                    // result to the tray icon instead.
                    bool checkMailboxOnly = parameter.Equals("CHECKMAIL") || parameter.Equals("CHECKMAILBOX");
                    string mboxResMsg = "", resMsg = "";
                    StandardExchangeAction action = null;
                    bool httpPortalActive = engine.getBoolSetting("MailServer", "HttpPortal", false);
                    bool fileExchangeActive = engine.getBoolSetting("FileExchange", "Active", false);
                    // Tri-state confirmation flag. It stays null until an action reports its
                    // isExchangeForAllConfirmed value.
                    bool? b_allSent = null;
                    // File exchange takes precedence, so the portal and mail actions never run
                    // when it is active.
                    if (fileExchangeActive)
                    {
                        action = new FNSFileExchangeAction();
                        action.ShowMsgBoxForResult = false;
                        (action as Nalog534MailExchangeAction).checkMailConfigXml = autocheckConfigXml;
                        (action as Nalog534MailExchangeAction).generateConfigOnly = generateConfigOnly;
                        RennefenLogger.infoDevMode("generateConfigOnly=" + generateConfigOnly.ToString());
                        action.isGUIFoldersUpdateNeeded = false;
                        // Uses &= so that one failing action makes the whole result false while
                        // the later actions still run.
                        result &= action.execute(engine, parameter);
                        sentDocsCount += action.sentMsgSubjects.Count;
                        receivedDocsCount += action.receivedMsgSubjects.Count;
                        mboxResMsg = action.checkMailBoxResultMsg;
                        resMsg += string.IsNullOrEmpty(action.ResultMsg) ? "" : action.ResultMsg + "\r\n";
                        b_allSent = action.isExchangeForAllConfirmed;
                    }
                    else {
                        if (httpPortalActive)
                        {
                            action = new FNSHttpExchangeAction();
                            action.ShowMsgBoxForResult = false;
                            (action as Nalog534MailExchangeAction).checkMailConfigXml = autocheckConfigXml;
                            (action as Nalog534MailExchangeAction).generateConfigOnly = generateConfigOnly;
                            RennefenLogger.infoDevMode("generateConfigOnly=" + generateConfigOnly.ToString());
                            action.isGUIFoldersUpdateNeeded = false;
                            result &= action.execute(engine, parameter);
                            sentDocsCount += action.sentMsgSubjects.Count;
                            receivedDocsCount += action.receivedMsgSubjects.Count;
                            mboxResMsg = action.checkMailBoxResultMsg;
                            resMsg += string.IsNullOrEmpty(action.ResultMsg) ? "" : action.ResultMsg + "\r\n";
                            b_allSent = action.isExchangeForAllConfirmed;
                        }
                        // In the non-file branch the mail action always runs, whether or not the
                        // portal action ran first.
                        action = new Nalog534MailExchangeAction();
                        action.ShowMsgBoxForResult = false;
                        // Carries the portal action's confirmation into the mail action. The value
                        // is null when the portal action did not run.
                        action.isExchangeForAllConfirmed = b_allSent;
                        (action as Nalog534MailExchangeAction).checkMailConfigXml = autocheckConfigXml;
                        (action as Nalog534MailExchangeAction).generateConfigOnly = generateConfigOnly;
                        RennefenLogger.infoDevMode("generateConfigOnly=" + generateConfigOnly.ToString());
                        action.isGUIFoldersUpdateNeeded = false;
                        result &= action.execute(engine, parameter);
                        sentDocsCount += action.sentMsgSubjects.Count;
                        receivedDocsCount += action.receivedMsgSubjects.Count;
                        // Appended on a new line, so the portal and mail mailbox results both show
                        // up in the tray text.
                        mboxResMsg += !string.IsNullOrEmpty(action.checkMailBoxResultMsg) ? "\r\n" + action.checkMailBoxResultMsg : "";
                        resMsg += string.IsNullOrEmpty(action.ResultMsg) ? "" : action.ResultMsg + "\r\n";
                        b_allSent = action.isExchangeForAllConfirmed;
                    }
                    // Fallback summary when no action produced a result text.
                    if (string.IsNullOrEmpty(resMsg)) resMsg = "Сессия обмена завершена - отсутствуют документы для отправки/получения";

                    if (!generateConfigOnly && !checkMailboxOnly)
                        ((GenericArmGUI)CourierGUI.Instance).showMessage(resMsg);

                    // action holds the last action that ran (the file action or the mail action),
                    // so only that action's RAS connection is checked and hung up.
                    if (action.ras != null && action.ras.GetConnectionStatus().ConnectionState != RasConnectionState.Disconnected) {
                        action.ras.HangUp();
                    }

                    if (parameter == "CHECKMAIL" || parameter == "CHECKMAILBOX")
                    {
                        
                        // The tray notice is flagged as an error when any action returned false.
                        StandardExchangeAction.showTrayIconInfo(mboxResMsg, !result);
                    }
                    else
                    {
                        // Refreshes the counters of the inbox, outbox and sent folders only when
                        // something actually moved.
                        if (receivedDocsCount > 0 || sentDocsCount > 0)
                            ((GenericArmGUI)engine.getGUI()).MainFoldersTree.refreshHotCount(new string[] { "UNREAD_MESSAGES", "OUTBOX", "SENT" });

                        // Received documents take priority. For example, 2 received and 5 sent
                        // selects UNREAD_MESSAGES, not SENT.
                        if (receivedDocsCount > 0)
                        {
                            ((GenericArmGUI)engine.getGUI()).selectGUIFolder("UNREAD_MESSAGES");
                        }
                        else if (sentDocsCount > 0) ((GenericArmGUI)engine.getGUI()).selectGUIFolder("SENT");
                        else if (!checkMailboxOnly)
                        {
                            RennefenLogger.info("Выбираем последний активный каталог: " + currentFolder);
                            ((GenericArmGUI)engine.getGUI()).selectFolder(currentFolder);
                        }
                        // Any failure while hiding the tray icon is ignored.
                        try
                        {
                            ((CourierNETMainForm)GenericArmGUI.mainForm).trayIcon.Visible = false;
                        }
                        catch { }
                    }
                }
                
                
            }
            catch (Exception ex)
            {
                ((GenericArmGUI)CourierGUI.Instance).showErrorMessage("Ошибка обмена почтовыми сообщениями", ex);
                // An exception inside any action lands here and makes the whole exchange report
                // failure.
                result = false;
            }
            // Reset after both success and exception, so a later exchange is not blocked.
            StandardExchangeAction.IsExchangeActive = false;
            if (generateConfigOnly)
            {
                RennefenLogger.infoDevMode("Пишем на диск AutoMailCheck.xml");
                // Saved in Windows-1251 encoding to a path relative to the current working
                // directory.
                File.WriteAllBytes("config/AutoMailCheck.xml", XmlUtil.saveIn1251(autocheckConfigXml));
            }
            return result;
        }

        /// <summary>
        /// Builds "code_KPP_uid". A 10-character code such as "1234567890" with КПП "123456789"
        /// gives "1234567890_123456789_" followed by the CourierJEUtil id. Codes of any other
        /// length, such as 12 characters, get "_000000000" instead. A null code throws.
        /// </summary>
        public static string getAbonentEGRNId(CourierAbonent abonent)
        {
            string kppStr;
            
            kppStr = abonent.code ;
            if (abonent.code.Length == 10)
                kppStr += "_" + abonent.getExtProperty("КПП");
            else
                kppStr += "_000000000";
            
            string res = kppStr + "_" + CourierJEUtil.getEGRNJEUid(abonent);

            return res;
        }
    }
}
