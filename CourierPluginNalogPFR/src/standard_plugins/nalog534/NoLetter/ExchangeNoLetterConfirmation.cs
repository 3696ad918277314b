/*
 * Handles the 03_03 receipt notice in the tax-office letter exchange, a service message that needs
 * no confirmation. As the message id it supplies the GUID of the document this notice relates to.
 */
using Courier.NET.DB;
using Courier.NET.engine;


using MelveLin.engine;

using MelveLin.util;
using MelveLin.transport;
using Courier.NET;
using Courier.NET.standard_plugins.nalog;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NoLetter
{
	[CourierDocPlugin]
	public class ExchangeNoLetterConfirmation : ExchangeNoLetterDocPlugin
	{
        protected override void init()
        {
            base.init();
            
            docType = DOCTYPE534_IN_OUT;
            code = "03_03";
 
            transactionType = "ИзвещениеПисьмоНП";
            transactionTypeCode = "03";
           
            exchangeType = "ПисьмоНО";
            exchangeTypeCode = "03";

            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "05";

            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "05";       
        }
        
		// pfr-11-520 найти исходный документ и вернуть цепочку сообщений
        public override string setXMessageId(string messageId)
        {
	    	string id = messageId;
	    	int? relatedId = null;
	    	// Prefers relatedDocId, then relatedOriginalDocId, and uses each only when it is set
	    	// and differs from this document's own Id. Example: Id 10, relatedDocId 10 and
	    	// relatedOriginalDocId 7 give document 7's GUID. With neither usable, the given
	    	// messageId is returned as is.
	    	if (document.Id != document.relatedDocId && document.relatedDocId != null)
				relatedId = document.relatedDocId.Value;
				else if (document.Id != document.relatedOriginalDocId && document.relatedOriginalDocId != null)
					relatedId = document.relatedOriginalDocId.Value;
				
	    	if (relatedId != null) {
	    		CourierDocument messageDoc =
	    			new CourierDocument(engine.getDBConnection(), engine);
	    		messageDoc.getById(relatedId.Value);
	    		id = messageDoc.GUID;
	    	}
	    	
	    	return id;
        }
    }
}
