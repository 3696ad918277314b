/*
 * Registers a document plugin that keeps its base behaviour, giving it the code "ЗаявлСправРасч"
 * and turning off editing; base.init runs first so these two values replace its defaults.
 */
using Courier.NET.engine;
using Courier.NET.DB;

using MelveLin.util;
 
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using Control = System.Windows.Forms.Control;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Dohod.Inquiry
{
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
