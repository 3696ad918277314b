/*
 * Reuses the parent confirmation plugin's setup and narrows it to respondent letters with operator
 * signature flags.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.transport;
using com.rennefen.mns;
using MelveLin.mns;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letter
{
    /// <summary>
    /// Sending-date confirmation for respondent letters, exchange code 1_1, handled as a service
    /// message.
    /// </summary>
    [CourierDocPluginAttribute]
    public class RSExchangeLetterSOSConfPlugin : RSExchangeSOSConfPlugin
    {
        protected override void init()
        {
            // base.init runs first, so the assignments below override whatever the parent sets.
            base.init();

            // docType is only the bare prefix, so the code 1_1 tells this plugin apart.
            docType = RS_TYPE_PREFIX;
            code = "1_1";
            isServiceMsg = true;
            requiredSignFlags = RSSignDocPlugin.REQUIRED_OPERATOR_SIGN_FLAGS;

            transactionType = "подтверждениеДатыОтправки";
            transactionTypeCode = "1";
		}
    }
}
