/*
 * Action plugin that opens the organisation history form through the Courier engine's GUI and
 * returns false afterwards.
 */
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.standard_actions
{
    [PluginAttribute]
    public class MultiUserHistoryPlugin : IActionPlugin
    {
        public bool execute(MelveLin.engine.GenericArmEngine engine, string parameter)
        {
            // Routes the generic engine call to the CourierEngine overload below.
            return execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            engine.getGUI().showOrgHistoryForm();
            return false;
        }
    }
}
