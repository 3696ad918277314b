/*
 * Handles incoming group broadcasts with code 05_01 and requires a confirmation.
 * initConfirmationDoc and initConfirmationContainer give the reply the 05_03 type, the
 * group-broadcast exchange and transaction 03, which is the setup
 * ExchangeGroupRassylkaConfirmation uses.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BroadcastLetter
{
    public class ExchangeGroupRassylkaPlugin : standard_plugins.nalog534.NoLetter.ExchangeNoLetterDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "05_01";
            exchangeType = "РассылкаГрупповая";
            exchangeTypeCode = "05";
            mainDocType = "рассылка";
            mainDocTypeCode = "01";
            isConfirmationNeeded = true;
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "05";

            // Maps each document type name inside the broadcast to its code; it must stay in step
            // with the table in ExchangeGroupRassylkaConfirmation.
            docTypeCodes = new Dictionary<string,string>();
            docTypeCodes["рассылка"] = "01";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["приложение"] = "03";
            docTypeCodes["описание"] = "02";
            docTypeCodes["извещениеОПолучении"] = "05";
        }

        protected override void initConfirmationDoc(CourierDocument confirmationDoc)
        {
            // "05_03" must agree with the container's exchange code 05 and transaction code 03 set
            // below.
            confirmationDoc.setDocType(DOCTYPE534_IN_OUT, "05_03");
        }

        protected override void initConfirmationContainer(UniFormatContainer container)
        {
            // These four values match the exchange and transaction that
            // ExchangeGroupRassylkaConfirmation sets for itself.
            container.ExchangeType = "РассылкаГрупповая";
            container.ExchangeTypeCode = "05";
            container.TransactionType = "ИзвещениеРассылкаНП";
            container.TransactionTypeCode = "03";
        }
    }
}
