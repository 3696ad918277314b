using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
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
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CourierTests
{
	/// <summary>
	/// The program's tools (jobs 28-37): AutoScript, reports, reference books, powers of attorney,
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
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier.sdf"), "", "");
			CourierDBConnFactory.ensureSchema(adapter);
			AGenericDBRecord.Adapter = adapter;
			CourierFilestore.Current = new CourierFilestore(Path.Combine(dir, "files"));
			DBHelper.dbFactory = System.Data.SqlServerCe.SqlCeProviderFactory.Instance;
			DBHelper.ConnectionString = adapter.ConnectionString;

			engine = new CourierEngine();
			engine.dbAdapter = adapter;
			gui = new TestGUI(engine);
			org = new CourierAbonent { Name = "ООО Ромашка", code = "7701000001", type = "НП" };
			org.insert();
			engine.setLocalOrganization(org);
			CourierEngine.CorporateMode = false;
		}

		public void Dispose()
		{
			CourierEngine.CorporateMode = false;
			AGenericDBRecord.Adapter = null;
			CourierFilestore.Current = null;
			try { Directory.Delete(dir, true); } catch (IOException) { }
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

		private static void runScript(DbConnection conn, string file)
		{
			foreach (string stmt in File.ReadAllText(file, Encoding.UTF8).Split(new[] { ";\n", ";\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				string sql = string.Join("\n", Array.FindAll(stmt.Split('\n'), l => !l.TrimStart().StartsWith("--"))).Trim();
				if (sql.Length == 0) continue;
				using (DbCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = sql.TrimEnd(';');
					cmd.ExecuteNonQuery();
				}
			}
		}

		// Job 28: AutoScript stays behind the licence check: in corporate mode with no key it refuses.
		[Fact]
		public void AutoScriptRefusesWithoutLicenceInCorporateMode()
		{
			AutoScriptPFRPlugin plugin = new AutoScriptPFRPlugin();
			Assert.True(plugin.isAvailableInCurrentMode());
			CourierEngine.CorporateMode = true;
			Assert.False(engine.checkCurrentLicense());
			Assert.False(plugin.isAvailableInCurrentMode());
		}

		// Job 36: settings changed in a plug-in are kept for the next start (a new plug-in instance).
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

		// Job 29: a report over the documents of a period, built from reports/docs_period.xml and .xslt.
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

		// Job 30: the reference books shipped in sql/references.sql, searched by category and text;
		// КБК rows are coloured by the kind of payment.
		[Fact]
		public void ReferenceBookIsSearchedAndKbkColoured()
		{
			using (DbConnection conn = engine.getDBConnection())
			{
				conn.Open();
				runScript(conn, programFile("sql/references.sql"));
			}
			List<CourierRefEntry> kbk = engine.Reference.getAllEntries("KBK");
			Assert.True(kbk.Count >= 10);
			CourierRefEntry ndfl = kbk.Find(e => e.Value.Contains("НДФЛ") && e.Key.Substring(13, 4) == "1000");
			Assert.NotNull(ndfl);
			Assert.Equal(System.Drawing.Color.FromArgb(220, 255, 220), ReferenceKBKPlugin.getKBKItemColor(ndfl.Key));
			Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 220), ReferenceKBKPlugin.getKBKItemColor("18210301000012000110"));
			Assert.Equal(System.Drawing.Color.White, ReferenceKBKPlugin.getKBKItemColor("1821"));
			Assert.Contains("KBK", engine.Reference.getCategories());
			Assert.Contains("OKTMO", engine.Reference.getCategories());
		}

		// Job 31: a machine-readable power of attorney (format 003) is read into the representative's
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

			FNSCheckDoverTermsAction action = new FNSCheckDoverTermsAction();
			action.execute(engine, "QUICKWARN");
			Assert.False(gui.Warnings.ContainsKey("WARN_DOVER"));

			predst.setExtInfoProperty("WarrantToDate", DateTime.Today.AddDays(5).ToString("dd.MM.yyyy"), true);
			action.execute(engine, "QUICKWARN");
			Assert.Contains("#cc_action_CHECK_DOVER_TERMS", gui.Warnings["WARN_DOVER"]);

			predst.setExtInfoProperty("WarrantToDate", DateTime.Today.AddYears(1).ToString("dd.MM.yyyy"), true);
			action.execute(engine, "QUICKWARN");
			Assert.False(gui.Warnings.ContainsKey("WARN_DOVER"));
		}

		// Job 32: the system information page: the system, crypto and program sections.
		[Fact]
		public void SystemInformationPageIsBuilt()
		{
			SystemInfoPlugin.sbPlainText.Length = 0;
			SysInfo plugin = new SysInfo();
			string html = plugin.GetSystemInfo().ToString() + plugin.crypto() + plugin.courier();
			Assert.Contains(Application.UserAppDataPath, html);
			Assert.Contains(GenericArmEngine.ProductVersion, html);
			Assert.Contains(Application.UserAppDataPath, SystemInfoPlugin.sbPlainText.ToString());
		}

		// Job 35: a utility from its configuration node is started with its parameters; a missing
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
