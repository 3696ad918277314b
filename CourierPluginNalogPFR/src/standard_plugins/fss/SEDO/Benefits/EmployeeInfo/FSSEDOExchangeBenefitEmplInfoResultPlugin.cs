/*
 * Applies an incoming processing result (message code "87") to the original outgoing document. The
 * first status element and any protocol element decide the outcome: RECEIVED or PROCESSED without
 * a protocol counts as success. Anything else is written to the original's history together with
 * the protocol items and mapped to a failure state. Success states go through
 * updateExtStateByPriority with getStatePriority, failure states are set directly, and the
 * original is saved at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo
{
    [CourierDocPlugin]
    public class FSSEDOExchangeBenefitEmplInfoResultPlugin : FSSEDOIncomingDocExchangePlugin
    {

        protected override void init()
        {
            base.init();
            this.code = "87";
            // Marks that this message refers to an original document; processMessageXml does
            // nothing when originalDocument is null.
            this.originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (this.originalDocument != null)
            {
                // Namespace "*" matches status elements in any namespace; none is an error, more
                // than one is only logged, and the first is used.
                XmlNodeList statesNodes = xmlBody.GetElementsByTagName("status", "*");
                if (statesNodes.Count == 0)
                {
                    throw new Exception("Не обнаружены тэги status");
                }
                if (statesNodes.Count > 1)
                {
                    RennefenLogger.warn("Неожиданное количество тэгов status: " + statesNodes.Count);
                }

                String state = statesNodes[0].InnerText;
                Boolean success = (state == "RECEIVED" || state == "PROCESSED");

                XmlNodeList errorNodes = xmlBody.GetElementsByTagName("protocol", "*");

                List<XmlNode> errors = null;
                // Any protocol element turns the result into a failure, even for RECEIVED or
                // PROCESSED; its item children become the error text.
                if (errorNodes.Count > 0)
                {
                    success = false;
                    errors = XmlUtil.getSubnodesByLocalName(errorNodes[0], "item");
                }


                if (success == true)
                {
                    if (state == "PROCESSED")
                    {
                        this.originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);
                        this.originalDocument.updateExtStateByPriority(DocState.ACCEPTED, getStatePriority);
                    }
                    else
                    {
                        this.originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен СФР", document.Id);
                        this.originalDocument.updateExtStateByPriority(DocState.CONFIRMED, getStatePriority);
                        // The confirm date is stamped only for RECEIVED; PROCESSED raises the
                        // state to ACCEPTED without touching it.
                        this.originalDocument.confirmDate = DateTime.Now;
                    }
                }
                else
                {
                    String descr = "";

                    if (errors != null)
                    {
                        // Each item's inner text goes on its own line, e.g. items A and B give " С
                        // ОШИБКАМИ:\r\nA\r\nB\r\n".
                        descr = " С ОШИБКАМИ:\r\n";
                        foreach (XmlNode error in errors)
                            descr += error.InnerText + "\r\n";
                    }

                    switch (state)
                    {
                        // Reached only when a protocol was present, since RECEIVED without one is
                        // a success.
                        case "RECEIVED":
                            this.originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ принят со статусом " + state + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.EOD_UU);
                            break;
                        case "INVALIDATE":
                            this.originalDocument.addDocHistoryItem("ERROR", "MAIL", "Карточка отклонена как неактуальная" + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.EOD_ERROR);
                            break;
                        case "ERROR":
                            this.originalDocument.addDocHistoryItem("ERROR", "MAIL", "Регистрация отклонена " + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.ERROR);
                            break;
                        default:
                            this.originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + state + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.ERROR);
                            break;
                    }
                }
                // Saves the history and state changes made above to the original document.
                originalDocument.update();
            }
        }

    }
}
