/*
 * Handles the discrepancies message for a TC application (code 09_13). Its only accepted main
 * document type, "сообщениеОНесоответствиях", sets the original document to EOD_UU, and the plugin
 * answers with a 09_15 confirmation. The schema is fixed in init, with no per-type switch.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.transport;
    using Courier.NET.DB;
    using Courier.NET.engine;
    using System;

    [CourierDocPlugin]
    public class ExchangeTCProcessResultTC : ExchangeTCIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            this.code = "09_13";
            this.mainDocType = "сообщениеОНесоответствиях";
            this.isServiceMsg = true;
            this.isConfirmationNeeded = true;
            this.mainIncomingDocXsdFileName = TC_NS_TS_XSD;
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Заявление";
            container.ExchangeTypeCode = "09";
            container.TransactionType = "ИзвещениеРезультатОбработкиТСНП";
            container.TransactionTypeCode = "15";
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "09_15");
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals("сообщениеОНесоответствиях");
        }

        protected override void updateOriginalDocState()
        {
            if (base.mainUniDocument.DocType == "сообщениеОНесоответствиях")
            {
                // EOD_UU replaces whatever state the document had. ExchangeTCNOCheckResult534 then
                // keeps it when a late receipt arrives.
                base.originalDocument.extState = "EOD_UU";
                base.originalDocument.addDocHistoryItem("INFO", "MAIL", "Пришло сообщение о несоответствиях", base.document.Id);
                base.originalDocument.updateDocExtState(base.originalDocument.extState);
            }
            else
            {
                // Any other type only adds a warning entry, and the state is not changed.
                base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришел неизвестный тип ответа ЭОД: " + base.mainUniDocument.DocType, base.document.Id);
            }
        }
    }
}
