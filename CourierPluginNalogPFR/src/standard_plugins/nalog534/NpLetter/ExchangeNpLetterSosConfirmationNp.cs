/*
 * Registers the plugin for document code 02_11, an incoming service notice of transaction type 11.
 * Its main document is the 06 receipt notice, which is checked against IP_OTCH_XSD, and
 * isConfirmationNeeded is false.
 */
using MelveLin.transport;
using Courier.NET.DB;
using Courier.NET;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NpLetter
{
    /// <summary>
    /// Подтверждение о подтверждении НП
    /// </summary>
    [CourierDocPluginAttribute()]
    public class ExchangeNpLetterSosConfirmationNp : ExchangeNpLetterDocPlugin
    {
        protected override void init()
        {
            // base.init() runs first, so these assignments override it.
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "02_11";
            transactionType = "ИзвещениеПодтверждениеНП";
            transactionTypeCode = "11";
            isServiceMsg = true;
            isConfirmationNeeded = false;
            mainDocType = "извещениеОПолучении";
            mainDocTypeCode = "06";
            mainIncomingDocXsdFileName = IP_OTCH_XSD;
        }
    }
}
