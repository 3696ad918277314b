/*
 * Base for incoming bank-guarantee exchange plugins: it switches to the DOCTYPE534_IN_OUT type and
 * supplies a TCReceiveNotificationDoc as the receive notification.
 */
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;

using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    public class ExchangeBGIncomingDocPlugin534 : ExchangeBGDocPlugin534
    {
        protected override ReceiveNotificationDoc createReceiveNotification()
        {
            ReceiveNotificationDoc receiveNotificationDoc = new TCReceiveNotificationDoc();
            return receiveNotificationDoc;
        }

        protected override void init()
        {
            base.init();
            // Set after base.init() so they override the parent's values; by default no
            // confirmation is sent and notice files use the IZ_ prefix, which subclasses may
            // override.
            docType = DOCTYPE534_IN_OUT;
            code = "incomingBG";
            isConfirmationNeeded = false;
            izvFilePrefix = "IZ_";
        }
    }
}
