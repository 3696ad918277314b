/*
 * Handles the Rosstat protocol notice service message by reusing the report exchange plugin with
 * code "4_4", the notice document type and transaction type "4".
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport {
	[CourierDocPlugin]
	public class ExchangeRSProtocolIzvPlugin : ExchangeRSOtchetPlugin {

		protected override void init() {
			docType = RSDocPlugin.RS_TYPE_PREFIX;
			code = "4_4";
			mainDocType = "извещениеОПолучении";
			addPackDescSignature = true;
			isServiceMsg = true;
			transactionType = "протоколИзвещение";
			transactionTypeCode = "4";
		}

	}
}
