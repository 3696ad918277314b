/*
 * Shows the online update form modally and disposes it on close; the parameter is ignored and true
 * is returned whatever the dialog result.
 */
using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.engine;
using System.Windows.Forms;

namespace Courier.NET.standard_actions
{
    [Plugin]
    public class UpdateAction : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            using (OnlineUpdateForm dlg = new OnlineUpdateForm())
            {
                dlg.ShowDialog();
            }
            return true;
        }

    }
}
