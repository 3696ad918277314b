/*
 * Handles confirmation answers with code "11". The original document is located through the uuid
 * element. A status equal to SUCCESS, ignoring case, moves the original to CONFIRMED and stamps
 * the confirm date. Any other status only adds a warning with the code and details and leaves the
 * state unchanged.
 */
using System;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Confirm
{
  public class FSSEDOConfAnswerExchangeDocPlugin : FSSEDOIncomingDocExchangePlugin
  {
    protected override void init()
    {
      base.init();

      code = "11";
      originalDocNeeded = true;
    }

    protected override void processMessageXml(XmlDocument xmlBody)
    {
      if (originalDocument != null)
      {
        // "" is passed as the third argument, so the status comparison below works on a string
        // rather than on a missing value.
        string status = getValue(xmlBody, "status", "");
        if (status.Equals("SUCCESS", StringComparison.OrdinalIgnoreCase))
        {
          originalDocument.addDocHistoryItem("INFO", "MAIL", "Получено подтверждение на извещение от СФР", document.Id);
          originalDocument.updateDocExtState("CONFIRMED");
          originalDocument.confirmDate = DateTime.Now;
        }
        else
        {
          // The code and details texts are joined by a space after an opening bracket.
          String det = "[" + getValue(xmlBody, "code", "") + " " + getValue(xmlBody, "details", "");
          originalDocument.addDocHistoryItem("WARN", "MAIL", "Получена ошибка на извещение от СФР: " + det, document.Id);
        }

        originalDocument.update();
      }
    }

    /// <summary>
    /// Overrides how the original document is found: its identifier is the text of the first uuid
    /// element in the answer.
    /// </summary>
    protected override string getOrigDocUUID(XmlDocument xmlBody)
    {
      return getValue(xmlBody, "uuid", "");
    }
  }
}
