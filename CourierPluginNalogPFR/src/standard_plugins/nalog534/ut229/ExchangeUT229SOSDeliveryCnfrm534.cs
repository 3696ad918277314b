/*
 * Handles the confirmation of the sending date for a sent UT229 document, under code 12_07,
 * checked against PD_OTCH_XSD_NEW. processIncoming adds the step of recording the confirmation
 * date on the original document. A confirmation is required; it is typed 12_08 and sent with
 * transaction ИзвещениеПодтверждениеНП and code 08.
 */
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;


namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    [CourierDocPlugin]
    public class ExchangeUT229SOSDeliveryCnfrm534 : ExchangeUT229IncomingDocPlugin534
    {


        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;           
            code = "12_07";
            isServiceMsg = true;      
            isConfirmationNeeded = true;


            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "08";

            mainDocType = "подтверждениеДатыОтправки";
            mainIncomingDocXsdFileName = PD_OTCH_XSD_NEW;

        }


        //дополнительно заполняем даты подтверждения для телекоммуникационного варианта (части представления)
        override public bool processIncoming(UniFormatContainer container)
        {
            bool retCode = false;

            retCode = base.processIncoming(container);

            //далее дополнительная обработка (если надо, если транспортный контейнер был распакован)
            if(retCode)
            {
                // This runs only when base processing returns true, so the date is never set from
                // a container that failed to process.
                setOriginDocConfirmationDate(container, mainDocType);
            }
                
            return retCode;
        }

        override protected void updateOriginalDocState()
        {
            // CONFIRMED is set only while the original has no extended state, so a later state is
            // never overwritten.
            if (string.IsNullOrEmpty(originalDocument.extState)) {
                originalDocument.updateDocExtState("CONFIRMED");
            }
        }



        override protected void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "12_08");
        }

        override protected void initConfirmationContainer(UniFormatContainer container)
        {
            //для извещения о получении подтверждения
            container.ExchangeType = "Представление";
            container.ExchangeTypeCode = "12";
            container.TransactionType = "ИзвещениеПодтверждениеНП";
            container.TransactionTypeCode = "08";
        }
    }
}
