/*
 * Book comparison protocol with the base sverka layout; isPeriodNeeded is off, so period and
 * quarter are neither written nor parsed.
 */
namespace CourierPluginSverka.documents {
    public class SverkaBooksCmpXmlDocument : SverkaXmlDocBase {

        public SverkaBooksCmpXmlDocument()
            : base() {
            knd = "9000012";
            formatVersion = "1.00";
            sverkaNodeName = "ПротоколСравненияКниг";
            prefix = "SVERKA_COMPAREBOOKS";
            isPeriodNeeded = false;
        }
    }
}
