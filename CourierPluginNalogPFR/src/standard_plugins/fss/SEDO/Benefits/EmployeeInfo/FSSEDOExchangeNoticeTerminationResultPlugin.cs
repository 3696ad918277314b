/*
 * Applies an incoming termination notice result (message code "106") to the original document
 * found by the recriveID element. A statusGeneral of "1" with no errorList means success and
 * raises the state to ACCEPTED by priority with a confirm date. A value of "0", "2" or anything
 * else, or any errorList, is logged with the listed errors and sets REJECTED, EOD_ERROR or ERROR
 * directly. The original is saved at the end.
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
    public class FSSEDOExchangeNoticeTerminationResultPlugin : FSSEDOIncomingDocExchangePlugin
    {

        protected override void init()
        {
            base.init();
            this.code = "106";
            // processMessageXml does nothing when no original document is set.
            this.originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (this.originalDocument != null)
            {
                XmlNodeList statesNodes = xmlBody.GetElementsByTagName("statusGeneral", "*");
                // A missing statusGeneral aborts with an exception; extra ones are logged and only
                // the first is read.
                if (statesNodes.Count == 0)
                {
                    throw new Exception("Не обнаружены тэги statusGeneral");
                }
                if (statesNodes.Count > 1)
                {
                    RennefenLogger.warn("Неожиданное количество тэгов statusGeneral: " + statesNodes.Count);
                }
                

                String state = statesNodes[0].InnerText;

                Boolean success = (state == "1");

                XmlNodeList errorNodes = xmlBody.GetElementsByTagName("errorList", "*");

                List<XmlNode> errors = null;
                // An errorList overrides a "1" status; with state "1" the switch below then falls
                // to its default branch and records an unknown status.
                if (errorNodes.Count > 0)
                {
                    success = false;
                    errors = XmlUtil.getSubnodesByLocalName(errorNodes[0], "error");
                }


                if (success == true)
                {
                    this.originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);
                    this.originalDocument.updateExtStateByPriority(DocState.ACCEPTED, getStatePriority);
                    this.originalDocument.confirmDate = DateTime.Now;
                }
                else
                {
                    String descr = "";

                    if (errors != null)
                    {
                        // Error lines are built from the error children, one per line, after the "
                        // С ОШИБКАМИ:" prefix.
                        descr = " С ОШИБКАМИ:\r\n";
                        foreach (XmlNode error in errors)
                            descr += error.InnerText + "\r\n";
                    }

                    switch (state)
                    {
                        case "0":
                            this.originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ не принят " + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.REJECTED);
                            break;
                        case "2":
                            this.originalDocument.addDocHistoryItem("ERROR", "MAIL", "Произошла техническая ошибка. Необходимо повторно отправить запрос чуть позже " + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.EOD_ERROR);
                            break;
                        default:
                            this.originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + state + descr, document.Id);
                            this.originalDocument.updateDocExtState(DocState.ERROR);
                            break;
                    }
                }
                // Persists the history entry, state and confirm date set above.
                originalDocument.update();
            }
        }

        protected override string getOrigDocUUID(XmlDocument xmlBody)
        {
            // The element name "recriveID" is matched in any namespace; its inner text is the
            // original document's UUID.
            return XmlUtil.getNodeInnerText(xmlBody, "recriveID", "*");
        }
		
    }
}
