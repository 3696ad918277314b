/*
 * Switches the active user account. A login form lets the user pick a login and organization, and
 * the local organization tree is refilled. The engine is then asked to switch, and on success a
 * message shows the new user and organization.
 */
using MelveLin.engine;
using Courier.NET;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Windows.Forms;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_actions
{
    /// <summary>
    /// Стандартный плагин, переключающий учетные записи пользователей
    /// </summary>
    [Plugin]
    public class SwitchUserPlugin : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }
           
        public bool execute(CourierEngine engine, string parameter)
        {
            using (ChooseOrgLoginForm form = new ChooseOrgLoginForm())
            {
                string logindata = form.chooseLogin();
                CourierGUI t = GenericArmGUI.getInstance() as CourierGUI;
                // The tree is refilled before the switch and even if it fails; this step is
                // skipped when the GUI is not a CourierGUI.
                if (t != null) t.LocalOrgTreeView.fillTree(engine.getLocalAbonents());
                // logindata goes by ref, so the engine may change it; false ends the action
                // without a message.
                bool b = engine.switchUserAccount(ref logindata, form.choosenAbnId);
                if (!b) return false;
                ((GenericArmGUI)engine.getGUI()).showMessage("Активный пользователь: [" + engine.User.login + "] " + engine.User.name
                                    + "\r\nАктивная организация: " + engine.LocalOrganization.code + " " + engine.LocalOrganization.Name);

                return true;
            }
        }

    }
}
