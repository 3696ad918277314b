/*
 * Extract-comparison protocol with the base sverka layout, period attributes included, and file id
 * prefix SVERKA_COMPAREEXTRACTS.
 */
namespace CourierPluginSverka.documents {
    public class SverkaBookExtrCmpXmlDocument : SverkaXmlDocBase {

        public SverkaBookExtrCmpXmlDocument()
            : base() {
            knd = "9000011";
            formatVersion = "1.00";
            sverkaNodeName = "ПротоколСравненияКнигиСВыписками";
            prefix = "SVERKA_COMPAREEXTRACTS";
        }
    }
}
