/*
 * Sends outgoing documents over SMTP and takes incoming ones from a POP3 mailbox for one account,
 * as a pluggable exchange action. initExchangeEngine reads the connection and mail server settings
 * and the account data into the fields that both transfer directions then share.
 * transferOutcomingDocuments opens one SMTP session and sends each document through sendDocument,
 * which builds the MIME message and checks its size with checkMsgSize. receiveMail runs POP3
 * passes that download each message, turn it into a stored document through parseMessage and
 * processIncomingMessage, and delete it from the server only after it is accepted.
 * openExchangeSession and closeExchangeSession wrap the transfers in a RAS connection unless only
 * a config file is being generated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.network;
using Courier.NET.GUI;
using MelveLin.network.mime;
using Courier.NET.Utils;
using CourierPluginNalogPFR.Utils;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog;

namespace Courier.NET.standard_actions
{
    [PluginAttribute()]
    public class StandardMailExchangeAction : StandardExchangeAction
    {
        /// <summary>
        /// Default ports. initExchangeEngine replaces both with 50110 and 50025, and then with the
        /// abonent's pop3port and smtpport properties when those parse as numbers.
        /// </summary>
        protected int SMTPPort = 25;
        protected int POP3Port = 110;

        /// <summary>
        /// Milliseconds. Both values are passed to connect as connection and operation timeouts,
        /// and initExchangeEngine reloads them from the MailServer settings node.
        /// </summary>
        protected int connectionTimeout = 15000;
        protected int timeout = 60000;

        /// <summary>
        /// Set from the abonent's SSLMode property. At most one of useSSL and useSTARTTLS can be
        /// true, because each is an exact match against a different string.
        /// </summary>
        protected bool useSSL = false;
        protected bool useSTARTTLS = false;
        protected bool smtpAuth = false;
        /// <summary>
        /// Filled during a POP3 session when the CheckAppVersion setting is on. After the session
        /// it is compared with the running product version.
        /// </summary>
        public string requiredSoftwareVersionFromSOED = "";
        /// <summary>
        /// Certificate thumbprints taken from the mail server abonent. The same list instance is
        /// handed to every SMTP and POP3 client as knownCerverCerts.
        /// </summary>
        protected List<string> knownSSLCertsForSOED = new List<string>();

        protected string mailServerName = "";

        protected string host;
        protected string login;
        protected string senderEmail;
        protected string senderName;
        protected string password;

        /// <summary>
        /// Created in initAbonentAuthData with the sender address and name, and reused by
        /// sendDocument for every outgoing message.
        /// </summary>
        protected SimpleSMTPMessage smtpMessage;

        public bool isGP3Server = false;

        /// <summary>
        /// Virtual so that a derived action can exchange through a different server abonent than
        /// the account's own mail server.
        /// </summary>
        protected virtual CourierAbonent getMailServerAbn()
        {
            return currentAccount.getMailServer();
        }

        protected override bool initExchangeEngine()
        {
            // The first Settings/MailServer and Settings/Connection nodes supply the timeouts and
            // the proxy/RAS options read below.
            XmlNode serverNode = null;
            XmlNode connSetNode = null;
            try
            {
                XmlNodeList nl1 = engine.Settings.SelectNodes("Settings/MailServer");
                XmlNodeList nl2 = engine.Settings.SelectNodes("Settings/Connection");
                serverNode = nl1[0];
                connSetNode = nl2[0];
            }
            catch (Exception) 
            {
                showErrorMessage("Отсутствуют настройки соединения или почтового обмена!");
                return false;
            }

            CourierAbonent trAbn = null;
            try
            {
                // Everything from here to the port parsing comes from the abonent or the
                // Connection node, and any exception in it aborts initialisation with one error
                // message.
                trAbn = getMailServerAbn();
                host = trAbn.getExtProperty("host");
                if (string.IsNullOrEmpty(host)) host = "localhost";

                // The thumbprints gathered here let the SSL/TLS clients recognise the server
                // certificate.
                List<CourierCert> knownCerts = trAbn.getCertificatesForSigning(64, false);
                foreach (CourierCert cert in knownCerts)
                {
                    knownSSLCertsForSOED.Add(cert.Thumbprint);
                }

                RASEntryName = XmlUtil.getAttrValue(connSetNode, "RASEntry", "LAN");
                proxyType = XmlUtil.getAttrValue(connSetNode, "ProxyType");
                proxyHost = XmlUtil.getAttrValue(connSetNode, "ProxyHost");
                int proxyPortDefault = 3128;
                // The proxy port defaults to 1080 for any proxy type whose name starts with
                // "Socks", and to 3128 otherwise. An explicit ProxyPort attribute overrides both.
                if (proxyType.StartsWith("Socks")) proxyPortDefault = 1080;
                proxyPort = XmlUtil.getIntAttrValue(connSetNode, "ProxyPort", proxyPortDefault);
                proxyLogin = engine.getSetting("Connection", "ProxyLogin");
                // The stored proxy password is decoded with DBLoginForm before it is used.
                proxyPwd = DBLoginForm.decodeStoredPassword( engine.getSetting("Connection", "ProxyPwd") );

                // SMTP authentication is switched on only when the property is exactly "true".
                // "True" or "1" leave it off.
                smtpAuth = trAbn.getExtProperty("SMTPAuth").Equals("true");
                POP3Port = 50110;
                SMTPPort = 50025;

                try
                {
                    // Both ports are parsed one after the other in one try block. If pop3port
                    // parses but smtpport does not, POP3 keeps its parsed value and SMTP stays at
                    // 50025.
                    POP3Port = Int32.Parse(trAbn.getExtProperty("pop3port"));
                    SMTPPort = Int32.Parse(trAbn.getExtProperty("smtpport"));
                }
                catch(Exception) {
                    //не заданы - пойдем через TCPROUTE-прокладку  на портах 50110 и 50025
                }
            }
            catch (Exception ex)
            {
                showErrorMessage("Неверно заданы настройки почтового сервера", ex);
                return false;
            }

            // The timeouts fall back to 15000 and 60000 ms when the attributes are absent.
            connectionTimeout = XmlUtil.getIntAttrValue(serverNode, "ConnectionTimeout", 15000);
            timeout = XmlUtil.getIntAttrValue(serverNode, "Timeout", 60000);

            string sslMode = trAbn.getExtProperty("SSLMode");

            // Any SSLMode value other than "SSL/TLS" or "STARTTLS" leaves both flags false, so the
            // connection is plain.
            useSSL = sslMode.Equals("SSL/TLS");
            useSTARTTLS = sslMode.Equals("STARTTLS");

            //кэшируем имя сервера обмена, из-за того, что в случае многопоточного обмена при определении
            //данного значения может возникать взаимная блокировка, так как CourierEngine.Instance является
            //синглтоном и для определения значения объекта в итоге выполняются одни и те же действия
            mailServerName = trAbn.Name;

            // This display name is rebuilt with the port and protocol when sending or receiving
            // starts.
            ExchangeServerName = mailServerName + " на " + host
                + (string.IsNullOrEmpty(ExchServerDescription) ? "" : (" (" + ExchServerDescription + ")"));

            // Called last, because generateXmlConfig inside it writes host, port and SSL flags
            // that must already be set.
            initAbonentAuthData();

            return true;
        }

        /// <summary>
        /// Derives the mail login, sender identity and password from the current account. In
        /// config-generation mode it also appends the account to the check-mail XML.
        /// </summary>
        protected override void initAbonentAuthData()
        {                                    
            this.senderEmail = currentAccount.email;
            this.login = senderEmail;
            this.senderName = currentAccount.Name;
            smtpMessage = new SimpleSMTPMessage(this.senderEmail, this.senderName);

            if (login.IndexOf("@") > 0) login = login.Substring(0, login.IndexOf("@"));
            this.password = currentAccount.getExtProperty("ПарольСОЭД");

            if (generateConfigOnly && (checkMailConfigXml != null))
            {
                RennefenLogger.infoDevMode("Добавляем в файл конфигурации данные по аккаунту " + currentAccount.Name);
                generateXmlConfig();
            }
        }

        /// <summary>
        /// Adds one Account element with the POP3 connection data of the current account. It writes
        /// the fields as they stand at call time.
        /// </summary>
        protected virtual void generateXmlConfig()
        {
            XmlNode curAccNode = checkMailConfigXml.CreateElement("Account");
            checkMailConfigXml.DocumentElement.AppendChild(curAccNode);
            XmlUtil.setAttrValue(curAccNode, "Name", currentAccount.Name + "(" + currentAccount.type + ")");
            XmlUtil.setAttrValue(curAccNode, "Host", host);
            XmlUtil.setAttrValue(curAccNode, "Port", POP3Port.ToString());
            XmlUtil.setAttrValue(curAccNode, "useSSL", useSSL.ToString());
            XmlUtil.setAttrValue(curAccNode, "useSTARTTLS", useSTARTTLS.ToString());
            XmlUtil.setAttrValue(curAccNode, "Login", login);
            // The password is stored through DBLoginForm.encodePassword, not as read from the account.
            XmlUtil.setAttrValue(curAccNode, "Pwd", DBLoginForm.encodePassword(password));
            // The IsGP3 flag is computed from the account email by GP3MigratorHelper, not taken
            // from the isGP3Server field.
            XmlUtil.setAttrValue(curAccNode, "IsGP3", GP3MigratorHelper.isNewGP3Account(currentAccount.email).ToString());
        }

        /// <summary>
        /// In config-generation mode no RAS connection is opened, and closeExchangeSession skips
        /// closing it to match.
        /// </summary>
        protected override bool openExchangeSession()
        {
            if (generateConfigOnly) return true;
            
            return openRASConnection();
        }

        protected override void closeExchangeSession()
        {
            if (generateConfigOnly) return;

            closeRASConnection();
        }

        /// <summary>
        /// Virtual hook so that a derived action can change the subject. By default the subject is
        /// left to the document's exchange plugin.
        /// </summary>
        protected virtual string generateSubject(CourierDocument doc, IExchangeDocPlugin plugin)
        {
            return plugin.generateMsgSubject();
        }

        /// <summary>
        /// Builds and sends one document over an already authenticated SMTP client. It returns
        /// false when the size checks reject the message, so the caller moves on to the next
        /// document. It throws when the container is empty or the server refuses the message, and
        /// the caller then stops the whole batch. On success it records the sent state and runs the
        /// post-send exports.
        /// </summary>
        protected virtual bool sendDocument(IMailSendingClient smtp, CourierDocument doc)
        {
            CourierAbonent rcpntAbn = doc.getRecipient();
            string address = rcpntAbn.email;
            string recipientName = rcpntAbn.Name;

                string receiver = address;

                // The exchange plugin is chosen per document and supplies the attachment name,
                // subject, extra headers and the notice shown after exchange.
                IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
                RennefenLogger.info("При генерации сообщения используем плагин " + plugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);

                string name = plugin.generateAttachmentName(doc);
                RennefenLogger.info("Сгенерировали имя вложения: " + name);
                string subject = generateSubject(doc, plugin); //плагин может быть трансформирован, т.к. бывают подтипы документов на разные случаи
                RennefenLogger.info("Сгенерировали тему: " + subject);
                List<string> headers = plugin.generateHeaders();

                ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
                // The outgoing container is the document's filename plus ".zip" in the file store.
                byte[] fileBytes = fileStore.readFile(doc.Id, doc.filename + ".zip", true);
                
                string noticeAfterExchange;

                bool containerIsEmpty = fileBytes.LongLength == 0;
                
                if (containerIsEmpty) 
                {
                    throw new Exception("Попытка отправки пустого вложения!"); 
                }

                // BINARYMIME is used only when SMTPClient reports it is available and the
                // container exceeds the BinaryMimeThreshold setting. With the default of
                // Int32.MaxValue that means containers over 2147483647 bytes.
                bool sendAsBM = SMTPClient.isBINARYMIME && fileBytes.LongLength > engine.getIntSetting("MailServer", "BinaryMimeThreshold", Int32.MaxValue);
                
                if (sendAsBM) //отправляем документ как вложение BINARYMIME
                {
                    RennefenLogger.info("Отправляем как BINARYMIME...");
                    byte[] msg_content = this.smtpMessage.composeBinaryMimeMessageToArray(receiver, recipientName, subject, name, fileBytes, headers.ToArray());
                    
                    string messageId = doc.GUID + senderEmail.Substring(senderEmail.IndexOf("@"));
                    // currentMsgSize is set before sending so that UpdateTransferProgress can
                    // relate transferred bytes to the full message.
                    currentMsgSize = msg_content.Length;

                    if (!checkMsgSize(doc, fileBytes.LongLength, msg_content.Length, smtp.maxMsgSize))
                    {
                        return false;
                    }

                    if (!smtp.sendMailBinary(senderEmail, receiver, msg_content, name, messageId))
                    {
                        throw new Exception(smtp.LastServerResponse);
                    }
                }
                else //документ нужно просто отправить в теле 
                {
                    string smtpMsgString = this.smtpMessage.composeMessage(receiver, recipientName, subject, name, fileBytes, headers.ToArray());
                    // The composed message is sent as ASCII bytes, so its size check uses the
                    // encoded length rather than the container length.
                    byte[] smtpMsg = Encoding.ASCII.GetBytes(smtpMsgString);
                    currentMsgSize = smtpMsg.Length;
                    if (!checkMsgSize(doc, fileBytes.LongLength, smtpMsg.Length, smtp.maxMsgSize))
                    {
                        return false;
                    }
                    if (!smtp.sendMail(senderEmail, receiver, smtpMsg.Length, smtpMsg, name))
                    {
                        throw new Exception(smtp.LastServerResponse);
                    }
                }

                // The state update and the exports below run only after the server has accepted
                // the message.
                updateSentDocumentState(doc, name);
                noticeAfterExchange = plugin.getNoticeAfterExchange();
                if (!string.IsNullOrEmpty(noticeAfterExchange))
                {
                    // Notices from several documents are collected, one per line, in
                    // ExtraNoticeMsg.
                    ExtraNoticeMsg += noticeAfterExchange + "\r\n";
                }

                exportToNorravelIfNeeded(doc);

                if (CourierEngine.CorporateMode)
                {
                    NBOAutoExportUtil.autoExportDocument(currentAccount, doc);
                }
                return true;
        }

        /// <summary>
        /// Applies three limits in order: the general container limit, a tighter one for
        /// NALOG534NPLETTER documents, and the server's maximum message size. It shows a warning
        /// and returns false at the first limit that fails.
        /// </summary>
        protected virtual bool checkMsgSize(CourierDocument doc, long containerLen, long len, long maxMsgSize)
        {
            // The limit is stored in megabytes. The default of 2048 allows containers up to
            // 2048*1024*1024 = 2147483648 bytes. The long type keeps the multiplication from
            // overflowing.
            long contSizeAllowed = engine.getIntSetting("NOFormat", "MaxContainerSizeMB", 2048);
            if (containerLen > contSizeAllowed * 1024 * 1024)
            {
                CourierGUI.Instance.showWarningMessage("Размер контейнера для отправки "+doc.filename+" "
                    +TextUtils.verboseFileSize(containerLen)+" больше допустимого "+contSizeAllowed+"MB.\r\n"
                    +"Уменьшите, пожалуйста, размер текущего сообщения.");
                return false;
            }
            if (doc.docType == "NALOG534NPLETTER") 
            {
                // For NALOG534NPLETTER the default of 72 MB allows 75497472 bytes. This limit
                // applies in addition to the general one.
                contSizeAllowed = engine.getIntSetting("NOFormat", "MaxContainerSizeMBLetter", 72);
                if (containerLen > contSizeAllowed * 1024 * 1024)
                {
                    CourierGUI.Instance.showWarningMessage("Размер контейнера для отправки обращения НП "+doc.filename+" "
                        +TextUtils.verboseFileSize(containerLen)+" больше допустимого "+contSizeAllowed+"MB.\r\n"
                        +"Уменьшите, пожалуйста, размер текущего сообщения.");
                    return false;
                }
            }
            // len is the encoded message length, which includes the MIME overhead. It is compared
            // with the size the server advertised during login.
            if (len > maxMsgSize)
            {
                CourierGUI.Instance.showWarningMessage("Максимальный размер сообщения, которое SMTP-сервер готов принять, равен "
                     + TextUtils.verboseFileSize(maxMsgSize) + ", размер текущего сообщения - " + TextUtils.verboseFileSize(len)
                     + ".\r\nУменьшите, пожалуйста, размер текущего сообщения.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the queued documents over one SMTP session and reconnects when the per-session
        /// message limit is passed. A send exception or a cancel stops the batch. Documents that
        /// fail the size check are skipped. It returns false only when login or the final QUIT
        /// fails.
        /// </summary>
        protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
        {
            ExchangeServerName = mailServerName + " на " + host + ":" + SMTPPort + "(SMTP) "
                + (string.IsNullOrEmpty(ExchServerDescription) ? "" : (" (" + ExchServerDescription + ")"));

            setCurrentState("Отправка " + docsToSend.Count + " сообщений [" + login + "] на сервер " + host + ":" + SMTPPort);

            IMailSendingClient smtp = createSMTPClient();

            // connectToSMTP returns false only on a login failure, so no document is attempted
            // without authentication.
            if(!connectToSMTP(smtp)) return false;
            
            int messagesSent = 0;
            bool reconnectHappened = false;
            foreach (CourierDocument doc in docsToSend)
            {
                if (MailExchangeForm.isCancelPressed)
                {
                    break;
                }
                try
                {                    
                    // Progress is the share already sent. With 3 of 10 sent the bar is at 100*3/10
                    // = 30.
                    updateCurrentState("Отправка " + (messagesSent+1) + " из " + docsToSend.Count + " - " + doc.description, 0, 100 * messagesSent / docsToSend.Count);

                    if (!sendDocument(smtp, doc))
                    {
                        continue;
                    }

                    messagesSent++;

                    // The subject recorded for the summary comes from the plugin's
                    // generateMsgSubject, not from the generateSubject override used for the
                    // message.
                    IExchangeDocPlugin plugin = CourierEngine.Instance.PluginsManager.getExchangeDocPlugin(doc);
                    sentMsgSubjects.Add(plugin.generateMsgSubject());

                    // After more than MaxMessagesPerSession messages, the session is ended with
                    // QUIT, the socket is dropped and a new client logs in. The counter is then
                    // reset so that the check starts again.
                    if (messagesSent > SMTPClient.MaxMessagesPerSession)
                    {
                        reconnectHappened = smtp.quit();
                        if (reconnectHappened)
                        {
                            ((SMTPClient)smtp).Disconnect();
                            smtp = createSMTPClient();
                        }

                        // If QUIT fails or the new login fails, the user is warned and the
                        // remaining documents stay queued for the next exchange.
                        if (!reconnectHappened || !connectToSMTP(smtp))
                        {
                            CourierGUI.Instance.showWarningMessage("Количество сообщений для отправки (" + docsToSend.Count + ") больше того, которое готов принять почтовый сервер за одну сессию (" + SMTPClient.MaxMessagesPerSession + ").\r\n"
                                + "Не удалось создать сессию повторно (возможно, ограничение почтового сервера на количество последовательных сессий). Для отправки оставшихся сообщений подождите немного и нажмите еще раз кнопку обмена.");
                            break;
                        }
                        RennefenLogger.info("Пересоздали SMTP-сессию по XMMPS");
                        reconnectHappened = false;
                        messagesSent = 0; //чтобы не уйти в бесконечность)                       
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from sendDocument, such as an empty container or a server
                    // refusal, is logged and ends the loop. Documents after it are not attempted.
                    writeToLog("Ошибка отправки документа " + doc.filename + ": " + ex.Message, "no");
                    RennefenLogger.error("Ошибка отправки документа " + doc.filename, ex);
                    break;
                }
                
            }

            // QUIT is sent here unless the loop already ended the session through the per-session
            // limit path.
            if (!reconnectHappened && !smtp.quit())
            {
                writeToLog("Ошибка закрытия сессии: " + smtp.LastServerResponse, "no");
                return false;
            }

            ((SMTPClient)smtp).Disconnect();
            
            return true;
        }

        /// <summary>
        /// Builds an SMTP client over a direct socket, an HTTP tunnel or a SOCKS5 proxy, chosen by
        /// ProxyType without regard to case. It copies in the credentials and TLS options. The
        /// client is not connected yet.
        /// </summary>
        private IMailSendingClient createSMTPClient()
        {
            TcpClient tcp = null;
            if (proxyType.Equals("HttpTunnel", StringComparison.OrdinalIgnoreCase))
            {
                tcp = new HttpTunnelSocket(proxyHost, proxyPort, proxyLogin, proxyPwd);
            }
            else if (proxyType.Equals("Socks5", StringComparison.OrdinalIgnoreCase))
            {
                tcp = new Socks5ProxyClient(proxyHost, proxyPort, proxyLogin, proxyPwd);
            }
            else
            {
                tcp = new TcpClient();
            }

            IMailSendingClient smtp = new SMTPClient(tcp);
            smtp.UserName = login;
            smtp.Password = password;
            // "LOGIN" authentication is used only when the abonent's SMTPAuth property is "true".
            // Otherwise AuthType is left empty.
            smtp.AuthType = smtpAuth ? "LOGIN" : "";
            smtp.UseSSL = useSSL;
            smtp.UseStartTLS = useSTARTTLS;
            smtp.knownCerverCerts = knownSSLCertsForSOED;
            // This is a static flag on SMTPClient, so its value from settings applies to every
            // SMTP client from here on.
            SMTPClient.isGP3ModeForced = engine.getBoolSetting("MailServer", "GP3Mode", false);

            ((SMTPClient)smtp).OnTransferProgress += new GenericProtocolClient.OnTransferProgressEvent(UpdateTransferProgress);
            return smtp;
        }

        /// <summary>
        /// Connects and authenticates the client, then logs what the server advertised. Only a
        /// failed login makes it return false.
        /// </summary>
        private bool connectToSMTP(IMailSendingClient smtp)
        {
            updateCurrentState("Соединение...", 0, 0);
            smtp.connect(host, SMTPPort, timeout, connectionTimeout);
            updateCurrentState("Авторизация...", 0, 0);

            if (!smtp.login())
            {
                writeToLog("Ошибка авторизации: " + smtp.LastServerResponse, "no");
                return false;
            }
            
            writeToLog("Возможности SMTP-сервера: поддержка STARTTLS - " + (smtp.isServerSTARTTLSCapable ? "ДА" : "НЕТ")
                                + ", Макс. размер сообщения: " + TextUtils.verboseFileSize(smtp.maxMsgSize) + ", типы авторизации: "+ smtp.serverAuthSupported);
            
            // A STARTTLS setting that the server did not advertise in its EHLO reply is reported
            // as a warning only. The method still returns true.
            if (useSTARTTLS && !smtp.isServerSTARTTLSCapable)
            {
                writeToLog("Исходя из ответа на команду EHLO, SMTP-сервер не поддерживает команду STARTTLS, при том, что Вы указали эту опцию в настройках соединения.\r\n"+
                    "Если Вам не удалось установить связь с сервером, скорее всего причина проблемы именно в этом.", "messagebox_warning");
            }
            return true;            
        }

        /// <summary>
        /// Repeats single POP3 passes and combines their results with OR, so the method returns
        /// true if any pass succeeded.
        /// </summary>
        protected override bool receiveMail()
        {
            int totalCount;
            int rcvdMsgCount;

            bool mailReceived = false;            

            // Another POP3 pass starts only when the last pass removed at least one message from
            // the server and the mailbox reported at least MaxPOP3MsgCount messages (default 50).
            int max_pop3_msg = engine.getIntSetting("MailServer", "MaxPOP3MsgCount", 50);

            do
            {
                // The out counters from the latest pass decide whether another pass runs.
                mailReceived |= receiveMail1(out totalCount, out rcvdMsgCount);
            }
            while (rcvdMsgCount > 0 && totalCount >= max_pop3_msg);

            return mailReceived;
        }


        /// <summary>
        /// Runs one POP3 session. It logs in, optionally reads the required client version, then
        /// either downloads, parses and deletes each message or, when only checking the mailbox,
        /// just counts them. It reports the totals through the out parameters. Message failures
        /// inside the loop are logged and skipped. An exception aborts the session and returns
        /// false.
        /// </summary>
        protected bool receiveMail1(out int totalCount, out int rcvdMsgCount)
        {
            totalCount = 0;
            rcvdMsgCount = 0;

            ExchangeServerName = mailServerName + " на " + host + ":" + POP3Port + "(POP3) "
                + (string.IsNullOrEmpty(ExchServerDescription) ? "" : (" (" + ExchServerDescription + ")"));
            bool ret = true;
            mailform.TotalProgressBar.Value = 0;

            writeToLog("Получение сообщений [" + login + "] с сервера " + host + ":" + POP3Port);
            
            TcpClient tcp = null;            
            // The proxy selection is the same as in createSMTPClient, so POP3 goes through the
            // same tunnel or proxy.
            if (proxyType.Equals("HttpTunnel", StringComparison.OrdinalIgnoreCase))
            {
                tcp = new HttpTunnelSocket(proxyHost, proxyPort, proxyLogin, proxyPwd);
            }
            else if (proxyType.Equals("Socks5", StringComparison.OrdinalIgnoreCase))
            {
                tcp = new Socks5ProxyClient(proxyHost, proxyPort, proxyLogin, proxyPwd);
            }
            else
            {
                tcp = new TcpClient();
            }

            IMailReceivingClient pop3 = new POP3Client(tcp);
            pop3.UserName = login;
            pop3.Password = password;
            // POP3 always uses "PLAIN" as AuthType, whatever the SMTPAuth property says.
            pop3.AuthType = "PLAIN";
            pop3.UseSSL = useSSL;
            pop3.UseStartTLS = useSTARTTLS;
            pop3.knownCerverCerts = knownSSLCertsForSOED;

            ((POP3Client)pop3).OnTransferProgress += new GenericProtocolClient.OnTransferProgressEvent(UpdateTransferProgress);

            pop3.connect(host, POP3Port, timeout, connectionTimeout);
            setCurrentState("Авторизация");
            if (!pop3.login())
            {
                writeToLog("Ошибка авторизации: " + pop3.LastServerResponse, "no");
                return false;
            }

            // The version check is on unless the CheckAppVersion setting is set to something other
            // than "true". The version is looked up by the AppCodeName product setting.
            if (engine.getSetting("Connection", "CheckAppVersion", "true").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                string appCodeName = engine.getSetting("ProductInfo", "AppCodeName", "Courier.NET");
                requiredSoftwareVersionFromSOED = pop3.getLastClientVersionFromServer(appCodeName);
            }
            
            //получение списка сообщений
            setCurrentState("Получение списка сообщений");

            long totalSize;
                        
            // These values come right after login and are used as they stand only in the
            // mailbox-check branch when qstat succeeds. In the full branch they are replaced after
            // LIST.
            totalSize = pop3.TotalMsgSize;
            totalCount = pop3.TotalMsgCount;

            if (!checkMailboxOnly)
            {
                if (!pop3.list())
                {
                    writeToLog("Ошибка получения списка сообщений: " + pop3.LastServerResponse, "no");
                    return false;
                }

                totalSize = pop3.TotalMsgSize;
                totalCount = pop3.TotalMsgCount;

                try
                {
                    // Messages are addressed by 1-based POP3 numbers, i+1, for the whole loop.
                    // Deleted messages are only marked until QUIT, so later numbers stay valid.
                    for (int i = 0; i < totalCount; i++)
                    {
                        if (MailExchangeForm.isCancelPressed)
                        {
                            break;
                        }

                        try
                        {
                            // If no size is known for this index, 10000000 is used as the expected
                            // size for transfer progress.
                            currentMsgSize = pop3.MessageSizes[i];
                        }
                        catch
                        {
                            currentMsgSize = 10000000;
                        }

                        // The counter goes up only when a message is removed from the server, so
                        // messages that fail to download or parse do not count for the outer loop.
                        updateCurrentState("Получение сообщения " + (i + 1) + " из " + totalCount + " (общий размер "
                            + TextUtils.verboseFileSize(totalSize) + ")", 0, 100 * (i + 1) / totalCount);

                        //получение содержимого очередного сообщения
                        byte[] message = pop3.retrieveMessageBytes(i + 1);
                        // A failed RETR skips the message and leaves it on the server for the next
                        // exchange.
                        if (message == null)
                        {
                            writeToLog("Ошибка получения сообщения (ответ сервера): " + pop3.LastServerResponse, "no");
                            continue;
                        }
                        bool msgParsed = parseMessage(message);
                        if (msgParsed)
                        {
                            writeToLog("Получено сообщение", "ok");
                            // A message is deleted only after parseMessage accepted it. A failed
                            // delete is shown as a warning, and the message is not counted.
                            if (!pop3.deleteMessage(i + 1))
                                writeToLog("Ошибка удаления сообщения с сервера: " + pop3.LastServerResponse, "messagebox_warning");
                            else
                                rcvdMsgCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeToLog("Ошибка получения сообщения: " + ex.Message, "no");
                    RennefenLogger.error("Ошибка получения сообщения", ex);
                    pop3.quit();
                    ((POP3Client)pop3).Disconnect();
                    return false;
                }
            }
            else
            {
                // Mailbox-check mode tries the qstat call first and falls back to LIST only when
                // it fails.
                if (!((POP3Client)pop3).qstat())
                {
                    if (!pop3.list())
                    {
                        writeToLog("Ошибка получения списка сообщений: " + pop3.LastServerResponse, "no");
                        return false;
                    }
                }

                totalSize = pop3.TotalMsgSize;
                totalCount = pop3.TotalMsgCount;

                // No messages are downloaded here. The pass's return value becomes whatever
                // fillAutocheckResInfo reports for the counts.
                ret = fillAutocheckResInfo(totalSize, totalCount, true);
            }
            if (!pop3.quit())
            {
                writeToLog("Ошибка закрытия сессии: " + pop3.LastServerResponse, "no");
                return false;
            }
            ((POP3Client)pop3).Disconnect();

            // The required version is recorded only when it is newer. For "2.5.0" against a
            // running "2.4.3" CompareTo gives a positive value, so setRequiredAppVersion is
            // called.
            if (!string.IsNullOrEmpty(requiredSoftwareVersionFromSOED)
                && new Version(requiredSoftwareVersionFromSOED).CompareTo(new Version(GenericArmEngine.ProductVersion)) > 0)
            {
                engine.setRequiredAppVersion(requiredSoftwareVersionFromSOED);
            }

            return ret;
        }

        /// <summary>
        /// Parses a raw message and hands it to processIncomingMessage. It returns true only when
        /// the message was accepted and may be deleted from the server. A parse or processing
        /// exception saves the raw bytes to a file. Outside dev mode it is then rethrown, which
        /// ends the POP3 session.
        /// </summary>
        protected bool parseMessage(byte[] bb)
        {
            SharpMimeHeader.EncodingDefault = Encoding.GetEncoding(1251);
            //здесь нет никакого способа напрямую указать кодировку для парсинга, кроме как указать ее изначально в классе SharpMimeHeader
            //и больше ее потом не менять (все равно ни один класс кроме SharpMimeHeader не будет ее учитывать)
            //из-за этой статической зависимости нельзя распараллелить разборку сообщений в разных потоках

            bool result = false;
            // The threshold is BigMsgLimitMB megabytes, by default 100*1024*1024 = 104857600
            // bytes. Larger messages take the single-attachment path.
            long bigMsgThreshold = engine.getIntSetting("MailServer", "BigMsgLimitMB", 100) * 1024 * 1024;
            bool isHugeMessage = bb.Length > bigMsgThreshold;
            // The whole message is also kept as a Windows-1251 string for the body fallback in
            // processIncomingMessage. For huge messages it is left empty.
            currentMsgSource = isHugeMessage ? "" : Encoding.GetEncoding(1251).GetString(bb);

            try
            {
                // Huge messages force a garbage collection before and after parsing.
                if (isHugeMessage) GC.Collect();
                SharpMessage msg;
                SimpleSingleAttachmentMessage bigMessage = null;
                using (MemoryStream ms = new MemoryStream(bb))
                {
                    if (isHugeMessage)
                    {
                        // For huge messages SimpleSingleAttachmentMessage builds the header
                        // message, and its attachment is later read from the temp folder by name.
                        bigMessage = new SimpleSingleAttachmentMessage(bb);
                        msg = bigMessage.Message;
                    }
                    else
                    {
                        msg = new SharpMessage(ms);
                    }
                }
                if (isHugeMessage) GC.Collect();

                result = processIncomingMessage(msg, bigMessage);
                // A false result keeps the message on the server, because receiveMail1 deletes
                // only accepted messages. The user is told why.
                if (!result)
                {
                    CourierGUI.Instance.showWarningMessage("Не удалось принять сообщение от " + msg.FromAddress + ".\r\n"
                        +"Обычно это связано с отсутствием абонента-отправителя в клиентской БД.\r\n"
                        +"Данное письмо НЕ БУДЕТ удалено с сервера до тех пор, пока Вы не сможете его принять. Обратитесь в Техническую Поддержку за консультацией.");
                }
            }
            catch (Exception ex)
            {
                // The dump file is named after the current time, for example
                // 2024-01-31_13-05-09.eml, and is written relative to the process's current
                // directory.
                string problemsMsgFile = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss.eml");
                File.WriteAllBytes(problemsMsgFile, bb);

                // The error is rethrown unless the program is in dev mode and the user answers yes
                // in the dialog. Either way result stays false.
                if (!GenericArmEngine.devMode || !CourierGUI.Instance.showErrorDlg("При обработке полученного письма возникла ошибка: "
                    + ex.Message + ".\r\n" + "Продолжить прием других писем, УДАЛИВ данное письмо с сервера обмена (чтобы устранить пробку)?\r\n" +
                    "Если Вы не уверены, проконсультируйтесь с Технической Поддержкой. Проблемное сообщение сохранено в файл " + problemsMsgFile))
                {
                    throw new Exception(ex.Message, ex);                    
                }
            }
            
            return result;
        }

        /// <summary>
        /// Stores one received message as an incoming document. It finds the sending abonent by the
        /// From address and, when the attachment name has enough parts, by the code from that name.
        /// It asks before accepting a probable duplicate, writes the first attachment or the text
        /// body to the file store, and queues the document in receivedDocuments. It returns false
        /// only when no abonent matches.
        /// </summary>
        protected virtual bool processIncomingMessage(SharpMessage msg, SimpleSingleAttachmentMessage bigMessage = null)
        {
            string attachName = "";
            byte[] bytes = null;

            ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();

            if (bigMessage != null)
            {

                RennefenLogger.infoDevMode("Начинаем чтение аттачмента из временного каталога...");
                attachName = bigMessage.AttName;
                // For huge messages the attachment bytes come from the temp folder through
                // getTempAttachmentPath, which rejects names that point outside it.
                bytes = File.ReadAllBytes(getTempAttachmentPath(attachName));
                RennefenLogger.infoDevMode("Закончили чтение аттачмента");
            }
            else
            {
                if (msg.Attachments.Count > 0)
                {
                    RennefenLogger.info("Нашли вложений: " + msg.Attachments.Count);
                    // Only the first attachment is read, because the loop breaks after one pass.
                    // Any further attachments are ignored.
                    foreach (SharpAttachment att in msg.Attachments)
                    {
                        // The stream is presized to the attachment size when that fits in an int.
                        // Otherwise it grows on demand.
                        using (MemoryStream attStream = att.Size < Int32.MaxValue ? new MemoryStream((int)att.Size) : new MemoryStream())
                        {
                            att.Stream.Position = 0;
                            ZipUtils.copyStream(att.Stream, attStream);
                            bytes = attStream.ToArray();
                            attachName = att.Name;
                        }
                        break;
                    }
                }
            }
            // A name without the FNS_ prefix is only logged. Processing goes on.
            if (!attachName.StartsWith("FNS_"))
            {
                RennefenLogger.warn("Имя вложения не соответствует ожиданиям: " + attachName);
            }

            RennefenLogger.info("Разбор сообщения с вложением " + attachName);
            // For "FNS_ABC_x_y" the split gives four parts, so "ABC" is used as the abonent code.
            // With three parts or fewer the abonent is matched by email alone.
            string[] nameArr = attachName.Split("_".ToCharArray());
            string recipCode = "";
            List<CourierAbonent> foundAbns;
            if (nameArr.Length > 3)
            {
                recipCode = nameArr[1];
                foundAbns = AGenericDBRecord.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_CODE=@param2 AND ABN_DELETED=0 ", "", msg.FromAddress, recipCode);
            }
            else
            {
                foundAbns = AGenericDBRecord.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_DELETED=0 ", "", msg.FromAddress);
            }
            if (foundAbns.Count == 0)
            {
                string recipCodeMsg = string.IsNullOrEmpty(recipCode) ? "" : (" и идентификатором '" + recipCode + "'");
                writeToLog("Не удалось найти абонента с email '" + msg.FromAddress + "'" + recipCodeMsg + ".", "no");
                return false;
            }
            
            // Looks for a document sent to the local organisation in the last 7 days, not purged,
            // whose MailAttachmentName header equals this attachment name. That header is written
            // at the end of this method.
            object cnt = DBHelper.executeScalar(null, null,
                "SELECT COUNT(*) AS CNT FROM DOCS D INNER JOIN DOC_HEADERS DH ON HEADER_DOC_ID=DOC_ID WHERE D.DOC_RECIPIENT_ABN_ID=@param1 AND D.DOC_TRANSFER_DATE>(getDate()-7)"
                + " AND D.DOC_PURGED=0 AND DH.HEADER_NAME='MailAttachmentName' AND DH.HEADER_VALUE=@param2",
                engine.LocalOrganization.Id, attachName);
            if ((int)cnt > 0)
            {
                // Answering yes returns true without creating a document, so the caller deletes
                // the duplicate from the server. Answering no stores it again.
                if (CourierGUI.Instance.showConfirmDlgYesNo("Сообщение с транспортным контейнером " + attachName+ " уже имеется в БД. Скорее всего, это дубль.\r\nХотите пропустить его, пометив на сервере как полученное?"))
                {
                    return true;
                }
            }

            // When several abonents match, the first one returned is used.
            CourierDocument document = initIncomingDocument(foundAbns[0], attachName);
            document.description = msg.Subject;
            document.GUID = msg.GetHeaderField("X-Message-ID");

            //вложение читаем как файл из временного каталога - надо заливать в БД прямо сейчас от греха подальше
            
            if (bytes != null)
            {                
                document.insert(); //без этого не заработает сохранение в файловую систему
                if (bigMessage!=null) RennefenLogger.infoDevMode("Начинаем заливку аттачмента в БД...");
                fileStore.writeFile(document.Id, document.filename + ".zip", bytes);
                if (bigMessage != null) RennefenLogger.infoDevMode("Закончили заливку аттачмента в БД");
                createTextContentFromMsg(document, "", msg.Subject);
            }
            else
            {
                // A message without attachment bytes becomes a PLAINTEXT document whose body is
                // stored in place of a container.
                document.docType = "PLAINTEXT"; //по умолчанию текстовый
                document.typeId = document.getDocType(document.docType, "", "");
                document.insert();
                string text = msg.Body;
                // A run of "?????" past the start of the parsed body is taken as a sign of wrong
                // decoding. The body is then taken from the raw 1251 string, starting after the
                // first blank line that ends the headers.
                if (text.IndexOf("?????") > 0)
                {
                    //если вдруг кодировка сообщения не та, пытаемся получить тело из сырого блоба 
                    text = currentMsgSource;
                    int pos = text.IndexOf("\r\n\r\n");
                    if (pos > 0) text = text.Substring(pos + 4);
                    
                }
                fileStore.writeFile(document.Id, document.filename + ".zip", Encoding.GetEncoding(1251).GetBytes(text)); //кладем текст как вложение, чтобы его можно было подчищать, видеть в ЖД и т.д.
                createTextContentFromMsg(document, text, msg.Subject);
            }
            
            // Adding the attachment name to the document's content XML is what lets the duplicate
            // check above find this document later.
            XmlDocument docXml = new XmlDocument();
            docXml.LoadXml(document.getDocContentXML());
            document.addXmlDocHeader(document.getDocumentXmlNode(docXml), "MailAttachmentName", attachName, true);
            document.updateDocContentXML(docXml);

            receivedMsgSubjects.Add (msg.Subject);
            receivedDocuments.Add(document);

            return true;
        }

        /// <summary>
        /// Resolves an attachment name inside the temp folder. It throws IOException when the full
        /// path does not start with the folder path or adds nothing to it. For example, "../x.zip"
        /// resolves to the parent folder and is rejected.
        /// </summary>
        private static string getTempAttachmentPath(string attachName)
        {
            // The "/" appended before GetFullPath makes the base end in a separator. A sibling
            // folder whose name only begins with the temp folder name then fails the prefix test.
            string baseDir = Path.GetFullPath(GenericArmEngine.TempPath + "/");
            string fullPath = Path.GetFullPath(baseDir + attachName);
            if (fullPath.Length <= baseDir.Length || !fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Недопустимое имя вложения: " + attachName);
            }
            return fullPath;
        }

        /// <summary>
        /// Only documents that reached the PROCESSED state are exported after receipt, through the
        /// same exports sendDocument runs after sending.
        /// </summary>
        protected override void afterIncomingMsgProcessed(CourierDocument doc)
        {
            if (doc.state == "PROCESSED")
            {
                exportToNorravelIfNeeded(doc);
                if (CourierEngine.CorporateMode) NBOAutoExportUtil.autoExportDocument(currentAccount, doc);
            }
        }

        /// <summary>
        /// Если документ имеет выгружаемые NDOX-вложения, то они выгружаются в ИС Dorvatecи
        /// 
        /// Для выгружаемости документ должен удовлетворять 2м условиям:
        /// - иметь тип, производный от DefaultFNSDocPlugin (не зависимо от подтипа - BKVD, BHVD)
        /// - иметь вложения, которые являются NDOX-документами
        /// Выгрузка в ИС Dorvatecи возможно только если аккаунт является НП - в противном случае метод сразу же вернет false
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        protected bool exportToNorravelIfNeeded(CourierDocument document)
        {
            try
            {
                // The early false return also means no document history entry is written.
                if (currentAccount.type != "НП") return false;

                //Документ может иметь только одно выгружаемое (т.е. имеющее NDOX-вложение) содержимое
                RennefenLogger.infoDevMode("Плагин документа: " + document.getDocPlugin().GetType().FullName);
                DefaultFNSDocPlugin docPlugin = document.getDocPlugin() as DefaultFNSDocPlugin;
                if (docPlugin == null || !docPlugin.isExportableForNorravel()) return false;
                //Выгружаеться документ в ИС Dorvatecи с помощью DefaultFNSDocPlugin, так как он в курсе 
                //как именно производить выгрузку
                RennefenLogger.infoDevMode("Выгружаем для Dorvatecи, если надо...");
                // The plugin itself decides how to export, and its result is returned unchanged.
                return docPlugin.exportToNorraVel();

            }
            catch (Exception e) 
            {
                // Export errors are shown and written to the document's history as an ERROR/EXPORT
                // item. They are not rethrown, so sending and receiving go on.
                CourierGUI.Instance.showErrorMessage("Не удалось произвести выгрузку в ИС Dorvatecи.\r\nДанная ошибка не приведет к нарушению самого документооборота.", e);
                
                document.addDocHistoryItem("ERROR", "EXPORT", "Ошибка выгрузки для Dorvatecи: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Attaches a document to the chain of an earlier one with the same GUID and gives it that
        /// document's group. If there is none, it gives a chain-first document a default group when
        /// group mode is allowed.
        /// </summary>
        protected virtual void linkToChainAndSetGroup(CourierDocument doc)
        {
            int? originalDocId = findOriginalDocId(doc);
            if (originalDocId != null)
            {
                int orig_id = (int)originalDocId;

                //ищем группу связанного (т.е. исходного) документа и автоматом проставляем ТЕКУЩЕМУ документу его группу
                CourierDocument originalDoc = new CourierDocument(engine.getDBConnection(), engine);
                 // The original is loaded through a new CourierDocument on the engine's
                 // connection. Its group and relatedOriginalDocId are copied to the current
                 // document.
                 originalDoc.getById(orig_id);
                RennefenLogger.infoDevMode("Определили исходный связанный как " + originalDoc.filename);
                doc.relatedDocId = orig_id;
                doc.relatedOriginalDocId = originalDoc.relatedOriginalDocId;

                //добавляем документ к группе связанного
                doc.setDocGroup(originalDoc.groupId);
                RennefenLogger.info("Автоматически установили связанному документу группу GRP_ID=" + originalDoc.groupId);
                // Only the linked branch saves the document here. In the group-mode branch
                // setDocGroup is called without a following update in this method.
                doc.update(); //раньше родная группа у него, видимо, была сброшена
            }
            else
            {
                //нашли первый документ цепочки, если разрешен режим групп - проставляем ему группу
                if (engine.isUserGroupModeAllowed()) //только если можно
                {
                    //если группы допустимы и обмника - проставляем первый документ цепочки лучшей из возможных групп
                    //по умолчанию - будет CourierDocument.PRIMARYINCOMINGGROUP
                   CourierUserGroup defaultGrp = doc.selectGroupForPrimaryDocument(true, true);

                    //если группы не нашли для документа, не проблема, 
                    if (defaultGrp == null)
                    {
                        RennefenLogger.infoDevMode("Не нашли подходящей группы... Видимо, нет прав! Оставляем для обработки другим");
                    }
                    else
                    {
                        //проставим документу нужную группу
                        doc.setDocGroup(defaultGrp.Id);
                        RennefenLogger.info("Автоматически установили первичному входящему документу группу GRP_ID=" + doc.groupId);
                    }
                }
            }
        }

        //эмулируем запрос по идентификатору представления
        protected virtual int? findOriginalDocId(CourierDocument doc)
        {
            // Selects the earliest document with the same GUID that the local organisation sent or
            // received, that has a lower DOC_ID and that is not in the RECEIVED state. The result
            // is returned to linkToChainAndSetGroup, where null leads to the branch for a
            // chain-first document.
            int? values = DBHelper.executeScalar<int?>(
                @"select top(1) DOC_ID from DOCS 
                    where DOC_GUID=@param1 AND (DOC_SENDER_ABN_ID=@param2 OR DOC_RECIPIENT_ABN_ID=@param2) AND DOC_ID<@param3 AND DOC_STATE<>'RECEIVED' order by DOC_ID asc", 
                doc.GUID, engine.LocalOrganization.Id, doc.Id);

            return values;
        }
    }
}
