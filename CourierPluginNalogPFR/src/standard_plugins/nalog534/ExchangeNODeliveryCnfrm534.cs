/*
 * Handles the incoming delivery notice (01_02). It always adds a delivery line to the original's
 * history. It promotes the state to DELIVERED only when the state is empty or CONFIRMED, so later
 * states such as ACCEPTED, REJECTED or ERROR are not overwritten.
 */
using System;
using Courier.NET.DB;
using Courier.NET.engine;
using System.Windows.Forms;
using MelveLin.transport;
using Courier.NET.GUI;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class ExchangeNODeliveryCnfrm534 : ExchangeIncomingDocPlugin534
    {
        protected override void init()
        {
            docType = DOCTYPE534_IN_OUT;
            code = "01_02";
            mainDocType = "извещениеОПолучении";
            transactionType = "ИзвещениеДекларацияНО";
            transactionTypeCode = "02";
            isServiceMsg = true;
        }

        protected override void updateOriginalDocState()
        {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ доставлен в НО (пришло извещение о получении)", document.Id);
            if (String.IsNullOrEmpty(originalDocument.extState) || originalDocument.extState == "CONFIRMED")
            {
                originalDocument.updateDocExtState("DELIVERED");
            }
        }
    }
}
