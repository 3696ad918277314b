/*
 * Runs one mail exchange that chains up to three sub-actions: the Nalog534 exchange always, the RS
 * exchange if the organization has a non-empty РосстатEmail property, and the FSS exchange if it
 * has a non-empty FSSRegNum. Each sub-action's success flag, sent and received subject counts, and
 * result message are merged into one outcome. A static flag stops a second exchange from starting
 * while one is running. A "CHECKMAIL" parameter marks a background check, which reports through
 * the tray. Any other parameter leads to a refresh of the folder view. A "GENERATEAUTOCHECKXML"
 * parameter also builds a config document from the connection settings and saves it after the
 * exchange.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_actions;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.rosstat;
using DotRas;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class RSFNSExchangeAction : IActionPlugin
    {
        /// <summary>
        /// Static, so every instance shares it. It is set before the sub-actions run and cleared
        /// after them, so a second call made during that time is turned away.
        /// </summary>
        public static bool isExchangeActive = false;
        /// <summary>
        /// Built only when the parameter is GENERATEAUTOCHECKXML. Otherwise it keeps any document
        /// built in an earlier call on this instance. It is passed to the first two sub-actions.
        /// </summary>
        public XmlDocument autocheckConfigXml;

        public bool execute(GenericArmEngine engine, string parameter)
        {
            // The argument's static type is CourierEngine, so overload resolution picks the
            // overload below.
            return execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            if(isExchangeActive) {
                // A background CHECKMAIL call that finds an exchange running returns true
                // silently. Other calls show a warning and also return true.
                if(parameter != null && parameter.Equals("CHECKMAIL")) {
                    return true;
                }
                CourierGUI.Instance.showWarningMessage("В настоящий момент уже производится обмен с сервером (например, автопроверка почтового ящика в фоновом режиме).\r\nПожалуйста, дождитесь его окончания!");
                return true;
            }
            isExchangeActive = true;
            bool exportConfig = parameter != null && parameter.Equals("GENERATEAUTOCHECKXML");
            if(exportConfig) {
                autocheckConfigXml = new XmlDocument();	
                XmlNode mainNode = autocheckConfigXml.CreateElement("AutoMailCheck");
                autocheckConfigXml.AppendChild(mainNode);
                XmlUtil.setAttrValue(mainNode, "ProxyType", engine.getSetting("Connection", "ProxyType"));
                XmlUtil.setAttrValue(mainNode, "ProxyHost", engine.getSetting("Connection", "ProxyHost"));
                XmlUtil.setAttrValue(mainNode, "ProxyPort", engine.getSetting("Connection", "ProxyPort"));
                XmlUtil.setAttrValue(mainNode, "ProxyLogin", engine.getSetting("Connection", "ProxyLogin"));
                // Falls back to "15000" when MailServer/Timeout is not set.
                string timeout = engine.getSetting("MailServer", "Timeout", "15000");	
                XmlUtil.setAttrValue(mainNode, "Timeout", timeout);
                XmlUtil.setAttrValue(mainNode, "ProxyPwd", DBLoginForm.encodePassword(engine.getSetting("Connection", "ProxyPwd")));
            }
            // Combined with &=, so one failed sub-action makes the result false while later
            // sub-actions still run.
            bool result = true;
            try {
                int sentCount = 0;
                int receivedCount = 0;
                string msgResult = "";
                StandardExchangeAction mesexAction = new Nalog534MailExchangeAction();
                ((Nalog534MailExchangeAction)mesexAction).checkMailConfigXml = this.autocheckConfigXml;
                ((Nalog534MailExchangeAction)mesexAction).dontHangUpModem = true;
                // Each sub-action skips its own folder refresh. The refresh is done once, after
                // all sub-actions, from the combined counts.
                mesexAction.isGUIFoldersUpdateNeeded = false;
                result &= mesexAction.execute(engine, parameter);
                sentCount += mesexAction.sentMsgSubjects.Count;
                receivedCount += mesexAction.receivedMsgSubjects.Count;
                msgResult = mesexAction.checkMailBoxResultMsg;
                string rsEmail = engine.LocalOrganization.getExtProperty("РосстатEmail");
                if(!string.IsNullOrEmpty(rsEmail)) {
                    mesexAction = new RSMailExchangeAction();
                    ((RSMailExchangeAction)mesexAction).checkMailConfigXml = this.autocheckConfigXml;
                    ((RSMailExchangeAction)mesexAction).dontHangUpModem = true;
                    mesexAction.isGUIFoldersUpdateNeeded = false;
                    result &= mesexAction.execute(engine, parameter);
                    sentCount += mesexAction.sentMsgSubjects.Count;
                    receivedCount += mesexAction.receivedMsgSubjects.Count;
                    // Non-empty messages are joined with CRLF, so "A" followed by "B" gives
                    // "A\r\nB".
                    msgResult += (!string.IsNullOrEmpty(mesexAction.checkMailBoxResultMsg) ? "\r\n" + mesexAction.checkMailBoxResultMsg : "");
                }
                string fssemail2 = engine.LocalOrganization.getExtProperty("FSSRegNum");
                if(!string.IsNullOrEmpty(fssemail2)) {
                    mesexAction = new FSSExchangeAction();
                    ((FSSExchangeAction)mesexAction).isGUIFoldersUpdateNeeded = false;
                    result &= mesexAction.execute(engine, parameter);
                    sentCount += mesexAction.sentMsgSubjects.Count;
                    receivedCount += mesexAction.receivedMsgSubjects.Count;
                    msgResult += (!string.IsNullOrEmpty(mesexAction.checkMailBoxResultMsg) ? "\r\n" + mesexAction.checkMailBoxResultMsg : "");
                }
                // mesexAction now refers to whichever sub-action ran last. Its dial-up connection
                // is hung up here if it is still connected.
                if((mesexAction.ras != null) && (mesexAction.ras.GetConnectionStatus().ConnectionState != RasConnectionState.Disconnected)) {
                    mesexAction.ras.HangUp();
                }
                if(parameter != null && parameter.Equals("CHECKMAIL")) {
                    // The second argument is true when any sub-action failed.
                    StandardExchangeAction.showTrayIconInfo(msgResult, !result);
                }
                else {
                    if((receivedCount > 0) || (sentCount > 0)) {
                        engine.getGUI().MainFoldersTree.refreshHotCount(new string[] {"UNREAD_MESSAGES", "OUTBOX", "SENT"});
                    }
                    // Received messages win over sent ones. For example, 2 received and 3 sent
                    // selects UNREAD_MESSAGES.
                    if(receivedCount > 0) {
                        engine.getGUI().selectGUIFolder("UNREAD_MESSAGES", null);
                    }
                    else {
                        if(sentCount > 0) {
                            engine.getGUI().selectGUIFolder("SENT", null);
                        }
                    }
                    // Any error while hiding the tray icon is ignored.
                    try {
                        ((CourierNETMainForm)GenericArmGUI.mainForm).trayIcon.Visible = false;
                    }
                    catch {	}
                }
            }
            catch(Exception ex) {
                CourierGUI.Instance.showErrorMessage("Ошибка обмена почтовыми сообщениями", ex);
                // An exception ends the remaining sub-actions, and the counts gathered so far are
                // dropped.
                result = false;
            }
            // Cleared after the catch, so an exception still lets the next exchange start.
            isExchangeActive = false;
            if(exportConfig) {
                // Written only after the exchange, in the 1251 encoding produced by saveIn1251.
                // The relative path resolves against the current directory.
                System.IO.File.WriteAllBytes("config/AutoMailCheck.xml", MelveLin.util.XmlUtil.saveIn1251(autocheckConfigXml));
            }
            return result;
        }
    }
}
