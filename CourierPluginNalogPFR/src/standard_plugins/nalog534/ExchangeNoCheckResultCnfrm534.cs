/*
 * Declares the 01_06 acceptance notice for exchange 01 in NALOG534IN, with "извещениеОПолучении"
 * code 09 as the main document; init does not call base.init.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	[CourierDocPlugin]
	public class ExchangeNoCheckResultCnfrm534 : ExchangeDocPlugin534Base
	{
		protected override void init()
		{
			docType = "NALOG534IN";
			code = "01_06";

			exchangeTypeCode = "01";
			transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";

			mainDocTypeCode = "09";
			mainDocType = "извещениеОПолучении";
		}

		
	}
}
