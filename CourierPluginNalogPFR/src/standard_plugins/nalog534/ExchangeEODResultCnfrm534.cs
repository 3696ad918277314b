using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	/// Извещение о получении результата обработки (01_09), которое ExchangeEODResult534 готовит в ответ
	/// на извещение о вводе, уведомление об уточнении или об отказе: отправка в документообороте 01,
	/// транзакция 09, основной документ - извещение о получении (09).
	/// </summary>
	[CourierDocPlugin]
	public class ExchangeEODResultCnfrm534 : ExchangeDocPlugin534Base
	{
		protected override void init()
		{
			base.init();
			docType = "NALOG534IN";
			code = "01_09";

			exchangeTypeCode = "01";
			transactionType = "ИзвещениеРезультатОбработкиНП";
			transactionTypeCode = "09";

			mainDocTypeCode = "09";
			mainDocType = "извещениеОПолучении";
		}
	}
}
