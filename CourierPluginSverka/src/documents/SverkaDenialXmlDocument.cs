/*
 * Denial document built on the agreement class. Its constructor runs after the agreement
 * constructor and replaces knd, node name and prefix, keeping the same layout.
 */
using CourierPluginSverka.util;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using CourierPluginSverka.plugins;

namespace CourierPluginSverka.documents {
    public class SverkaDenialXmlDocument : SverkaAgreementXmlDocument {
        public SverkaDenialXmlDocument()
            : base() {
            knd = "9000005";
            formatVersion = "1.00";
            sverkaNodeName = "ОтказОтСверки";
            prefix = "SVERKA_DENIAL";
        }
    }
}
