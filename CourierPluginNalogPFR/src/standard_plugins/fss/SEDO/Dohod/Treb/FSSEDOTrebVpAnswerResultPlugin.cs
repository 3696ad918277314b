/*
 * Handles the result message with code "316". It turns the statuses the message carries into a
 * history entry and an external state on the original document. Nothing happens when there is no
 * original document.
 */
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Treb
{
    [CourierDocPlugin]
    public class FSSEDOTrebVpAnswerResultPlugin : FSSEDOIncomingWithIdMessageDocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "316";
        }

        protected override void processMessageXml(XmlDocument xmlBody)
        {
            if (originalDocument != null)
            {
                XmlNodeList statList = xmlBody.GetElementsByTagName("status", "*");

                bool hasAccepted = false;
                bool hasRejected = false;
                foreach (XmlNode statNode in statList)
                {
                    // Only status elements directly under statusDocument count; a status element
                    // anywhere else in the message is ignored.
                    if (statNode.ParentNode.LocalName != "statusDocument") continue;
                    string status = statNode.InnerText;

                    if (status == "1")
                        hasAccepted = true;

                    if (status == "2")
                        hasRejected = true;
                }
                // Only "1" values give ACCEPTED, and only "2" values give REJECTED. Everything
                // else goes to EOD_UU, for example statuses 1 and 2 together, no counted status at
                // all, or only other values.
                if (hasAccepted && !hasRejected)
                {
                    originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);
                    originalDocument.updateExtStateByPriority("ACCEPTED", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);

                }
                else if (!hasAccepted && hasRejected)
                {

                    originalDocument.addDocHistoryItem("ERROR", "MAIL", "Документ ОТКЛОНЁН СФР", document.Id);
                    originalDocument.updateExtStateByPriority("REJECTED", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);
                }
                else
                {
                    originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ ЧАСТИЧНО ПРИНЯТ СФР", document.Id);
                    originalDocument.updateExtStateByPriority("EOD_UU", FSSEDOIncomingDocExchangePlugin.getStatePriority, true);
                }
                // Saves the history item and state set by whichever branch ran.
                originalDocument.update();
            }
        }

    }
}
