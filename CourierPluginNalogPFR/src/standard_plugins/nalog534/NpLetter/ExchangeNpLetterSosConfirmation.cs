/*
 * Handles the send-date confirmation (02_10) for a taxpayer letter. When the sender is the tax
 * office, it switches to the receipt-date confirmation instead. After successful processing it
 * stamps the confirmation date on the original. It replies with a 02_11 confirmation in the
 * ОбращениеНП/ИзвещениеПодтверждениеНП container.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using System;


using MelveLin.engine;

using MelveLin.util;
using MelveLin.transport;
using Courier.NET;
using Courier.NET.standard_plugins.nalog;
using System.Windows.Forms;
using System.Xml.XPath;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
	[CourierDocPlugin]
	public class ExchangeNpLetterSosConfirmation : ExchangeNpLetterDocPlugin
	{
	    protected override void init()
	    {
	        base.init();
			 // добавляем нужные инфы, чтобы срабатил SignNp534Plugin.checkSignaturesSet()
            docType = DOCTYPE534_IN_OUT;
            code = "02_10";

            isServiceMsg = true;
            isConfirmationNeeded = true;

            mainDocType = "подтверждениеДатыОтправки";
            mainDocTypeCode = "05";
            
            mainIncomingDocXsdFileName = PD_OTCH_XSD;
	    }
		
		protected override void beforeProcessingDocs()
		{
			// When the sender type is НО, the expected main document becomes the receipt-date
			// confirmation (code 08, IU_PODPOL_XSD). Otherwise, or with no document, the init
			// values stay.
			if (document != null && document.getSender().type.Equals("НО")) {
		        mainDocType = "подтверждениеДатыПолучения";
                mainDocTypeCode = "08";
                mainIncomingDocXsdFileName = IU_PODPOL_XSD;
			}
		}

		public override bool processIncoming(UniFormatContainer container)
		{
			// The confirmation date is looked up under the current mainDocType, so it follows the
			// switch made for tax-office senders.
			bool result = base.processIncoming(container);
	        if (result){
				setOriginDocConfirmationDate(container, mainDocType);
			}
	        return result;
		}

	    protected override void initConfirmationDoc(CourierDocument confirmationDoc)
	    {
	        confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "02_11");
		}

	    /// <summary>
	    /// Only an original with no external state is set to CONFIRMED, so an existing state is
	    /// kept.
	    /// </summary>
	    protected override void updateOriginalDocState()
	    {
	        //дату отправки на бумаге сервис не поставит
	        if (string.IsNullOrEmpty(originalDocument.extState))
	        {
	            originalDocument.updateDocExtState("CONFIRMED");                
	        }
	    }

	    protected override void initConfirmationContainer(UniFormatContainer container)
	    {
            container.ExchangeType = "ОбращениеНП";
            container.ExchangeTypeCode = "02";

            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "11";
	    }
    }
}
