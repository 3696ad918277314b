/*
 * Copies the trimmed search box text into CourierGUI.Instance.SearchText and reselects the current
 * folder by its name, so the folder is shown again with that text applied.
 */
using System.Windows.Forms;

using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR;
using MelveLin.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_actions
{
    /// <summary>
    /// Runs the search for the text typed in the search panel by reselecting the current folder.
    /// </summary>
    [Plugin]
    public class FindActionPlugin : IActionPluginExt
    {

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            // The text is stored before the folder is reselected so that it is in place when the
            // folder loads.
            CourierGUI.Instance.SearchText = (GenericArmGUI.mainForm as Courier.NET.CourierNETMainForm).SearchBox.Text.Trim();
            (CourierGUI.Instance as GenericArmGUI).selectFolder((CourierGUI.Instance as GenericArmGUI).currentFolder.name);
            return true;
        }

        public bool isAvailableInCurrentMode()
        {
            // Offered only while Panel1 of splitContainer2 is expanded.
            return (GenericArmGUI.mainForm as Courier.NET.CourierNETMainForm).splitContainer2.Panel1Collapsed == false;
        }

    }
}
