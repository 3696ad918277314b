/*
 * Handles incoming 09_10 messages reporting that an application was withdrawn. The main document
 * is recognised by its type сообщениеОбОтзывеЗаявления. The message is answered with a 09_12
 * confirmation whose container carries exchange 09 and transaction 12. The original document is
 * then marked WITHDRAW with a history entry. Any other main document type only adds a warning with
 * that type to the original's history.
 */
using System;

using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

using MelveLin.util;
using MelveLin.transport;
using MelveLin.mns;
using MelveLin.GUI;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    // направление 09_10 - получение сообщения об отзыве заявления о приостановлении ЭДО от участника СОС
    [CourierDocPlugin]
    public class ExcangeTCRevocationRFNO : ExchangeTCIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();

            // Incoming and outgoing messages share DOCTYPE534_IN_OUT, so the direction is told
            // apart by code.
            docType = DOCTYPE534_IN_OUT;

            code = "09_10";

            mainDocType = "сообщениеОбОтзывеЗаявления";

            isServiceMsg = true;
            isConfirmationNeeded = true;

            // Incoming main documents are validated against the TC_OZ_TS_XSD schema.
            mainIncomingDocXsdFileName = TC_OZ_TS_XSD;
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals("сообщениеОбОтзывеЗаявления");
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "09_12");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Заявление";
            container.ExchangeTypeCode = "09";
            container.TransactionType = "ИзвещениеОбОтзывеЗаявлениеРФНП";
            container.TransactionTypeCode = "12";
        }

        protected override void updateOriginalDocState()
        {
            string extState = originalDocument.extState;
                if (mainUniDocument.DocType == "сообщениеОбОтзывеЗаявления")
                {

                    // extState is assigned before updateDocExtState is called with it, so the
                    // in-memory field and the stored state agree.
                    originalDocument.extState = "WITHDRAW";
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ отозван (сообщение об отзыве заявления)", document.Id);
                    
                    originalDocument.updateDocExtState(originalDocument.extState);

                }
                else
                {
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришел неизвестный тип ответа ЭОД: " + mainUniDocument.DocType, document.Id);
                }
        }

    }
}
