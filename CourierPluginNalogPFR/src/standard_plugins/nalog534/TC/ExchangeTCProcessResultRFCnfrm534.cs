/*
 * Describes the 09_09 confirmation, the one ExchangeTCProcessResultRF sends, when it is handled as
 * a document. Its main document is an "извещениеОПолучении".
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using Courier.NET.engine;

    [CourierDocPlugin]
    public class ExchangeTCProcessResultRFCnfrm534 : ExchangeTCIncomingDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            base.exchangeTypeCode = "09";
            base.transactionType = "ИзвещениеРезультатОбработкиРФНП";
            base.transactionTypeCode = "09";
            if (ExchangeTCDocPlugin534.isNewTCFormat())
            {
                base.transactionType = "ИзвещениеРезультатОбработкиНП";
                base.transactionTypeCode = "09";
            }
            // code is joined from the two codes, giving "09_09" in both format branches.
            this.code = base.exchangeTypeCode + "_" + base.transactionTypeCode;
            // The main document code is taken from the inherited confirmationDocTypeCode.
            this.mainDocTypeCode = this.confirmationDocTypeCode;
            this.mainDocType = "извещениеОПолучении";
        }
    }
}
