/*
 * Handles the 05_03 receipt notice for a group broadcast as a service message that needs no
 * confirmation of its own. Its codes match the confirmation that ExchangeGroupRassylkaPlugin
 * builds.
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
    [CourierDocPlugin]
    public class ExchangeGroupRassylkaConfirmation : standard_plugins.nalog534.NoLetter.ExchangeNoLetterDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            // "05_03" joins exchange code 05 with transaction code 03.
            code = "05_03";
            this.transactionType = "ИзвещениеРассылкаНП";
            this.transactionTypeCode = "03";
            exchangeType = "РассылкаГрупповая";
            this.isServiceMsg = true;
            isConfirmationNeeded = false;
            exchangeTypeCode = "05";
            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "05";
            confirmationDocType = "извещениеОПолучении";
            confirmationDocTypeCode = "05";

            // A new dictionary replaces whatever base.init() set, mapping each document type name
            // in a group broadcast to its code; it is the same table as in
            // ExchangeGroupRassylkaPlugin.
            docTypeCodes = new Dictionary<string, string>();
            docTypeCodes["рассылка"] = "01";
            docTypeCodes["подтверждениеДатыОтправки"] = "04";
            docTypeCodes["приложение"] = "03";
            docTypeCodes["описание"] = "02";
            docTypeCodes["извещениеОПолучении"] = "05";
        }

    }
}
