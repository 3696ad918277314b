/*
 * A ReceiveNotificationDoc whose constructor presets form code 1167004 and format version 5.02 in
 * the inherited knd and formatVersion fields.
 */
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents
{
    public class TCReceiveNotificationDoc: ReceiveNotificationDoc
    {
        public TCReceiveNotificationDoc()
        {
            knd = "1167004";
            formatVersion = "5.02";
        }
    }
}
