/*
 * Builds the documents start page. The template is the organization-type file for docsmain.htm,
 * its simple_ variant in simple mode, or whatsnew.htm once after a new version's first run.
 * Organization, user and product placeholders are filled with HTML-filtered values, and the page
 * is written in code page 1251 to tmp/page.htm, the same file the settings page uses.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.standard_actions
{
    [Plugin]
    public class DocMainPagePlugin : IActionPlugin
    {
        /// <summary>
        /// Static, so it is shared by all instances, and the what's-new page replaces the start
        /// page at most once per process.
        /// </summary>
        protected static bool whatsNewPageShown = false;

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
		{
			string[] par = parameter.Split(' ');

			string page = "docsmain.htm";
            string startpagefile = Application.StartupPath + "/html/" + page; // HTML страница со страницей

            startpagefile = CourierEngine.Instance.getAbnTypeRelatedFileName(Application.StartupPath + "/html/" + page);
            // The simple_ variant is used only if that file exists. Path.GetFileName drops any
            // folder from the resolved path, so for a resolved docsmain.htm the candidate is
            // html/simple_docsmain.htm.
            if (engine.IsSimpleMode && File.Exists(Application.StartupPath + "/html/simple_" + Path.GetFileName(startpagefile))) startpagefile = Application.StartupPath + "/html/simple_" + Path.GetFileName(startpagefile);
            
            if (CourierEngine.firstRunNewVersion && !whatsNewPageShown)
            {
                startpagefile = Application.StartupPath + "/html/whatsnew.htm";
                whatsNewPageShown = true;
            }

			StreamReader rd = new StreamReader(startpagefile, Encoding.GetEncoding(1251));
			StringBuilder sb = new StringBuilder(rd.ReadToEnd());
            
			sb.Replace("###orgname###", HTMLHelper.filterHTML(engine.User.getAbonent().Name, false, false));
            sb.Replace("###inn###", HTMLHelper.filterHTML(engine.User.getAbonent().code, false, false));
            sb.Replace("###togs###", HTMLHelper.filterHTML(engine.User.getAbonent().getExtProperty("РосстатКодОГС"), false, false));
            // The user placeholder gets the login in square brackets followed by the name, and
            // both are filtered together.
            sb.Replace("###username###", HTMLHelper.filterHTML("[" + engine.User.login + "]" + engine.User.name, false, false));
			sb.Replace("###appname###", HTMLHelper.filterHTML(GenericArmEngine.ProductName, false, false));
			sb.Replace("###appversion###", HTMLHelper.filterHTML(GenericArmEngine.ProductVersion, false, false));
			
			string text = sb.ToString();
			rd.Close();
			
			StreamWriter wr = new StreamWriter(Application.StartupPath + "/tmp/page.htm", false, Encoding.GetEncoding(1251));
			wr.Write(text);
			wr.Close();
			return true;
		}
    }

}
