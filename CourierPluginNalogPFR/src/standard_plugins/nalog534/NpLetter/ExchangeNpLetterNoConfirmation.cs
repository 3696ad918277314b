/*
 * Handles the 02_02 receipt notice for a taxpayer letter, a service message checked against
 * IZ_ON_XSD. On receiving it, the original letter is marked as delivered.
 */
using Courier.NET.engine;


using MelveLin.engine;

using Courier.NET.DB;
using MelveLin.util;
using MelveLin.transport;
using Courier.NET;
using Courier.NET.standard_plugins.nalog;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
	[CourierDocPlugin]
	public class ExchangeNpLetterNoConfirmation : ExchangeNpLetterDocPlugin
	{
	    protected override void init()
	    {
	        base.init();
	         docType = DOCTYPE534_IN_OUT;
            code = "02_02";

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";

            isServiceMsg = true;
            mainIncomingDocXsdFileName = IZ_ON_XSD;
	    }

	    /// <summary>
	    /// A REJECTED original keeps its state, and any other state becomes EOD_OK. The delivery
	    /// history entry is added and the original saved in every case.
	    /// </summary>
	    protected override void updateOriginalDocState()
	    {
	        string state = originalDocument.extState;
			if (state != "REJECTED") {
				originalDocument.updateDocExtState("EOD_OK");
			}
			originalDocument.addDocHistoryItem("INFO", "MAIL", "Письмо успешно доставлено в НО", document.Id);
			originalDocument.update();
	    }
    }
}
