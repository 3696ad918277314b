using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	///  Служебное сообщение "Извещение о результатах обработки запроса" 06_09
	/// </summary>
    [CourierDocPlugin]
    public class ExchangeIonEodResultCnfrm534: ExchangeIonDocPlugin534
    {
        /// <summary>
        /// Header for the 06_09 message is fixed here as exchange 06, transaction 09, main document
        /// code 08. It matches what ExchangeIonEodResult534 writes when confirming any main
        /// document whose code is not 05.
        /// </summary>
        protected override void init()
        {
            base.init();
            //
            docType = DOCTYPE534_IN_OUT;
            code = "06_09";
            //
            exchangeType = "ИОН";
			exchangeTypeCode = "06";
			transactionType = "ИзвещениеРезультатОбработкиНП";
			transactionTypeCode = "09";
            //
            mainDocType = "извещениеОПолучении";
			mainDocTypeCode = "08";
            //
            isServiceMsg = true; // временно для подтверждения выбирать дату последней отправки не из документов данного типа
            mainIncomingDocXsdFileName = IP_OTCH_XSD;

        }
    }
}
