/*
 * Adds a SEDO portal channel on top of the FSS exchange action. Documents of type "ФССЭДО" are
 * sent through FSSEDOClient, and the returned signatures and uuid are stored on the document.
 * Incoming messages are listed for interaction types 2 and 3, merged with a per-account pending
 * list kept on disk, then fetched one by one and handed to the document's exchange plugin.
 * initExchangeEngine and initAbonentAuthData must run first, because they set portalUrl, fssAbn
 * and client, which every send and receive path uses. The pending list is saved after each
 * message, so anything not received is retried on the next run and shown as a warning.
 */
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using DotRas;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace CourierPluginNalogPFR.standard_actions
{
	/// <summary>
	/// Exchange action whose SEDO-specific state is built during the init overrides below.
	/// </summary>
	public class FSSEDOExchangeAction : FSSExchangeAction
	{
		/// <summary>
		/// Created per account in initAbonentAuthData and used for every SEDO call.
		/// </summary>
		private FSSEDOClient client;
		/// <summary>
		/// Mail server abonent of the current account, used as the sender of incoming documents.
		/// </summary>
		private CourierAbonent fssAbn;
		private string portalUrl;

		protected override bool initExchangeEngine()
		{
			// Read before base init so it is available for ExchangeServerName below and for the
			// client built in initAbonentAuthData.
			portalUrl = standard_plugins.fss.SEDO.util.FSSEDOClient.getSEDOGateway();

			base.initExchangeEngine();

			// With description "X" the name becomes "Портал на <url> (X)"; an empty description
			// drops the parentheses.
			ExchangeServerName = $"Портал на {portalUrl}" + (string.IsNullOrEmpty(ExchServerDescription) ? ""
				: $" ({ExchServerDescription})");
			
			return true;
		}

		protected override void initAbonentAuthData()
		{
			base.initAbonentAuthData();

			fssAbn = currentAccount.getMailServer();

			// The last argument is true when this run only generates config or only checks the
			// mailbox.
			client = new FSSEDOClient(portalUrl, currentAccount, FSSEDOClient.EDOVersions.V20, generateConfigOnly || checkMailboxOnly);

			// Config is generated only when the config document exists and a portal URL was
			// obtained.
			if (generateConfigOnly && checkMailConfigXml != null && !string.IsNullOrEmpty(portalUrl))
			{
				RennefenLogger.infoDevMode($"Добавляем в файл конфигурации данные по аккаунту id={currentAccount.Id}, [{currentAccount.code}] [{currentAccount.Name}] {currentAccount.type}");

				generateXmlConfig();
			}
		}

		/// <summary>
		/// Appends an Account element named "Name(type)" with Host and Type attributes, holding a
		/// ready SOAP request for the message count.
		/// </summary>
		private void generateXmlConfig()
		{
			XmlNode accountNode = checkMailConfigXml.CreateElement("Account");
			checkMailConfigXml.DocumentElement.AppendChild(accountNode);
			XmlUtil.setAttrValue(accountNode, "Name", currentAccount.Name + "(" + currentAccount.type + ")");
			XmlUtil.setAttrValue(accountNode, "Host", portalUrl);
			XmlUtil.setAttrValue(accountNode, "Type", "FSSEDO");

			FSSGetCntMessageRequest request = new FSSGetCntMessageRequest(currentAccount);
			XmlDocument req = request.generateSOAPData();
			// Setting InnerXml replaces the element's children with the whole generated request.
			accountNode.InnerXml = req.OuterXml;
		}

		protected override bool sendDocument(CourierDocument doc)
		{
			// Only this document type goes through SEDO; every other type falls through to the
			// base exchange.
			if (doc.docType == "ФССЭДО")
			{
				currentServiceName = "СЭДО";
				return sendFSSEDODocument(doc);
			}
			else
				return base.sendDocument(doc);
		}

		private bool sendFSSEDODocument(CourierDocument doc)
		{
			string interactionType = doc.getHeader("InteractionType");
			string messageType = doc.getHeader("MessageType");
			RennefenLogger.infoDevMode("Отправляем документ " + doc.filename + " InteractionType=" + interactionType + " MessageType=" + messageType + " в СЭДО...");

			byte[] soapXML = doc.getDocContent();
			client.DoverGUID = doc.getHeader("DoverGUID");
			// Content is sent as stored; DoverGUID is set on the shared client before the call, so
			// it applies to this message.
			var putRes = client.putMessage(soapXML, interactionType, messageType, out FSSEDOSoapDebugInfo putResDebug);

			// The signed envelope is kept next to the document as filename + ".soap".
			CourierEngine.Instance.Filestore.writeFile(doc.Id, doc.filename + ".soap", putResDebug.SoapSignedContent);

			// Stored signatures are replaced by those from the signed envelope; Flags come from
			// the account certificate with the same thumbprint, or 0 if none matches.
			doc.deleteAllSignatures();
			foreach (var sig in putResDebug.Signatures)
			{
				Dictionary<string, string> info = ASN1Parser.parse(sig.cert.Subject);
				var currCert = currentAccount.getCertificateByThumbprint(sig.cert.Thumbprint);

				int flags = currCert == null ? 0 : currCert.SignRights;

				new CourierSignature()
				{
					CertThumbprint = sig.cert.Thumbprint,
					File = Encoding.UTF8.GetBytes(sig.XmlSignatureContent),
					DocId = doc.Id,
					FIO = ASN1Parser.getName(info),
					Flags = flags
				}.insertNoReturns();
			}

			doc.addDocHistoryItem("INFO", "MAIL", "Файлу присвоен идентификатор " + putRes.uuid);

			XmlNode node = doc.getDocumentXmlNode();
			// The uuid is written into the document XML and saved before the state moves to SENT
			// with a transfer date.
			doc.addXmlDocHeader(node, "Uuid", putRes.uuid, true);

			doc.updateDocContentXML(node.OwnerDocument);
			doc.updateDocStateWithDate("SENT", "DOC_TRANSFER_DATE");

			// Errors from putMessage are not caught here and propagate to the caller.
			return true;
		}

		protected override bool receiveMail()
		{
			var res = false;
			// The older exchange is skipped on a mailbox-only check; each channel's exceptions are
			// shown and swallowed, so one failing does not block the other.
			if (!checkMailboxOnly)
				try
				{
					res = res | base.receiveMail();
				}
				catch (Exception e)
				{
					CourierGUI.Instance.showErrorMessage("Ошибка получения почты СФР (старые форматы обмена)", e);
				}

			currentServiceName = "СЭДО";
			try
			{
				res = res | receiveMailSEDO();
			}
			catch (Exception e)
			{
				CourierGUI.Instance.showErrorMessage("Ошибка получения сообщения по СЭДО", e);
			}
			finally
			{
				// Runs in finally so the warning reflects the pending file even after a failed
				// receive.
				warnAboutPendingFSSEDOMessages();
			}

			return res;
		}

		private void warnAboutPendingFSSEDOMessages()
		{
			// Reads the same per-account file the receive loop writes; a missing file gives an
			// empty list and clears the warning.
			FSSMailListInfo infos = readPendingRcvMsgsList(Path.Combine(getPendingMsgsListDir(), getPendingRcvMsgsListFileName(currentAccount)));
			if (infos != null && infos.msgList?.Count > 0)
			{
				CourierGUI.Instance.addGenericWarning("FSS_EDO_MAIL_PENDING", "{Имеются " +
					TextUtils.verboseMsgNum(infos?.msgList.Count ?? 0) + ", не полученных с сервиса СЭДО.|#cc_warning} " +
					"Пожалуйста, получите их, нажав кнопку {Почта|#cc_action_MAIL}. " +
					"\r\nПри параллельной работе нескольких пользователей, другим пользователям той же организации СФР может уже не выдать эти сообщения!");
			}
			else
			{
				// ничего не висит - убираем с экрана
				CourierGUI.Instance.clearGenericWarning("FSS_EDO_MAIL_PENDING");
			}
		}

		private bool receiveMailSEDO()
		{
			FSSMailListInfo infos;

			var autoCheckSuccessful = false;
			try
			{
				// Type 2 is listed first; if the account has no registration number yet, the first
				// message's regNumSfr is stored.
				infos = client.getCntMessages("2").msgList;
				autoCheckSuccessful = true;

				if (string.IsNullOrEmpty(CourierAbonentFSSClient.getRegNumSFR(currentAccount)) && infos.msgList.Count > 0)
				{
					var regNumFromResp = infos.msgList[0].regNumSfr;
					if (!string.IsNullOrEmpty(regNumFromResp))
					{
						CourierAbonentFSSClient.setRegNumSFR(currentAccount, regNumFromResp);
						RennefenLogger.info("Прописали абоненту его Рег номер СФР: " + regNumFromResp);
					}
				}
			}
			catch (Exception e)
			{
				// On failure the list starts empty so type 3 messages can still be received.
				infos = new FSSMailListInfo();
				showErrorMessage($"Не удалось получить список входящих сообщений по типу взаимодействия 2: {e.Message}.\r\nПытаемся получить входящие по типу взаимодействия 3.");

				RennefenLogger.error("Ошибка получения списка входящих СЭДО по типу взаимодействия 2", e);
			}

			try
			{
				var infos2 = client.getCntMessages("3").msgList;
				// Type 3 results are appended; if this fails, the type 2 list is still processed.
				infos.msgList.AddRange(infos2.msgList);
			}
			catch (Exception e)
			{
				showErrorMessage($"Не удалось получить список входящих сообщений по типу взаимодействия 3: {e.Message}" +
					(autoCheckSuccessful ? ".\r\nСписок по типу взаимодействия 2 получен и будет обработан." : ""));

				RennefenLogger.error("Ошибка получения списка входящих СЭДО по типу взаимодействия 3", e);
			}

			int msgCount = 0;

			var pendingMsgs = readPendingRcvMsgsList(Path.Combine(getPendingMsgsListDir(), getPendingRcvMsgsListFileName(currentAccount)));
			// A mailbox check returns the server counts before the pending list is merged or
			// saved.
			if (checkMailboxOnly)
			{
				RennefenLogger.infoDevMode("Проверка ящика " + currentAccount.code + " на " + client.ServiceUrl + "...");
				return base.fillAutocheckResInfo(Convert.ToInt64(infos.msgList.Count), infos.msgList.Count);
			}

			// Pending entries with a uuid absent from the server list are re-added, so messages
			// listed earlier but never fetched are retried.
			foreach (var msg in pendingMsgs.msgList)
			{
				if (infos.msgList.Where(p => p.uuid == msg.uuid).Any())
					continue;

				writeToLog("В прошлый раз не получили " + msg.uuid + ", добавляем в список...", "documentinfo");
				infos.msgList.Add(msg);
			}

			// Saved before fetching, so an interrupted loop leaves every unfetched message on
			// disk.
			savePendingRcvMsgsList(infos);

			// Iterates over a copy because entries are removed from infos.msgList inside the loop.
			var msgs = infos.msgList.ToList();

			foreach (var fi in msgs)
				try
				{
					var fileName = generateFileName(fi);
					writeToLog("Получение сообщения " + fileName, "documentinfo");

					// The setting splits on ';' or ',', e.g. "A;B,,C" gives A, B, C; skipped types
					// leave the pending list without being fetched.
					var skipList = ((GenericArmEngine)engine).getSetting("FSS", "EDOSkipList").Split(";,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
					if (skipList.Contains(fi.messageType))
					{
						RennefenLogger.info($"Пропускаем сообщение с типом {fi.messageType}");
						infos.msgList.Remove(fi);
						savePendingRcvMsgsList(infos);
						continue;
					}

					var existingDoc = CourierDocument.get<CourierDocument>($"DOC_RECIPIENT_ABN_ID=@param1 AND DOC_FILENAME=@param2", new object[] { currentAccount.Id, fileName });
					// A stored document with PROCESSING_ERROR counts as absent, so it is fetched
					// again and processIncoming reuses its record.
					if (existingDoc?.state == "PROCESSING_ERROR")
					{
						RennefenLogger.warn($"Уже имеем в БД загруженный документ {fileName}, полученный с ошибкой. Пытаемся получить заново.");
						existingDoc = null;
					}

					if (existingDoc != null)
					{
						RennefenLogger.warn($"Уже имеем в БД загруженный документ {fileName}, пропускаем...");
						writeToLog($"Уже имеем в БД загруженный документ {fileName}, пропускаем...", "documentinfo");

						// In dev mode the user may re-request the message only to clear the unread
						// flag on the service; the response is not used.
						if (GenericArmEngine.devMode && CourierGUI.Instance.showWarningDlgYesNo($"В БД уже имеется файл {fileName}, {existingDoc.description} от {existingDoc.createDate.ToString()}.\r\nПопытаться заново пометить его полученным на сервисе СФР?", null))
						{
							FSSGetMessageResponse mail = client.getMessage(fi);
							var fileId = fi.uuid;
							RennefenLogger.info("Запросили сообщение заново, чтобы сбросить флаг непрочитанности на стороне СФР");
						}
					}
					else
					{
						FSSGetMessageResponse mail = client.getMessage(fi);
						var fileId = fi.uuid;

						if (!processIncoming(fi, mail))
							writeToLog($"Сообщение {fileName} обработано с ошибкой и нуждается в переобработке.", "messagebox_warning");
						msgCount++;
					}

					// Reached after a fetch or a duplicate skip; on exception the entry stays
					// pending for the next run.
					infos.msgList.Remove(fi);
					savePendingRcvMsgsList(infos);
				}
				catch (Exception e)
				{
					// Only an E_SEDO_3010 error on a message past its ExpireDate, confirmed by the
					// user, drops it; otherwise it stays queued.
					if (e.Message.Contains("E_SEDO_3010") && fi.ExpireDate < DateTime.Now && (CourierGUI.Instance as GenericArmGUI)
						.showWarningDlgYesNo($"Не удалось получить сообщение <{fi.uuid}>: {e.Message} по причине утраты актуальности ({fi.ExpireDate:dd.MM.yyyy HH:mm:ss})." +
						$"\r\nУдалить сообщение из очереди на получение (иначе, оно будет запрашиваться бесконечно)?"))
					{
						writeToLog($"Сообщение <{fi.uuid}>: {e.Message} утратило актуальность {fi.ExpireDate:dd.MM.yyyy HH:mm:ss}", "messagebox_warning");
						infos.msgList.Remove(fi);
						savePendingRcvMsgsList(infos);
					}
					else
					{
						RennefenLogger.error("Ошибка получения сообщения СЭДО", e);
						writeToLog($"Ошибка получения сообщения <{fi.uuid}>: {e.Message}");
					}
				}

			// Returns true even when individual messages failed, since their errors are caught
			// above.
			return true;
		}

		/// <summary>
		/// File name and subject come from the response's MailInfo; an earlier PROCESSING_ERROR
		/// record is reset to RECEIVED/UNREAD instead of inserting a duplicate.
		/// </summary>
		private bool processIncoming(FSSMailListInfo.FSSMailInfo mailInfo, FSSGetMessageResponse mail)
		{
			FSSMailListInfo.FSSMailInfo fi = mail.MailInfo;
			var docName = FSSEDOReference.getSubjectFSS(fi.messageType);
			var fileName = generateFileName(fi);

			var existingDoc = CourierDocument.get<CourierDocument>("DOC_RECIPIENT_ABN_ID=@param1 AND DOC_FILENAME=@param2 AND DOC_STATE='PROCESSING_ERROR'",
							new object[] { currentAccount.Id, fileName });
			if (existingDoc != null)
			{
				RennefenLogger.warn("Обнаружили существующий недообработанный документ " + fileName + "...");
				existingDoc.updateDocState("RECEIVED", "UNREAD");
			}
			else
			{
				existingDoc = new CourierDocument();
				// New incoming document: sender is the mail server abonent, recipient is the
				// current account.
				existingDoc.init("ФССЭДО", fi.messageType, "", fileName, docName, fssAbn.Id, currentAccount.Id, "RECEIVED");
				existingDoc.isIncoming = true;
				existingDoc.extState = "UNREAD";
				existingDoc.transferDate = DateTime.Now;
				existingDoc.insert();
			}

			return deployAndProcessFSSEDOMail(mailInfo, mail, existingDoc);
		}

		/// <summary>
		/// Headers come from the list entry, not the response; the response content is copied under
		/// the document node and also stored raw with its SOAP.
		/// </summary>
		private bool deployAndProcessFSSEDOMail(FSSMailListInfo.FSSMailInfo mailInfo, FSSGetMessageResponse mail, CourierDocument doc)
		{
			XmlDocument xmlDoc = doc.generateXmlHeaders();
			XmlNode root = doc.getDocumentXmlNode(xmlDoc);

			doc.addXmlDocHeader(root, "InteractionType", mailInfo.interactionType, true);
			doc.addXmlDocHeader(root, "Uuid", mailInfo.uuid, true);
			doc.addXmlDocHeader(root, "SubAbonentId", mailInfo.subAbonentId, true);
			doc.addXmlDocHeader(root, "MessageType", mailInfo.messageType, true);
			doc.addXmlDocHeader(root, "ConfirmNeeded", mailInfo.isConfirmNeeded.ToString(), true);
			// Dates use the form "05.03.2024 14:07:09".
			doc.addXmlDocHeader(root, "ExpiryDate", mailInfo.ExpireDate.ToString("dd.MM.yyyy HH:mm:ss"), true);
			doc.addXmlDocHeader(root, "MessageDate", mailInfo.messageDate.ToString("dd.MM.yyyy HH:mm:ss"), true);

			XmlDocument content = new XmlDocument();
			content.Load(new MemoryStream(mail.Content));
			XmlUtil.CopyNode(content.DocumentElement, root);

			doc.updateDocContentXML(xmlDoc);
			CourierEngine.Instance.Filestore.writeFile(doc.Id, doc.filename, mail.Content);
			CourierEngine.Instance.Filestore.writeFile(doc.Id, doc.filename + ".soap", Encoding.UTF8.GetBytes(mail.SoapXmlString));

			if (GenericArmEngine.devMode)
				File.WriteAllBytes(getPendingMsgsListDir() + "/" + doc.filename, mail.Content);

			receivedMsgSubjects.Add(doc.description);

			var p = engine.PluginsManager.getExchangeDocPlugin(doc);
			var res = true;
			try
			{
				// A thrown exception sets PROCESSING_ERROR, which makes the next receive fetch the
				// message again; a false return only leaves a log warning.
				res = p.processIncoming(mail.Content);
			}
			catch (Exception e)
			{
				res = false;
				doc.updateDocState("PROCESSING_ERROR", "");

				RennefenLogger.error("Ошибка обработки входящего сообщения", e);
				writeToLog("Ошибка обработки входящего сообщения <" + doc.filename + ">: " + e.Message);
			}

			return res;
		}

		/// <summary>
		/// recipientId 12, type T and uuid u give "FSSEDO_12_T_u.xml"; with the recipient id this
		/// name is the duplicate key in the database.
		/// </summary>
		public static string generateFileName(FSSMailListInfo.FSSMailInfo mi)
		{
			return "FSSEDO_" + mi.recipientId + "_" + mi.messageType + "_" + mi.uuid + ".xml";
		}

		public static string getPendingMsgsListDir()
		{
			return Application.StartupPath + "/FSS";
		}

		private void savePendingRcvMsgsList(FSSMailListInfo msgs)
		{
			savePendingRcvMsgsList(msgs, currentAccount);
		}

		/// <summary>
		/// The whole file is rewritten on each call; the folder is created if missing.
		/// </summary>
		public static void savePendingRcvMsgsList(FSSMailListInfo msgs, CourierAbonent abn)
		{
			var pendingMsgsDoc = new XmlDocument();
			var rootEl = XmlUtil.AppendNode(pendingMsgsDoc, "messages");
			foreach (FSSMailListInfo.FSSMailInfo msg in msgs.msgList)
				msg.writeToXml(rootEl);

			string pendingMsgsDir = getPendingMsgsListDir();
			Directory.CreateDirectory(pendingMsgsDir);

			byte[] z = XmlUtil.getXmlByteArray(pendingMsgsDoc, Encoding.UTF8, false, " ");
			File.WriteAllBytes(Path.Combine(pendingMsgsDir, getPendingRcvMsgsListFileName(abn)), z);
		}

		/// <summary>
		/// A missing file yields an empty list rather than null.
		/// </summary>
		public static FSSMailListInfo readPendingRcvMsgsList(string filename)
		{
			var res = new FSSMailListInfo();
			if (File.Exists(filename))
			{
				res = new FSSMailListInfo(filename);
			}
			return res;
		}

		/// <summary>
		/// One file per account id, e.g. id 5 gives "pendingRcvMsgs5.xml".
		/// </summary>
		public static string getPendingRcvMsgsListFileName(CourierAbonent abn)
		{
			return "pendingRcvMsgs" + abn.Id.ToString() + ".xml";
		}
	}
}
