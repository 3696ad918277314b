/*
 * Configures the incoming 08_11 confirmation notice of the 2-NDFL exchange as a service message.
 * It carries a receipt notice (type code 07) checked against IP_OTCH_XSD and needs no confirmation
 * of its own.
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	[CourierDocPlugin]
	public class ExchangeNDFLSosConfirmationNp : ExchangeNDFLDocPlugin
	{
        protected override void init()
        {
	        base.init();
			// добавляем нужные инфы, чтобы срабатил Sign534Plugin.
	        docType = DOCTYPE534_IN_OUT;
            code = "08_11";
            
            transactionType = "ИзвещениеПодтверждениеНП";
            transactionTypeCode = "11";
            isServiceMsg = true;
            
            isConfirmationNeeded = false;
            
            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "07";
            
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }
    }
}
