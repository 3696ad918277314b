/*
 * Handles answers to subscription and unsubscription requests (code 12, original request
 * required), and the employee variant subclasses it with a different subscrPerson.
 * processMessageXml counts SUCCESS and ERROR status nodes in the body and maps those counts to an
 * external state of the original request. It also adds a history entry that references this
 * answer's id, then saves the original, which is matched by the body's uuid.
 */
using System;
using Courier.NET.engine;
using MelveLin.util;
using System.Xml;
using Courier.NET.DB;
using ICSharpCode.SharpZipLib.Zip;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.insurerMO
{
    public class FSSEDOExchangeSubInsAnswerDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        /// <summary>
        /// This text is inserted into every history message, and subclasses replace it; for
        /// example, the employee answer plugin sets работников.
        /// </summary>
        protected string subscrPerson = "работодателя";

        protected override void init()
        {
            base.init();
            code = "12"; // вид документа - Ответ на заявление на подписку страхователя на оповещение об изменении статуса ЭЛН по основному месту работы в МО
            originalDocNeeded = true; // этот вид документа не может жить без ответного документа для сопоставления
        }

        // Вызывается после разбора "белого" конверта, внутренние документы пакета (не ArcMessageRequest), проверены ЭП
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            // When no original was matched, the body is ignored and nothing is recorded.
            if (originalDocument != null)
            {
                var allStatusesNodes = xmlBody.GetElementsByTagName("status", "*");

                var successes = 0;
                var fails = 0;
                foreach (XmlNode statusNode in allStatusesNodes)
                {
                    // Case and surrounding spaces are ignored, so " success " counts as a success,
                    // while any other value is only logged as a warning.
                    var status = statusNode.InnerText.ToUpper().Trim();
                    if (status == "SUCCESS")
                        successes++;
                    else if (status == "ERROR")
                        fails++;
                    else
                        RennefenLogger.warn($"Обнаружили непонятный статус: {status}");
                }

                // The outcome follows from the counts (successes/fails): 3/0 gives ACCEPTED, 2/1
                // gives EOD_UU, 0/2 gives REJECTED, and 0/0, when no known status was found, gives
                // ERROR.
                if (successes > 0 && fails == 0)
                {
                    originalDocument.addDocHistoryItem("INFO", "MAIL", $"Получено подтверждение подписки/отписки {subscrPerson}, обработано СНИЛСов: " + successes, document.Id);

                    originalDocument.updateDocExtState("ACCEPTED");
                    // The confirmation date is set only when everything was accepted.
                    originalDocument.confirmDate = DateTime.Now; // подтверждаем прием СРОЧНО!
                }
                else if (successes > 0 && fails > 0)
                {
                    var returnDetails = "[" + getValue(xmlBody, "code", "") + " " + getValue(xmlBody, "details", "");

                    originalDocument.addDocHistoryItem("WARN", "MAIL", $"Получен протокол о ЧАСТИЧНОМ приеме подписки/отписки {subscrPerson}. Успешно обработано {successes} СНИЛС, с ошибкой: {fails}" + returnDetails, document.Id);

                    originalDocument.updateDocExtState("EOD_UU");
                }
                else if (successes == 0 && fails > 0)
                {
                    var returnDetails = "[" + getValue(xmlBody, "code", "") + " " + getValue(xmlBody, "details", "");

                    originalDocument.addDocHistoryItem("ERROR", "MAIL", $"Получен протокол об ошибке обработки подписки/отписки {subscrPerson}. Обработано с ошибкой: {fails} СНИЛС" + returnDetails, document.Id);

                    originalDocument.updateDocExtState("REJECTED");
                }
                else
                {
                    // This branch reads the message element instead of details.
                    var errorDetails = "[" + getValue(xmlBody, "code", "") + " " + getValue(xmlBody, "message", "");

                    originalDocument.addDocHistoryItem("ERROR", "MAIL", $"Получено ошибка подписку/отписку {subscrPerson}: " + errorDetails, document.Id);

                    originalDocument.updateDocExtState("ERROR");
                }
                // This runs after every branch and persists the history item, the state and any
                // date change.
                originalDocument.update();
            }
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            return getValue(xmlBody, "uuid", "");
        }
    }
}
