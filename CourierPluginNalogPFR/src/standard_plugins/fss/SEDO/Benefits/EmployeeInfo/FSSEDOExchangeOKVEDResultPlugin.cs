/*
 * Applies an incoming OKVED confirmation result (message code "16") to the original document. The
 * first requestStatus element selects the branch: REGISTERED, CONFIRMED, CANCELED, REJECTED or an
 * unknown value, each writing a history entry and a state. The entry text is the first note
 * element, or, when a protocol element has item children, the error list that replaces it.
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
    public class FSSEDOExchangeOKVEDResultPlugin : FSSEDOIncomingDocExchangePlugin
    {

        protected override void init()
        {
            base.init();
            this.code = "16";
            this.originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (this.originalDocument != null)
            {
                // Any namespace matches; no requestStatus throws, and when several exist only the
                // first is used.
                XmlNodeList statesNodes = xmlBody.GetElementsByTagName("requestStatus", "*");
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

                XmlNodeList noteNodes = xmlBody.GetElementsByTagName("note", "*");
                String note = "";
                if (noteNodes.Count>0)
                {
                    note = noteNodes[0].InnerText;
                }

                // A protocol element overwrites the note with its items, one per line after " С
                // ОШИБКАМИ:", e.g. items A and B give " С ОШИБКАМИ:\r\nA\r\nB\r\n".
                if (errorNodes!=null && errorNodes.Count > 0)
                {
                    success = false;
                    errors = XmlUtil.getSubnodesByLocalName(errorNodes[0], "item");
					if (errors!=null)
                    {
                        note = " С ОШИБКАМИ:\r\n";
                        foreach (XmlNode error in errors)
                            note += error.InnerText + "\r\n";
                    }
                }

            // The branch depends on state alone, so errors change only the message text, not the
            // resulting document state.
            switch (state)
            {
                case "REGISTERED":
                    this.originalDocument.addDocHistoryItem("INFO", "MAIL", "Создано заявление: " + note, document.Id);
                    // Positive outcomes go through updateExtStateByPriority with getStatePriority;
                    // CANCELED, REJECTED and unknown states are set directly by updateDocExtState.
                    this.originalDocument.updateExtStateByPriority(DocState.DELIVERED, getStatePriority);
                    break;
                case "CONFIRMED":
                    this.originalDocument.addDocHistoryItem("INFO", "MAIL", "Заявление исполнено: ОВЭД подтвержден: " + note, document.Id);
                    this.originalDocument.updateExtStateByPriority(DocState.ACCEPTED, getStatePriority);
                    // Only CONFIRMED stamps the confirm date.
                    this.originalDocument.confirmDate = DateTime.Now;
                    break;
                case "CANCELED":
                    this.originalDocument.addDocHistoryItem("WARN", "MAIL", "Заявление на подтверждение ОВЭД отменено: "+note, document.Id);
                    this.originalDocument.updateDocExtState(DocState.CANCELLED);
                    break;
                case "REJECTED":
                    this.originalDocument.addDocHistoryItem("ERROR", "MAIL", "Заявление исполнено: ОВЭД не подтвержден: " + note, document.Id);
                    this.originalDocument.updateDocExtState(DocState.ERROR);
                    break;
                default:
                    // An unknown status is recorded with its raw value and ends in ERROR.
                    this.originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус " + state + ": " + note, document.Id);
                    this.originalDocument.updateDocExtState(DocState.ERROR);
                    break;
            }
            
            // Saves the entry and state; skipped together with everything else when
            // originalDocument is null.
            this.originalDocument.update();
            }
        }
		
    }
}
