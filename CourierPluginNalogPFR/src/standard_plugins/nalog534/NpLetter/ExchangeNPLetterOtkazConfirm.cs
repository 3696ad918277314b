/*
 * Configures the plugin for the receipt notice with code 02_06. ExchangeNpLetterNOCheckResult534
 * builds this notice as its confirmation, and this plugin reuses that class's main-document
 * matching, XML check and state update.
 */
using MelveLin.transport;
using Courier.NET.DB;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    /// <summary>
    /// Квитанция о получении отказа
    /// </summary>
    [CourierDocPluginAttribute()]
    public class ExchangeNPLetterOtkazConfirm : ExchangeNpLetterNOCheckResult534
    {
        protected override void init()
        {
            // base.init() runs first so the values below replace the parent's, including its 07
            // rejection type and its isConfirmationNeeded = true.
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "02_06";
            transactionType = "ИзвещениеРезультатПриемаНП";
            transactionTypeCode = "06";

            isServiceMsg = true;
            isConfirmationNeeded = false;

            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";

            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }
    }
}
