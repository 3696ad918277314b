/*
 * Send-date confirmation built on the receipt notice, so it inherits the ДатаВремя and file-name
 * layout, OrigDocPrefix in its file id and the extra header; only its knd, node name and prefix
 * differ.
 */
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginSverka.util;

namespace CourierPluginSverka.documents {
    public class SverkaPDOXmlDocument : SverkaIzvXmlDocument {
        public SverkaPDOXmlDocument()
            : base() {
            knd = "9000002";
            formatVersion = "1.00";
            sverkaNodeName = "ПодтверждениеДатыОтправки";
            prefix = "SVERKA_PDO";
            isPeriodNeeded = false;
        }
    }
}
