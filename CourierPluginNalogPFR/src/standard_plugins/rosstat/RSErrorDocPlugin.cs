/*
 * Registers the Rosstat document type with code 5_1 and turns off the CHECK_SIGNATURES action,
 * leaving every other action to RSDocPlugin.
 */
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSErrorDocPlugin : RSDocPlugin {

        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            code = "5_1";
        }

        public override bool isActionEnabled(string actionName) {
            if (actionName == "CHECK_SIGNATURES")
                return false;

            return base.isActionEnabled(actionName);
        }
    }
}
