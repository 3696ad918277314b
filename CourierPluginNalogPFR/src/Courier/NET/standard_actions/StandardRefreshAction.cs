/*
 * Refreshes the document list through the GUI's refreshDocList1 and always reports success; the
 * parameter is ignored.
 */
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.standard_actions
{
    [Plugin]
    public class StandardRefreshAction : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }
        
        public bool execute(CourierEngine engine, string parameter)
        {
            engine.getGUI().refreshDocList1();
            return true;
        }

    }
}
