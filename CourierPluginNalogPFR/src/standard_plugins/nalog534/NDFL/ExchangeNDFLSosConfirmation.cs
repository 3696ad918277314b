/*
 * Handles the send-date confirmation (code 08_10) in the 2-NDFL exchange. After the base
 * processing succeeds, it stamps the confirmation date on the originating document. It also builds
 * a reply confirmation typed 08_11 in the Сведения2НДФЛ/ИзвещениеПодтверждениеНП container.
 */
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	[CourierDocPlugin]
	public class ExchangeNDFLSosConfirmation : ExchangeNDFLDocPlugin
	{
        protected override void init()
        {
	        base.init();
			// добавляем нужные инфы, чтобы срабатил SignNp534Plugin.checkSignaturesSet()
            docType = DOCTYPE534_IN_OUT;           
            code = "08_10";
            
            isServiceMsg = true;
            isConfirmationNeeded = true;
			
			mainDocType = "подтверждениеДатыОтправки";
			mainIncomingDocXsdFileName = PD_OTCH_XSD;
        }
		
		/// <summary>
		/// The date is set only when base processing returns true, and that result is passed
		/// through unchanged.
		/// </summary>
		public override bool processIncoming(MelveLin.transport.UniFormatContainer container)
		{
			bool result = base.processIncoming(container);
			if (result){
            	setOriginDocConfirmationDate(container, mainDocType);
            }
            return result;
		}
		
	    /// <summary>
	    /// Marks the original as CONFIRMED only while it has no external state yet, so a state
	    /// already set is never overwritten.
	    /// </summary>
	    protected override void updateOriginalDocState()
	    {
	        //дату отправки на бумаге сервис не поставит
	        if (string.IsNullOrEmpty(originalDocument.extState))
	        {
	            originalDocument.updateDocExtState("CONFIRMED");                
	        }
	    }
	    
	    protected override void initConfirmationDoc(CourierDocument confirmationDoc)
	    {
	        confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "08_11");
	    }
	    
	    protected override void initConfirmationContainer(MelveLin.transport.UniFormatContainer container)
	    {
            container.ExchangeType = "Сведения2НДФЛ";
            container.ExchangeTypeCode = "08";

            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "11";
	    }
    }
}
