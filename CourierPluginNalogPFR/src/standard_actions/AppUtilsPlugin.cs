/*
 * Switches the main window to the UTILS folder; the action is offered only when the local
 * organization's type is not Нотариат.
 */
using System.Windows.Forms;

using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR;
using MelveLin.engine;
using Courier.NET.standard_actions;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class AppUtilsPlugin : IActionPluginExt
    {

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            (engine.getGUI() as GenericArmGUI).selectFolder("UTILS");

            return true;
        }

        /// <summary>
        /// Reads the organization from CourierEngine.Instance, not from an engine argument, so it
        /// can be asked before execute.
        /// </summary>
        public bool isAvailableInCurrentMode()
        {
            return CourierEngine.Instance.LocalOrganization.type != "Нотариат";
        }

    }
}
