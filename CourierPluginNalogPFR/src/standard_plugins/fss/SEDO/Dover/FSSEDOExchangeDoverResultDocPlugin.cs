/*
 * Handles an incoming exchange message with code 206 that reports how a linked original document
 * was processed. The first status element in any namespace decides the outcome. REGISTERED sets a
 * confirm date and the external state ACCEPTED, which the МЧД plugin needs before it offers
 * revocation. ERROR logs the collected messages and sets EOD_ERROR, and any other status logs a
 * warning and sets ERROR. Nothing changes when no original document is linked.
 */
using System.Xml;
using System.Text;
using MelveLin.util;


using Courier.NET.engine;
using Courier.NET.DB;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    /// <summary>
    /// обработка транспортного файла с результатом обработки МЧД
    /// </summary>
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDOExchangeDoverResultDocPlugin : FSSEDOIncomingDocExchangePlugin
    {
        protected override void init()
        {
            base.init();
            code = "206";
            originalDocNeeded = true;
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (originalDocument != null)
            {
                XmlNodeList tempRes = xmlBody.GetElementsByTagName("status", "*");
                string status = tempRes[0].InnerText;

                switch (status)
                {
                    case "REGISTERED":
                        originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ принят", document.Id);
                        originalDocument.confirmDate = System.DateTime.Now;
                        originalDocument.updateDocExtState("ACCEPTED");
                        break;
                    case "ERROR":
                        StringBuilder sb = new StringBuilder();
                        XmlNodeList messages = xmlBody.GetElementsByTagName("message", "*");
                        foreach (XmlNode msgNode in messages)
                        {
                            // Each message becomes a line "[mnemonic] comment", followed by its
                            // recommendation when that is non-empty; a missing subnode leaves
                            // empty text in its place.
                            sb.AppendLine("[" + XmlUtil.getFirstSubnodeByTagLocalName(msgNode, "mnemonic")?.InnerText + "] " + XmlUtil.getFirstSubnodeByTagLocalName(msgNode, "comment")?.InnerText);
                            string recommend = XmlUtil.getFirstSubnodeByTagLocalName(msgNode, "recommendation")?.InnerText ?? "";
                            if (!string.IsNullOrEmpty(recommend))
                                sb.AppendLine(recommend);
                        }
                        originalDocument.addDocHistoryItem("ERROR", "MAIL", "Ошибка обработки: " + sb.ToString(), document.Id);
                        originalDocument.updateDocExtState("EOD_ERROR");
                        break;
                    default:
                        originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + status, document.Id);
                        originalDocument.updateDocExtState("ERROR");
                        break;
                }

                // A single update after the switch saves field changes made by whichever branch
                // ran, such as confirmDate.
                originalDocument.update();
            }
        }

    }
}
