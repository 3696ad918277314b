/*
 * Exchanges documents with a CSCP server. Outgoing containers are uploaded into per-recipient
 * folders, and incoming files are downloaded from the PFR section's folder and from each UDC's
 * folder, then turned into incoming documents. Only the exact base type looks at the HttpPortal
 * setting, and it may hand the whole run to PFRHttpExchangeAction. openExchangeSession needs the
 * host, port and credentials that initExchangeEngine sets. The send and receive methods need the
 * cscp client that the session opens, and closeExchangeSession releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelveLin.engine;
using MelveLin.network;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_actions;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_actions
{
	/// <summary>
	/// Обмен со страхователем ПФР через сервер ЦСЦП: контейнеры кладутся в каталог
	/// [корень]/[свой код]/[код получателя]/, входящие забираются из [корень]/[код участка ПФР]/[свой код]/
	/// (и из каталогов УДЦ). Сервер - абонент типа "Сервер CSCP" (свойства host и port).
	/// При включенном портале СОЭД (PFRParams/HttpPortal) обмен ПФР идет через портал.
	/// Наследники (Росстат, ЕГРН) меняют каталоги, авторизацию и разбор входящих.
	/// </summary>
	[Plugin]
	public class PfrCscpExchangeAction : StandardExchangeAction
	{
		/// <summary>
		/// fillCSCPServerData compares the account's mail server with this abonent type and also
		/// uses it in its fallback query.
		/// </summary>
		public const string CSCP_SERVER_TYPE = "Сервер CSCP";

		/// <summary>
		/// openExchangeSession creates this client and closeExchangeSession disposes it and resets
		/// it to null. The send and receive methods use it with no null check.
		/// </summary>
		protected ICSCPProtocol cscp = null;
		protected string host = "";
		protected string port = "";
		protected string login = "";
		protected string password = "";
		/// <summary>Корневой каталог обмена на сервере</summary>
		protected string RootFolder = "";

		/// <summary>Нужно ли забирать сообщения УДЦ</summary>
		protected virtual bool IsExchangeWithUDCNeeded
		{
			get { return true; }
		}

		/// <summary>Код своей организации в путях и именах файлов</summary>
		protected virtual string localOrganizationCode
		{
			get { return currentAccount.code; }
		}

		/// <summary>Код удаленной организации по умолчанию - участок ПФР</summary>
		protected virtual string DefaultRemoteOrgCode
		{
			get { return currentAccount.getExtProperty("КодУчасткаПФР"); }
		}

		/// <summary>Обмен самого ПФР (наследники Росстата и ЕГРН всегда работают по ЦСЦП)</summary>
		private bool isPFRExchange
		{
			// This is an exact type check, so every subclass gets false. Subclasses therefore keep
			// the CSCP transport, the base local abonent type and all abonents.
			get { return GetType() == typeof(PfrCscpExchangeAction); }
		}

		public override bool execute(CourierEngine engine, string parameter)
		{
			// The HttpPortal setting is read only for the exact base type. When that setting is
			// false, which is its default, the base CSCP flow runs.
			if (isPFRExchange && engine.getBoolSetting("PFRParams", "HttpPortal", false))
				return executeVia(new PFRHttpExchangeAction(), engine, parameter);
			return base.execute(engine, parameter);
		}

		/// <summary>
		/// Обмен другим транспортом с переносом его итогов в это действие
		/// </summary>
		private bool executeVia(StandardExchangeAction action, CourierEngine engine, string parameter)
		{
			// Caller flags are copied into the delegate before it runs, and its outcome fields are
			// copied back afterwards. Code that reads this action after execute therefore sees the
			// results of the portal run.
			action.dontHangUpModem = dontHangUpModem;
			action.ShowMsgBoxForResult = ShowMsgBoxForResult;
			action.isGUIFoldersUpdateNeeded = isGUIFoldersUpdateNeeded;
			action.isExchangeForAllConfirmed = isExchangeForAllConfirmed;
			action.checkMailConfigXml = checkMailConfigXml;
			bool res = action.execute(engine, parameter);
			ExchangeServerName = action.ExchangeServerName;
			checkMailBoxResultMsg = action.checkMailBoxResultMsg;
			ResultMsg = action.ResultMsg;
			sentMsgSubjects = action.sentMsgSubjects;
			receivedMsgSubjects = action.receivedMsgSubjects;
			isExchangeForAllConfirmed = action.isExchangeForAllConfirmed;
			ras = action.ras;
			return res;
		}

		protected override string getLocalAbonentType()
		{
			return isPFRExchange ? "Страхователь" : base.getLocalAbonentType();
		}

		protected override bool isAbonentSuitable(CourierAbonent abn)
		{
			return !isPFRExchange || abn.type == "Страхователь";
		}

		#region параметры сервера

		/// <summary>Логин - код организации, пароль - свойство ПарольCSCP</summary>
		protected virtual void initAuthParameters()
		{
			login = currentAccount.code;
			password = currentAccount.getExtProperty("ПарольCSCP");
		}

		/// <summary>
		/// Сервер ЦСЦП: почтовый сервер учетной записи, если он типа "Сервер CSCP", иначе первый такой абонент
		/// </summary>
		protected virtual void fillCSCPServerData()
		{
			CourierAbonent server = currentAccount.getMailServer();
			// The fallback is used when the account has no mail server or its mail server is of
			// another type. @param2 supplies false for both the deleted flag and the blocked flag.
			if (server == null || server.type != CSCP_SERVER_TYPE)
				server = CourierAbonent.get<CourierAbonent>("ABN_TYPE=@param1 AND ABN_DELETED=@param2 AND ABN_BLOCKED=@param2", CSCP_SERVER_TYPE, false);
			if (server == null)
				throw new Exception("Для абонента \"" + currentAccount.Name + "\" отсутствует транспортный сервер ЦСЦП.");
			host = server.getExtProperty("host");
			port = server.getExtProperty("port");
		}

		protected override bool initExchangeEngine()
		{
			initAuthParameters();
			fillCSCPServerData();
			ExchServerDescription = "ПФР (CSCP)";
			// host and port are filled by fillCSCPServerData just above, so the server name must
			// be built after that call.
			ExchangeServerName = "Сервер обмена " + ExchServerDescription + " на " + host + ":" + port;
			return true;
		}

		/// <summary>
		/// Клиент протокола ЦСЦП
		/// </summary>
		protected virtual ICSCPProtocol createCSCPProtocol()
		{
			return new CSCPProtocol();
		}

		protected override bool openExchangeSession()
		{
			setCurrentState("Соединение с сервером " + ExchangeServerName);
			// A new client is created for each session. Connect and Login errors reach the caller
			// with cscp already assigned, so closeExchangeSession can still dispose the client.
			cscp = createCSCPProtocol();
			cscp.Connect(host, port);
			cscp.Login(login, password);
			return true;
		}

		protected override void closeExchangeSession()
		{
			// Returns at once when no session was opened or the session was already closed.
			if (cscp == null)
				return;
			try
			{
				// A failure here is only logged, and if Logout throws, Disconnect is skipped.
				// Dispose and the reset to null run in every case.
				cscp.Logout();
				cscp.Disconnect();
			}
			catch (Exception ex)
			{
				RennefenLogger.warn("Ошибка завершения сессии ЦСЦП: " + ex.Message);
			}
			cscp.Dispose();
			cscp = null;
		}

		#endregion

		#region отправка

		/// <summary>Имя контейнера: [свой код]_[идентификатор получателя]_[GUID].zip</summary>
		protected virtual string getOutcomingFileName(CourierDocument doc)
		{
			// With local code A, recipient identifier B and GUID G, the name is A_B_G.zip. The
			// sender code comes first, matching how getRemoteAbonentByFilename reads the first '_'
			// part of an incoming name.
			return localOrganizationCode + "_" + PfrExchangeDocPlugin.getSubjectIdentifier(doc.getRecipient()) + "_" + doc.GUID + ".zip";
		}

		protected virtual string getServerOutcomingPath(CourierDocument doc)
		{
			// The folder uses the recipient's code, while the file name uses its subject
			// identifier. For example, root R, local code A and recipient code C give
			// R/A/C/A_B_G.zip.
			return RootFolder + "/" + localOrganizationCode + "/" + doc.getRecipient().code + "/" + getOutcomingFileName(doc);
		}

		protected override bool transferOutcomingDocuments(List<CourierDocument> docsToSend)
		{
			setCurrentState("Отправка " + docsToSend.Count + " " + TextUtils.getWordFlexyForNumber(docsToSend.Count, "сообщени", "я", "й", "й") + " на сервер " + ExchangeServerName);
			int index = 0;
			foreach (CourierDocument doc in docsToSend)
			{
				// Progress uses integer arithmetic, 100*index/Count, so with 3 documents it shows
				// 0, 33 and 66.
				updateCurrentState("Отправка сообщения " + (index + 1) + " из " + docsToSend.Count, 0, 100 * index / docsToSend.Count);
				byte[] content = engine.getFileStore().readFile(doc.Id, doc.filename + ".zip", true);
				// An empty or missing container throws, which stops the remaining sends. Documents
				// uploaded before it have already been passed to updateSentDocumentState.
				if (content == null || content.Length == 0)
					throw new Exception("Попытка отправки пустого контейнера " + doc.filename);
				string path = getServerOutcomingPath(doc);
				currentMsgSize = content.Length;
				cscp.SendFile(content, path);
				// Only the bare file name is recorded for the document, not the server folder.
				updateSentDocumentState(doc, Path.GetFileName(path));
				sentMsgSubjects.Add(doc.description);
				writeToLog("Отправлено сообщение " + doc.filename);
				index++;
			}
			return true;
		}

		#endregion

		#region получение

		protected override bool receiveMail()
		{
			// Incoming files sit in a folder named after the sender. The PFR section from
			// DefaultRemoteOrgCode is read first, then every non-deleted UDC abonent in ABN_ID
			// order.
			receiveFilesFromFolder(RootFolder + "/" + DefaultRemoteOrgCode + "/" + localOrganizationCode);
			if (IsExchangeWithUDCNeeded)
			{
				foreach (CourierAbonent udc in CourierAbonent.getAll<CourierAbonent>("ABN_TYPE=@param1 AND ABN_DELETED=@param2", "ABN_ID", "УДЦ", false))
					receiveFilesFromFolder(RootFolder + "/" + udc.code + "/" + localOrganizationCode);
			}
			return true;
		}

		/// <summary>Подходит ли файл учетной записи</summary>
		protected virtual bool isFileForAbonent(string filename)
		{
			return true;
		}

		protected virtual CourierAbonent getRemoteAbonentByFilename(string[] nameparts)
		{
			return getRemoteAbonentForCode(nameparts[0]);
		}

		protected virtual CourierAbonent getRemoteAbonentForCode(string code)
		{
			// Only non-deleted PFR or UDC abonents match. When several share a code, the highest
			// ABN_ID wins, and no match returns null.
			List<CourierAbonent> abns = CourierAbonent.getAll<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE IN ('ПФР', 'УДЦ') AND ABN_DELETED=@param2",
				"ABN_ID DESC", code, false);
			return abns.Count > 0 ? abns[0] : null;
		}

		protected override UniFormatContainer createIncomingContainer(string filename, byte[] containerBytes)
		{
			return new PFRUniContainer(filename, containerBytes);
		}

		/// <summary>
		/// Забрать файлы каталога сервера: каждый подходящий файл - входящий документ в состоянии RECEIVED
		/// с контейнером [имя].zip в хранилище; при проверке почты файлы только считаются
		/// </summary>
		protected void receiveFilesFromFolder(string serverPath)
		{
			// In check-only mode the folder is only listed and the names accepted by
			// isFileForAbonent are counted; nothing is downloaded or stored. A null listing counts
			// as zero.
			if (checkMailboxOnly)
			{
				string[] entries = cscp.ListDirectories(serverPath) ?? new string[0];
				int cnt = 0;
				foreach (string e in entries)
					if (isFileForAbonent(Path.GetFileName(e)))
						cnt++;
				fillAutocheckResInfo(0, cnt, true);
				return;
			}

			setCurrentState("Получение сообщений из " + serverPath);
			// Each call downloads into its own GUID-named temp folder. The finally block deletes
			// that folder even when ReceiveFiles throws, and a failed delete is ignored.
			string tmpDir = Path.Combine(Path.GetTempPath(), "cscp_" + TextUtils.getGUIDNoDashes());
			Directory.CreateDirectory(tmpDir);
			try
			{
				cscp.ReceiveFiles(serverPath, tmpDir);
				foreach (string file in Directory.GetFiles(tmpDir))
				{
					string filename = Path.GetFileName(file);
					if (!isFileForAbonent(filename))
						continue;
					try
					{
						// The first '_' part of the name is taken as the sender code, so
						// 'A_B_G.zip' gives 'A'. An unknown sender is logged and the file is
						// skipped.
						CourierAbonent sender = getRemoteAbonentByFilename(filename.Split('_'));
						if (sender == null)
						{
							writeToLog("Не найден абонент-отправитель по имени файла " + filename, ICON_WARN);
							continue;
						}
						CourierDocument doc = initIncomingDocument(sender, filename);
						// The document is inserted first, then its container is stored under
						// doc.Id as [filename].zip.
						doc.insert();
						engine.getFileStore().writeFile(doc.Id, doc.filename + ".zip", File.ReadAllBytes(file));
						receivedDocuments.Add(doc);
						receivedMsgSubjects.Add(String.IsNullOrEmpty(doc.description) ? filename : doc.description);
						writeToLog("Загружено сообщение " + filename);
					}
					catch (Exception ex)
					{
						// Errors are caught per file, so a bad file is logged and the rest of the
						// folder is still loaded.
						writeToLog("Ошибка загрузки сообщения " + filename + ": " + ex.Message, ICON_ERROR);
					}
				}
			}
			finally
			{
				try { Directory.Delete(tmpDir, true); }
				catch { }
			}
		}

		#endregion
	}
}
