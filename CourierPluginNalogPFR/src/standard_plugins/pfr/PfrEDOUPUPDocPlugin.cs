/*
 * Sets up an EDO document plugin under the information code with version "УПУП". Editing,
 * description editing and attaching are all turned off.
 */
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.transport;
using MelveLin.GUI;
using MelveLin.util;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.pfr.edo;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    /// <summary>
    /// Плагин обработки документа ЕДО
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDOUPUPDocPlugin : PfrEDODocPlugin
    {
       
        protected override void init()
        {
            // base.init() runs first, so the values assigned below replace what the base sets.
            base.init();


            code = PfrEDODocPlugin.DOCCODE_SVEDENIA; // Тип "Сведение"
            version = "УПУП";
            isEditApplicable = isEditDescApplicable = false;
        }

        protected override bool isAttachAvailable()
        {
            return false;
        }

    }
}
