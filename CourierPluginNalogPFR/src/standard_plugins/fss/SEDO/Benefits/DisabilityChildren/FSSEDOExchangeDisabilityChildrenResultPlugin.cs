/*
 * Handles incoming result code 121 for the original disability-children request. It reads the
 * first status element in any namespace, where "1" means accepted. Any errorList element turns the
 * result into a failure, and the status then decides between REJECTED, EOD_ERROR and ERROR. The
 * first error list's messages are added to the history entry, and the original document is saved
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.util;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.DisabilityChildren
{
    /////<summary>
	/// Плагин, обрабатывающий Запрос о представлении заявления о продлении выплаты пособия.
	///
	/// Примечание: под входящими документами подразумеваются ответы-отчеты, получаемые по ТКС из ФССЭДО
	///</summary>
	[CourierDocPlugin]
    public class FSSEDOExchangeDisabilityChildrenResultPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "121"; // код входящего документа - Результат регистрации заявления ...
            originalDocNeeded = true;
        }

        //получить XML с данными из контейнера, расшифровав его
        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (originalDocument == null) return;

            XmlNodeList statuses = xmlBody.GetElementsByTagName("status", "*");
            // No status element makes processing fail with an exception. More than one is only
            // logged, and the first one is used.
            if (statuses.Count == 0)
                throw new Exception("Не обнаружены тэги status");

            if (statuses.Count > 1)
                RennefenLogger.warn("Неожиданное количество тэгов status: " + statuses.Count);

            string status = statuses[0].InnerText;

            bool bOk = (status == "1");

            XmlNodeList errLstNds = xmlBody.GetElementsByTagName("errorList", "*");
            List<XmlNode> errNds = null;
            if (errLstNds.Count > 0)
            {
                // The presence of errorList overrides the status. Status "1" with errors therefore
                // reaches the switch's default branch and ends as ERROR.
                bOk = false;
                // Only the direct "error" children of the first errorList, matched by local name,
                // are collected.
                errNds = XmlUtil.getSubnodesByLocalName(errLstNds[0], "error");
            }

            if (bOk)
            {
                if (status == "1")
                {
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);


                    // Acceptance goes through the priority rule rather than overwriting the state
                    // directly.
                    originalDocument.updateExtStateByPriority("ACCEPTED", getStatePriority, true);
                }
                else
                {
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен СФР", document.Id);

                    originalDocument.updateExtStateByPriority("CONFIRMED", getStatePriority, true);
                    originalDocument.confirmDate = System.DateTime.Now;
                }
            }
            else
            {
                string errStr = "";
                if (errNds != null)
                {
                    // Error texts are appended only when an errorList exists. A plain status "0"
                    // without one produces no error details.
                    errStr = " С ОШИБКАМИ:\r\n";
                    foreach (XmlNode nd in errNds)
                        errStr += nd.InnerText + "\r\n";
                }

                // "0" means rejection and "2" means a technical error that calls for sending again
                // later. Any other value, including "1" with errors, marks the original as ERROR.
                switch (status)
                {
                    case "0":
                        originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ не принят " + status + errStr,
                                                           document.Id);
                        originalDocument.updateDocExtState("REJECTED");
                        break;
                    case "2":
                        originalDocument.addDocHistoryItem("ERROR", "MAIL",
                                                           "Произошла техническая ошибка. Необходимо повторно отправить запрос позже " +
                                                           errStr, document.Id);

                        originalDocument.updateDocExtState("EOD_ERROR");
                        break;
                    default:
                        originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + status + errStr,
                                                           document.Id);

                        originalDocument.updateDocExtState("ERROR");
                        break;
                }
            }

            // The original is saved once, after whichever branch ran.
            originalDocument.update();
        }
    }
}
