/*
 * Handles an incoming 534 reply with code 01_07 and maps the type of its main document onto the
 * external state and history of the outgoing original. isMainDoc accepts four reply types, and
 * updateOriginalDocState branches on whichever one arrived. An input notice sets EOD_OK. A receipt
 * sets ACCEPTED unless a stronger state is already present. A refusal sets REJECTED, and a
 * clarification request sets EOD_UU. A confirmation is required, and initConfirmationDoc and
 * initConfirmationContainer give it document code 01_09 with exchange/transaction codes 01/09.
 */
using System;
using MelveLin.transport;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ExchangeEODResult534 : ExchangeIncomingDocPlugin534
    {
        protected override void init()
        {
            docType = DOCTYPE534_IN_OUT;
            code = "01_07";
            mainDocType = "извещениеОВводе";
            isServiceMsg = true;
            isConfirmationNeeded = true;
        }

        protected override bool isMainDoc(UniFormDocument uniDoc)
        {
            return uniDoc.DocType.Equals("извещениеОВводе") ||
                uniDoc.DocType.Equals("уведомлениеОбУточнении") ||
                uniDoc.DocType.Equals("уведомлениеОбОтказе") ||
                uniDoc.DocType.Equals("квитанцияОПриеме");   // квитанция о приеме может прийти и здесь
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "01_09");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            container.ExchangeType = "Декларация";
            container.ExchangeTypeCode = "01";
            container.TransactionType = "ИзвещениеРезультатОбработкиНП";
            container.TransactionTypeCode = "09";
        }

        protected override void updateOriginalDocState()
        {
            try
            {
                if (mainUniDocument.DocType == "извещениеОВводе")
                {
                    originalDocument.updateDocExtState("EOD_OK");
                    originalDocument.addDocHistoryItem("INFO", "PROCESS", "Документ принят ЭОД", document.Id);
                }
                else if (mainUniDocument.DocType == "квитанцияОПриеме")
                {
                    // Reuses the parser from ExchangeNOCheckResult, so a receipt whose number
                    // cannot be read is logged with "[Не найден]" instead of failing.
                    string regNumber = ExchangeNOCheckResult.parseRegNumber(mainUniDocument);
                    string origState = originalDocument.extState;
                    // The guard keeps a refusal, a clarification or an input notice from being
                    // downgraded. For example, an original already in EOD_OK stays EOD_OK, but the
                    // history line below is still written.
                    if(origState != "REJECTED" && origState != "EOD_UU" && origState != "EOD_OK")
                    { // EOD_UU ставится раньше, чем приходит извещение о приеме // EOD_OK ставится раньше
                        originalDocument.updateDocExtState("ACCEPTED");
                    }
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ загружен в ЭОД , Рег. номер: " + regNumber + " (получена квитанция о приеме)", document.Id);
                }
                else if (mainUniDocument.DocType == "уведомлениеОбОтказе")
                {
                    originalDocument.updateDocExtState("REJECTED");
                    originalDocument.addDocHistoryItem("ERROR", "MAIL", "Документ ОТВЕРГНУТ (получено уведомление об отказе)", document.Id);
                }
                else if (mainUniDocument.DocType == "уведомлениеОбУточнении")
                {
                    originalDocument.updateDocExtState("EOD_UU");
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Требуется уточнение (получено уведомление об уточнении)", document.Id);
                }
                else
                {
                    // Unknown reply types leave the state untouched and only add a warning.
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Пришел неизвестный тип ответа ЭОД: " + mainUniDocument.DocType, document.Id);
                }
            }
            catch (Exception ex)
            {
                // Errors are recorded on the incoming reply, not on the original. The original
                // keeps whatever state was written before the exception.
                document.addDocHistoryItem("ERROR", "MAIL", ex.Message);
                document.updateDocState("PROCESSING_ERROR");
            }
        }
    }
}
