/*
 * Handles the tax authority's reply to a TC application, which is either a "квитанцияОПриеме" or
 * an "уведомлениеОбОтказе", and answers it with a 09_06 confirmation. The reply moves the original
 * document to ACCEPTED or REJECTED and adds a history entry. The state is left alone once EOD_OK,
 * EOD_ERROR, EOD_UU or WITHDRAW has been recorded. checkMainFileXml chooses the schema that
 * matches the reply type before the base validation runs.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.transport;
    using Courier.NET.DB;
    using Courier.NET.engine;
    using System;

    [CourierDocPlugin]
    public class ExchangeTCNOCheckResult534 : ExchangeTCIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            this.code = "09_04";
            this.mainDocType = "квитанцияОПриеме";
            this.isServiceMsg = true;
            this.isConfirmationNeeded = true;
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            // Container headers for the confirmation sent back. Its document type is set
            // separately to 09_06 in initConfirmationDoc.
            container.ExchangeType = "Заявление";
            container.ExchangeTypeCode = "09";
            container.TransactionType = "ИзвещениеРезультатПриемаНП";
            container.TransactionTypeCode = "06";
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "09_06");
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return (uniDoc.DocType.Equals("квитанцияОПриеме") || uniDoc.DocType.Equals("уведомлениеОбОтказе"));
        }

        protected override void updateOriginalDocState()
        {
            String extState = base.originalDocument.extState;
            // flag is true only while extState is none of these four values.
            // ExchangeTCProcessResultRF sets EOD_OK and EOD_ERROR, and ExchangeTCProcessResultTC
            // sets EOD_UU, so a late receipt can't roll a result back. Example: extState "EOD_OK"
            // gives flag false, so only the history entry is added.
            bool flag = ((((extState != "EOD_ERROR") && (extState != "EOD_OK")) && (extState != "EOD_UU")) && (extState != "WITHDRAW"));
            if (base.mainUniDocument.DocType == "квитанцияОПриеме")
            {
                if (flag)
                {
                    base.originalDocument.extState = "ACCEPTED";
                }
                base.originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД (квитанция о приеме)", base.document.Id);
            }
            else if (base.mainUniDocument.DocType == "уведомлениеОбОтказе")
            {
                if (flag)
                {
                    base.originalDocument.extState = "REJECTED";
                }
                base.originalDocument.addDocHistoryItem("ERROR", "MAIL", "Документ ОТВЕРГНУТ (получено уведомление об отказе)", base.document.Id);
            }
            else
            {
                // An unexpected reply type only logs a warning. If flag is true, the unchanged
                // extState is still written back below.
                base.originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришел неизвестный тип ответа ЭОД: " + base.mainUniDocument.DocType, base.document.Id);
            }
            if (flag)
            {
                base.originalDocument.updateDocExtState(base.originalDocument.extState);
            }
        }

        protected override void checkMainFileXml(UniFormDocument uniDoc)
        {
            // The schema field is set before base.checkMainFileXml, so the choice is in place when
            // the base check runs. Any type other than the receipt is validated with the refusal
            // schema.
            if (uniDoc.DocType == "квитанцияОПриеме")
            {
                this.mainIncomingDocXsdFileName = TC_KV_OTCH_XSD;
            }
            else
            {
                this.mainIncomingDocXsdFileName = UO_ON_XSD;
            }
            base.checkMainFileXml(uniDoc);
        }
    }
}
