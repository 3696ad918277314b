/*
 * Edit plugins for PFR ADV forms. The base class sets the code "сведения" and a placeholder
 * version, and each subclass only swaps in its own version label (АДВ-1, АДВ-2, АДВ-3). The base
 * also widens the search for the receipt used for the second signature stamp.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System.Windows.Forms;
using Courier.NET.standard_plugins.nalog;
using Courier.NET.standard_plugins;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Courier.NET;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.edit;

public class PFREDOADV1EditDocPlugin : PFREDOADVEditDocPluginBase {

    protected override void init() {
        base.init();
        version = "АДВ-1";
    }
}

public class PFREDOADV2EditDocPlugin : PFREDOADVEditDocPluginBase {

    protected override void init() {
        base.init();
        version = "АДВ-2";
    }
}

public class PFREDOADV3EditDocPlugin : PFREDOADVEditDocPluginBase {

    protected override void init() {
        base.init();
        version = "АДВ-3";
    }
}

public class PFREDOADVEditDocPluginBase : PFREDOSvedEditDocPlugin {

    protected override void init() {
        base.init();
        code = "сведения";
        version = "АДВ_База";
    }

    /// <summary>
    /// Uses the inherited receipt first; if none is found, falls back to a PROCESSED document tied
    /// to the same original document whose description starts with "Уведомление о регистрации в
    /// системе".
    /// </summary>
    protected override CourierDocument getKvitDocFor2SignStamp() {
        CourierDocument kvit = base.getKvitDocFor2SignStamp();
        if (kvit == null) {
            kvit = AGenericDBRecord.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_DESCRIPTION LIKE @param2 AND DOC_STATE='PROCESSED'", document.relatedOriginalDocId, "Уведомление о регистрации в системе%");
        }
        return kvit;
    }
}
