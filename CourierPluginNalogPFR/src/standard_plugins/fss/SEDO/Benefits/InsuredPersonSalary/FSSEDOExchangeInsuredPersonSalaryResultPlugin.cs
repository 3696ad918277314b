/*
 * Handles incoming result messages with code "321" for an original document, which init marks as
 * required. processMessageXml reads the first status element in any namespace. It treats RECEIVED
 * or PROCESSED as success unless an errorList element is present. It then writes a history entry
 * and an external state, plus a confirm date for a clean RECEIVED, onto the original document and
 * saves it once at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.InsuredPersonSalary
{
  [CourierDocPlugin]
  public class FSSEDOExchangeInsuredPersonSalaryResultPlugin : FSSEDOIncomingDocExchangePlugin
  {
    protected override void init()
    {
      base.init();

      code = "321";
      originalDocNeeded = true;
    }

    protected override void processMessageXml(XmlDocument xmlBody)
    {
      if (originalDocument != null)
      {
        var stateNodes = xmlBody.GetElementsByTagName("status", "*");
        if (stateNodes.Count == 0)
        {
          // A message without any status element aborts processing before anything on the original
          // document changes.
          throw new Exception("Не обнаружены тэги status");
        }
        if (stateNodes.Count > 1)
        {
          // Extra status elements are only logged; the first one decides the outcome.
          RennefenLogger.warn("Неожиданное количество тэгов status: " + stateNodes.Count);
        }
        string status = stateNodes[0].InnerText;
        // For example, "PROCESSED" gives true here, while "ERROR" or "INVALIDATE" give false.
        bool statusOk = status == "RECEIVED" || status == "PROCESSED";
        var errorNodes = xmlBody.GetElementsByTagName("errorList", "*");
        System.Collections.Generic.List<XmlNode> errors = null;
        if (errorNodes.Count > 0)
        {
          // Any errorList overrides a successful status, and only the error children of the first
          // errorList are collected.
          statusOk = false;
          errors = errorNodes[0].getSubnodesByLocalName("error");
        }
        if (statusOk)
        {
          // Successful outcomes go through updateExtStateByPriority with getStatePriority, while
          // every failure branch below sets the state directly with updateDocExtState.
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
            // For example, two errors with text E1 and E2 produce " С ОШИБКАМИ:\r\nE1\r\nE2\r\n",
            // which is appended to the history text.
            errorStr = " С ОШИБКАМИ:\r\n";
            foreach (var err in errors)
              errorStr += (err.InnerText + "\r\n");
          }
          switch (status)
          {
            // RECEIVED reaches this branch only when an errorList was present, and it then leads
            // to EOD_UU.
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
            // PROCESSED combined with an errorList falls through to this default branch, so it is
            // recorded as an unknown status with state ERROR.
            default:
              originalDocument.addDocHistoryItem("WARN", "MAIL", "Неизвестный статус обработки " + status + errorStr, document.Id);
              originalDocument.updateDocExtState("ERROR");
              break;
          }
        }

        // The one save at the end persists whichever history entry, state and confirm date were
        // set above.
        originalDocument.update();
      }
    }
  }
}
