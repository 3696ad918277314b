/*
 * Configures the incoming broadcast message type "3_1" (exchange type 3, transaction type 1). It
 * is not a service message and its main content type is "plain1251". The incoming description is
 * the subject prefixed with "Рассылка ОГС: ".
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
	/// <summary>
	/// Плагин для работы с <b>Рассылкой</b>.
	/// </summary>
	[CourierDocPlugin]
	public class ExchangeRSRassylkaPlugin : ExchangeRSLetterOGSPlugin {
		protected override void init() {
			docType = RSDocPlugin.RS_TYPE_PREFIX;
			code = "3_1";
			mainDocType = "рассылка";
			mainDocContentType = "plain1251";
			exchangeType = "рассылка";
			exchangeTypeCode = "3";
			transactionType = "рассылка";
			transactionTypeCode = "1";
			isServiceMsg = false;
		}
		protected override string generateDescriptionForIncoming(MelveLin.transport.UniFormatContainer container) {
			return "Рассылка ОГС: " + subject;
		}
	}
}
