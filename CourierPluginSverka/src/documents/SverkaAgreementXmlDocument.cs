/*
 * Agreement document that uses the base sverka layout unchanged, setting only its knd, format
 * version, sverka node name СогласиеНаСверку and file id prefix SVERKA_ACCEPT.
 */
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginSverka.plugins;
using Courier.NET.DB;

namespace CourierPluginSverka.documents {
    public class SverkaAgreementXmlDocument : SverkaXmlDocBase {
        public SverkaAgreementXmlDocument()
            : base() {
            knd = "9000004";
            formatVersion = "1.00";
            sverkaNodeName = "СогласиеНаСверку";
            prefix = "SVERKA_ACCEPT";
        }
    }
}
