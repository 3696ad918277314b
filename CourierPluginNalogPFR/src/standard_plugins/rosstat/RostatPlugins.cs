/*
 * Holds two small document plugins in separate namespaces. The Rosstat incoming plugin matches by
 * the Rosstat type prefix with an empty code. After a successful reprocess in corporate mode it
 * also auto-exports the document. The PFR UPPO exchange plugin reuses the UPP exchange plugin and
 * only changes the code to УППО.
 */
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;
using Courier.NET.standard_plugins;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSIncomingDocPlugin : DefaultDocumentPlugin {

        protected override void init() {
            base.init();
            docType = RSDocPlugin.RS_TYPE_PREFIX;
            code = "";
        }

        #region Переопределяем методы из DefaultDocumentPlugin

        /// <summary>
        /// Auto-export runs only when the inherited reprocess reports success and corporate mode is
        /// on; the base result is returned unchanged either way.
        /// </summary>
        protected override bool performProcessAgain() {
            bool baseResult = base.performProcessAgain();

            if (baseResult && CourierEngine.CorporateMode) {
                Utils.NBOAutoExportUtil.autoExportDocument(CourierEngine.Instance.LocalOrganization, document); // автовыгрузка НБО
            }

            return baseResult;
        }

        #endregion
    }
}

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming {
    using MelveLin.GUI;
    using MelveLin.util;
    using Courier.NET.DB;
    using Courier.NET.engine;
    using Courier.NET.standard_plugins;
    using Newtonsoft.Json;

    /// <summary>
    /// All behaviour comes from the UPP exchange plugin; only the document code differs.
    /// </summary>
    [CourierDocPlugin]
    public class PfrEDO_UPPOExchangeDocPlugin : PfrEDO_UPPExchangeDocPlugin {
        protected override void init() {
            base.init();
            code = "УППО";
        }
    }
}
