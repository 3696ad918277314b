/*
 * Reuses the inherited parsing plugin, supplying the SEDO request parser through the createParser
 * factory.
 */
using CourierPluginNalogPFR.standard_plugins.fss.OKVED;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED {
    public class FSSEDOOKVEDReqParsingPlugin : FSSOKVEDParsingPlugin {
        protected override FSSOKVEDRequestParser createParser() {
            return new FSSEDOOKVEDRequestParser();
        }
    }
}
