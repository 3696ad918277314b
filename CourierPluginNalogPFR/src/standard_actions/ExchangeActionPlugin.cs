/*
 * Starts a server exchange through the action that fits the local organization type, guarded by
 * the shared StandardExchangeAction.IsExchangeActive flag so that a second request is turned away
 * while one is running. When the flag is set, the call returns true, silently for mailbox checks
 * and with a warning otherwise. If it is not set, the flag is raised, an action is chosen and run
 * with the same parameter, and the flag is cleared when it finishes.
 */
using System;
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
    public class ExchangeActionPlugin : IActionPluginExt
    {

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            IActionPlugin exchpl = null;

            // если кто-то, например, автопроверка ящика уже пользует обмен,
            // другие просят завершить обмен
            if (Courier.NET.standard_actions.StandardExchangeAction.IsExchangeActive)
            {
                // Only CHECKMAIL and CHECKMAILBOX skip the warning; any other parameter, including
                // null, shows it.
                if (parameter != null)
                    if (parameter.Equals("CHECKMAIL") || parameter.Equals("CHECKMAILBOX"))
                        return true; // если операция продолжается, а опрашивают ящик, тихо выходим, 
                    // чтобы не отвлекать гражданских

                (CourierGUI.Instance as GenericArmGUI).showWarningMessage("В настоящий момент уже производится обмен с сервером (например, автопроверка почтового ящика в фоновом режиме).\r\nПожалуйста, дождитесь его окончания!");
                return true; // все равно, сделали свое дело
            }

            // Set before the action is chosen; the finally block or the Нотариат branch clears it
            // again.
            Courier.NET.standard_actions.StandardExchangeAction.IsExchangeActive = true;

            // Order matters here: the PFR check comes first, so a PFR abonent uses the PFR CSCP
            // exchange whatever its type field says.
            if (engine.LocalOrganization.isPFRAbonent())
            {
                exchpl = new PfrCscpExchangeAction();
            }
            else if (engine.LocalOrganization.type == "НП")
            {
                exchpl = new FNSEGRNExchangeAction();
            }
            else if (engine.LocalOrganization.type == "СверкаКлиент")
            {
                // Fetched by full type name from the plugins manager rather than created here.
                exchpl = engine.PluginsManager.getActionPlugin("CourierPluginSverka.actions.SverkaHttpExchangeAction");
                RennefenLogger.info("выбрали SverkaHttpExchangeAction");
            }
            else if (engine.LocalOrganization.type == "Респондент")
            {
                RennefenLogger.info("HttpPortal=" + engine.getSetting("RSParams", "HttpPortal"));
                // The RSParams/HttpPortal setting chooses between the HTTP portal and CSCP; when
                // the setting is absent, the default false selects CSCP.
                bool isHttp = engine.getBoolSetting("RSParams", "HttpPortal", false);
                if (isHttp)
                {
                    exchpl = new RosstatHttpPortalExchangeAction();
                    RennefenLogger.info("выбрали RosstatHttpPortalExchangeAction");
                }
                else
                {
                    exchpl = new RosstatCscpExchangeAction();
                    RennefenLogger.info("выбрали RosstatCscpExchangeAction");
                }
            }
            else if (engine.LocalOrganization.type == "КлиентСФ")
            {
                exchpl = engine.PluginsManager.getActionPlugin("CourierPluginSF.standard_plugins.sf.SFWebExchangeAction");
            }
            else if (engine.LocalOrganization.type == "КлиентФСС")
            {
                RennefenLogger.info("Выбираем плагин обмена с ФСС...");
                exchpl = new FSSEDOExchangeAction();
            }
            else if (engine.LocalOrganization.type == "Нотариат")
            {
                // This branch returns before the try block, so it has to clear the flag itself; no
                // exchange is done for this type.
                Courier.NET.standard_actions.StandardExchangeAction.IsExchangeActive = false;
                return true;
            }
            else
            {
                // Every type not matched above uses this action.
                exchpl = engine.PluginsManager.getActionPlugin("CourierPluginSoedReport.SoedAdminMailAction");
            }

            // The flag is cleared whether the action returns normally or throws.
            try
            {
                return exchpl.execute(engine, parameter);
            }
            finally
            {
                Courier.NET.standard_actions.StandardExchangeAction.IsExchangeActive = false;
            }
        }

        /// <summary>
        /// Same rule as AppUtilsPlugin: hidden for Нотариат organizations, read from
        /// CourierEngine.Instance.
        /// </summary>
        public bool isAvailableInCurrentMode()
        {
            return CourierEngine.Instance.LocalOrganization.type != "Нотариат";
        }
    
    }
}
