/*
 * Handles the 06_04 service message, which carries either a receipt of acceptance or a rejection
 * notice. Either document type counts as the main document, and its own XSD is chosen before the
 * base check runs. The reply is always the 06_06 acceptance notice. Type code 05 or 06 of the main
 * document decides whether the original request becomes ACCEPTED or REJECTED.
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	///  Служебное сообщение "Уведомление о результатах приема / отказе" 06_04
	/// </summary>
    [CourierDocPlugin]
    public class ExchangeIonNOCheckResult534 : ExchangeIonDocPlugin534
    {
        protected override void init()
        {
            base.init();
            //
            docType = DOCTYPE534_IN_OUT;
			code = "06_04";
            //
            isServiceMsg = true;
			isConfirmationNeeded = true;
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
			// Other documents in the container are not treated as main.
			return uniDoc.DocType.Equals("квитанцияОПриеме") ||
				uniDoc.DocType.Equals("уведомлениеОбОтказе");
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // The same 06_06 reply is sent for both a receipt and a rejection, matching
            // transaction code 06 set in initConfirmationContainer.
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "06_06");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "ИОН";
            container.ExchangeTypeCode = "06";
			container.TransactionType = "ИзвещениеРезультатПриемаНП";
			container.TransactionTypeCode = "06";
        }

		/// <summary>
		/// Code 05 sets ACCEPTED and logs an info item, code 06 sets REJECTED and logs a warning;
		/// both store the state through updateDocExtState. Other codes leave the original request
		/// untouched.
		/// </summary>
		protected override void updateOriginalDocState()
        {
            if( mainUniDocument.DocTypeCode=="05")
            {
                originalDocument.extState = "ACCEPTED";
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД (квитанция о приеме)", document.Id);
                originalDocument.updateDocExtState(originalDocument.extState);
			}
			else 
			if( mainUniDocument.DocTypeCode=="06" )
			{
			 	originalDocument.extState = "REJECTED";
                originalDocument.addDocHistoryItem("WARN", "MAIL", "Запрос на ИОН отвергнут", document.Id);
				originalDocument.updateDocExtState(originalDocument.extState);
			}

        }
		/// <summary>
		///  проверка основного xml-файла
		/// </summary>
		/// <param name="uniDoc">объект-документ</param>
		protected override void checkMainFileXml(UniFormDocument uniDoc)
		{
			// Set before base.checkMainFileXml so the base validates against the schema of this
			// document type; an unknown type gets an empty file name.
			if( uniDoc.DocType=="квитанцияОПриеме") mainIncomingDocXsdFileName = KV_ON_XSD;
			else 
			if( uniDoc.DocType=="уведомлениеОбОтказе") mainIncomingDocXsdFileName = UO_ON_XSD;
			else mainIncomingDocXsdFileName = "";

			base.checkMainFileXml(uniDoc);
		}

    }
}
