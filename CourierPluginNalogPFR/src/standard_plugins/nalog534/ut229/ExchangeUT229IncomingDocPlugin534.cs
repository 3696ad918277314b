/*
 * Base for the incoming UT229 plugins. It keeps the parent's setup, then sets docType to
 * DOCTYPE534_IN_OUT, turns confirmation off, uses the IZ_ notice prefix and creates
 * TCReceiveNotificationDoc receipts.
 */
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.engine;
using MelveLin.transport;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
    public class ExchangeUT229IncomingDocPlugin534 : ExchangeUT229DocPlugin534
    {
        override protected ReceiveNotificationDoc createReceiveNotification()
        {
            ReceiveNotificationDoc rot = new TCReceiveNotificationDoc();
            return rot;
        }

        override protected void init()
        {
            base.init();
            docType = DOCTYPE534_IN_OUT;
            code = "incomingUT229";
            isConfirmationNeeded = false;
            izvFilePrefix = "IZ_";
        }
    }
}
