/*
 * Opens help content for the help action. With no parameter it opens the local help/index.html
 * under the startup path, or the online HelpURL from settings if that file is missing. A parameter
 * selects online help, the FAQ page or the About box.
 */
using System;
using System.IO;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.engine;
using System.Windows.Forms;

namespace Courier.NET.standard_actions
{
    [Plugin]
    public class StandardHelpAction : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }
        
        public bool execute(CourierEngine engine, string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                if (File.Exists(Application.StartupPath + "/help/index.html"))
                {
                    GenericArmEngine.viewInShell("file://" + Application.StartupPath + "/help/index.html");
                }
                else
                {
                    ((GenericArmGUI)engine.getGUI()).showMessage("Локальный файл Справки не обнаружен. Сейчас будет открыта Online-версия!");
                    GenericArmEngine.viewInShell(CourierEngine.Instance.getSetting("OnlineService", "HelpURL"));
                }
            }
            else
            {
                // Equals is tested before StartsWith, so a bare ONLINE opens HelpURL without a
                // query.
                if (parameter.Equals("ONLINE"))
                {
                    GenericArmEngine.viewInShell(CourierEngine.Instance.getSetting("OnlineService", "HelpURL"));
                }
                else if (parameter.StartsWith("ONLINE"))
                {
                    // Substring(7) skips the six letters of ONLINE plus one separator. "ONLINE
                    // topic" becomes HelpURL + "?topic", and "ONLINE" followed by a single
                    // character gives an empty query.
                    GenericArmEngine.viewInShell(CourierEngine.Instance.getSetting("OnlineService", "HelpURL") + "?" + parameter.Substring(7).Trim());
                }
                else if (parameter.Equals("FAQ"))
                { 
                    // When SupportFAQ is null or empty, the url of the ONLINESERVICE folder is
                    // opened instead.
                    if (!string.IsNullOrEmpty(GenericArmEngine.SupportFAQ)) GenericArmEngine.viewInShell(GenericArmEngine.SupportFAQ);
                    else GenericArmEngine.viewInShell(GenericArmEngine.Folders.getFolder("ONLINESERVICE").url);
                }
                else if (parameter.Equals("ABOUT"))
                {
                    engine.getGUI().showAboutBox();
                }
            }           
            // False is returned on every path; an unrecognised parameter does nothing.
            return false;
        }


    }
}
