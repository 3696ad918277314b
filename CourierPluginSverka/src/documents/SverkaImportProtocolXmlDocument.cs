/*
 * Import protocol with the base sverka layout; isPeriodNeeded is off, so only operation codes and
 * comment go into the sverka node.
 */
namespace CourierPluginSverka.documents {
    public class SverkaImportProtocolXmlDocument : SverkaXmlDocBase {
        
        public SverkaImportProtocolXmlDocument()
            : base() {
            knd = "9000010";
            formatVersion = "1.00";
            sverkaNodeName = "ПротоколИмпортаКниги";
            prefix = "SVERKA_IMPORTLOG";
            isPeriodNeeded = false;
        }
    }
}
