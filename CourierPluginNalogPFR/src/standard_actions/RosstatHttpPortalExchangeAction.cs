/*
 * Exchanges statistics documents with an HTTP portal through SOEDHttpPortalClient, reusing the
 * mail exchange flow of RSMailExchangeAction. The base class calls the overridden hooks:
 * initAbonentAuthData sets the login, initExchangeEngine resolves the portal URL,
 * transferOutcomingDocuments posts each document, and receiveMail downloads, stores and marks
 * incoming messages. Incoming messages become CourierDocument records in the file store, with the
 * sender resolved from the attachment name or the sender address. In config-generation mode the
 * account's portal, email and password are appended to the shared AutoMailCheck document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;

using Courier.NET.DB;
using MelveLin.transport;
using System.Net.Mail;
using MelveLin.network;

using CourierNETLib;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.rosstat;
using Courier.NET;
using Courier.NET.GUI;
using Courier.NET.updates;
using Courier.NET.standard_plugins.fns;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using Courier.NET.standard_actions;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_actions
{
    public class RosstatHttpPortalExchangeAction : RSMailExchangeAction
    {
        /// <summary>
        /// One client instance per action. Its URL, credentials and chunk size are set again by
        /// setHttpClientSettings before every send or receive.
        /// </summary>
        protected SOEDHttpPortalClient client = new SOEDHttpPortalClient();

        /// <summary>
        /// Set by initExchangeEngine and read when sending. It must be initialised before
        /// transferOutcomingDocuments or receiveMail runs.
        /// </summary>
        private string portalUrl;

        
        protected override void initAbonentAuthData()
        {
            base.initAbonentAuthData();
            // The portal login is the account's subject identifier, and it replaces whatever the
            // base class set.
            login = currentAccount.subjectIdentifier;
            RennefenLogger.infoDevMode("Логин: " + login);

            // An account node is added only when the caller supplied a shared document and asked
            // for config generation.
            if (generateConfigOnly && checkMailConfigXml != null)
            {
                // генерируем конфиг
                RennefenLogger.infoDevMode("Добавляем в файл конфигурации данные по аккаунту " + currentAccount.Name);
                generateXmlConfig();
            }
        }


        protected override bool initExchangeEngine()
        {
            portalUrl = engine.getSetting("RSParams", "SOEDHTTPPortalURL").Trim();            
            portalUrl = portalUrl == "" ?  "http://" + host + "/SOEDHttpPortal" : portalUrl;
            bool res = initExchangeEngineBase();
            // The display name adds the server description in parentheses only when one is set.
            ExchangeServerName = "Портал на " + portalUrl
                + (string.IsNullOrEmpty(ExchServerDescription) ? "" : " (" + ExchServerDescription + ")");
            return res;
        }

        protected override string getLocalAbonentType()
        {
            return "Респондент";
        }

        protected override CourierAbonent getMailServerAbn() {
            return 
                RSMailExchangeAction.getServerForRosstat(currentAccount);
        }

        protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
        {
            UpdatesLoader.setProxySettings();
            client.OnTransferProgress = new SOEDHttpPortalClient.OnTransferProgressEvent(UpdateTransferProgress);
            setHttpClientSettings();

            setCurrentState(String.Format("Отправка {0} {1} [{2}] на сервер {3}",
                docsToSend.Count,
                TextUtils.getWordFlexyForNumber(docsToSend.Count, "сообщени", "я", "й", "й"),
                login,
                portalUrl));

            int i = 0;
            foreach (CourierDocument doc in docsToSend)
            {
                // The counter starts at 0, so the first document shows as "0 of N" with 0%. An
                // empty list never enters the loop, so there is no division by zero.
                updateCurrentState("Отправка сообщения " + i + " из " + docsToSend.Count, 0, (100 * i) / docsToSend.Count);
                if (!sendDocument(doc))
                {
                    RennefenLogger.warn("Прерываем отправку!");
                    // The first failed document stops the remaining sends, but the method still
                    // returns true. Failures are reported by sendDocument itself.
                    break;
                }
                i++;
            }
            return true;
        }

        protected override long getCurrentMessageSize()
        {
            return client.currentMsgSize;
        }

        protected virtual void setHttpClientSettings()
        {
            client.Url = portalUrl;
            // The mailbox address is built as subjectIdentifier@domain, using the same domain
            // helper as the config generator.
            client.Email = currentAccount.subjectIdentifier + "@" + getPostServerDomain();
            client.Password = password;
            // Chunk size defaults to 65536 bytes when RSParams/MaxChunkSize is not set.
            client.MaxChunkSize = engine.getIntSetting("RSParams", "MaxChunkSize", 65536);

        }

        
        /// <summary>
        /// Reads the raw portal setting into a local variable that shadows the field. Unlike
        /// initExchangeEngine, it applies no host fallback, so an empty setting gives an empty Host
        /// attribute.
        /// </summary>
        protected override void generateXmlConfig()
        {
            XmlNode accountNode = checkMailConfigXml.CreateElement("Account");
            checkMailConfigXml.DocumentElement.AppendChild(accountNode);
            XmlUtil.setAttrValue(accountNode, "Name", currentAccount.Name + "(" + currentAccount.type + ")");
            string portalUrl = engine.getSetting("RSParams", "SOEDHTTPPortalURL").Trim();
            XmlUtil.setAttrValue(accountNode, "Host", portalUrl);
            XmlUtil.setAttrValue(accountNode, "Email", currentAccount.subjectIdentifier + "@" + getPostServerDomain());
            XmlUtil.setAttrValue(accountNode, "Pwd", DBLoginForm.Obfuscate(password));

        }


        private string getPostServerDomain() {
            return engine.getSetting("RSParams", "PostServerDomain", "rennefen.ru");
        }

        /// <summary>
        /// Returns false on any failure. Only a successful post records the sent state and adds a
        /// subject to sentMsgSubjects.
        /// </summary>
        protected virtual bool sendDocument(CourierDocument doc)
        {
            try
            {
                IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
                RennefenLogger.info("При генерации сообщения используем плагин "
                    + plugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);

                
                // The attachment is read from the file store under the document id and filename
                // plus ".zip". An empty result is rejected below.
                byte[] att = CourierEngine.Instance.getFileStore().readFile(doc.Id, doc.filename + ".zip", true);
                if (att.Length == 0)
                    throw new Exception("Попытка отправки пустого вложения!");
                string filename = plugin.generateAttachmentName(doc);
                string S1 = "";
                // The cast assumes the chosen plugin derives from DefaultExchangeDocPlugin.
                string xMessageId = (plugin as DefaultExchangeDocPlugin).setXMessageId(doc.GUID);

                RennefenLogger.info("X-Message-ID=" + xMessageId + " Email=" + doc.recipient.email + " Filename=" + filename);
                XmlDocument xmlAnswer = 
                    client.PostMessage(filename, xMessageId, doc.recipient.email, att, out S1 , 0, "", "");
                // A non-empty text in the out parameter S1 is stored as a warning in the document
                // history, even when the post succeeds.
                if (!string.IsNullOrEmpty(S1))
                {
                    doc.addDocHistoryItem("WARN","MAIL",S1);
                }
                
                // A null answer means the post failed. The client is expected to have logged the
                // reason already.
                if (xmlAnswer != null)
                {
                    updateSentDocumentState(doc, filename);
                    sentMsgSubjects.Add(RosstatReferences.getSubjectRS(filename, false)
                        + " (" + doc.description + ")");
                    return true;
                }
                else
                {
                    RennefenLogger.warn("Документ не отправлен, причина должна уже быть в логах.");
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                ((GenericArmGUI)CourierGUI.Instance).showErrorMessage(
                    "Ошибка отправки документа " + doc.filename + " на сервер", ex);
                return false;                
            }
        }

        protected override bool receiveMail()
        {
            setHttpClientSettings();
            UpdatesLoader.setProxySettings();
            client.OnTransferProgress = new SOEDHttpPortalClient.OnTransferProgressEvent(UpdateTransferProgress);

            // Mailbox-only mode fetches just the message count and total size for the autocheck
            // result and downloads nothing.
            if (checkMailboxOnly)
            {
                long msgSize = 0;
                int msgCount = 0;
                client.GetMessageStat(out msgCount, out msgSize);
                return fillAutocheckResInfo(msgSize, msgCount, true);
            }

            setCurrentState("Получение списка входящих сообщений...");
            List<HttpMsgInfo> msgList = client.GetMessageList(false);
            int i = 0;
            foreach (HttpMsgInfo msg in msgList)
            {

                // Inside the loop msgList is non-empty, so the percentage division is safe.
                updateCurrentState("Получение сообщения " + i + " из " + msgList.Count, 0, (100 * i) / msgList.Count);
                byte[] msgBody = client.getMessage(msg.Id, msg.Filename, 0);
                // A failed download asks the user whether to continue. Declining stops the loop,
                // while accepting skips the message without marking it read.
                if (msgBody == null)
                {
                    if (!CourierGUI.Instance.showWarningDlg("Продолжить получение остальных входящих сообщений (если имеются)?"))
                    {
                        break;
                    }
                }
                else
                {
                    string xMessageId = fixXMessageId(msg.ExchangeId);
                    processIncoming(msg.From, msg.Filename, xMessageId, msgBody, "");
                    // A message is marked read only after it has been processed and stored, so a
                    // failure before this point leaves it on the server.
                    client.MarkMessageRead(msg.Id, msg.Filename);
                    i++;
                }
            }
            return true;
        }

        private string fixXMessageId(string exchangeId)
        {
            if (exchangeId.StartsWith("<") && exchangeId.ToUpper().EndsWith("@STAT>"))
            {
                return exchangeId.Substring(1, exchangeId.Length - 7);
            }
            return exchangeId;
        }

        protected virtual void processIncoming(string from, string attName,
            string xMessageId, byte[] attBytes, string body)
        {
            string subject = RosstatReferences.getSubjectRS(attName, true);
            ICourierFilestore fs = engine.getFileStore();
            CourierAbonent sender = null;
            // A second, case-sensitive cleanup for ids that still end in "@STAT". It cuts at the
            // first "@" and drops any angle brackets.
            if (xMessageId.EndsWith("@STAT"))
            {
                xMessageId = xMessageId.Substring(0, xMessageId.IndexOf("@")).Replace("<", "").Replace(">", "");
            }

            sender = findSender(from, attName);
            CourierDocument doc = initIncomingDocument(sender, attName);
            doc.description = subject;
            doc.GUID = xMessageId;

            // When attachment bytes are present they are stored as the document's zip. Without
            // them, the message body is stored as a PLAINTEXT document in Windows-1251 encoding.
            if (attBytes != null)
            {
                doc.insert();
                fs.writeFile(doc.Id, doc.filename + ".zip", attBytes);
                createTextContentFromMsg(doc, "", subject);
                
            }
            else
            {
                doc.docType = "PLAINTEXT";
                doc.typeId = doc.getDocType(doc.docType, "", "");
                doc.insert();
                // When "?????" appears after the start of the body, the body is replaced with the
                // raw message source minus its headers, which end at the first blank line.
                if (body.IndexOf("?????") > 0)
                {
                    body = currentMsgSource;
                    int bodyStart = body.IndexOf("\r\n\r\n");
                    if (bodyStart > 0)
                        body = body.Substring(bodyStart + 4);
                }
                fs.writeFile(doc.Id, doc.filename + ".zip", Encoding.GetEncoding(1251).GetBytes(body));
                createTextContentFromMsg(doc, body, subject);
            }

            // заполнение дополнительных полей
            XmlDocument docXML = new XmlDocument();
            // Records the original attachment name in the document's XML header.
            docXML.LoadXml(doc.getDocContentXML());
            doc.addXmlDocHeader(doc.getDocumentXmlNode(docXML), "MailAttachmentName", attName, true);
            doc.updateDocContentXML(docXML);

            receivedMsgSubjects.Add(subject);
            receivedDocuments.Add(doc);
            // Errors while linking the document to a chain and assigning its group are only
            // logged, so the received document is kept.
            try
            {
                linkToChainAndSetGroup(doc);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка предварительного связывания и предоставления группы: " + ex.Message);
            }
        }

        protected virtual CourierAbonent findSender(string from, string attName)
        {
            // Names with more than three underscore-separated parts carry the sender code in the
            // second part. For example, "a_123_b_c.zip" looks up code "123" among abonents of type
            // "Росстат" or "Сервер CSCP". Shorter names are matched by sender email.
            string[] nameParts = attName.Split("_".ToCharArray());
            string idInAttName = "";
            List<CourierAbonent> senders;

            if (nameParts.Length > 3)
            {
                idInAttName = nameParts[1];
                senders = AGenericDBRecord.getAll<CourierAbonent>(
                    "ABN_CODE=@param1 AND ABN_DELETED=0 AND ABN_TYPE IN ('Росстат', 'Сервер CSCP')", "", idInAttName);
            }
            else
            {
                senders = AGenericDBRecord.getAll<CourierAbonent>(
                    "ABN_EMAIL=@param1 AND ABN_DELETED=0 ", "", from);
            }

            // An unknown sender throws. receiveMail does not catch this, so the exception aborts
            // the rest of the receive loop.
            if (senders.Count == 0)
            {
                 throw new Exception("Не удалось найти абонента с Email " + from
                     + (idInAttName == "" ? "" : " и идентификатором " + idInAttName));
            }

            return updateSenderInfo(senders[0]);
        }

        protected override CourierAbonent updateSenderInfo(CourierAbonent sender)
        {
            // Lets the current account refresh the contragent data for this sender through the
            // portal client before the sender is used.
            currentAccount.updateContragentInfo(client, sender);
            return sender;
        }
    }
}
