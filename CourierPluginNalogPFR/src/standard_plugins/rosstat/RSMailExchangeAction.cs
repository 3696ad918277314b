/*
 * Handles mail exchange for Rosstat on top of the 534 mail exchange action. It finds the exchange
 * server abonent by the domain of the account's Rosstat email and takes the SMTP login data from
 * the same property. It also limits outgoing documents to Rosstat types and creates incoming
 * documents whose code comes from the parsed file name. getServerForRosstat resolves a transport
 * server abonent from the prefix of a subject identifier.
 */
using System;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using MelveLin.transport;
using Courier.NET.standard_plugins.pfr;
using MelveLin;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
	[Plugin]
	public class RSMailExchangeAction:Nalog534MailExchangeAction {

		protected override CourierAbonent getMailServerAbn() {
			CourierAbonent imp = currentAccount;

			return getMailServerForRosstat(imp);
		}

		public static CourierAbonent getMailServerForRosstat(CourierAbonent abonent) {
			string rsmail = abonent.getExtProperty("РосстатEmail");
			if (String.IsNullOrEmpty(rsmail)) {
				RennefenLogger.warn("Отсутствует емейл Росстата для " + abonent.code + " " + abonent.Name);
				throw new Exception("Email для оператора Росстат не задан - возможно, Вы не ввели данные, либо не зарегистрированы в этой системе!");
			}
			int ind = rsmail.IndexOf("@");
			if (ind < 0) {
				RennefenLogger.warn("Неверный емейл Росстата для " + abonent.code + " " + abonent.Name);
				throw new Exception("У абонента не задан email для оператора Росстат, либо он некорректен (отсутствует домен), из-за чего невозможно получить данные Сервера Обмена!");
			}
			// выделили домен в отдельную переменную
			String domain = rsmail.Substring(ind);

			CourierAbonent serverAbonent = AGenericDBRecord.get<CourierAbonent>("ABN_EMAIL like @param1 and ABN_TYPE='СОЭД' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", new object[] { "%" + domain });
			if (serverAbonent == null) {
				RennefenLogger.warn("Емейл Росстата с неизвестным доменом (не найти СОЭД) для " + abonent.code + " " + abonent.Name);
				throw new Exception("Для абонента c email \"" + rsmail + "\" отсутствует почтовый сервер Росстат, поэтому его невозможно открыть на редактирование. "
					+ " Создайте абонента типа СОЭД с доменным именем \"" + domain + "\", соответствующим данному абоненту.");
			}

			return serverAbonent; // если дошли до сюда - все получилось!
		}

		protected override bool initExchangeEngine() {
			ExchServerDescription = "Росстат";

			return initExchangeEngineBase();
		}

		/// <summary>
		/// The login is the part of the Rosstat email before "@", or the whole value when "@" is
		/// absent or first; the password comes from the "ПарольРосстат" property.
		/// </summary>
		protected override void initAbonentAuthData() {
			senderEmail = currentAccount.getExtProperty("РосстатEmail");
			login = senderEmail;
			senderName = currentAccount.Name;
			smtpMessage = new MelveLin.network.SimpleSMTPMessage(senderEmail, senderName);
			if (login.IndexOf("@") > 0) login = login.Substring(0, login.IndexOf("@"));
			password = currentAccount.getExtProperty("ПарольРосстат");
		}

		/// <summary>
		/// For a subject identifier "prefix.okpo" the server is the active "Сервер CSCP" abonent
		/// whose code equals the text before the first dot; a missing or leading dot throws.
		/// </summary>
		public static CourierAbonent getServerForRosstat(CourierAbonent abonent) {
			int ind = abonent.subjectIdentifier.IndexOf(".");
			if (ind <= 0) throw new Exception("Неверно сформирован идентификатор субъекта (" + abonent.subjectIdentifier + ") - должен выглядеть как [префикс СОС].[ОКПО]");
			var prefix = abonent.subjectIdentifier.Substring(0, ind);
			CourierAbonent serverAbonent = AGenericDBRecord.get<CourierAbonent>("ABN_CODE=@param1 and ABN_TYPE='Сервер CSCP' AND ABN_DELETED=0 AND ABN_BLOCKED=0 ", new object[] { prefix });
			if (serverAbonent == null) {
				throw new Exception("Для абонента \"" + abonent.subjectIdentifier + "\" отсутствует транспортный сервер Росстат.");
			}
			return serverAbonent;
		}

		/// <summary>
		/// Restricts outgoing documents to types starting with the Rosstat prefix, which is
		/// inserted into the SQL text directly.
		/// </summary>
		protected override string getExtraFilterForOutcomingDocs() {
			return   " AND DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE LIKE '" + RSDocPlugin.RS_TYPE_PREFIX + "%')";
		}

		/// <summary>
		/// In the new format, type and code come from the file name. If parsing fails, an
		/// error is shown and the exception is passed on, so no document is created.
		/// </summary>
		protected override CourierDocument initIncomingDocument(CourierAbonent sender, string filename) {
			if (oldFormat) {
				return base.initIncomingDocument(sender, filename);
			} else {
				Filename534Parser fnparser = createFilenameParser();
				
				try {
					fnparser.parse(filename);
				} catch (Exception e) {
					GenericArmGUI.getInstance().showErrorMessage("Фатальная ошибка приема и внесения в БД сообщения ввиду невозможности разбора!\r\nПри необходимости, запросите копию в Центре поддержки клиентов!", e);
					throw;
				}

				// The code joins the exchange and transaction type codes from the name, so "4" and
				// "2" give "4_2", the code of the OGS notice plugin. The transfer date is set to
				// the creation date.
				CourierDocument ndoc = new CourierDocument(engine.getDBConnection(), engine);
				ndoc.init(RSDocPlugin.RS_TYPE_PREFIX, fnparser.ExchangeTypeCode + "_" + fnparser.TransactionTypeCode, "", filename, "", sender.Id, currentAccount.Id, "RECEIVED");
				ndoc.isIncoming = true;
				ndoc.transferDate = ndoc.createDate;
				return ndoc;
			}
		}

		protected override Filename534Parser createFilenameParser() {
			return new RSFilenameParser();
		}

	}
}
