/*
 * Describes the 09_12 notice about revocation of an application, with an "извещениеОПолучении"
 * main document of code "08". It adds no state handling to the base class.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using Courier.NET.engine;

    [CourierDocPlugin]
    public class ExchangeTCRevocationNPCnfrm534 : ExchangeTCDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            base.exchangeTypeCode = "09";
            base.transactionType = "ИзвещениеОбОтзывеЗаявлениеРФНП";
            base.transactionTypeCode = "12";
            // code is joined from the codes set above, giving "09_12".
            this.code = base.exchangeTypeCode + "_" + base.transactionTypeCode;
            this.mainDocTypeCode = "08";
            this.mainDocType = "извещениеОПолучении";
        }
    }
}
