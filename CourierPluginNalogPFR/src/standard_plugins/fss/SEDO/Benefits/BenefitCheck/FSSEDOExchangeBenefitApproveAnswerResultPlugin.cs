/*
 * Handles incoming answer code 105, which is linked to the original outgoing document. It reads
 * the first status element in any namespace and maps it to a history entry and an external state
 * on the original. The original is then saved once. Without an original document nothing is
 * changed.
 */
using System;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck
{
    /////<summary>
    /// Плагин, обрабатывающий Запрос о представлении заявления о продлении выплаты пособия.
    ///
    /// Примечание: под входящими документами подразумеваются ответы-отчеты, получаемые по ТКС из ФССЭДО
    ///</summary>
    [CourierDocPlugin]
    public class FSSEDOExchangeBenefitApproveAnswerResultPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "105"; // код входящего документа - Ответ базовый для ЗВ
            originalDocNeeded = true;
        }
        
        //получить XML с данными из контейнера, расшифровав его
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (originalDocument == null) return;

            XmlNodeList stNds = xmlBody.GetElementsByTagName("status", "*");
            // A missing status element leaves "UNKNOWN", which falls into the default branch.
            String status = "UNKNOWN";
            if (stNds.Count > 0)
            {
                status = stNds.Item(0).InnerText;
            }

            switch (status)
            {
                case "PROCESSED":
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);

                    // ACCEPTED is set directly. DELIVERED below goes through
                    // updateExtStateByPriority with getStatePriority, so the priority rule decides
                    // whether it replaces the current state.
                    originalDocument.updateDocExtState("ACCEPTED");
                    originalDocument.confirmDate = System.DateTime.Now;
                    break;
                case "RECEIVED":
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен СФР", document.Id);

                    originalDocument.updateExtStateByPriority("DELIVERED", getStatePriority, true);
                    originalDocument.confirmDate = System.DateTime.Now;
                    break;
                case "ERROR":
                    string errLst = "";
                    // The text of every errorList element is concatenated, one per line, into the
                    // history message.
                    XmlNodeList errLstNds = xmlBody.GetElementsByTagName("errorList", "*");
                    if (errLstNds != null)
                    {
                        foreach (XmlNode nd in errLstNds)
                            errLst += nd.InnerText + "\r\n";
                    }
                    originalDocument.addDocHistoryItem("ERROR", "MAIL", "Документ НЕ ПРИНЯТ СФР: " + errLst, document.Id);

                    // An error sets EOD_ERROR and, unlike the other branches, leaves confirmDate
                    // untouched.
                    originalDocument.updateDocExtState("EOD_ERROR");
                    break;
                default:
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки: " + status, document.Id);

                    originalDocument.confirmDate = System.DateTime.Now;
                    break;
            }

            // All changes to the original are saved once, after the switch.
            originalDocument.update();
        }
    }
}
