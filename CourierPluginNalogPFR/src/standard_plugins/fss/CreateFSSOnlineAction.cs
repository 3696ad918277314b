/*
 * Opens FSSCreateOnlineForm as a modal dialog, disposes it when it closes, and returns true
 * however the dialog ended.
 */
using System.ServiceModel;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.GUI.BigForms;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [PluginAttribute]
    public class CreateFSSOnlineAction : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            using (var df = new FSSCreateOnlineForm())
            {
                df.ShowDialog();
            }
            return true;
        }
    }
}
