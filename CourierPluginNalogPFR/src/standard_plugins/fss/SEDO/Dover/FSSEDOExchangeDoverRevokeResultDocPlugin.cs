/*
 * Handles the reply with code "207" to a power of attorney revocation. processMessageXml reads the
 * first paStatus and any protocol, then decides whether the result counts as clean. It records a
 * history item and an external state on the original document and saves it once at the end.
 * Nothing is done when there is no original document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [CourierDocPlugin]
    public class FSSEDOExchangeDoverRevokeResultDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "207";
            originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (originalDocument != null)
            {
                XmlNodeList paStatuses = xmlBody.GetElementsByTagName("paStatus", "*");
                // A reply without any paStatus throws; with several, a warning is logged and only
                // the first is used.
                if (paStatuses.Count == 0) throw new Exception("Не обнаружены тэги paStatus");
                if (paStatuses.Count > 1) RennefenLogger.warn("Неожиданное количество тэгов paStatus: " + paStatuses.Count);
                string paStatus = paStatuses[0].InnerText;
                // Only REGISTERED and REVOKED count as success; for example, ERROR or any unknown
                // value goes to the remarks branch below.
                bool acc = (paStatus == "REGISTERED" || paStatus == "REVOKED");
                XmlNodeList protocols = xmlBody.GetElementsByTagName("protocol", "*");
                List<XmlNode> errNodes = null;
                // Any protocol element turns the result into one with remarks, even when the
                // status is a success. The item texts of the first protocol become the error list.
                if (protocols.Count > 0)
                {
                    acc = false;
                    errNodes = XmlUtil.getSubnodesByLocalName(protocols[0], "item");
                }

                if (acc == true)
                {
                    if (paStatus == "REVOKED")
                    {
                        originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР, доверенность отозвана", document.Id);
                        originalDocument.updateExtStateByPriority("ACCEPTED", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);

                        // When the document refers to a different original document id, it also
                        // gets a warning entry and the REVOKED state through updateDocExtState.
                        if (originalDocument.relatedOriginalDocId.HasValue && originalDocument.Id != originalDocument.relatedOriginalDocId)
                        {
                            var origin = new CourierDocument();
                            origin.getById(originalDocument.relatedOriginalDocId.Value);
                            if (origin != null)
                            {
                                originalDocument.addDocHistoryItem("WARN", "MAIL", "Данная доверенность отозвана!", document.Id);
                                originalDocument.updateDocExtState("REVOKED");
                            }
                        }
                    }
                    else
                    {
                        // Registered but not revoked counts as received: the state becomes
                        // CONFIRMED and the confirm date is set.
                        originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен СФР", document.Id);
                        originalDocument.updateExtStateByPriority("CONFIRMED", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);
                        originalDocument.confirmDate = DateTime.Now;
                    }
                }
                else
                {
                    string errs = "";
                    if (errNodes != null)
                    {
                        // For example, two items "A" and "B" append this heading followed by A and
                        // B, each on its own line, to the history text.
                        errs = " С ОШИБКАМИ:\r\n";
                        foreach (var node in errNodes) errs += node.InnerText + "\r\n";
                    }
                    // With remarks, REVOKED and REGISTERED both end in EOD_UU, while ERROR and
                    // unknown statuses end in ERROR.
                    switch (paStatus)
                    {
                        case "REVOKED":
                            originalDocument.addDocHistoryItem("WARN", "MAIL", "Доверенность отозвана с замечаниями: " + errs, document.Id);
                            originalDocument.updateDocExtState("EOD_UU");
                            break;
                        case "REGISTERED":
                            originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ принят с замечаниями: " + errs, document.Id);
                            originalDocument.updateDocExtState("EOD_UU");
                            break;
                        case "ERROR":
                            originalDocument.addDocHistoryItem("ERROR", "MAIL", "Отзыв доверенности отклонен: " + errs, document.Id);
                            originalDocument.updateDocExtState("ERROR");
                            break;
                        default:
                            originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + paStatus + errs, document.Id);
                            originalDocument.updateDocExtState("ERROR");
                            break;
                    }
                }
                originalDocument.update();
            }
        }
    }
}
