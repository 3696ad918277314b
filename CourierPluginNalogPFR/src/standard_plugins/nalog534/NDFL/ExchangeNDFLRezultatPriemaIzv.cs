/*
 * Configures the incoming NDFL exchange plugin for code 08_06. This is a service notice of the
 * receipt result whose main document is the receipt notice with type code 07. The notice is
 * validated against IP_OTCH_XSD and needs no confirmation of its own.
 */
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	[CourierDocPlugin]
	public class ExchangeNDFLRezultatPriemaIzv : ExchangeNDFLDocPlugin
	{
	    protected override void init()
	    {
	        base.init();
			 // добавляем нужные инфы, чтобы срабатил SignNp534Plugin.checkSignaturesSet()
	        docType = DOCTYPE534_IN_OUT;
            code = "08_06";
            
            transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";
            isServiceMsg = true;

            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "07";
            
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
            
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "07";			
	    }
    }
}
