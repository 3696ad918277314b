/*
 * Handles the 06_10 confirmation of the sending date. If the container holds a
 * "подтверждениеДатыПолучения" document, it handles a confirmation of the receipt date instead.
 * The main document type and schema are switched before base processing, and on success the
 * confirmation date is written to the original document. The reply is 06_11.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	///  Служебное сообщение "Подтверждение даты отправки ответа" 06_10
	/// </summary>
    [CourierDocPlugin]
    public class ExchangeIonSOSDeliveryCnfrm534: ExchangeIonDocPlugin534
    {
        protected override void init()
        {
            base.init();
            //
            docType = DOCTYPE534_IN_OUT;
            code = "06_10";
            //
            isServiceMsg = true;
            isConfirmationNeeded = true;
			confirmationDocType = "извещениеОПолучении";
			confirmationDocTypeCode = "08";
			//
			mainDocType = "подтверждениеДатыОтправки";
			mainIncomingDocXsdFileName = PD_OTCH_XSD;
        }

		public override bool processIncoming(UniFormatContainer container)
		{
			bool ret = false;

			// Проверка на подтверждение даты получения
			if( container.getDocByType("подтверждениеДатыПолучения") != null ) {
				// Must happen before base.processIncoming so the base looks up and validates the
				// receipt-date document with its own schema.
				mainDocType = "подтверждениеДатыПолучения";
				mainIncomingDocXsdFileName = IU_PODPOL_XSD;
			}

			ret = base.processIncoming(container);
			// Установим дату подтверждения у основого документа (если найдем его)
			if( ret ) {
				// Runs only when base processing returned true, using the main document type
				// chosen above.
				setOriginDocConfirmationDate(container,mainDocType);
			}

			return ret;
		}
	
		protected override void updateOriginalDocState()
		{
			// Если состояние пустое
			if( string.IsNullOrEmpty(originalDocument.extState) ) 
			{
				// Only an empty state is filled: receipt date gives DELIVERED, sending date gives
				// CONFIRMED, and a later 06_02 can still turn CONFIRMED into DELIVERED.
				originalDocument.updateDocExtState(
					mainDocType=="подтверждениеДатыПолучения" ? "DELIVERED" : "CONFIRMED");
			}
		}

		protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "06_11");
        }
        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "ИОН";
            container.ExchangeTypeCode = "06";
			container.TransactionType = "ИзвещениеПодтверждениеНП";
			container.TransactionTypeCode = "11";
        }
    }
}
