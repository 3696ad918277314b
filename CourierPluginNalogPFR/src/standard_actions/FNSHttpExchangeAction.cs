/*
 * Exchanges documents with a tax portal over HTTP through an SOEDHttpPortalClient, built on the
 * base mail exchange action. For sending, transferOutcomingDocuments configures the client and
 * passes each document to sendDocument, which reads the stored zip, checks its size and posts it.
 * Documents the portal refuses are kept in rejectedByPortal and skipped by later sends of the same
 * instance. For receiving, receiveMail lists and downloads messages, and processIncoming finds the
 * sender and stores a new document; a message is marked read only when that succeeds.
 * setHttpClientSettings must run before client calls, because it loads the URL, credentials and
 * chunk size from the current account.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.network;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.updates;
using Courier.NET.Utils;
using CourierPluginNalogPFR.standard_plugins.nalog534;

namespace CourierPluginNalogPFR.standard_actions
{
	[Plugin]
	public class FNSHttpExchangeAction : Nalog534MailExchangeAction
	{
		/// <summary>
		/// One client serves both sending and receiving; its settings and progress callback are
		/// reassigned at the start of each pass.
		/// </summary>
		protected SOEDHttpPortalClient client = new SOEDHttpPortalClient();
		protected string portalUrl;
		/// <summary>
		/// Document ids the portal failed to accept. The set only grows, so a failed document stays
		/// skipped for the life of this action instance.
		/// </summary>
		protected HashSet<int> rejectedByPortal = new HashSet<int>();

		protected override bool initExchangeEngine()
		{
			bool result = base.initExchangeEngine();
			portalUrl = CourierAbonentNP.getPortalUrl (currentAccount);
			// The description is appended in parentheses only when it is non-empty; otherwise the
			// name is just "Портал" plus the URL.
			ExchangeServerName = "Портал " + portalUrl + (string.IsNullOrEmpty (ExchServerDescription) ? "" : " (" + ExchServerDescription + ")");
			return result;
		}

		protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
		{
			UpdatesLoader.setProxySettings ();

			client.OnTransferProgress = UpdateTransferProgress;
			setCurrentState(string.Format("Отправка {0} {1} [{2}] на сервер {3}", docsToSend.Count, TextUtils.getWordFlexyForNumber(docsToSend.Count, "сообщени", "я", "й", "й"), login, portalUrl));
			setHttpClientSettings();
			int totalSent = 0;
			bool success = true;
			foreach (CourierDocument doc in docsToSend)
			{
				if (rejectedByPortal.Contains(doc.Id)) {
					RennefenLogger.info ("Пропускаем ранее отфутболенный в этой сессии документ " + doc.filename);
					continue;
				}

				// Progress counts sent documents, not loop position, so skipped or failed
				// documents do not advance it; 3 sent of 8 gives 100*3/8 = 37 by integer division.
				// An empty list never enters the loop, so the division cannot see zero.
				updateCurrentState("Отправка сообщения " + totalSent + " из " + docsToSend.Count, 0, 100 * totalSent / docsToSend.Count);
				if(sendDocument (doc)) {
					totalSent++;
				}
				else {
					success = false;
					try { rejectedByPortal.Add (doc.Id); } catch {}
					// The prompt depends on the sent count, not on position: with 5 documents and
					// 4 already sent, totalSent is not below 4, so the loop just continues without
					// asking.
					if (totalSent < docsToSend.Count - 1 && ! CourierGUI.Instance.showWarningDlg ("Продолжить отправку оставшихся документов, несмотря на ошибку?")) {
						break;
					}
				}
			}
			// False if any document failed in this pass, even when others were sent; previously
			// rejected documents that were skipped do not affect it.
			return success;
		}

		protected override string getLocalAbonentType()
		{
			return "НП";
		}

		protected override long getCurrentMessageSize()
		{
			return client.currentMsgSize;
		}

		protected virtual void setHttpClientSettings ()
		{
			portalUrl = CourierAbonentNP.getPortalUrl (currentAccount);
			client.Url = portalUrl;
			client.Email = currentAccount.email;
			client.Password = password;
			// Defaults to 256 * 1024 = 262144 bytes when the setting is absent.
			client.MaxChunkSize = engine.getIntSetting ("MailServer", "MaxChunkSize", 256 * 1024);
		}

		protected override void generateXmlConfig()
		{
			XmlNode account = checkMailConfigXml.CreateElement("Account");
			checkMailConfigXml.DocumentElement.AppendChild(account);

			XmlUtil.setAttrValue(account, "Name", currentAccount.Name);
			// This local hides the field, so generating the config does not change the field's
			// portalUrl.
			string portalUrl;
			XmlUtil.setAttrValue(account, "Host", portalUrl = CourierAbonentNP.getPortalUrl (currentAccount));

			XmlUtil.setAttrValue(account, "Email", currentAccount.email);
			// The password is passed through encodePassword before it is written to the XML config.
			XmlUtil.setAttrValue(account, "Pwd", DBLoginForm.encodePassword(password));
			XmlUtil.setAttrValue (account, "IsGP3", GP3MigratorHelper.isNewGP3Account (currentAccount.email).ToString ());
			XmlUtil.setAttrValue(account, "Type", "PORTAL");
		}

		//отправить письмо
		protected virtual bool sendDocument(CourierDocument doc)
		{
			// Returns true only when the portal answers with a non-null accept document. Any
			// exception, including the empty-attachment one below, is shown in an error dialog and
			// turned into false, so the caller handles both cases alike.
			try {
				IExchangeDocPlugin exchDocPlugin = engine.PluginsManager.getExchangeDocPlugin(doc);
				RennefenLogger.info("При генерации сообщения используем плагин " + exchDocPlugin.GetType().FullName + ". Тип документа " + doc.docType + " Код " + doc.Code);

				byte[] attachment = CourierEngine.Instance.getFileStore().readFile(doc.Id, doc.filename + ".zip", true);
				if (attachment.Length == 0) throw new Exception ("Попытка отправки пустого вложения!");

				// A failed size check returns false without the error dialog.
				if (! checkMsgSize (doc, attachment.Length)) return false;

				string attName = exchDocPlugin.generateAttachmentName(doc);

				string body = "";
				string xSubject = "KND: " + doc.getHeader ("КНД");
				XmlDocument acceptMsg = client.PostMessage(attName, (exchDocPlugin as DefaultExchangeDocPlugin).setXMessageId(doc.GUID), getRecipientEmail(doc), attachment, out body, 0, "", xSubject);
				// Text returned by the portal is saved as a WARN history entry whether or not the
				// message was accepted.
				if (!string.IsNullOrEmpty(body)) {
					doc.addDocHistoryItem("WARN", "MAIL", body);
				}
				if (acceptMsg != null) {
					updateSentDocumentState(doc, attName);
					sentMsgSubjects.Add (generateSubject (attName));

					string n = exchDocPlugin.getNoticeAfterExchange();
					if (!string.IsNullOrEmpty(n)) ExtraNoticeMsg += n + "\r\n";
					exportToNorravelIfNeeded(doc);

					if (CourierEngine.CorporateMode) CourierPluginNalogPFR.Utils.NBOAutoExportUtil.autoExportDocument(currentAccount, doc);
					return true;
				}
				RennefenLogger.warn("Документ не отправлен, причина должна уже быть в логах.");
				return false;
			}
			catch (Exception e2) {
				((CourierGUI)CourierGUI.Instance).showErrorMessage("Ошибка отправки документа " + doc.filename + " на сервер", e2);
				return false;
			}
		}

		protected virtual string getRecipientEmail(CourierDocument doc)
		{
			return doc.recipient.email;
		}

		protected override bool exchange(CourierEngine engine, bool doSendMail, bool doReceiveMail)
		{
			bool res = base.exchange(engine, doSendMail, doReceiveMail);
			// Runs after the base exchange whatever its result, so pending documents are exported
			// even after a failed pass.
			if (CourierEngine.CorporateMode) CourierPluginNalogPFR.Utils.NBOAutoExportUtil.autoExportPendingDocs(currentAccount);
			return res;
		}

		protected override bool receiveMail ()
		{
			setHttpClientSettings();
			UpdatesLoader.setProxySettings ();

			// Mailbox-check mode only fetches the message count and total size; nothing is
			// downloaded or marked read.
			if (checkMailboxOnly) {
				long totalSize = 0;
				int totalMsgs = 0;
				RennefenLogger.infoDevMode("Проверка ящика " + client.Email + " на " + client.Url + "...");
				client.GetMessageStat(out totalMsgs, out totalSize);
				return fillAutocheckResInfo(totalSize, totalMsgs);
			}
			
			client.OnTransferProgress = UpdateTransferProgress;
			setCurrentState("Получение списка входящих сообщений...");
			List<HttpMsgInfo> msgList = client.GetMessageList();
			int processedTotal = 0;
			foreach (HttpMsgInfo mi in msgList)
			{
				updateCurrentState("Получение сообщения " + processedTotal + " из " + msgList.Count, 0, 100 * processedTotal / msgList.Count);
				byte[] att = client.getMessage(mi.Id, mi.Filename);
				// A null attachment means the download failed; the user may stop, otherwise the
				// loop moves on to the next message.
				if (att == null) {
					if (! CourierGUI.Instance.showWarningDlg ("Продолжить получение остальных входящих сообщений (если имеются)?")) 
						break;
				}
				else  {
					// Marking read only after successful processing leaves unaccepted messages on
					// the server, so they are offered again on the next receive.
					if (processIncoming(mi.From, mi.Filename, mi.ExchangeId, att, "")) {
						client.MarkMessageRead (mi.Id, mi.Filename);
						processedTotal++;
					}
				}
			}
			return true;
		}

		protected virtual bool processIncoming (string from, string attName, string xMessageId, byte[] attBytes, string body = null)
		{
			string newMessageSubject = generateSubject(attName);
			CourierAbonent sender = findSender(attName, from);
			// Returning false here keeps the message unread on the portal, as the warning text
			// tells the user.
			if (sender == null) {
				RennefenLogger.warn("Не обнаружили отправителя для входящего документа " + attName);
				CourierGUI.Instance.showWarningMessage("Не удалось принять сообщение от " + from + ".\r\nОбычно это связано с отсутствием абонента-отправителя в клиентской БД.\r\nДанное письмо НЕ БУДЕТ удалено с сервера до тех пор, пока Вы не сможете его принять. Обратитесь в Техническую Поддержку за консультацией.");
				return false;
			}
			else {
				sender = updateSenderInfo (sender);

				refreshRegInfoForTNO (client, attName);

				ICourierFilestore fileStore = engine.getFileStore();
				CourierDocument newDoc = initIncomingDocument(sender, attName);
				newDoc.description = newMessageSubject;
				newDoc.GUID = xMessageId;
				// Null bytes switch to a PLAINTEXT document whose content comes from the body
				// instead of an attachment.
				if (attBytes != null) 
				{
					newDoc.insert();
					fileStore.writeFile(newDoc.Id, newDoc.filename + ".zip", attBytes);
					
					createTextContentFromMsg(newDoc, "", newMessageSubject);
					string n = engine.PluginsManager.getExchangeDocPlugin(newDoc).getNoticeAfterExchange();
					if (!string.IsNullOrEmpty(n)) ExtraNoticeMsg += n + "\r\n";
				}
				else {
					newDoc.docType = "PLAINTEXT";
					newDoc.typeId = newDoc.getDocType(newDoc.docType, "", "");
					newDoc.insert();
					
					// When the body has "?????" after its first character, the raw message source
					// is used instead, cut to the text after the first blank line (p + 4 skips the
					// CRLF CRLF separator).
					if (body.IndexOf ("?????") > 0) {
						body = currentMsgSource;
						int p = body.IndexOf("\r\n\r\n");
						if (p > 0) body = body.Substring(p + 4);
					}
					// The text is stored as Windows-1251 bytes under the same ".zip" file name
					// used for attachments.
					fileStore.writeFile(newDoc.Id, newDoc.filename + ".zip", System.Text.Encoding.GetEncoding(1251).GetBytes(body));
					
					createTextContentFromMsg(newDoc, body, newMessageSubject);
				}
					
				XmlDocument xDoc = new XmlDocument();
				xDoc.LoadXml(newDoc.getDocContentXML());
				//сохраняем имя вложения
				newDoc.addXmlDocHeader(newDoc.getDocumentXmlNode(xDoc), "MailAttachmentName", attName, true);
				newDoc.updateDocContentXML(xDoc);
				
				receivedMsgSubjects.Add(newMessageSubject);
				receivedDocuments.Add(newDoc);
				
				// Linking errors are only logged; the document has already been counted as
				// received.
				try {
					linkToChainAndSetGroup (newDoc);
				}
				catch (Exception eee) {
					RennefenLogger.warn ("Ошибка предварительного связывания и предоставления группы: " + eee.Message);
				}

				return true;
			}
		}

		/// <summary>
		/// Refreshes registration data for the sender's tax office when the UpdateTNORegInfo
		/// setting is on. The attachment name is split on '_': part 4 is the sender code and part 2
		/// the recipient code, so "a_b_1234_c_5678" gives sender 5678 and recipient 1234. Names
		/// with fewer than five parts, codes not exactly four characters long, equal codes or codes
		/// already cached are skipped.
		/// </summary>
		static void refreshRegInfoForTNO(SOEDHttpPortalClient client, string attName)
		{
			try {
				if (CourierEngine.Instance.getBoolSetting ("MailServer", "UpdateTNORegInfo", false)) {
					string[] attNameParts = attName.Split('_');
					if (attNameParts.Length < 5)
						return;
					string senderTno = attNameParts[4];
					string recipientTno = attNameParts[2];
					
					if (senderTno.Length != 4 || recipientTno.Length != 4 || senderTno == recipientTno || 
					    CourierAbonent.UpToDateRegInfoContragents.Contains ("НО_" + senderTno))
						return;

					RennefenLogger.info ("Обновляем информацию по ТНО " + senderTno + "...");
					CourierAbonent tno = CourierAbonent.addOrUpdateAbonent (client, senderTno, "НО", "НО", null);
					if (tno != null)
					{
						// Caching only on a non-null result means a failed lookup is retried for
						// the next message. The cache key is the "НО_" prefix plus the code.
						CourierAbonent.UpToDateRegInfoContragents.Add ("НО_" + tno.code);
					}
				}
			}
			catch (Exception ee) {
				RennefenLogger.warn ("Ошибка обновления рег. информации по ТНО: " + ee.Message);
			}
		}

		protected override CourierAbonent updateSenderInfo (CourierAbonent sender)
		{
			try {
				// On failure the user is warned, but the same sender is still returned so
				// processing of the message continues.
				currentAccount.updateContragentInfo (client, sender);
				return sender;
			}
			catch (Exception eee) {
				RennefenLogger.error("Ошибка обновлния информации о контрагенте " + sender.Name, eee);
				CourierGUI.Instance.showWarningMessage("При обновлении информации о контрагенте '" + sender.Name + "' произошла ошибка:\r\n"
                       +eee.Message + 
				                                   "\r\nДокументооборот будет продолжен, но в случае, если у данного контрагента изменился набор сертификатов, то возможны ошибки при обработке входящих сообщений.");
				return sender;
			}
		}

		protected virtual CourierAbonent findSender (string attName, string from)
		{
			string[] attNameParts = attName.Split ("_".ToCharArray ());
			List<CourierAbonent> senders;
			string codeSearchDescr = "";
			// With more than three name parts, part 1 is matched against the abonent code together
			// with the email; otherwise only the email is used.
			if (attNameParts.Length > 3) {
				//если указан ИНН, то ищем сначала по email + ИНН
				string inn = attNameParts[1];
				senders = CourierAbonent.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_CODE=@param2 AND ABN_DELETED=0 ", "", from, inn);
				codeSearchDescr = " и идентификатором '" + inn + "'";
			}
			else {
				//в вебклиенте маловероятно, чтобы в ящике сосуществовали корректные и некорректные письма, зато корректность вызывает большие сомнения
				senders = CourierAbonent.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_DELETED=0 ", "", from);
			}
			if (senders.Count == 0) {
				writeToLog ("Не удалось найти абонента с email '" + from + "'" + codeSearchDescr + ".", "no");
				return null;
			}
			// With several matches, the first row returned by getAll is used.
			return senders[0];
		}

		protected virtual string generateSubject (string attName)
		{
			return FNS534References.getSubject534(attName);
		}

		protected override bool isAbonentSuitable(CourierAbonent abn)
		{
			bool isFnsPortalAccount = engine.getBoolSetting("MailServer", "HttpPortal", false);
			// When the HttpPortal setting is off, no abonent is suitable for this action.
			if (!isFnsPortalAccount)
				return false;
			// Abonents whose OnlyFSS property is "true" (any letter case) are excluded even when
			// they otherwise qualify for the portal.
			return !abn.getExtProperty ("OnlyFSS").Equals ("true", StringComparison.OrdinalIgnoreCase) && Nalog534MailExchangeAction.isAccountForPortal (abn);
		}
	}
}
