/*
 * Switches the main window to the SETTINGS folder and reports success; the GenericArmEngine
 * overload casts the engine with as and forwards to the CourierEngine overload.
 */
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.standard_actions
{
    [Plugin]
	public class AppSettingsPlugin : IActionPlugin
	{

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }
        
		public bool execute(CourierEngine engine, string parameter)
		{
            (engine.getGUI() as GenericArmGUI).selectFolder("SETTINGS");
			return true;
		}
	}

}
