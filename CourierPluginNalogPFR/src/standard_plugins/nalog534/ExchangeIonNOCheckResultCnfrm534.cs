using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	///  Служебное сообщение "Извещение о результатах приема" 06_06
	/// </summary>
    [CourierDocPlugin]
    public class ExchangeIonNOCheckResultCnfrm534: ExchangeIonDocPlugin534
    {
        /// <summary>
        /// Header for the 06_06 message is exchange 06, transaction 06, main document code 08. It
        /// matches what ExchangeIonNOCheckResult534 and ExchangeIonEodResult534 write when they
        /// confirm a receipt or refusal.
        /// </summary>
        protected override void init()
        {
            base.init();
            //
            docType = DOCTYPE534_IN_OUT;
            code = "06_06";
            //
            exchangeType = "ИОН";
			exchangeTypeCode = "06";
			transactionType = "ИзвещениеРезультатПриемаНП";
			transactionTypeCode = "06";
            //
            mainDocType = "извещениеОПолучении";
			mainDocTypeCode = "08";
            //
            isServiceMsg = true; // временно для подтверждения выбирать дату последней отправки не из документов данного типа

        }
    }
}
