/*
 * Sends and receives documents through an HTTP portal client for one mail account, on top of the
 * base mail-exchange action. initExchangeEngine resolves the portal URL and loads the account
 * credentials first, and every transfer then calls setHttpClientSettings to put that URL, the
 * account address and the password on the shared client. Outgoing documents are read from the file
 * store as zipped attachments and posted one by one; the first failure stops the batch. Incoming
 * messages are listed, downloaded and matched to a sender abonent by file name. They are then
 * stored as documents, and only messages stored successfully are marked read on the portal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MelveLin.engine;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using MelveLin.network;
using Courier.NET.engine;
using System.Windows.Forms;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using MelveLin.transport.pfredo;
using Courier.NET.standard_actions;
using Courier.NET.updates;

namespace CourierPluginNalogPFR.standard_actions
{
  public class PFRHttpExchangeAction : StandardMailExchangeAction
  {
    /// <summary>
    /// One client instance serves the whole action, so its Url, Email, Password and progress
    /// handler carry over between sending, receiving and sender lookups.
    /// </summary>
    protected SOEDHttpPortalClient client = new SOEDHttpPortalClient();
    /// <summary>
    /// Set only in initExchangeEngine; setHttpClientSettings and the status texts read it
    /// afterwards.
    /// </summary>
    private String portalUrl = null;

    /// <summary>
    /// The password comes from the account extended property rather than a base field, and it must
    /// be assigned before generateXmlConfig runs, because that method encrypts it into the config.
    /// </summary>
    protected override void initAbonentAuthData()
    {
      senderEmail = currentAccount.email;
      senderName = currentAccount.Name;
      login = currentAccount.code;
      password = currentAccount.getExtProperty("ПарольCSCP");

      RennefenLogger.infoDevMode("Логин: " + login);

      if (generateConfigOnly && checkMailConfigXml != null)
      {
        RennefenLogger.infoDevMode("Добавляем в файл конфигурации данные по аккаунту " + currentAccount.Name);
        generateXmlConfig();
      }
    }

    protected override bool initExchangeEngine()
    {
      portalUrl = engine.getSetting("PFRParams", "SOEDHTTPPortalURL").Trim();
      portalUrl = portalUrl == "" ? "http://" + host + "/SOEDHttpPortal" : portalUrl;
      ExchangeServerName = "Портал на " + portalUrl + (String.IsNullOrEmpty(ExchServerDescription) ? "" : " (" + ExchServerDescription + ")");
      initAbonentAuthData();
      return true;
    }

    protected override string getLocalAbonentType()
    {
      return "Страхователь";
    }

    protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
    {
      // Proxy settings are applied before every transfer, so the client uses the current proxy
      // configuration.
      UpdatesLoader.setProxySettings();

      client.OnTransferProgress = new SOEDHttpPortalClient.OnTransferProgressEvent(UpdateTransferProgress);
      setHttpClientSettings();

      // The noun ending for the message count is picked by TextUtils from the stem and the three
      // endings given.
      setCurrentState("Отправка " + docsToSend.Count + " " + TextUtils.getWordFlexyForNumber(docsToSend.Count, "сообщени", "я", "й", "й") + " [" + login + "] на сервер " + portalUrl);

      int index = 0;
      foreach (CourierDocument doc in docsToSend)
      {
        // The percentage uses integer arithmetic on messages already sent, e.g. the third of 5
        // messages (index 2) shows 200/5 = 40.
        updateCurrentState("Отправка сообщения " + index + " из " + docsToSend.Count, 0, (100 * index / docsToSend.Count));
				// Messages after the first failed one are not attempted; the method still returns
				// true, and sentMsgSubjects shows what was actually sent.
				if (!sendDocument(doc))
				{
					RennefenLogger.warn("Прерываем отправку!");
					break;
				}
				index++;
      }

      return true;
    }

    protected override long getCurrentMessageSize()
    {
      return client.currentMsgSize;
    }

    /// <summary>
    /// Must run before any client call. Email is the account code plus the configured domain, e.g.
    /// code "12345" and domain "d" give "12345@d". MaxChunkSize falls back to 65536 when the
    /// setting is absent.
    /// </summary>
    protected virtual void setHttpClientSettings()
    {
      client.Url = portalUrl;
      client.Email = currentAccount.code + "@" + getPostServerDomain();
      client.Password = password;
      client.MaxChunkSize = engine.getIntSetting("PFRParams", "MaxChunkSize", 65536);
    }

    private string getPostServerDomain()
    {
      return engine.getSetting("PFRParams","PostServerDomain", "postserver.example");
    }

    /// <summary>
    /// Adds one Account element to the shared config document for the current account. Host is
    /// resolved with the same fallback as initExchangeEngine, and the password is stored only in
    /// encrypted form.
    /// </summary>
    protected override void generateXmlConfig()
    {
      XmlNode mboxNode = checkMailConfigXml.CreateElement("Account");
      checkMailConfigXml.DocumentElement.AppendChild(mboxNode);

      XmlUtil.setAttrValue(mboxNode, "Name", currentAccount.Name + "(" + currentAccount.type + ")");

      string postServerAddr = engine.getSetting("PFRParams", "SOEDHTTPPortalURL").Trim();
      postServerAddr = postServerAddr == "" ? "http://" + host + "/SOEDHttpPortal" : postServerAddr;
      XmlUtil.setAttrValue(mboxNode, "Host", postServerAddr);
      XmlUtil.setAttrValue(mboxNode, "Email", currentAccount.code + "@" + getPostServerDomain());
      XmlUtil.setAttrValue(mboxNode, "Pwd", DBLoginForm.EncryptPasswd_v2(password));
      XmlUtil.setAttrValue(mboxNode, "Type", "PORTAL");
    }

    /// <summary>
    /// Returns false on any failure, including exceptions, which are shown to the user here.
    /// transferOutcomingDocuments then stops the batch.
    /// </summary>
    protected virtual bool sendDocument(CourierDocument doc)
    {
      try
      {
        IExchangeDocPlugin docPlugin = engine.PluginsManager.getExchangeDocPlugin(doc);

        RennefenLogger.info("При генерации сообщения используем плагин " + docPlugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);

        // The stored file is named after the document file name plus ".zip". Empty content is
        // turned into an exception so that nothing is posted.
        byte[] content = CourierEngine.Instance.getFileStore().readFile(doc.Id, doc.filename+".zip", true);
        if (content.Length == 0) throw new Exception("Попытка отправки пустого вложения!");

        string attachname = docPlugin.generateAttachmentName(doc);

        string resultMsg = "";
        // The X-Message-ID is derived from the document GUID by the doc plugin, which is why that
        // plugin is cast to DefaultExchangeDocPlugin here.
        string xMessageId = (docPlugin as DefaultExchangeDocPlugin).setXMessageId(doc.GUID);
        string recipient = doc.recipient.code + "@" + getPostServerDomain();

        RennefenLogger.info("X-Message-ID=" + xMessageId + " Email=" + recipient + " Filename=" + attachname + ", длина=" + content.Length);
        // A null result means the post failed. resultMsg may carry a warning even when the post
        // succeeds, so it is recorded separately below.
        XmlDocument result = client.PostMessage(attachname, xMessageId, recipient, content, out resultMsg, 0, "ПФР: " + doc.docType + "-" + doc.Code, "");

        if (!string.IsNullOrEmpty(resultMsg))
        {
          doc.addDocHistoryItem("WARN", "MAIL", resultMsg);
        }

        if (result != null)
        {
          // Only documents the portal accepted get their sent state updated and their description
          // added to the sent subjects.
          updateSentDocumentState(doc, attachname);
          sentMsgSubjects.Add(doc.description);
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
        CourierGUI.Instance.showErrorMessage("Ошибка отправки документа " + doc.filename + " на сервер", ex);
        return false;
      }
    }

    #region Получение сообщений
    /// <summary>
    /// Settings are applied first because updateSenderInfo, called during processIncoming, also
    /// uses this client.
    /// </summary>
    protected override bool receiveMail()
    {
      setHttpClientSettings();
      UpdatesLoader.setProxySettings();

      client.OnTransferProgress = new SOEDHttpPortalClient.OnTransferProgressEvent(UpdateTransferProgress);

      // In mailbox-check mode only the message count and total size are fetched, and nothing is
      // downloaded.
      if (checkMailboxOnly)
      {
        int msgCount = 0;
        long totalSize = 0;
        client.GetMessageStat(out msgCount, out totalSize);
        return fillAutocheckResInfo(totalSize, msgCount, true);
      }

      setCurrentState("Получение списка входящих сообщений...");
      List<HttpMsgInfo> docList = client.GetMessageList(false);

      int index = 0;
      foreach (HttpMsgInfo docInfo in docList)
      {
        updateCurrentState("Получение сообщения " + index + " из " + docList.Count, 0, (100 * index / docList.Count));

        byte[] content = client.getMessage(docInfo.Id, docInfo.Filename, 0);

        // A failed download asks the user whether to go on. Either way the message is not marked
        // read, so it stays on the portal for a later run.
        if (null == content)
        {
          if (!CourierGUI.Instance.showWarningDlg("Продолжить получение остальных входящих сообщений (если имеются)?"))
          {
            break;
          }
          else
            continue;
        }

        // A message is marked read only after processIncoming has stored it; a false result leaves
        // it unread on the portal.
        if (processIncoming(docInfo.From, docInfo.Filename, docInfo.ExchangeId, content))
        {
          client.MarkMessageRead(docInfo.Id, docInfo.Filename);
          index++;
        }
      }
      
      return true;
		}

		/// <summary>
		/// EDO file names are handled by the dedicated path, and all other names by the base
		/// action.
		/// </summary>
		protected override void processIncomingMessage(CourierDocument doc, byte[] containerBytes)
		{
			try
			{
				if (PFREDOFileNameParser.isEDOPFRFileName(doc.filename))
				{
					processIncomingEDOPFRMessage(doc, containerBytes);
				}
				else
				{
					base.processIncomingMessage(doc, containerBytes);
				}
			}
			catch (Exception ex)
			{
				// Clears the static last-chosen decrypt certificate so that a failed message does
				// not leave its choice for later messages, then rethrows with context.
				CryptUtils.LastChosenCertForDecrypt = "";
				throw new Exception("Ошибка обработки входящего сообщения", ex);
			}
		}
	
		/// <summary>
		/// Sets the document type, code and GUID from the container's first document before
		/// update(), so the exchange plugin lookup below finds the EDO plugin. A plugin failure
		/// carrying the access-group message adds the document id to the shared skip list with a
		/// warning; any other failure is logged as an error.
		/// </summary>
		protected virtual void processIncomingEDOPFRMessage(CourierDocument doc, byte[] containerBytes)
		{
			PFREDOContainer cont = new PFREDOContainer(doc.filename, containerBytes, false);

			doc.docType = "СведПФР_ЭДО";
			doc.Code = cont.Docs[0].DocCode;
			doc.version = "";
			doc.typeId = doc.getDocType(doc.docType, doc.Code, doc.version);
			doc.GUID = cont.ExchangeId;
			RennefenLogger.info("Определен тип как " + doc.docType + " " + doc.Code + " " + doc.version + " для ЭДОПФР");
			doc.update();
			PfrEDOExchangeDocPlugin epl = engine.PluginsManager.getExchangeDocPlugin(doc) as PfrEDOExchangeDocPlugin;
			RennefenLogger.info("Плагин-обработчик: " + epl.GetType().Name);
			bool exitstatus = true;
			exitstatus = epl.processIncoming(cont);
			if (!exitstatus)
			{
				if (epl.getErrorMessageForIncoming() != "Не удалось обработать (документ принадлежит другой группе доступа)")
				{
					writeToLog("Ошибка обработки сообщения " + doc.filename + ": " + epl.getErrorMessageForIncoming(), "no");
				}
				else
				{
					StandardExchangeAction.incomingDocsToSkip.Add(doc.Id);
					writeToLog("Сообщение " + TextUtils.truncateFileName(doc.filename,32) + " пропущено (недостаток прав доступа)", "messagebox_warning");
				}
			}
		}

    /// <summary>
    /// For EDO names the sender id comes from the name parser; otherwise it is the text before the
    /// first underscore, e.g. "A1_B_C.zip" gives "A1".
    /// </summary>
    protected virtual CourierAbonent getRemoteAbonentByFilename(string filename)
    {
      if (PFREDOFileNameParser.isEDOPFRFileName(filename))
			{
        var pfrEDONameParser = new PFREDOFileNameParser(filename);
				return getRemoteAbonentForCode(pfrEDONameParser.SenderId);
			}
			else
			{
				string[] parts = filename.Split("_".ToCharArray());
				return getRemoteAbonentForCode(parts[0]);
			}
		}

    /// <summary>
    /// Only active, non-deleted abonents of types ПФР or УДЦ count. The newest id wins when several
    /// share a code, and null is returned when none match.
    /// </summary>
    protected virtual CourierAbonent getRemoteAbonentForCode(string code)
    {
      List<CourierAbonent> absList = CourierAbonent.getAll<CourierAbonent>(
        "ABN_CODE=@param1 AND ABN_TYPE IN ('ПФР', 'УДЦ') AND ABN_DELETED=0 AND ABN_BLOCKED=0",
        "ABN_ID DESC", code);

      return absList.Count > 0 ? absList[0] : null;
    }

    /// <summary>
    /// Попытка определения абонента-отправителя и тп.
    /// </summary>
    /// <param name="from">Имя отправителя, как оно распознано скачивателем почты</param>
    /// <param name="filename">имя сообщения, как оно распознано скачивателем почты</param>
    /// <param name="xMessageId">Опциональный заголовок сообщения</param>
    /// <param name="content">Контент почтового сообщения</param>
    /// <returns>Успех или нет</returns>
    protected virtual bool processIncoming(string from, string filename, string xMessageId, byte[] content)
    {
      try
      {
        CourierDocument doc = null;
        //парсим имя входящего сообщения по правилу 534-П
        string[] parts = filename.Split("_".ToCharArray());
        CourierAbonent sender = null;

        // Names with fewer than three underscore-separated parts, e.g. "X_Y.zip", are stored as
        // UtpDoc documents without a sender lookup.
        if (parts.Length < 3)
        {
          //какое-то бинарное сообщение
          doc = new CourierDocument(engine.getDBConnection(), engine);
          doc.init("UtpDoc", "", "", filename, "", CourierEngine.Instance.LocalOrganization.getMailServer().Id, currentAccount.Id, "PROCESSED");
        }
        else
        {
          // Whether or not the abonent is known locally, it goes through updateSenderInfo. An
          // unknown code becomes a ПФР template that the portal data may fill in.
          sender = getRemoteAbonentByFilename(filename);
          if (sender == null)
          {
            CourierAbonent senderTmpl = new CourierAbonent() { code = parts[0], type = "ПФР" };
            sender = updateSenderInfo(senderTmpl);
          }
          else
          {
            sender = updateSenderInfo(sender);
          }

          // An abonent with no database id is treated as not found, and the message is left
          // unprocessed.
          if (sender == null || sender.Id == 0)
          {
            writeToLog("Не найден абонент-отправитель по имени файла " + filename, "messagebox_warning");
            return false;
          }

          doc = initIncomingDocument(sender, filename);
        }

        doc.isIncoming = true;
        doc.transferDate = doc.createDate;

        RennefenLogger.info("SenderId=" + doc.senderAbnId + ", RecipientId=" + doc.receiverAbnId + ", LocalOrgId=" +
                          engine.LocalOrganization.Id + 
                          " dt_type=" + doc.docType + " dt_code=" + doc.Code);

        // In receive-without-processing mode, type, code and GUID are taken from the container
        // now, so the row inserted below already carries them.
        if (isRecieveWithNoProcessingMode())
        {
					if (PFREDOFileNameParser.isEDOPFRFileName(doc.filename))
					{
						PFREDOContainer cont = new PFREDOContainer(doc.filename, content,true);

						doc.docType = "СведПФР_ЭДО";
						doc.Code = cont.Docs[0].DocCode;
						doc.version = "";
						doc.typeId = doc.getDocType(doc.docType, doc.Code, doc.version);
						doc.GUID = cont.ExchangeId;
						doc.description = "Входящее сообщение СФР ЭДО";
						RennefenLogger.info("Определен тип как " + doc.docType + " " + doc.Code + " " + doc.version + " для ЭДОПФР");
					}
					else
					{
						UniFormatContainer container = createIncomingContainer(doc.filename, content);
						doc.docType = container.ExchangeType;
						doc.Code = container.TransactionType;
						doc.version = "";
						doc.typeId = doc.getDocType(doc.docType, doc.Code, doc.version);
						doc.GUID = container.ExchangeId;
						doc.description = "Входящее сообщение СФР";
						RennefenLogger.info("Определен тип как " + doc.docType + " " + doc.Code + " " + doc.version);
					}
        }

        //сохраняем документ в базе
        doc.insert();

        //сохраняем файл в хранилище
        ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
        // The file is stored under the document id, so the insert just before it must succeed
        // first.
        fileStore.writeFile(doc.Id, doc.filename+".zip", content);

        //выгружаем xml-заголовки документа для бухгалтерской сводки
        XmlDocument documentHeaders = doc.generateXmlHeaders();

        // The portal file name is stored as the MailAttachmentName header; the archive export
        // reads it back.
        XmlNode responseHeaderNode = doc.getDocumentXmlNode(documentHeaders);
        doc.addXmlDocHeader(responseHeaderNode, "MailAttachmentName", filename, true);

        // сохраняем информацию о заголовках
        doc.updateDocContentXML(documentHeaders);

        // вывод в журнал
        writeToLog("Загружено сообщение " + doc.filename);

        receivedDocuments.Add(doc);
        receivedMsgSubjects.Add(doc.description);

        // Linking failures are only logged, so the message still counts as received and is marked
        // read.
        try
        {
          linkToChainAndSetGroup(doc);
        }
        catch (Exception ex)
        {
          RennefenLogger.warn("Ошибка предварительного связывания и предоставления группы: " + ex.Message);
        }

        return true;
      }
      catch (Exception ex)
      {
        // Any failure is logged and shown, and false is returned so the caller leaves the message
        // unread.
        writeToLog("Ошибка загрузки сообщения " + filename + ": " + ex.Message, "no");
        engine.getGUI().showErrorMessage("Произошла ошибка обмена с порталом: " + ex.Message);
        RennefenLogger.error("Ошибка загрузки сообщения " + filename, ex);
        return false;
      }
    }

		protected override UniFormatContainer createIncomingContainer(string filename, byte[] containerBytes)
		{
			return new PFRUniContainer(filename, containerBytes);
		}

    protected override void afterIncomingMsgProcessed(CourierDocument doc)
    {
      receivedMsgSubjects.Add(doc.description);
    }

    /// <summary>
    /// Contragent data is refreshed through the portal client, which must already carry the account
    /// settings.
    /// </summary>
    protected override CourierAbonent updateSenderInfo(CourierAbonent sender)
    {
      return currentAccount.updateContragentInfo(client, sender);
    }
    #endregion 
  }
}
