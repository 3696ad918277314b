/*
 * Describes the 09_17 confirmation that ExchangeTCSOSDeliveryCnfrm534 sends, as a service message
 * with an "извещениеОПолучении" main document whose code comes from confirmationDocTypeCode. It
 * asks for no confirmation of its own.
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.transport;
    using Courier.NET.engine;

    [CourierDocPlugin]
    public class ExchangeTCSOSDeliveryCnfrm534NP : ExchangeTCDocPlugin534
    {
        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            this.code = "09_17";
            this.transactionType = "ИзвещениеПодтверждениеНП";
            this.transactionTypeCode = "17";
            this.isServiceMsg = true;
            this.isConfirmationNeeded = false;
            this.mainDocType = "извещениеОПолучении";
            this.mainDocTypeCode = this.confirmationDocTypeCode;
        }
    }
}
