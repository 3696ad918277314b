using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	/// Извещение о получении подтверждения даты отправки (01_11), которое ExchangeSOSDeliveryCnfrm534 готовит
	/// в ответ на подтверждение спецоператора: отправка в документообороте 01, транзакция 11, основной
	/// документ - извещение о получении (09).
	/// </summary>
	[CourierDocPlugin]
	public class ExchangeSOSDeliveryCnfrmNp534 : ExchangeDocPlugin534Base
	{
		protected override void init()
		{
			base.init();
			docType = "NALOG534IN";
			code = "01_11";

			exchangeTypeCode = "01";
			transactionType = "ИзвещениеПодтверждениеНП";
			transactionTypeCode = "11";

			mainDocTypeCode = "09";
			mainDocType = "извещениеОПолучении";
		}
	}
}
