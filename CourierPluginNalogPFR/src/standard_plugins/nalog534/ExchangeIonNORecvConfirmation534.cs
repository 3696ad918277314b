/*
 * Handles the 06_02 delivery notice, which needs no reply and is validated against IZ_ON_XSD. On
 * code 08 it marks the original request DELIVERED and logs the delivery.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	///  Служебное сообщение "Извещение о получении" 06_02
	/// </summary>
    [CourierDocPlugin]
    public class ExchangeIonNORecvConfirmation534 : ExchangeIonDocPlugin534
    {
        protected override void init()
        {
            base.init();
            //
            docType = DOCTYPE534_IN_OUT;
			code="06_02";
            //
            mainDocType = "извещениеОПолучении";
            //
            isServiceMsg = true;
            isConfirmationNeeded = false;
			mainIncomingDocXsdFileName = IZ_ON_XSD;
		}
        protected override void updateOriginalDocState()
        {
            if (originalDocument == null) return;

			string st = originalDocument.extState;
            if( mainUniDocument.DocTypeCode== "08" )
            {
                // Only an empty or CONFIRMED state is upgraded, so ACCEPTED, REJECTED or EOD_OK
                // stay as they are; the history item is still added.
                if (string.IsNullOrEmpty(st) || st.Equals("CONFIRMED"))
                {
                    originalDocument.extState = "DELIVERED";
                    originalDocument.updateDocExtState(originalDocument.extState);
                  }

				originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ доставлен в НО (извещение о получении)", document.Id);
            }

        }
    }
}
