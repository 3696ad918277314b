/*
 * Extends FSSEDODocPlugin for code МЧД with the actions FSS_REVOKE_DOVER and
 * FSS_REVOKE_DOVER_WITH_CHAIN, which create a revoke document through
 * FSSEDOCreateRevokeDoverDocPlugin; other actions go to the base plugin.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System;


namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dover
{
    [Courier.NET.engine.CourierDocPlugin]
    public class FSSEDODoverDocPlugin : FSSEDODocPlugin
    {
        protected override void init()
        {
            base.init();
            code = "МЧД";
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "FSS_REVOKE_DOVER" || actionName == "FSS_REVOKE_DOVER_WITH_CHAIN")
            {
                // Revocation is enabled only when the document state is SENT and its external
                // state is ACCEPTED.
                return document.state == "SENT" && document.extState == "ACCEPTED";
            }
            else
                return base.isActionEnabled(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
            if (actionName == "FSS_REVOKE_DOVER" || actionName == "FSS_REVOKE_DOVER_WITH_CHAIN")
            {
                // The chain flag is true only for FSS_REVOKE_DOVER_WITH_CHAIN, compared
                // case-insensitively. Success means createDoc returned a non-null Id.
                DefaultCreateDocPlugin createDocPlugin = new FSSEDOCreateRevokeDoverDocPlugin()
                {
                    IsRevokedWithChain = actionName.Equals("FSS_REVOKE_DOVER_WITH_CHAIN", StringComparison.OrdinalIgnoreCase)
                };
                createDocPlugin.originalDocument = document;
                return createDocPlugin.createDoc() != null;
            }

            return base.performAction(actionName, parameter, targets);
        }

    }
}
