using System;
using System.IO;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;
using MelveLin;
using MelveLin.DB;
using MelveLin.util;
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
		/// Соединение с БД входа: на новой базе создается схема; хранилище файлов - в папке filestore программы.
		/// </summary>
		public static void openDatabase(CourierEngine engine, ICourierDBAdapter adapter)
		{
			CourierDBConnFactory.ensureSchema(adapter);
			engine.dbAdapter = adapter;
			engine.Filestore = new CourierFilestore(Path.Combine(ProgramDir, "filestore"));
			DBHelper.ConnectionString = adapter.ConnectionString;
			DBHelper.DBEngine = engine;
			if (adapter is CourierSQLCEDBAdapter)
				DBHelper.dbFactory = System.Data.SqlServerCe.SqlCeProviderFactory.Instance;
			else
				DBHelper.dbFactory = System.Data.SqlClient.SqlClientFactory.Instance;
		}

		/// <summary>
		/// Новая база без своих организаций: карточка первой организации (налогоплательщик) и ее пользователь login.
		/// </summary>
		public static bool createFirstOrganization(CourierEngine engine, string login)
		{
			// карточка работает от имени текущего пользователя: он записывается в базу вместе с организацией
			CourierUser user = new CourierUser { login = String.IsNullOrEmpty(login) ? Environment.UserName : login };
			user.name = user.login;
			engine.setUserWithoutRelogin(user);
			return EditAbonentForm.editAbonent(engine, new CourierAbonent { type = "НП", local = true });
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

			string dbLogin;
			using (GenericLoginForm login = new GenericLoginForm(GenericArmEngine.ProductName))
			{
				login.loadFromSettings(engine);
				if (login.ShowDialog() != DialogResult.OK)
					return;
				openDatabase(engine, login.DBAdapter);
				dbLogin = login.Login;
			}
			startEngine(engine);
			if (engine.getLocalAbonents().Count == 0 && !createFirstOrganization(engine, dbLogin))
				return;
			using (ChooseOrgLoginForm choose = new ChooseOrgLoginForm())
			{
				string logindata = choose.chooseLogin(dbLogin);
				if (logindata == null)
					return;
				if (!engine.switchUserAccount(ref logindata, choose.choosenAbnId))
				{
					MessageBox.Show("Пользователь не найден в выбранной организации.", GenericArmEngine.ProductName);
					return;
				}
			}

			CourierNETMainForm form = new CourierNETMainForm(engine, gui);
			gui.setMainForm(form);
			gui.initMainForm(ConfigDir);
			Application.Run(form);
		}
	}
}
