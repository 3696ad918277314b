using Courier.NET.engine;
using Courier.NET.gui;
using Courier.NET.DB;

using MelveLin.util;
using MelveLin.util.db;
 
using PCUtil = CourierPluginNalogPFR.util.BaseVarUtil;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Control = System.Windows.Forms.Control;
using Courier.NET.gui.util;
using Courier.NET.gui.common;
using Courier.NET.gui.client;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry
{
    /// <summary>
    /// Document type for the settlement-statement application; it cannot be edited after creation.
    /// </summary>
    [CourierDocPlugin]
    public class FSSEDOApplicationDocPlugin : FSSEDODocPlugin
    {
        #region Override methods
        protected override void init()
        {
            base.init();
            code = "ЗаявлСправРасч";
            isEditApplicable = false;
        }
        #endregion
    }
}
