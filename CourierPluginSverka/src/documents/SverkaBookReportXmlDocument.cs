/*
 * Book report with the base sverka layout; isPeriodNeeded is off, so no period or quarter
 * attributes are written or parsed.
 */
namespace CourierPluginSverka.documents {
    public class SverkaBookReportXmlDocument : SverkaXmlDocBase {

        public SverkaBookReportXmlDocument()
            : base() {
            knd = "9000013";
            formatVersion = "1.00";
            sverkaNodeName = "ОтчетПоКниге";
            prefix = "SVERKA_BOOKREPORT";
            isPeriodNeeded = false;
        }
    }
}
