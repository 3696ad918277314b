/*
 * Handles incoming result messages with code "112" for a required original document. It takes the
 * first status element in any namespace and counts RECEIVED or PROCESSED as success unless an
 * errorList is present. It then writes a history entry, an external state and, for a clean
 * RECEIVED, a confirm date onto the original document and saves it once.
 */
using System;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.LifeEvent
{
  [CourierDocPlugin]
  public class FSSEDOExchangeLifeEventResultPlugin : FSSEDOIncomingDocExchangePlugin
  {
    protected override void init()
    {
      base.init();

      code = "112";
      originalDocNeeded = true;
    }

    protected override void processMessageXml(XmlDocument xmlBody)
    {
      if (originalDocument != null)
      {
        var stateNodes = xmlBody.GetElementsByTagName("status", "*");
        if (stateNodes.Count == 0)
        {
          // A missing status element throws before the original document is touched.
          throw new Exception("Не обнаружены тэги status");
        }
        if (stateNodes.Count > 1)
        {
          // When there are several status elements this is only logged, and the first one is used.
          RennefenLogger.warn("Неожиданное количество тэгов status: " + stateNodes.Count);
        }
        string status = stateNodes[0].InnerText;
        bool statusOk = status == "RECEIVED" || status == "PROCESSED";
        var errorNodes = xmlBody.GetElementsByTagName("errorList", "*");
        System.Collections.Generic.List<XmlNode> errors = null;
        // An errorList marks the outcome as failed even for RECEIVED or PROCESSED; only the error
        // elements of the first errorList are read.
        if (errorNodes.Count > 0)
        {
          statusOk = false;
          errors = errorNodes[0].getSubnodesByLocalName("error");
        }
        if (statusOk)
        {
          // PROCESSED maps to ACCEPTED, and RECEIVED maps to CONFIRMED with a confirm date. Both
          // go through updateExtStateByPriority with getStatePriority.
          if (status == "PROCESSED")
          {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ успешно принят в СФР", document.Id);
            originalDocument.updateExtStateByPriority("ACCEPTED", getStatePriority, true);
          }
          else
          {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ получен СФР", document.Id);
            originalDocument.updateExtStateByPriority("CONFIRMED", getStatePriority, true);
            originalDocument.confirmDate = DateTime.Now;
          }
        }
        else
        {
          string errorStr = "";
          if(errors != null)
          {
            // Each error's text is appended on its own line after the " С ОШИБКАМИ:" prefix, so no
            // errors leaves the suffix empty.
            errorStr = " С ОШИБКАМИ:\r\n";
            foreach (var err in errors)
              errorStr += (err.InnerText + "\r\n");
          }
          switch (status)
          {
            // Here RECEIVED always carries errors, because a clean RECEIVED took the success path,
            // and it is stored as EOD_UU.
            case "RECEIVED":
              originalDocument.addDocHistoryItem("WARN", "MAIL", "Документ принят со статусом " + status + errorStr, document.Id);
              originalDocument.updateDocExtState("EOD_UU");
              break;
            case "INVALIDATE":
              originalDocument.addDocHistoryItem("ERROR", "MAIL", "Карточка отклонена как неактуальная" + errorStr, document.Id);
              originalDocument.updateDocExtState("EOD_ERROR");
              break;
            case "ERROR":
              originalDocument.addDocHistoryItem("ERROR", "MAIL", "Документ не принят " + errorStr, document.Id);
              originalDocument.updateDocExtState("EOD_ERROR");
              break;
            // This branch also catches PROCESSED when an errorList was present, storing state
            // ERROR.
            default:
              originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + status + errorStr, document.Id);
              originalDocument.updateDocExtState("ERROR");
              break;
          }
        }

        // All changes from the chosen branch are persisted by this one save.
        originalDocument.update();
      }
    }
  }
}
