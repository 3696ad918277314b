/*
 * Builds the settings start page as a file. It reads an HTML template from the html folder beside
 * the executable in code page 1251, fills the organization name, code and user name placeholders
 * with HTML-filtered values, and writes the result to tmp/page.htm. The GenericArmEngine overload
 * casts the engine with as and forwards to the CourierEngine overload.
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
	public class AppSettingsPagePlugin : IActionPlugin
	{
		public bool execute(GenericArmEngine engine, string parameter)
		{
			return execute(engine as Courier.NET.engine.CourierEngine, parameter);
		}

		public bool execute(Courier.NET.engine.CourierEngine engine, string parameter)
		{

			string[] par = parameter.Split(' ');

            // Simple mode is read from CourierEngine.Instance rather than from the engine
            // argument, and in that mode the template is simple_settings.htm.
            string startpagefile = System.Windows.Forms.Application.StartupPath + "/html/" + ((CourierEngine.Instance.IsSimpleMode) ? "simple_" : "") + "settings.htm"; // HTML страница со страницей

            startpagefile = engine.getAbnTypeRelatedFileName(startpagefile);

			StreamReader rd = new StreamReader(startpagefile, Encoding.GetEncoding(1251));
			StringBuilder sb = new StringBuilder(rd.ReadToEnd());
            
            sb.Replace("###orgname###", HTMLHelper.filterHTML(engine.LocalOrganization.Name, false, false));            
            sb.Replace("###inn###", HTMLHelper.filterHTML(engine.LocalOrganization.code, false, false));
            sb.Replace("###username###", HTMLHelper.filterHTML(engine.User.name, false, false));
			
			string text = sb.ToString();
			rd.Close();
			
			// Passing false overwrites the file, so tmp/page.htm holds only the last page built;
			// DocMainPagePlugin writes to the same file.
			StreamWriter wr = new StreamWriter(System.Windows.Forms.Application.StartupPath + "/tmp/page.htm", false, Encoding.GetEncoding(1251));
			wr.Write(text);
			wr.Close();
			
			
			return true;
		}

	}

}
