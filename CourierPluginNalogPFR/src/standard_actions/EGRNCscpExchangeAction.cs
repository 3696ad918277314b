/*
 * Runs the CSCP mail exchange with the EGRN server for one account at a time, reusing the PFR
 * exchange flow of its base class and replacing its hooks. The server abonent is looked up through
 * the account's EGRN_SOS property and kept in sos. It supplies the host and port and is the sender
 * of every incoming file. Outgoing documents are limited to EGRUL and EGRIP types. Incoming files
 * are matched by the account's EGRN identifier in their name, turned into RECEIVED response
 * documents and handed to the plugin the engine picks for them. An optional account property lets
 * a session be skipped when nothing waits to be sent or answered.
 */
using System;
using System.Linq;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CSCPClient;
using System.IO;
using MelveLin.engine;
using CourierPluginNalogPFR.standard_plugins.egrul;

namespace CourierPluginNalogPFR.standard_actions {
	public class EGRNCscpExchangeAction : PfrCscpExchangeAction {

		#region поля класса

        /// <summary>
        /// Name of the account extension property that turns on the session-skipping check in
        /// isExchangeSessionNeeded when it equals "true" in any letter case.
        /// </summary>
        public static string EXT_SET_OPTIMIZE_EGRN_EXCHANGE = "OptimizeEGRNExchange";
		/// <summary>
		/// Setting key, read under the EGRN section, for how many days a sent query counts as
		/// fresh; the default is 7.
		/// </summary>
		public static string SETTING_FRESH_QUERY_DAYS = "FreshQueryDays";
		
		/// <summary>
		/// Server abonent set by fillCSCPServerData. getRemoteAbonentByFilename returns it, so it
		/// is null until that method has run.
		/// </summary>
		protected CourierAbonent sos = null;

		#endregion
		
		protected override bool IsExchangeWithUDCNeeded {
			get { return false; }
		}

		protected override string localOrganizationCode {
			get { return getAbonentEGRNId(currentAccount); }
		}

		protected override string DefaultRemoteOrgCode {
			get { return currentAccount.getExtProperty("EGRN_SOS"); }
		}

		#region инициализация параметров обменов

        protected override void initAuthParameters() {
            login = engine.getSetting("EGRNParams", "Login", "EGRUL_ORG");
            password = engine.getSetting("EGRNParams", "Password", "PASSWORD_PLACEHOLDER");
            ExchangeServerName = "Портал ЕГРН (" + engine.getSetting("EGRNParams", "Operator", "NWUDC") + ")";
        }

		//Статический метод - идентификатор абонента в ЕГРН
		public static string getAbonentEGRNId(CourierAbonent abonent) {
			// Builds code_KPP_uid. A 10-character code takes the КПП property, and any other
			// length gets nine zeros. Example: code 1234567890 with КПП 123456789 gives
			// 1234567890_123456789_ followed by the value from getEGRNJEUid. A 12-character code
			// gives code_000000000_ followed by that value.
			string egrn_id = abonent.code;
			if (abonent.code.Length == 10)
				egrn_id += "_" + abonent.getExtProperty("КПП");
			else
				egrn_id += "_000000000";
			egrn_id += "_" + CourierJEUtil.getEGRNJEUid(abonent);
			return egrn_id;
		}

		protected override bool isAbonentSuitable(CourierAbonent abn) {
			return !String.IsNullOrEmpty(abn.getExtProperty("EGRNPWD"));
		}
		
		protected override string getExtraFilterForOutcomingDocs() {
			return " AND DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE IN ('EGRUL', 'EGRIP'))";
		}

		protected override void fillCSCPServerData() {
			// The lookup throws when no active EGRN server abonent exists, so host and port are
			// set only for a server that was found.
			sos = getCSCPServerForEGRN(currentAccount);
			host = sos.getExtProperty("host");
			port = sos.getExtProperty("port");
		}
		
		protected override bool initExchangeEngine() {
			bool initSuccessful = base.initExchangeEngine();
			ExchServerDescription = "ЕГРН (CSCP)";
			// The name is built from host and port as they stand when this runs.
			ExchangeServerName = "Сервер обмена " + ExchServerDescription + " на " + host + ":" + port;
			return initSuccessful;

		}
		#endregion

        // 0044040 + 0060208 — Некорректно передаются в ЕГРН данные
        protected override bool isExchangeSessionNeeded() {
            // Trace: if the property is not "true", every run opens a session. If it is on, a
            // fresh unanswered query forces a session. Otherwise a mailbox-only run is skipped,
            // and a full run proceeds only if encrypted documents wait to be sent.
            bool optimizeExchange = currentAccount.getExtProperty(EXT_SET_OPTIMIZE_EGRN_EXCHANGE).Equals("true", StringComparison.OrdinalIgnoreCase);
            if(!optimizeExchange)
                return true;
            bool freshQueryExists = isFreshUnansweredQueryExists();
            if (checkMailboxOnly && !freshQueryExists)
                return false;
            return freshQueryExists || isSendingDocsNeeded();
		}
		
		protected bool isFreshUnansweredQueryExists() {
			int delta = engine.getIntSetting("EGRN", SETTING_FRESH_QUERY_DAYS, 7);
			// Counts EGRUL/EGRIP documents this account sent within the last delta days that are
			// still SENT with a null or empty extended state. In SQL Server, subtracting a number
			// from a date subtracts days.
			int cnt = DBHelper.executeScalar<int>(@"SELECT COUNT(*) FROM DOCS LEFT OUTER JOIN DOC_TYPES ON DOC_TYPE_ID=DT_ID 
            WHERE DOC_SENDER_ABN_ID=@param1 AND DOC_TRANSFER_DATE>(getDate()-@param2) AND DT_TYPE IN ('EGRIP', 'EGRUL') 
            AND DOC_STATE='SENT' AND (DOC_EXT_STATE IS NULL OR DOC_EXT_STATE='')", currentAccount.Id, delta);
			RennefenLogger.info("Неотвеченных запросов в ЕГРН: " + cnt + " при дельте в " + delta + " дней");
			return cnt > 0; 
		}
		
		protected bool isSendingDocsNeeded() {
            // Counts CRYPTED documents whose sender is the local organisation, narrowed by the
            // same EGRUL/EGRIP filter used for outgoing documents.
            return DBHelper.executeScalar<int>(
                "SELECT COUNT(*) FROM DOCS WHERE DOC_STATE='CRYPTED' AND DOC_SENDER_ABN_ID=@param1" +
                getExtraFilterForOutcomingDocs(),
                engine.LocalOrganization.Id
            ) > 0;
		}
		
		protected override bool receiveMail() {
			CSCPFileSystemWrapper fsw = new CSCPFileSystemWrapper(cscp);
            // Incoming files are read from RootFolder/EGRUL_Abonent/login, while
            // getServerOutcomingPath writes outgoing ones under RootFolder/login/EGRUL_Abonent.
            string rootPath = RootFolder + "/EGRUL_Abonent/" + login;
			receiveFilesFromFolder(rootPath);
			return true;
		}
		
		protected override string getServerOutcomingPath(CourierDocument doc) {
			return RootFolder + "/" + login + "/EGRUL_Abonent/" + getOutcomingFileName(doc);
		}
		
		public CourierAbonent getCSCPServerForEGRN(CourierAbonent abonent) {
			// Finds the server by the account's EGRN_SOS code among EGRN abonents that are neither
			// deleted nor blocked. The abonent argument only names the account in the error
			// message.
			CourierAbonent server = CourierAbonent.get<CourierAbonent>("ABN_CODE=@param1 and ABN_TYPE='ЕГРН' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", DefaultRemoteOrgCode);
			if (server == null)
                throw new Exception("Для абонента \"" + abonent.subjectIdentifier + "\" отсутствует транспортный сервер ЕГРН.");
			return server;
		}

		/**
		 * В ЕГРН имя имя файла-документа и контейнера совпадают
		 */
		protected override string getOutcomingFileName(CourierDocument doc) {
			return Path.GetFileNameWithoutExtension(doc.filename);
		}

		protected override CourierDocument initIncomingDocument(CourierAbonent sender, string filename) {
			CourierDocument incomingDoc = new CourierDocument(engine.getDBConnection(), engine);
			// The part before the first underscore becomes the document code, and the stored file
			// name is the incoming name with its extension replaced by .xml. For example,
			// AB_x_y.zip gives code AB and name AB_x_y.xml.
			string[] nameparts = filename.Split("_".ToCharArray());
			incomingDoc.init(nameparts[0], "RESPONSE", "1.0",  Path.GetFileNameWithoutExtension(filename) + ".xml", "Ответ на запрос в ЕГРН", sender.Id, currentAccount.Id, "RECEIVED");
			incomingDoc.isIncoming = true;
			// Incoming responses get a transfer date equal to their creation date.
			incomingDoc.transferDate = incomingDoc.createDate;
			return incomingDoc;
		}

		protected override CourierAbonent getRemoteAbonentByFilename(string[] nameparts) {
			// В имени файла входящего сообщения от ЕГРН отсутствует информация об отправителе, открытом файле и.т.п. (все равно у нмее один СОС - сервер обмена)
			return sos;
		}

		/// <summary>
		/// Wrapping the identifier in underscores requires it to appear between separators in the
		/// name, not at its very start or end.
		/// </summary>
		protected override bool isFileForAbonent(string filename) {
			// Проверим, чтобы в имени файла была наша организация
			return filename.Contains("_" + localOrganizationCode + "_");
		}
		
		/// <summary>
		/// Обработка входящих сообщений
		/// На данный момент от ЕГРН приходят только ответы на запросы, 
		/// запросы не приходят
		/// </summary>
		protected override void processIncomingMessage(CourierDocument doc, byte[] containerBytes) {
            RennefenLogger.info("Определен тип как " + doc.docType + " " + doc.Code + " " + doc.version);
			IExchangeDocPlugin plugin = engine.PluginsManager.getExchangeDocPlugin(doc);
            RennefenLogger.info("Плагин-обработчик: " + plugin.GetType().Name);

			bool succeeded = true;
			// The handler is chosen by the engine from the document. A false result from
			// processIncoming is only written to the log with the plugin's message and raises no
			// exception.
			succeeded = plugin.processIncoming(containerBytes);
			if (!succeeded) {
				writeToLog("Ошибка обработки сообщения " + doc.filename + ": " + plugin.getErrorMessageForIncoming(), "no");
			}
		}
	}
}
