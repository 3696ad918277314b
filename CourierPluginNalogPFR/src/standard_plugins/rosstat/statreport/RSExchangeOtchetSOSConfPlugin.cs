using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.transport;
using com.rennefen.mns;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport
{
    /// <summary>
    /// Confirmation of sending date for a statistical report, exchange code 4_1.
    /// </summary>
    [CourierDocPluginAttribute]
    public class RSExchangeOtchetSOSConfPlugin : RSExchangeSOSConfPlugin
    {
        protected override void init()
        {
            base.init();

            docType = RS_TYPE_PREFIX;
			code = "4_1";
            // The operator flag is also used by the other Rosstat confirmation plugins.
            requiredSignFlags = RSSignDocPlugin.REQUIRED_OPERATOR_SIGN_FLAGS; // по ОГС только на желание, на приеме не важно
		}
    }
}
