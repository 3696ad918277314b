/*
 * Registers the ION-REQUEST document type, code 1166101, at the current IOU version, with
 * description editing turned off.
 */
using CourierPluginNalogPFR.standard_plugins.nalog;
namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION;

public class ION507DocPlugin : NalogIONPlugin {
    protected override void init() {
        docType = "ION-REQUEST";
        code = "1166101";
        version = CURRENT_IOU_VERSION;
        isEditDescApplicable = false;
    }
}
