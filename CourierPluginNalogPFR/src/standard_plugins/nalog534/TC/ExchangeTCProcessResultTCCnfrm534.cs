/*
 * Describes the 09_15 confirmation that ExchangeTCProcessResultTC sends, with an
 * "извещениеОПолучении" main document of code "08". It derives from ExchangeTCDocPlugin534
 * directly, not from the incoming base.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using Courier.NET.engine;

    [CourierDocPlugin]
    public class ExchangeTCProcessResultTCCnfrm534 : ExchangeTCDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            base.exchangeTypeCode = "09";
            base.transactionType = "ИзвещениеРезультатОбработкиТСНП";
            base.transactionTypeCode = "15";
            // code becomes "09_15".
            this.code = base.exchangeTypeCode + "_" + base.transactionTypeCode;
            this.mainDocTypeCode = "08";
            this.mainDocType = "извещениеОПолучении";
        }
    }
}
