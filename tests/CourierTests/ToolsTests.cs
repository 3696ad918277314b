using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using CourierPluginMaintaince;
using CourierPluginNalogPFR;
using CourierPluginNalogPFR.autoscript;
using CourierPluginNalogPFR.standard_actions;
using MelveLin.DB;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Xunit;

// Tests share the engine, the GUI and the database adapter, which are static: they run one at a time.

namespace CourierTests
{
	/// <summary>
	/// The program's tools: AutoScript, reports, reference books, powers of attorney,
	/// system information, utilities, settings, on a new single-user database with an engine and
	/// a GUI without its main window.
	/// </summary>
	public class ToolsTests : IDisposable
	{
		private readonly string dir;
		private readonly CourierEngine engine;
		private readonly TestGUI gui;
		private readonly CourierAbonent org;

		/// <summary>
		/// CourierGUI without a main window; the warnings it keeps are readable
		/// </summary>
		private class TestGUI : CourierGUI
		{
			public TestGUI(GenericArmEngine e) : base(e) { }
			public SortedDictionary<string, string> Warnings { get { return genericWarnings; } }
		}

		public ToolsTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "courier_tools_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			AGenericDBRecord.Adapter = null;
			CourierFilestore.Current = null;
			CourierEngine.CorporateMode = false;
			// as Main: settings, GUI, the database of the login (a new one), plug-ins and actions
			engine = Program.createEngine(programDir());
			gui = new TestGUI(engine);
			engine.setGUI(gui);
			Program.openDatabase(engine, CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", ""));
			engine.Filestore = new CourierFilestore(Path.Combine(dir, "filestore"));
			GenericArmEngine.TempPath = Path.Combine(dir, "tmp");
			Program.startEngine(engine);
			CourierUser user = new CourierUser { login = "admin", name = "admin" };
			engine.setUserWithoutRelogin(user);
			org = new CourierAbonent { Name = "ООО Ромашка", code = "7701000001", type = "НП", local = true };
			org.insert();
			user.abnId = org.Id;
			user.insert();
			engine.setLocalOrganization(org);
		}

		public void Dispose()
		{
			Application.Idle -= onIdle;
			CourierEngine.CorporateMode = false;
			AGenericDBRecord.Adapter = null;
			CourierFilestore.Current = null;
			GenericArmEngine.TempPath = null;
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// The program folder the build writes (bin/ with Plugins/ and config/)
		/// </summary>
		private static string programDir()
		{
			for (string d = AppDomain.CurrentDomain.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
				if (File.Exists(Path.Combine(d, "bin", "Courier.NET.exe")) && Directory.Exists(Path.Combine(d, "bin", "Plugins")))
					return Path.Combine(d, "bin");
			throw new DirectoryNotFoundException("bin/ with Courier.NET.exe and Plugins/");
		}

		/// <summary>
		/// The user's answer to the program's windows opened while an action runs (modal ones
		/// included): called once for each window; the windows it does not answer are closed
		/// </summary>
		private Func<Form, bool> answer;
		private readonly List<Form> answered = new List<Form>();

		private void onIdle(object sender, EventArgs e)
		{
			foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
			{
				if (!f.Visible || answered.Contains(f)) continue;
				answered.Add(f);
				if (answer == null || !answer(f))
					f.DialogResult = DialogResult.Cancel;
			}
		}

		private bool runAction(string action, Func<Form, bool> user)
		{
			answer = user;
			Application.Idle -= onIdle;
			Application.Idle += onIdle;
			return engine.performAction(action);
		}

		private static IEnumerable<Control> controls(Control c)
		{
			foreach (Control x in c.Controls)
			{
				yield return x;
				foreach (Control y in controls(x)) yield return y;
			}
		}

		/// <summary>
		/// A data file the build copies beside the program (and beside the tests)
		/// </summary>
		private static string programFile(string relative)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);
		}

		/// <summary>
		/// The Rosstat AutoScript plug-in with its settings file in the test folder
		/// </summary>
		private class RSPlugin : AutoScriptRSPlugin
		{
			public RSPlugin(string file) { settingsFilename = file; }
		}

		/// <summary>
		/// The system information plug-in with its sections callable
		/// </summary>
		private class SysInfo : SystemInfoPlugin
		{
			public string courier() { return GetCourierInfo().ToString(); }
			public string crypto() { return GetCrytoInfo().ToString(); }
		}

		private CourierDocument document(string filename, DateTime created)
		{
			CourierAbonent ifns = new CourierAbonent { Name = "ИФНС 77", code = "7701", type = "НО" };
			ifns.insert();
			CourierDocument doc = new CourierDocument();
			doc.init("NALOGXML534", "1151001", "5.04", filename, "Декларация", org.Id, ifns.Id, DocState.CHECKED);
			doc.createDate = created;
			doc.insert();
			return doc;
		}

		// AutoScript stays behind the licence check: in corporate mode with no key it refuses.
		[Fact]
		public void AutoScriptRefusesWithoutLicenceInCorporateMode()
		{
			AutoScriptPFRPlugin plugin = new AutoScriptPFRPlugin();
			Assert.True(plugin.isAvailableInCurrentMode());
			CourierEngine.CorporateMode = true;
			Assert.False(engine.checkCurrentLicense());
			Assert.False(plugin.isAvailableInCurrentMode());
		}

		// AutoScript from its menu action: its settings form, then a run in the log monitor;
		// the import stops at the licence check (no key here) and the log says so.
		[Fact]
		public void AutoScriptRunFromItsActionStopsAtTheLicenceCheck()
		{
			string import = Path.Combine(dir, "import");
			Directory.CreateDirectory(import);
			File.WriteAllText(Path.Combine(import, "NO_NDS_7701_7701_7701000001770101001_20261214_1.xml"), "<Файл/>");
			IActionPlugin plugin = GenericArmGUI.ActionList.getAction("AUTOSCRIPT_FNS").getActionPlugin();
			typeof(AutoScriptGenericPlugin).GetField("settingsFilename", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(plugin, Path.Combine(dir, "AutoScriptFNSPlugin.xml"));
			int logged = RennefenLogger.logBuilder.Count;
			Assert.True(runAction("AUTOSCRIPT_FNS", f =>
			{
				AutoScriptAllExchangeSettingsForm s = f as AutoScriptAllExchangeSettingsForm;
				if (s == null) return false;
				s.ImportAllBox.Checked = true;
				s.ImportFolderEdit.Text = import;
				s.ImportFromSubfoldersBox.Checked = s.SignAllBox.Checked = s.EncryptAllBox.Checked = s.ExchangeBox.Checked = false;
				s.DialogResult = DialogResult.OK;
				return true;
			}));
			Func<bool> refused = () => RennefenLogger.logBuilder.Skip(logged).Any(l => l.Text.Contains("по направлению ФНС не запущен"));
			for (int i = 0; i < 100 && !refused(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
			Assert.True(refused());
			Assert.True(AutoScripterSettings.IsAutoScriptRunning);
			Assert.Empty(AGenericDBRecord.getAll<CourierDocument>("DOC_ID>0", "DOC_ID"));
			Assert.Contains(import, File.ReadAllText(Path.Combine(dir, "AutoScriptFNSPlugin.xml"), Encoding.GetEncoding(1251)));
			AutoScripterSettings.IsAutoScriptRunning = false;
			LogMonitorForm.Instance.Close();
		}

		// Settings changed in a plug-in are kept for the next start (a new plug-in instance).
		[Fact]
		public void AutoScriptSettingsAreKeptForTheNextStart()
		{
			string file = Path.Combine(dir, "AutoScriptRSPlugin.xml");
			RSPlugin plugin = new RSPlugin(file);
			plugin.IsImportActive = true;
			plugin.ImportFolder = Path.Combine(dir, "import");
			plugin.IsSignActive = false;
			plugin.IsEncryptActive = true;
			plugin.IsExchangeActive = false;
			plugin.saveSettings();

			RSPlugin next = new RSPlugin(file);
			next.loadSettings();
			Assert.True(next.IsImportActive);
			Assert.Equal(Path.Combine(dir, "import"), next.ImportFolder);
			Assert.False(next.IsSignActive);
			Assert.True(next.IsEncryptActive);
			Assert.False(next.IsExchangeActive);
			Assert.Contains("Импорт из " + Path.Combine(dir, "import"), next.verboseSettings());
		}

		// A report over the documents of a period, built from reports/docs_period.xml and .xslt.
		[Fact]
		public void ReportOverPeriodListsItsDocumentsAndSaysSoWhenEmpty()
		{
			document("NO_NDS_1.xml", new DateTime(2026, 3, 10));
			document("NO_NDS_2.xml", new DateTime(2026, 5, 10));
			XmlDocument desc = new XmlDocument();
			desc.Load(programFile("reports/docs_period.xml"));
			byte[] xslt = File.ReadAllBytes(programFile("reports/docs_period.xslt"));

			Func<DateTime, DateTime, string> report = (from, to) =>
			{
				ReportParamsForm form = new ReportParamsForm();
				form.Shown += (s, e) =>
				{
					((DateTimePicker)form.getField("dateFrom")).Value = from;
					((DateTimePicker)form.getField("dateTo")).Value = to;
					form.DialogResult = DialogResult.OK;
				};
				XmlDocument data = new XmlDocument();
				data.AppendChild(data.CreateElement("ReportData"));
				Assert.True(form.getParameters(desc, data.DocumentElement));
				GenericReportPlugin.generateXmlDataReport(engine, desc.GetElementsByTagName("SQL")[0].InnerText, form.Parameters, data);
				byte[] html = XsltUtils.transform(XmlUtil.getXmlByteArray(data, Encoding.GetEncoding(1251), false, " "), xslt);
				return Encoding.GetEncoding(1251).GetString(html);
			};

			string march = report(new DateTime(2026, 3, 1), new DateTime(2026, 3, 31));
			Assert.Contains("NO_NDS_1.xml", march);
			Assert.DoesNotContain("NO_NDS_2.xml", march);
			Assert.Contains("01.03.2026", march);

			string april = report(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30));
			Assert.Contains("За указанный период документов нет", april);
		}

		// The documents shown in the main window's list as HTML and Excel (menu: REPORTS
		// CURRENTLIST HTML / EXCEL).
		[Fact]
		public void CurrentListIsSavedAsHtmlAndExcel()
		{
			document("NO_NDS_7701_7701_1.xml", DateTime.Now);
			using (CourierNETMainForm form = new CourierNETMainForm(engine, gui))
			{
				gui.setMainForm(form);
				gui.initMainForm(Program.ConfigDir);
				gui.selectGUIFolder("SIGNING");
				Assert.Equal(1, form.getDocList().Items.Count);
				runAction("REPORTS CURRENTLIST HTML", null);
				runAction("REPORTS CURRENTLIST EXCEL", null);
			}
			string html = File.ReadAllText(new DirectoryInfo(GenericArmEngine.TempPath).GetFiles("*.html").Single().FullName, Encoding.GetEncoding(1251));
			Assert.Contains("NO_NDS_7701_7701_1.xml", html);
			byte[] xlsx = File.ReadAllBytes(new DirectoryInfo(GenericArmEngine.TempPath).GetFiles("*.xlsx").Single().FullName);
			string strings = Encoding.UTF8.GetString(ZipUtils.unzipToMemory(xlsx, null).Find(m => m.FileName.EndsWith("sharedStrings.xml")).Content);
			Assert.Contains("NO_NDS_7701_7701_1.xml", strings);
		}

		// The last day of a period counts whole: a document made in its evening is in the report.
		[Fact]
		public void ReportPeriodEndTakesTheWholeLastDay()
		{
			XmlDocument desc = new XmlDocument();
			desc.Load(programFile("reports/docs_period.xml"));
			ReportParamsForm form = new ReportParamsForm();
			form.Shown += (s, e) =>
			{
				((DateTimePicker)form.getField("dateTo")).Value = new DateTime(2026, 3, 31, 9, 0, 0);
				form.DialogResult = DialogResult.OK;
			};
			Assert.True(form.getParameters(desc, null));
			Assert.Equal(new DateTime(2026, 3, 31, 23, 59, 59), form.Parameters["@dateTo"]);
		}

		// Cancelling the parameters form builds no report.
		[Fact]
		public void ReportParametersCancelledBuildNothing()
		{
			XmlDocument desc = new XmlDocument();
			desc.Load(programFile("reports/docs_period.xml"));
			ReportParamsForm form = new ReportParamsForm();
			form.Shown += (s, e) => form.DialogResult = DialogResult.Cancel;
			XmlDocument data = new XmlDocument();
			data.AppendChild(data.CreateElement("ReportData"));
			Assert.False(form.getParameters(desc, data.DocumentElement));
			Assert.Empty(data.DocumentElement.ChildNodes);
		}

		// The reference books of a new database (sql/references.sql) opened from the menu
		// (REFERENCE_KBK KBK, the КБК plug-in) and searched in the window; rows are coloured by the
		// kind of payment.
		[Fact]
		public void ReferenceBookIsSearchedAndKbkColoured()
		{
			List<ListViewItem> found = null;
			runAction("REFERENCE_KBK KBK", f =>
			{
				if (!(f is Courier.NET.ReferenceForm)) return false;
				controls(f).OfType<TextBox>().First().Text = "НДФЛ";
				found = controls(f).OfType<ListView>().First().Items.Cast<ListViewItem>().ToList();
				f.DialogResult = DialogResult.Cancel;
				return true;
			});
			Assert.Equal(3, found.Count);
			Assert.All(found, i => Assert.Contains("НДФЛ", i.SubItems[1].Text));
			Assert.Equal(System.Drawing.Color.FromArgb(220, 255, 220), found.Single(i => i.Text == "18210102010011000110").BackColor);
			Assert.Equal(System.Drawing.Color.White, found.Single(i => i.Text == "18210102010012100110").BackColor);
			Assert.Equal(System.Drawing.Color.FromArgb(255, 220, 220), found.Single(i => i.Text == "18210102010013000110").BackColor);
			Assert.Contains("OKTMO", engine.Reference.getCategories());
		}

		// A machine-readable power of attorney (format 003) is read into the representative's
		// card; one ending within the warning days raises the banner warning, one ending later does
		// not, and the warning goes once none is left.
		[Fact]
		public void ExpiringPowerOfAttorneyIsWarnedAbout()
		{
			string mchd = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Доверенность><Документ>" +
				"<СвДов НомДовер=\"15\" ДатаВыдДовер=\"" + DateTime.Today.AddYears(-1).ToString("yyyy-MM-dd") + "\" СрокДейст=\"" + DateTime.Today.AddDays(100).ToString("yyyy-MM-dd") + "\"/>" +
				"<СвДоверит><Доверит><РосОргДовер><СвРосОрг НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701000001\" КПП=\"770101001\" ОГРН=\"1027700000001\"/></РосОргДовер></Доверит></СвДоверит>" +
				"<СвУпПред><Пред><СведФизЛ ИННФЛ=\"770100000101\" СНИЛС=\"11223344595\"><СведФЛ><ФИО Фамилия=\"Иванов\" Имя=\"Иван\" Отчество=\"Иванович\"/></СведФЛ></СведФизЛ></Пред></СвУпПред>" +
				"<СвПолн><ТекстПолн>Представление налоговой отчетности</ТекстПолн></СвПолн></Документ></Доверенность>";
			CourierNETLib.MCHD.MCHD003Document dover = new CourierNETLib.MCHD.MCHD003Document(Encoding.UTF8.GetBytes(mchd));
			Assert.Equal("15", dover.MCHDNumber);
			Assert.Equal("7701000001", dover.Doveritels[0].INN);
			Assert.Equal("Иванов Иван Иванович", dover.Predstavitels[0].Name);
			Assert.Equal("Представление налоговой отчетности", dover.Rights[0]);

			CourierAbonent predst = new CourierAbonent { Name = dover.Predstavitels[0].Name, code = dover.Predstavitels[0].INN, type = "ПредстЛицо" };
			predst.insert();
			predst.setExtInfoProperty("WarrantNum", dover.MCHDNumber, false);
			predst.setExtInfoProperty("WarrantFromDate", dover.StartDate.Value.ToString("dd.MM.yyyy"), false);
			predst.setExtInfoProperty("WarrantToDate", dover.EndDate.Value.ToString("dd.MM.yyyy"), true);

			engine.performAction("CHECK_DOVER_TERMS QUICKWARN");
			Assert.False(gui.Warnings.ContainsKey("WARN_DOVER"));

			predst.setExtInfoProperty("WarrantToDate", DateTime.Today.AddDays(5).ToString("dd.MM.yyyy"), true);
			engine.performAction("CHECK_DOVER_TERMS QUICKWARN");
			Assert.Contains("#cc_action_CHECK_DOVER_TERMS", gui.Warnings["WARN_DOVER"]);

			predst.setExtInfoProperty("WarrantToDate", DateTime.Today.AddYears(1).ToString("dd.MM.yyyy"), true);
			engine.performAction("CHECK_DOVER_TERMS QUICKWARN");
			Assert.False(gui.Warnings.ContainsKey("WARN_DOVER"));
		}

		// A representative's card with a power of attorney ending in five days: saving the
		// card raises the banner warning that links to the terms page.
		[Fact]
		public void RepresentativeCardWithExpiringPowerOfAttorneyWarns()
		{
			using (PredstLicoEditForm card = new PredstLicoEditForm())
			{
				card.init(engine);
				controls(card).OfType<TextBox>().First(c => c.Name == "innTb").Text = "770100000101";
				var byTag = controls(card).OfType<Courier.NET.VisualComponents.CourierDatePicker>().ToDictionary(c => c.XmlTagName);
				// the dates are ticked and set, as the user does
				byTag["WarrantFromDate"].setValue(DateTime.Today.AddYears(-1).ToString("dd.MM.yyyy"));
				byTag["WarrantToDate"].setValue(DateTime.Today.AddDays(5).ToString("dd.MM.yyyy"));
				card.saveAbonent();
			}
			CourierAbonent predst = AGenericDBRecord.get<CourierAbonent>("ABN_TYPE=@param1", "ПредстЛицо");
			Assert.Equal(DateTime.Today.AddDays(5).ToString("dd.MM.yyyy"), predst.getExtProperty("WarrantToDate"));
			Assert.Contains("#cc_action_CHECK_DOVER_TERMS", gui.Warnings["WARN_DOVER"]);
		}

		// The system information page: the system, crypto and program sections.
		[Fact]
		public void SystemInformationPageIsBuilt()
		{
			SystemInfoPlugin.sbPlainText.Length = 0;
			SysInfo plugin = new SysInfo();
			string html = plugin.GetSystemInfo().ToString() + plugin.crypto() + plugin.courier();
			Assert.Contains(Application.UserAppDataPath, html);
			Assert.Contains(GenericArmEngine.ProductVersion, html);
			// no Crypto Pro here: its section says so instead of failing on the missing folder
			Assert.Contains("Crypto Pro не установлен...", html);
			Assert.Contains(Application.UserAppDataPath, SystemInfoPlugin.sbPlainText.ToString());
		}

		// A utility from its configuration node is started with its parameters; a missing
		// program is not started.
		[Fact]
		public void UtilityIsStartedFromItsConfigurationNode()
		{
			string outFile = Path.Combine(dir, "util.txt");
			string script = Path.Combine(dir, "util.sh");
			File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > \"" + outFile + "\"\n");
			XmlDocument cfg = new XmlDocument();
			cfg.LoadXml("<Utils><Util Name='echo' FileName='/bin/sh' Params='\"" + script + "\" запущена' Title='Проверка' />" +
				"<Util Name='none' FileName='%WorkDir%/nonexistent.exe' Title='Нет такой' /></Utils>");

			UtilityRunner runner = new UtilityRunner(cfg.DocumentElement.ChildNodes[0]);
			Assert.True(runner.isFileAvailable());
			using (System.Diagnostics.Process p = runner.runUtil(true))
				Assert.True(p.WaitForExit(10000));
			Assert.Equal("запущена", File.ReadAllText(outFile).Trim());

			UtilityRunner missing = new UtilityRunner(cfg.DocumentElement.ChildNodes[1]);
			Assert.Equal(Application.StartupPath + "/nonexistent.exe", missing.fname);
			Assert.Null(missing.runUtil(true));
		}
	}
}
