/*
 * Base class for the incoming TC exchange plugins. It supplies a TCReceiveNotificationDoc as the
 * receive notification and sets defaults that each subclass's init overrides after calling
 * base.init().
 */
namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    using MelveLin.transport;
    using Courier.NET.DB;
    using Courier.NET.engine;
    using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

    public class ExchangeTCIncomingDocPlugin534 : ExchangeTCDocPlugin534
    {
        protected override ReceiveNotificationDoc createReceiveNotification()
        {
            return new TCReceiveNotificationDoc();
        }

        protected override void init()
        {
            base.init();
            base.docType = DOCTYPE534_IN_OUT;
            // "incoming" and isConfirmationNeeded = false are defaults only. Subclasses replace
            // code, and several turn confirmation back on after base.init() returns.
            this.code = "incoming";
            this.isConfirmationNeeded = false;
            this.izvFilePrefix = "IZ_";
        }
    }
}
