/*
 * Handles incoming messages with code "318": when an original document was found, it records an
 * acceptance entry in that document's history, raises its external state to ACCEPTED by priority
 * and saves it, without reading the message body.
 */
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.Dohod.Inquiry
{
  [CourierDocPlugin]
  public class FSSEDOExchangeAppResultPlugin : FSSEDOIncomingWithIdMessageDocPlugin
  {
    protected override void init()
    {
      base.init();

      code = "318";
    }

    protected override void processMessageXml(XmlDocument xmlBody)
    {
      // With no original document the message is consumed silently and nothing is updated.
      if (originalDocument != null)
      {
        originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);
        originalDocument.updateExtStateByPriority("ACCEPTED", getStatePriority, true);
        // A single save persists both the history entry and the state change made above.
        originalDocument.update();
      }
    }
  }
}
