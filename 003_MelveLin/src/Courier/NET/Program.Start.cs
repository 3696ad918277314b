using System;
using System.IO;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin;
using MelveLin.engine;
using MelveLin.GUI;

namespace Courier.NET
{
	public static partial class Program
	{
		public static string ProgramDir = Application.StartupPath;

		public static string ConfigDir
		{
			get { return Path.Combine(ProgramDir, "config"); }
		}

		/// <summary>
		/// Engine with its settings and GUI, working from the program folder (plug-ins are looked
		/// up under its Plugins folder).
		/// </summary>
		public static CourierEngine createEngine(string programDir)
		{
			ProgramDir = programDir;
			Directory.SetCurrentDirectory(programDir);
			Directory.CreateDirectory(Path.Combine(programDir, "tmp"));
			CourierEngine engine = new CourierEngine();
			engine.loadSettings(Path.Combine(ConfigDir, "settings.xml"));
			engine.setGUI(new CourierGUI(engine));
			return engine;
		}

		/// <summary>
		/// Plug-ins from Plugins/CourierPlugin*.dll and the actions of config/actions.xml.
		/// </summary>
		public static void startEngine(CourierEngine engine)
		{
			engine.loadPlugins();
			GenericArmGUI.ActionList = new GenericArmActions(engine);
			GenericArmGUI.ActionList.loadFromXML(Path.Combine(ConfigDir, "actions.xml"));
		}

		/// <summary>
		/// Splash, login, organisation and user, plug-ins, main window.
		/// </summary>
		static partial void start(string[] args)
		{
			CourierEngine engine = createEngine(Application.StartupPath);
			CourierGUI gui = engine.getGUI();
			GenericArmGUI.splash = new SplashForm();
			GenericArmGUI.splash.Show();
			GenericArmGUI.splash.updateSplashState("Вход в базу данных...", 0.2);

			using (GenericLoginForm login = new GenericLoginForm(GenericArmEngine.ProductName))
			{
				login.loadFromSettings(engine);
				if (login.ShowDialog() != DialogResult.OK)
					return;
				engine.dbAdapter = login.DBAdapter;
			}
			using (ChooseOrgLoginForm choose = new ChooseOrgLoginForm())
			{
				string logindata = choose.chooseLogin();
				if (logindata == null || !engine.switchUserAccount(ref logindata, choose.choosenAbnId))
				{
					MessageBox.Show("Пользователь не найден в выбранной организации.", GenericArmEngine.ProductName);
					return;
				}
			}

			startEngine(engine);
			CourierNETMainForm form = new CourierNETMainForm(engine, gui);
			gui.setMainForm(form);
			gui.initMainForm(ConfigDir);
			Application.Run(form);
		}
	}
}
