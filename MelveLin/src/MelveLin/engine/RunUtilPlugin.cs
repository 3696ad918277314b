using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MelveLin.GUI;

namespace MelveLin.engine
{
    /// <summary>
    /// Действие RUN_UTIL &lt;имя&gt; (пункты меню утилит): запуск утилиты с этим именем из config/utils.xml
    /// </summary>
    [Plugin]
    public class RunUtilPlugin : IActionPlugin
    {
        public const string UTILS_FILE = "utils.xml";

        /// <summary>
        /// Узлы утилит (Util: Name, FileName, Params, Title, AbnType, Icon); пустой список, если файла нет
        /// </summary>
        public static XmlNodeList getUtilityNodes()
        {
            XmlDocument doc = new XmlDocument();
            string file = Path.Combine(Path.Combine(Application.StartupPath, "config"), UTILS_FILE);
            if (File.Exists(file))
                doc.Load(file);
            else
                doc.LoadXml("<Utils/>");
            return doc.DocumentElement.SelectNodes("Util");
        }

        public bool execute(GenericArmEngine engine, string parameter)
        {
            foreach (XmlNode node in getUtilityNodes())
            {
                UtilityRunner runner = new UtilityRunner(node);
                if (runner.name == parameter)
                    return runner.runUtil(false) != null;
            }
            GenericArmGUI.getInstance().showWarningMessage("Утилита " + parameter + " не описана в config/" + UTILS_FILE);
            return false;
        }
    }
}
