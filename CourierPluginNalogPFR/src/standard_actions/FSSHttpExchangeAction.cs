/*
 * Exchanges documents of type "ФССЭДО" with an HTTP portal through one shared
 * SOEDHttpPortalClient, and hands other document types and the older receive formats to the base
 * FSS exchange. initExchangeEngine runs first: it picks the host and portal URL, then calls
 * initAbonentAuthData to take the login, password and email from the current account. Before each
 * send or receive, setHttpClientSettings copies those values into the client. Received messages
 * become CourierDocument rows with the zip content in the file store. A message is marked read on
 * the portal only after it has been stored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.engine;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.GUI;
using System.IO;
using Courier.NET.updates;
using MelveLin.GUI;
using MelveLin.network;
using MelveLin;

namespace CourierPluginNalogPFR.standard_actions
{
    public class FSSHttpExchangeAction : FSSExchangeAction
    {
        /// <summary>
        /// The one client instance is used for sending, receiving, message-size reporting and
        /// updateSenderInfo, so its settings are applied again before each use.
        /// </summary>
        protected SOEDHttpPortalClient client = new SOEDHttpPortalClient();

        /// <summary>
        /// Stays null until initExchangeEngine has run; setHttpClientSettings copies it into the
        /// client.
        /// </summary>
        private string portalUrl = null;

        protected string host;
        protected string login;
        protected string senderEmail;
        protected string senderName;
        protected string password;

        protected override void initAbonentAuthData()
        {
            base.initAbonentAuthData();

            senderName = currentAccount.Name;
            login = currentAccount.code;
            senderEmail = login + "@" + getPostServerDomain();

            password = currentAccount.getExtProperty("Пароль");
            RennefenLogger.infoDevMode("Логин: " + login);

            // In config-only mode with a loaded config document, the account is appended to that
            // XML on every call.
            if (generateConfigOnly && checkMailConfigXml != null)
            {
                RennefenLogger.infoDevMode("Добавляем в файл конфигурации данные по аккаунту " + currentAccount.Name);
                generateXmlConfig();
            }
        }

        protected virtual void generateXmlConfig()
        {
            // Adds one Account element under the document root; generateXmlConfig needs
            // checkMailConfigXml to be non-null, which its caller checks.
            XmlNode el = checkMailConfigXml.CreateElement("Account");
            checkMailConfigXml.DocumentElement.AppendChild(el);

            XmlUtil.setAttrValue(el, "Name", currentAccount.Name + "(" + currentAccount.type + ")");
            XmlUtil.setAttrValue(el, "Host", host);
            XmlUtil.setAttrValue(el, "Login", login);
            // The stored password goes through DBLoginForm.mailPasswordGet before it is written,
            // not as read from the account.
            XmlUtil.setAttrValue(el, "Pwd", DBLoginForm.mailPasswordGet(password));
        }

        protected override bool initExchangeEngine()
        {
            // The portal host is the account's exchange server card's "host" (empty: localhost).
            host = currentAccount.getMailServer()?.getExtProperty("host");
            // host must be set here, before initAbonentAuthData runs, because generateXmlConfig
            // writes it to the config.
            if (string.IsNullOrEmpty(host)) host = "localhost";

            base.initExchangeEngine();

            portalUrl = engine.getSetting("FSS", "SOEDHTTPPortalURL").Trim();
            portalUrl = portalUrl == "" ? "http://" + host + "/SOEDHttpPortal" : portalUrl;

            ExchangeServerName = "Портал на " + portalUrl + (String.IsNullOrEmpty(ExchServerDescription) ? "" : " (" + ExchServerDescription + ")");

            // This runs after portalUrl and host are set, so the auth data and any config entry
            // see their final values.
            initAbonentAuthData();

            return true;
        }

        protected override long getCurrentMessageSize()
        {
            // Reports the size of the message the portal client is transferring at the moment.
            return client.currentMsgSize;
        }

        protected virtual void setHttpClientSettings()
        {
            client.Url = portalUrl;
            client.Email = currentAccount.code + "@" + getPostServerDomain();
            client.Password = password;
            // The chunk size is 65536 unless the FSS section's MaxChunkSize setting gives another
            // value.
            client.MaxChunkSize = engine.getIntSetting("FSS", "MaxChunkSize", 65536);
        }

        private string getPostServerDomain()
        {
            return engine.getSetting("FSS", "PostServerDomain", "post.example");
        }

        protected override string getLocalAbonentType()
        {
            return "КлиентФСС";
        }

        protected override bool sendFSS(CourierDocument doc)
        {
            // Only this document type goes through the portal; every other type takes the base
            // class's send path.
            if (doc.docType == "ФССЭДО")
            {
                return sendFSSEDO(doc);
            }

            return base.sendFSS(doc);
        }

        protected virtual bool sendFSSEDO(CourierDocument doc)
        {
            try
            {
                setHttpClientSettings();

                IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
                RennefenLogger.info("При генерации сообщения используем плагин " + plugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);
                byte[] body = CourierEngine.Instance.getFileStore().readFile(doc.Id, doc.filename + ".zip", true);
                // An empty zip is refused: the exception lands in the catch, which shows the error
                // and returns false.
                if (body.Length == 0)
                    throw new Exception("Попытка отправки пустого вложения!");
                String attachmentName = plugin.generateAttachmentName(doc);
                String postServerResponse = "";
                // The plugin is cast to DefaultExchangeDocPlugin here, so any other plugin type
                // makes this line throw, which ends in the catch below.
                String messageID = (plugin as DefaultExchangeDocPlugin).setXMessageId(doc.GUID);
                string recipientEmail = doc.recipient.code + "@" + getPostServerDomain();
                RennefenLogger.info("X-Message-ID=" + messageID + " Email=" + recipientEmail + " Filename=" + attachmentName + ", длина=" + body.Length);
                // A non-null XML response means the portal accepted the message; any text in
                // postServerResponse is kept apart from it.
                XmlDocument docResponse = client.PostMessage(attachmentName, messageID, recipientEmail, body, out postServerResponse, 0, "ПФР: " + doc.docType + "-" + doc.Code, "");

                if (!String.IsNullOrEmpty(postServerResponse))
                {
                    // The server text is kept as a WARN history entry whether or not the send then
                    // succeeds.
                    doc.addDocHistoryItem("WARN", "MAIL", postServerResponse);
                }

                if(docResponse != null)
                {
                    // State is updated and the subject recorded only on success, so a failed send
                    // leaves the document as it was.
                    updateSentDocumentState(doc, attachmentName);
                    sentMsgSubjects.Add(doc.description);
                    return true;
                }
                else
                {
                    RennefenLogger.warn("Документ не отправлен, причина должна уже быть в логах.");
                    return false;
                }
            }
            catch (Exception Ex)
            {
                CourierGUI.Instance.showErrorMessage("Ошибка отправки документа " + doc.filename + " на сервер", Ex);
                return false;
            }
        }


        protected override bool receiveMail()
        {
            bool res = false;
            try
            {
                // A failure in the old-format receive is shown and then ignored, so the SEDO
                // receive still runs; the result is true if either part reports true. Exceptions
                // from receiveMailSEDO are not caught here.
                res |= base.receiveMail();
            }
            catch (Exception ex)
            {
                CourierGUI.Instance.showErrorMessage("Ошибка получения почты СФР (старые форматы обмена)", ex);
            }
            res |= receiveMailSEDO();

            return res;
        }

        protected bool receiveMailSEDO()
        {
            //Настройки окружения HttpClient, так как это место вызывается для каждого подключения
            setHttpClientSettings();
            UpdatesLoader.setProxySettings();
            client.OnTransferProgress = new SOEDHttpPortalClient.OnTransferProgressEvent(UpdateTransferProgress);

            // In mailbox-check mode only the count and total size are fetched; no message is
            // downloaded or marked.
            if (checkMailboxOnly)
            {
                long totalMsgSize = 0;
                int msgCount = 0;
                client.GetMessageStat(out msgCount, out totalMsgSize);
                bool res = fillAutocheckResInfo(totalMsgSize, msgCount, true);

                return res;
            }
            
            //Получаем список сообщений
            setCurrentState("Получение списка входящих сообщений...");
            List<HttpMsgInfo> msgIds = client.GetMessageList(false);

            // n counts only the messages that were stored, so the progress percentage moves only
            // when a message is processed. An empty list skips the loop, so the division never
            // sees a zero count.
            int n = 0;            
            foreach (HttpMsgInfo msgInfo in msgIds)
            {
                updateCurrentState("Получение сообщения " + n + " из " + msgIds.Count, 0, 100 * n / msgIds.Count);
                Byte[] body = client.getMessage(msgInfo.Id, msgInfo.Filename, 0);
                if (body == null)
                {
                    // If a message can't be fetched, the user chooses to skip it and go on, or to
                    // stop the whole receive.
                    if (!CourierGUI.Instance.showWarningDlg("Продолжить получение остальных входящих сообщений (если имеются)?"))
                        break;

                    continue;
                }

                // A message that fails to process is not marked read.
                if (processIncoming(msgInfo.From, msgInfo.Filename, msgInfo.ExchangeId, body))
                {
                    client.MarkMessageRead(msgInfo.Id, msgInfo.Filename);
                    n++;
                }

            }

            return true;
        }

        protected virtual bool processIncoming(string from, string filename, string xMessageId, byte[] content)
        {
            try
            {
                CourierDocument doc = null;
                CourierAbonent sender = null;
                sender = getRemoteAbonentByEmail(from);
                // A sender that is missing or has Id 0 is refused before any document row is
                // created.
                if (sender == null || sender.Id == 0)
                {
                    writeToLog("Не найден абонент-отправитель по имени файла " + filename, "messagebox_warning");
                    return false;
                }

                doc = initIncomingDocument(sender, filename);
                doc.isIncoming = true;
                doc.transferDate = doc.createDate;
                RennefenLogger.info("SenderId=" + doc.senderAbnId + ", RecipientId=" + doc.receiverAbnId + ", LocalOrgId=" + engine.LocalOrganization.Id + 
                    " dt_type=" + doc.docType + " dt_code=" + doc.Code);
                // The row is inserted first because the file store keys the content by doc.Id,
                // which the insert provides.
                doc.insert();
                ICourierFilestore fs = CourierEngine.Instance.getFileStore();
                fs.writeFile(doc.Id, doc.filename + ".zip", content);

                XmlDocument headerInfo = doc.generateXmlHeaders();
                XmlNode dn = doc.getDocumentXmlNode(headerInfo);
                // The portal's file name is stored as the MailAttachmentName header in the
                // document's XML content.
                doc.addXmlDocHeader(dn, "MailAttachmentName", filename, true);
                doc.updateDocContentXML(headerInfo);
                writeToLog("Загружено сообщение " + doc.filename);
                receivedDocuments.Add(doc);
                receivedMsgSubjects.Add(doc.description);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is written to the log, shown in the GUI and returns false, so the
                // caller leaves the message unread.
                writeToLog("Ошибка загрузки сообщения " + filename + ": " + ex.Message, "no");
                ((GenericArmGUI)engine.getGUI()).showErrorMessage("Произошла ошибка обмена с порталом: " + ex.Message);
                RennefenLogger.error("Ошибка загрузки сообщения " + filename, ex);
                return false;
            }
        }

        protected override CourierDocument initIncomingDocument(CourierAbonent sender, string filename)
        {
            CourierDocument doc = new CourierDocument(engine.getDBConnection(), engine);
            // The name is split at its first underscore only: "abc_12_34.xml" gives "abc" and
            // "12_34", and "12_34" becomes the code. A name with no underscore makes index 1
            // throw, which processIncoming catches.
            string[] filenameParts = Path.GetFileNameWithoutExtension(filename).Split("_".ToCharArray(), 2);
            doc.init("ФССЭДО", 
                filenameParts[1], "", filename, "СЭДО тип " + filenameParts[1], sender.Id, currentAccount.Id, "RECEIVED");
            doc.isIncoming = true;
            doc.transferDate = doc.createDate;
            return doc;
        }

        private CourierAbonent getRemoteAbonentByEmail(string from)
        {
            // Only abonents not marked deleted are matched, by exact email.
            return AGenericDBRecord.get<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_DELETED=0", from);
        }

        protected override void afterIncomingMsgProcessed(CourierDocument doc)
        {
            receivedMsgSubjects.Add(doc.description);
        }

        protected override CourierAbonent updateSenderInfo(CourierAbonent sender)
        {
            // The account refreshes the contragent data through the same portal client.
            return currentAccount.updateContragentInfo(client, sender);
        }
    }

}
