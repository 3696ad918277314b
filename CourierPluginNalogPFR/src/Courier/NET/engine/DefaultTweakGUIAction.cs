/*
 * Registers an action plugin whose execute ignores its engine and parameter and always returns
 * true.
 */
using MelveLin.engine;
using System.Windows.Forms;


namespace Courier.NET.engine
{
    [Plugin()]
    public class DefaultTweakGUIAction : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return true;
        }

    }
}
