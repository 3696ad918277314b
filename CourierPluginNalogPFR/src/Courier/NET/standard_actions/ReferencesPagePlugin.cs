/*
 * Builds a references page from an HTML template and opens it in the client's browser. The plugin
 * ignores the engine and parameter it is given and uses the engine singleton instead. It reads the
 * template, preferring a variant named after the local organization's type. It then fills a
 * placeholder with one link per reference category, writes the result to a temporary file and
 * opens that file through the GUI.
 */
using System;
using Courier.NET.engine;
using System.IO;
using Courier.NET.engine.ref_categories;
using System.Text;
using Courier.NET.GUI;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;

namespace Courier.NET.standard_actions
{
    [PluginAttribute]
    public class ReferencesPagePlugin : IActionPlugin
    {
        private CourierEngine engine;
        public bool execute(MelveLin.engine.GenericArmEngine engine, string parameter)
        {
            return execute(engine as CourierEngine, parameter);
        }

        /// <summary>
        /// Returns true once the page is opened; a read or write failure throws instead of
        /// returning false.
        /// </summary>
        public bool execute(CourierEngine engine, string parameter)
        {
            showReferencesPage();
            return true;
        }

        private void showReferencesPage()
        {
            // The field is reset from the singleton on each call.
            this.engine = CourierEngine.Instance;

            string path = System.Windows.Forms.Application.StartupPath + "/html/references.htm";
            // если задано имя файла с контекстной подсказкой для конкретного отделения ПФР
            if (File.Exists(path.Replace(".htm", "_" + this.engine.LocalOrganization.type + ".htm")))
            {
                // For example, with type 5, the path ending "references.htm" becomes one ending
                // "references_5.htm".
                path = path.Replace(".htm", "_" + this.engine.LocalOrganization.type + ".htm");
            }

            // Read as code page 1251, which is the same encoding the output file is written in.
            StreamReader sr = new StreamReader(path, Encoding.GetEncoding(1251));
            StringBuilder sb = new StringBuilder();

            StringBuilder sb2 = new StringBuilder(sr.ReadToEnd());

            foreach (CourierReferenceCategory category in engine.ReferenceCategories.Categories)
            {
                // The href holds an in-client action name, not a web address; the category name
                // comes after a space.
                sb.AppendLine("<a href=\"#cc_action_REFERENCE " + category.Name + "\">" +
                    category.Title + "</a>");
                sb.AppendLine("<br/><br/>");
            }

            // An empty category list leaves the placeholder replaced by nothing.
            sb2.Replace("###references###", sb.ToString());

            string s = sb2.ToString();
            sr.Close();

            // Passing false overwrites the same tmp file on each call.
            StreamWriter w = new StreamWriter(System.Windows.Forms.Application.StartupPath + "/tmp/page.htm", false, Encoding.GetEncoding(1251));
            w.Write(s);
            w.Close();

            ((MelveLin.GUI.GenericArmGUI)(this.engine.getGUI())).openUrl(System.Windows.Forms.Application.StartupPath + "/tmp/page.htm");
        }
    }
}
