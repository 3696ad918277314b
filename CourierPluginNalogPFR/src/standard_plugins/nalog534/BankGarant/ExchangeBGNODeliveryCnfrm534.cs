/*
 * Handles the incoming receipt notice for bank-guarantee exchange (code 11_02), validated with
 * IZ_ON_XSD. It records in the original document's history that the document was delivered and
 * advances that document's external state.
 */
using MelveLin.transport;
using MelveLin.mns;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    [CourierDocPlugin]
    public class ExchangeBGNODeliveryCnfrm534 : ExchangeBGIncomingDocPlugin534
    {
        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            mainDocType = "извещениеОПолучении";

            transactionType = "ИзвещениеУведомлениеНО";
            transactionTypeCode = "02";
            code = "11_" + transactionTypeCode;

            isServiceMsg = true;
            mainIncomingDocXsdFileName = IZ_ON_XSD;
        }

        protected override void updateOriginalDocState()
        {
            originalDocument.addDocHistoryItem("INFO", "MAIL", "Документ доставлен в НО (пришло извещение о получении)", document.Id);
            // Only an empty or CONFIRMED state becomes DELIVERED; any other state is left
            // unchanged.
            if (String.IsNullOrEmpty(originalDocument.extState) || originalDocument.extState == "CONFIRMED")
            {
                originalDocument.updateDocExtState("DELIVERED");
            }
        }
    }
}
