/*
 * Handles the incoming 06_07 "answer" message to an ION request. It picks the "ответ" document as
 * the main one. The main document's type code then decides two things: which receipt goes back,
 * and what state the original request gets. Code 05 is answered with the 06_06 acceptance notice
 * (transaction 06), and any other code with the 06_09 processing notice (transaction 09).
 */
using System;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	///  Служебное сообщение "Ответ на запрос" 06_07
	/// </summary>
    [CourierDocPlugin]
    public class ExchangeIonEodResult534 : ExchangeIonDocPlugin534
    {
        protected override void init()
        {
            base.init();
            //
            docType = DOCTYPE534_IN_OUT;
            code = "06_07";
            //
            isServiceMsg = false;
            isConfirmationNeeded = true;

        }

        /// <summary>
        /// Only the first isMainDoc call on an instance can return true, and only if that document
        /// is "ответ"; every later call returns false.
        /// </summary>
        protected bool otvetWas = false;

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            if (otvetWas) return false;
            else otvetWas = true;

            return uniDoc.DocType.Equals("ответ");
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // Must stay in step with initConfirmationContainer: 05 gives 06_06 here and
            // transaction 06 there, anything else gives 06_09 and 09.
            if( mainUniDocument.DocTypeCode=="05")
                confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "06_06");
			else 
                confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "06_09");
        }
        protected override void updateOriginalDocState()
        {
            if (mainUniDocument.DocTypeCode == "07")
            {
                originalDocument.extState = "EOD_OK";
                originalDocument.addDocHistoryItem("INFO", "MAIL", "Получен ответ ЭОД на запрос", document.Id);
            }
            else
                if (mainUniDocument.DocTypeCode == "06")
                {
                    originalDocument.extState = "REJECTED";
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Запрос на ИОН отвергнут", document.Id);
                }
            // Runs for every code, so a code other than 07 or 06 stores the existing extState
            // again unchanged.
            originalDocument.updateDocExtState(originalDocument.extState);
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "ИОН";
            container.ExchangeTypeCode = "06";
			if( mainUniDocument.DocTypeCode=="05" ) {
				container.TransactionType = "ИзвещениеРезультатПриемаНП";
				container.TransactionTypeCode = "06";
			}
			else {
				container.TransactionType = "ИзвещениеРезультатОбработкиНП";
				container.TransactionTypeCode = "09";
			}
        }
    }

}
