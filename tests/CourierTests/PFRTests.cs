using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using CourierPluginNalogPFR.standard_plugins.pfr;
using CourierPluginNalogPFR.standard_plugins.rosstat;
using MelveLin;
using MelveLin.DB;
using MelveLin.transport;
using MelveLin.util;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// PFR and Rosstat: recipients of a Rosstat respondent (territorial offices and the regions'
	/// single intake modules), Rosstat file names and the ION request file filter, on a new
	/// single-user database; the jobs of the PFR and Rosstat plug-ins from the program's start
	/// </summary>
	public class PFRTests : IDisposable
	{
		private readonly string dir;

		public PFRTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "courier_pfr_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
			Assert.True(CourierDBConnFactory.ensureSchema(adapter));
			AGenericDBRecord.Adapter = adapter;
			CourierFilestore.Current = new CourierFilestore(Path.Combine(dir, "files"));
		}

		public void Dispose()
		{
			if (portal != null)
				try { portal.Kill(); portal.WaitForExit(5000); } catch (InvalidOperationException) { }
			AGenericDBRecord.Adapter = null;
			CourierFilestore.Current = null;
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// The program folder the build writes (bin/ at the repository root, with Plugins/ and config/).
		/// </summary>
		static string programDir()
		{
			for (string d = Path.GetDirectoryName(new Uri(typeof(PFRTests).Assembly.CodeBase).LocalPath); d != null; d = Path.GetDirectoryName(d))
				if (File.Exists(Path.Combine(d, "bin", "Courier.NET.exe")) && Directory.Exists(Path.Combine(d, "bin", "config")))
					return Path.Combine(d, "bin");
			throw new DirectoryNotFoundException("bin/");
		}

		private CourierNETMainForm mainForm;

		/// <summary>
		/// An action of the menus and toolbar, run by the main window as a click does
		/// </summary>
		private bool run(string action)
		{
			return mainForm.runAction(action);
		}

		/// <summary>
		/// The program as Main starts it (engine, database, plug-ins and actions) on this test's new
		/// database, logged in to a new organisation of the given type
		/// </summary>
		private CourierEngine startProgram(string orgType, string code, params string[] extInfo)
		{
			CourierEngine engine = Program.createEngine(programDir());
			// incoming documents skipped by an earlier exchange were of another database
			Courier.NET.standard_actions.StandardExchangeAction.incomingDocsToSkip.Clear();
			Program.openDatabase(engine, CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", ""));
			engine.Filestore = CourierFilestore.Current = new CourierFilestore(Path.Combine(dir, "files"));
			Program.startEngine(engine);
			PfrDocTypes.load(programDir());
			// the operator whose server the organisation exchanges through
			CourierAbonent op = new CourierAbonent { Name = "Оператор ЭДО", code = "2AE", type = "Оператор", subjectIdentifier = "2AE", email = "op@127.0.0.1" };
			op.insert();
			CourierAbonent org = new CourierAbonent { Name = "ООО Ромашка", code = code, type = orgType, local = true, mailServerId = op.Id };
			org.insert();
			for (int i = 0; i + 1 < extInfo.Length; i += 2)
				org.setExtInfoProperty(extInfo[i], extInfo[i + 1], true);
			CourierUser user = new CourierUser { login = "user", name = "Иванов И.И.", abnId = org.Id };
			user.insert();
			addCert(user, "Иванов Иван Иванович");
			string login = "user";
			Assert.True(engine.switchUserAccount(ref login, org.Id));
			mainForm = new CourierNETMainForm(engine, engine.getGUI());
			engine.getGUI().setMainForm(mainForm);
			engine.getGUI().initMainForm(Program.ConfigDir);
			return engine;
		}

		/// <summary>
		/// A GOST certificate (with its key) of the user, with every signing right, also for encryption
		/// </summary>
		private static CourierCert addCert(CourierUser user, string fio)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 x = TransportTests.makeGostCert(fio.Replace(",", ""));
			CourierCert cert = new CourierCert { UserId = user.Id, Thumbprint = x.Thumbprint, OwnerFIO = fio, SignRights = 0xFFFF,
				StartDate = x.NotBefore, EndDate = x.NotAfter, IsForEncryption = true, CertFile = x.RawData };
			cert.insert();
			// the user's own certificate is also in his personal store (Mono's store folder), for the
			// technical signature of the containers
			string my = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "certs", "My");
			Directory.CreateDirectory(my);
			File.WriteAllBytes(Path.Combine(my, x.Thumbprint + ".cer"), x.RawData);
			return cert;
		}

		/// <summary>
		/// A recipient with its user and encryption certificate
		/// </summary>
		private static CourierAbonent recipient(string name, string code, string type)
		{
			CourierAbonent a = abonent(name, code, type);
			CourierUser u = new CourierUser { login = code, name = name, abnId = a.Id };
			u.insert();
			addCert(u, name);
			return a;
		}

		/// <summary>
		/// The parser of PFR files reads its descriptions from the program folder
		/// (Application.StartupPath), which under the test runner is the runner's folder
		/// </summary>
		private class PfrDocTypes : MelveLin.pfr.PFRFileParser
		{
			private PfrDocTypes() : base(null) { }
			public static void load(string programDir) { pfrDocTypes = MelveLin.util.SimplePropertiesReader.readProperties(Path.Combine(programDir, "ref", "PfrDocTypes.txt")); }
		}

		/// <summary>
		/// Answers the program's modal windows as a user would (OK, or the given answer) and keeps
		/// their texts
		/// </summary>
		private class DialogAnswerer : IDisposable
		{
			private readonly Timer timer = new Timer { Interval = 150 };
			public readonly List<string> Texts = new List<string>();

			public DialogAnswerer(DialogResult answer = DialogResult.OK, Action<Form> fill = null)
			{
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					{
						if (!f.Modal || !f.Visible) continue;
						if (fill != null) fill(f);
						Texts.Add(f.Text + ": " + allText(f));
						if (answer == DialogResult.OK && f.AcceptButton != null)
							f.AcceptButton.PerformClick();
						if (f.Visible)
							f.DialogResult = answer;
					}
				};
				timer.Start();
			}

			private static string allText(Control c)
			{
				return String.Join(" ", c.Controls.Cast<Control>().Select(x => x.Text + " " + allText(x)).Where(s => s.Trim().Length > 0));
			}

			public void Dispose() { timer.Dispose(); }

			/// <summary>
			/// Types text into the window's text box of that name
			/// </summary>
			public static void type(Form f, string box, string text)
			{
				foreach (Control c in f.Controls.Find(box, true))
					if (c is TextBox && c.Text.Length == 0) c.Text = text;
			}
		}

		private System.Diagnostics.Process portal;
		private string portalData;

		/// <summary>
		/// The SOED portal stand-in (stubs/PortalServer) on a free port; [PFRParams] of the program's
		/// settings point at it. The organisation's mailbox is its code at the portal's domain, its
		/// password ПарольCSCP; the fund's office has its own mailbox.
		/// </summary>
		private void startPortal(CourierEngine engine, string officeCode)
		{
			int port = ExchangeTests.freePort();
			portalData = Path.Combine(dir, "portal");
			Directory.CreateDirectory(portalData);
			engine.LocalOrganization.setExtInfoProperty("ПарольCSCP", "secret", true);
			File.WriteAllText(Path.Combine(portalData, "users.txt"), engine.LocalOrganization.code + "@localhost secret\n" + officeCode + "@localhost pfr\n");
			portal = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(ExchangeTests.repoDir(), "stubs", "bin", "PortalServer.exe") + "\" --port " + port + " --data \"" + portalData + "\"") { UseShellExecute = false });
			for (int i = 0; i < 100; i++)
				try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Close(); break; } catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(100); }
			string settings = Path.Combine(dir, "settings.xml");
			File.WriteAllText(settings, File.ReadAllText(Path.Combine(Program.ConfigDir, "settings.xml")).Replace("127.0.0.1:8090", "127.0.0.1:" + port));
			engine.loadSettings(settings);
		}

		/// <summary>
		/// The messages in a portal mailbox (*.dat, oldest first)
		/// </summary>
		private string[] portalBox(string address)
		{
			string d = Path.Combine(portalData, address);
			return Directory.Exists(d) ? Directory.GetFiles(d, "*.dat").OrderBy(f => f).ToArray() : new string[0];
		}

		/// <summary>
		/// Puts a message of the fund into the organisation's portal mailbox: a PFR container from the
		/// office with its documents, each signed by the office and encrypted for the organisation's user (but a
		/// letter's description)
		/// </summary>
		private void fromFund(CourierEngine engine, CourierAbonent office, string fileName, string exchangeId, UniFormatContainer c, params UniFormDocument[] docs)
		{
			foreach (UniFormDocument d in docs)
			{
				System.Security.Cryptography.Pkcs.SignedCms cms;
				d.appendSignature(CryptUtils.sign(d.DocContent, office.getCertificates()[0].getX509Certificate(), out cms, true), "руководитель");
				d.compress();
				// a letter's description goes open, as the program's own letters send it
				if (d.DocType != "описаниеПисьма")
					d.encrypt(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(engine.User.getCertificates()[0].getX509Certificate()));
				c.addDocument(d);
			}
			toPortal(engine, office, fileName, exchangeId, c.createContainer());
		}

		/// <summary>
		/// A document of a PFR container with its text (windows-1251)
		/// </summary>
		private static UniFormDocument pfrDoc(string type, string text)
		{
			return new Courier.NET.standard_plugins.PFRUniDocument { DocType = type, DocFileName = Guid.NewGuid().ToString("N") + ".bin", DocContentType = "xml",
				DocGUID = Guid.NewGuid().ToString(), DocContent = Encoding.GetEncoding(1251).GetBytes(text) };
		}

		/// <summary>
		/// A message from the office in the organisation's portal mailbox
		/// </summary>
		private void toPortal(CourierEngine engine, CourierAbonent office, string fileName, string exchangeId, byte[] content)
		{
			string box = Path.Combine(portalData, engine.LocalOrganization.code + "@localhost");
			Directory.CreateDirectory(box);
			string id = DateTime.Now.ToString("yyyyMMddHHmmss") + Directory.GetFiles(box).Length.ToString("D3");
			File.WriteAllBytes(Path.Combine(box, id + ".dat"), content);
			new XElement("Message", new XAttribute("Id", id), new XAttribute("From", office.code + "@localhost"), new XAttribute("ExchangeId", exchangeId),
				new XAttribute("Filename", fileName), new XAttribute("Size", content.Length), new XAttribute("Read", "0")).Save(Path.Combine(box, id + ".xml"));
		}

		private static CourierDocument lastDocument()
		{
			return AGenericDBRecord.get<CourierDocument>("DOC_ID=(SELECT MAX(DOC_ID) FROM DOCS)");
		}

		private static CourierAbonent abonent(string name, string code, string type)
		{
			CourierAbonent a = new CourierAbonent { Name = name, code = code, type = type };
			a.insert();
			return a;
		}

		private CourierAbonentRespondent respondent(string togs, string routesXml)
		{
			CourierAbonent org = new CourierAbonent { Name = "ООО Респондент", code = "12345678", type = "Респондент", local = true };
			org.insert();
			org.setExtInfoProperty("РосстатКодОГС", togs, true);
			if (routesXml != null)
				org.setExtInfoPropertyXml("МаршрутыПредставления", routesXml, true);
			return CourierAbonentRespondent.fromAbonent(org);
		}

		[Fact]
		public void LetterToTerritorialOfficeGoesToRegionsIntakeModule()
		{
			CourierAbonent togs = abonent("Мосстат, отдел 12", "45-12", "Росстат");
			CourierAbonent cemp = abonent("ЕМП Москвы", "45", "Росстат");
			CourierAbonent otherTogs = abonent("Петростат", "40-01", "Росстат");

			bool converted;
			CourierAbonent rcpt = CourierAbonentRespondent.fixCEMPContragent(togs, out converted);
			Assert.True(converted);
			Assert.Equal(cemp.Id, rcpt.Id);
			Assert.True(CourierAbonentRespondent.isCEMPMode("45-12"));

			// a region without its intake module keeps the office itself
			rcpt = CourierAbonentRespondent.fixCEMPContragent(otherTogs, out converted);
			Assert.False(converted);
			Assert.Equal(otherTogs.Id, rcpt.Id);
			Assert.False(CourierAbonentRespondent.isCEMPMode("40-01"));

			// the intake module is a recipient as it is
			rcpt = CourierAbonentRespondent.fixCEMPContragent(cemp, out converted);
			Assert.False(converted);
			Assert.Equal(cemp.Id, rcpt.Id);
		}

		[Fact]
		public void RecipientListHoldsActiveOfficesWithoutIntakeModules()
		{
			CourierAbonent togs = abonent("Мосстат, отдел 12", "45-12", "Росстат");
			abonent("ЕМП Москвы", "45", "Росстат");
			CourierAbonent closed = abonent("Мосстат, отдел 13", "45-13", "Росстат");
			closed.isDeleted = true;
			closed.update();
			abonent("ИФНС 7701", "7701", "НО");

			List<CourierAbonent> list = respondent("45-12", null).getAvailableContragentsNoCEMP();
			Assert.Single(list);
			Assert.Equal(togs.Id, list[0].Id);
		}

		[Fact]
		public void ReportRecipientOfficeIsFoundByOkpoInRoutes()
		{
			CourierAbonentRespondent r = respondent("45-12",
				"<Row><Column1>45-20</Column1><Column2>87654321</Column2></Row>");
			Assert.Equal("45-12", r.GetTOGSCode());
			// the organisation's own OKPO reports to its own office
			Assert.Equal("45-12", r.GetTOGSCodeByOKPO("12345678"));
			Assert.Equal("45-20", r.GetTOGSCodeByOKPO("87654321"));
			// no route: the user has to choose the office
			Assert.Equal("", r.GetTOGSCodeByOKPO("11111111"));
		}

		[Fact]
		public void RosstatReportFileNameGivesFormPeriodAndOkpo()
		{
			RSReportFilenameParser p = new RSReportFilenameParser("/tmp/0601013_1_2_12345678_2023_1__202401011200_abc.xml", false);
			Assert.Equal("0601013", p.OKUD);
			Assert.Equal("1", p.code);
			Assert.Equal("2", p.perNum);
			Assert.Equal("12345678", p.OKPO);
			Assert.Equal("2023", p.perYear);
			Assert.Equal("1", p.IDP);

			p = new RSReportFilenameParser("0601013_1_02_12345678_2023.xml", true);
			Assert.Equal("", p.IDP);
			Assert.Equal("2", p.perNum);
		}

		// An RV-3 (2015) report that also names its type in ТипДокумента: its correction number is its НомерУточнения
		[Fact]
		public void Rv3ReportWithTypeTagTakesItsClarificationNumber()
		{
			PfrDocTypes.load(programDir());
			MelveLin.pfr.PFRFileParser p = new MelveLin.pfr.PFRFileParser("rv3.xml", Encoding.UTF8.GetBytes("<ЭДПФР><РВ-3><ТипДокумента>РВ-3</ТипДокумента>" +
				"<НомерУточнения>001</НомерУточнения><КодОтчетногоПериода>3</КодОтчетногоПериода><КалендарныйГод>2015</КалендарныйГод><ТипСведений>ИСХОДНАЯ</ТипСведений></РВ-3></ЭДПФР>"));
			Assert.Equal("001", p.corrNumber);
			Assert.Equal("3-2015", p.ReadableReportPeriod);
		}

		[Fact]
		public void WrongFormatRosstatFileIsRefusedWithItsMessage()
		{
			Exception ex = Assert.Throws<Exception>(() => new RSReportFilenameParser("отчет.xml", false));
			Assert.Contains("Некорректный формат имени файла", ex.Message);
			ex = Assert.Throws<Exception>(() => new RSFilenameParser("FNS_1_2_3_4_1.zip"));
			Assert.Contains("STAT", ex.Message);
		}

		[Fact]
		public void RosstatReceiptContainerNameGivesExchangeAndTransactionCodes()
		{
			RSFilenameParser p = new RSFilenameParser("STAT_45_12.12345678_0A1B2C_4_1.zip");
			Assert.Equal("45", p.SenderId);
			Assert.Equal("12.12345678", p.RecipientId);
			Assert.Equal("0A1B2C", p.Guid);
			Assert.Equal("4", p.ExchangeTypeCode);
			Assert.Equal("1", p.TransactionTypeCode);
		}

		private string szvmFile(string regNum)
		{
			string f = Path.Combine(dir, "PFR-700-Y-2024-ORG-" + regNum + "-DCK-00001-DPT-000000-DCK-00000.XML");
			File.WriteAllText(f, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ЭДПФР xmlns=\"http://пф.рф/СЗВ-М/2017-01-01\"><СЗВ-М>" +
				"<Страхователь><РегНомер>" + regNum + "</РегНомер><ИНН>7701000001</ИНН><КПП>770101001</КПП><НаименованиеКраткое>ООО Ромашка</НаименованиеКраткое></Страхователь>" +
				"<ОтчетныйПериод><Месяц>01</Месяц><КалендарныйГод>2024</КалендарныйГод></ОтчетныйПериод><ТипФормы>ИСХД</ТипФормы>" +
				"<СписокЗЛ><ЗЛ><НомерП_П>1</НомерП_П><ФИО><Фамилия>Петров</Фамилия><Имя>Петр</Имя></ФИО><СНИЛС>112-233-445 95</СНИЛС></ЗЛ></СписокЗЛ></СЗВ-М>" +
				"<СлужебнаяИнформация><GUID>" + Guid.NewGuid() + "</GUID><ДатаВремя>2024-02-05T10:00:00</ДатаВремя></СлужебнаяИнформация></ЭДПФР>", new UTF8Encoding(false));
			return f;
		}

		/// <summary>
		/// No outside format checker of PFR reports (CheckPFR, ПОПД СФР) here: it is turned off in the settings
		/// </summary>
		private static void noOutsideFormatChecker(CourierEngine engine)
		{
			XmlElement checkPfr = engine.Settings.CreateElement("CheckPFR");
			checkPfr.SetAttribute("enabled", "false");
			engine.Settings.DocumentElement.AppendChild(checkPfr);
		}

		/// <summary>
		/// The fund's format-logic checker (ПОПД СФР) is the stand-in stubs/CheckPOPD, named in the settings
		/// </summary>
		private static void fundsFormatChecker(CourierEngine engine)
		{
			XmlElement checkPfr = engine.Settings.CreateElement("CheckPFR");
			checkPfr.SetAttribute("POPDPath", Path.Combine(ExchangeTests.repoDir(), "stubs", "bin", "CheckPOPD.exe"));
			engine.Settings.DocumentElement.AppendChild(checkPfr);
		}

		[Fact]
		public void PersonifiedReportIsImportedCheckedSignedSentAndItsProtocolReceived()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			CourierAbonent office = recipient("УПФР в г. Москве", "087-001", "ПФР");
			szvmFile("087-001-000001");
			fundsFormatChecker(engine);
			CourierDocument doc;
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				// the import runs the fund's checker on the file: no errors, the report is checked
				Assert.True(run("IMPORT СведенияПФР сведения * " + dir + " PFR-*.XML"), String.Join("\n", dialogs.Texts));
				doc = lastDocument();
				Assert.Equal("СведенияПФР", doc.docType);
				Assert.Equal("CHECKED", doc.state);
				Assert.True(String.IsNullOrEmpty(doc.extState), doc.extState);
				// CHECK (the document's menu) runs the checker again on the stored report
				Assert.True(doc.getDocPlugin().performAction("CHECK"), String.Join("\n", dialogs.Texts));
				Assert.Contains(dialogs.Texts, s => s.Contains("Проверка успешно завершена."));
				doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				Assert.Equal("CHECKED", doc.state);
				// EDIT is not offered for a report (only its import makes it)
				Assert.False(doc.getDocPlugin().performAction("EDIT"));
				// the drafts folder lists it with the PFR columns under the PFR reports' filter panel
				Assert.Equal(new[] { doc.filename, "сведения", doc.description, "Прошел ФЛК", "" }, listedRow("DRAFT", typeof(PFRDocFilterPlugin)).Take(5));
				// VIEW opens the report through the stylesheet ref/PfrDocXsltTemplates.txt names (key: the report's type) in forms/
				// beside the program (under the test runner, the runner's folder): the same key and transform
				CourierAttachment report = doc.getAttachments().Single();
				string xslName = SimplePropertiesReader.readProperties(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ref", "PfrDocXsltTemplates.txt"))[
					new MelveLin.pfr.PFRFileParser(report.FileName, report.getFile()).docType];
				string html = MelveLin.GUI.GenericArmGUI.getInstance().createHtmlFile(report.FileName, MelveLin.pfr.PFRFileParser.removePFRNamespace(report.getFile()),
					File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "forms", xslName)), true, true, "");
				Assert.Contains("112-233-445 95", File.ReadAllText(html));
				signAndPack(doc, dialogs);

				// sent to the fund's office through the SOED portal (the exchange button: PFRParams/HttpPortal)
				startPortal(engine, "087-001");
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				Assert.Equal("SENT", AGenericDBRecord.getById<CourierDocument>(doc.Id).state);
				Assert.Single(portalBox("087-001@localhost"));

				// the transport server's receipt and the office's protocol of the report are received and handled
				doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				foreach (string t in new[] { "транспортнаяКвитанция", "протокол" })
					fromFund(engine, office, "087-001_087-001-000001_" + t + "_" + doc.GUID + ".zip", doc.GUID,
						new PFRUniContainer(new UniFormatAbonent("087-001", "ПФР"), new UniFormatAbonent("087-001-000001", "АбонентСЭД"), doc.GUID, "СведенияПФР", t),
						pfrDoc(t, "<?xml version=\"1.0\" encoding=\"windows-1251\"?><" + t + "><датаВремяПолучения>2024-02-05T12:00:00</датаВремяПолучения></" + t + ">"));
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				CourierDocument protocol = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2 AND DOC_TYPE_ID=@param3", true, doc.GUID,
					doc.getDocType("СведенияПФР", "протокол", ""));
				Assert.NotNull(protocol);
				// the protocol is decrypted, its signature checked and stored as the report's protocol
				Assert.Equal("протокол.xml", protocol.filename);
				Assert.Equal("PROCESSED", protocol.state);
				// the receipt confirms delivery of the report
				CourierDocument sent = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				Assert.NotNull(sent.confirmDate);
				Assert.Equal("CONFIRMED", sent.extState);
				// the incoming folder lists the protocol under the filter panel of the fund's service documents
				Assert.Equal(new[] { "протокол.xml", "Протокол" }, listedRow("INCOMING", typeof(PFRDocServiceFilterPlugin)).Take(2));
			}
		}

		[Fact]
		public void ReportFailingTheFundsCheckIsNotImported()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			recipient("УПФР в г. Москве", "087-001", "ПФР");
			string f = szvmFile("087-001-000001");
			// the insured person's SNILS with a wrong check number
			File.WriteAllText(f, File.ReadAllText(f).Replace("112-233-445 95", "112-233-445 96"), new UTF8Encoding(false));
			fundsFormatChecker(engine);
			using (DialogAnswerer dialogs = new DialogAnswerer(DialogResult.Cancel))
			{
				run("IMPORT СведенияПФР сведения * " + dir + " PFR-*.XML");
				// the checker's message; the user does not import the report with its errors
				Assert.Contains(dialogs.Texts, s => s.Contains("Неверное контрольное число СНИЛС 112-233-445 96"));
				Assert.Contains(dialogs.Texts, s => s.Contains("Форматно-логический контроль выявил ошибки"));
				Assert.Null(lastDocument());
			}
		}

		[Fact]
		public void ReportWithManyErrorsIsCheckedAndNotImported()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			recipient("УПФР в г. Москве", "087-001", "ПФР");
			string f = szvmFile("087-001-000001");
			// 600 insured persons, each SNILS with a wrong check number: the checker writes an error line for each
			StringBuilder persons = new StringBuilder();
			for (int i = 1; i <= 600; i++)
			{
				string n = (112233000 + i).ToString();
				int sum = 0;
				for (int k = 0; k < 9; k++)
					sum += (n[k] - '0') * (9 - k);
				persons.Append("<ЗЛ><НомерП_П>" + i + "</НомерП_П><ФИО><Фамилия>Петров</Фамилия><Имя>Петр</Имя></ФИО><СНИЛС>" + n.Substring(0, 3) + "-" + n.Substring(3, 3) + "-" + n.Substring(6, 3) + " " + ((sum % 101 % 100 + 1) % 100).ToString("00") + "</СНИЛС></ЗЛ>");
			}
			File.WriteAllText(f, File.ReadAllText(f).Replace("<ЗЛ><НомерП_П>1</НомерП_П><ФИО><Фамилия>Петров</Фамилия><Имя>Петр</Имя></ФИО><СНИЛС>112-233-445 95</СНИЛС></ЗЛ>", persons.ToString()), new UTF8Encoding(false));
			fundsFormatChecker(engine);
			using (DialogAnswerer dialogs = new DialogAnswerer(DialogResult.Cancel))
			{
				// the checker's output is read to its end; the user does not import the report with its errors
				run("IMPORT СведенияПФР сведения * " + dir + " PFR-*.XML");
				Assert.Contains(dialogs.Texts, s => s.Contains("Неверное контрольное число СНИЛС 112-233-001"));
				Assert.Contains(dialogs.Texts, s => s.Contains("Форматно-логический контроль выявил ошибки"));
				Assert.Null(lastDocument());
			}
		}

		/// <summary>
		/// The cells of the newest document in the main window's list of a folder opened in the tree; the
		/// list's filter panel is of the given type
		/// </summary>
		private string[] listedRow(string folder, Type filter)
		{
			((Courier.NET.GUI.CourierGUI)CourierEngine.Instance.getGUI()).openFolderNode(new TreeNode(folder) { Tag = folder });
			Assert.IsType(filter, mainForm.getDocFilterBox().Controls[0]);
			return mainForm.getDocList().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray();
		}

		/// <summary>
		/// Signs the document and packs it for sending (CRYPT), as the document's menu does
		/// </summary>
		private static void signAndPack(CourierDocument doc, DialogAnswerer dialogs)
		{
			Assert.True(doc.getDocPlugin().performAction("SIGN"), String.Join("\n", dialogs.Texts));
			doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
			Assert.Equal("SIGNED", doc.state);
			Assert.True(doc.getDocPlugin().performAction("CRYPT"), String.Join("\n", dialogs.Texts));
			Assert.Equal("CRYPTED", AGenericDBRecord.getById<CourierDocument>(doc.Id).state);
		}

		[Fact]
		public void PfrEdoDocumentsAreMadeSentAndTheFundsNoticeReceived()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			CourierAbonent fund = recipient("СФР (ЭДО)", engine.getSetting("PFRParams", "EDPFRRegNum", "101-000"), "ПФР");
			File.Move(szvmFile("087-001-000001"), Path.Combine(dir, "ПФР_087001_000000_СЗВ-М_20240205_" + Guid.NewGuid().ToString("N") + ".xml"));
			noOutsideFormatChecker(engine);
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				Assert.True(run("IMPORT СведПФР_ЭДО сведения СЗВ-М " + dir + " ПФР_*.xml"), String.Join("\n", dialogs.Texts));
				CourierDocument doc = lastDocument();
				Assert.Equal("СведПФР_ЭДО", doc.docType);
				Assert.Equal("СЗВ-М", doc.version);
				signAndPack(doc, dialogs);

				// the application to join the fund's electronic document exchange, made in its form
				Assert.True(run("CREATE СведПФР_ЭДО сведения ЗПЭД"), String.Join("\n", dialogs.Texts));
				doc = lastDocument();
				Assert.Equal("ЗПЭД", doc.version);
				Assert.StartsWith("ПФР_087-001-000001_101000_ЗПЭД_", doc.filename);
				signAndPack(doc, dialogs);

				// both sent through the SOED portal; the fund's notice of registration (АДИ-РЕГ) answers the application
				startPortal(engine, fund.code);
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				Assert.Equal(2, portalBox(fund.code + "@localhost").Length);
				doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				Assert.Equal("SENT", doc.state);
				MelveLin.transport.pfredo.PFREDOContainer notice = new MelveLin.transport.pfredo.PFREDOContainer(Guid.NewGuid().ToString(),
					new MelveLin.transport.pfredo.PFREDOAbnStrahovatel { RegNum = "087-001-000001", Name = "ООО Ромашка" }, new MelveLin.transport.pfredo.PFREDOAbonent { RegNum = fund.code, Name = fund.Name }, null);
				notice.addDocument(new MelveLin.transport.pfredo.PFREDODocument("ПФР_101000_087001000001_АДИ-РЕГ_20240206_" + Guid.NewGuid() + ".xml", "АДИ-РЕГ",
					Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ЭДПФР><АДИ-РЕГ><РегНомер>087-001-000001</РегНомер></АДИ-РЕГ></ЭДПФР>")));
				toPortal(engine, fund, "EDPFR_" + fund.code + "_087-001-000001_АДИ-РЕГ_" + doc.GUID + "_" + Guid.NewGuid().ToString("N") + ".zip", doc.GUID,
					notice.createContainer(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(engine.User.getCertificates()[0].getX509Certificate()), null));
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				CourierDocument received = lastDocument();
				// the notice is decrypted and stored, the application is accepted
				Assert.Equal("АДИ-РЕГ", received.Code);
				Assert.Equal("PROCESSED", received.state);
				Assert.Equal(doc.Id, received.relatedDocId);
				Assert.Equal("ACCEPTED", AGenericDBRecord.getById<CourierDocument>(doc.Id).extState);
			}
		}

		[Fact]
		public void LetterToThePfrIsEditedSentAndTheAnswerReceived()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			CourierAbonent office = recipient("УПФР в г. Москве", "087-001", "ПФР");
			string shown = null;
			bool editing = false;
			using (DialogAnswerer dialogs = new DialogAnswerer(DialogResult.OK, f =>
			{
				Courier.NET.standard_plugins.pfr.EditPfrMsgForm form = f as Courier.NET.standard_plugins.pfr.EditPfrMsgForm;
				if (editing && form != null && shown == null)
				{
					// the letter's form shows what the letter holds; the user adds to its text and presses OK
					shown = form.SubjectBox.Text + "|" + form.MsgTextBox.Text;
					form.MsgTextBox.Text += " За 2023 год.";
					form.okBtn.PerformClick();
				}
				DialogAnswerer.type(f, "SubjectBox", "Сверка");
				DialogAnswerer.type(f, "MsgTextBox", "Просим провести сверку.");
			}))
			{
				// Создать -> СФР (ПФР) -> Письмо of the main menu
				((ToolStripMenuItem)((ToolStripMenuItem)((MenuStrip)mainForm.Controls.Find("MainMenu", true)[0]).Items.Cast<ToolStripItem>().First(i => i.Text == "Создать"))
					.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "СФР (ПФР)")).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Письмо").PerformClick();
				CourierDocument doc = lastDocument();
				Assert.Equal("Письмо", doc.docType);
				// a letter (its view and its attachments' deletion are a letter's)
				Assert.Equal("письмо", doc.Code);
				Assert.Equal("Сверка", doc.description);
				// EDIT (the document's menu) opens the letter's form with its data and saves the change
				editing = true;
				Assert.True(doc.getDocPlugin().performAction("EDIT"), String.Join("\n", dialogs.Texts));
				Assert.Equal("Сверка|Просим провести сверку.", shown);
				doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				Assert.Equal("Просим провести сверку. За 2023 год.", doc.getHeader("Содержимое"));
				Assert.Contains("За 2023 год.", Encoding.GetEncoding(1251).GetString(doc.getFile()));
				// VIEW (Документ -> Просмотр) writes the letter's page (tmp/view.htm) through the stylesheet the program ships
				Assert.True(doc.getDocPlugin().performAction("VIEW"));
				Assert.Contains("За 2023 год.", File.ReadAllText(Path.Combine(MelveLin.engine.GenericArmEngine.TempPath, "view.htm")));
				signAndPack(doc, dialogs);

				// sent through the SOED portal; the office's answering letter is received
				startPortal(engine, office.code);
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				Assert.Single(portalBox(office.code + "@localhost"));
				// the letter's description (not encrypted) goes with it, with the letter's subject
				IUniFormDocument description = new PFRUniContainer("letter.zip", File.ReadAllBytes(portalBox(office.code + "@localhost")[0])).getDocByType("описаниеПисьма");
				description.decompress();
				Assert.Contains("<тема>Сверка</тема>", Encoding.GetEncoding(1251).GetString(description.DocContent));
				doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				Assert.Equal("SENT", doc.state);
				string answerId = Guid.NewGuid().ToString();
				UniFormDocument act = pfrDoc("письмоПриложение", "Акт сверки");
				fromFund(engine, office, "087-001_087-001-000001_" + answerId + ".zip", doc.GUID,
					new PFRUniContainer(new UniFormatAbonent("087-001", "ПФР"), new UniFormatAbonent("087-001-000001", "АбонентСЭД"), doc.GUID, "Письмо", "письмо"),
					pfrDoc("описаниеПисьма", "<?xml version=\"1.0\" encoding=\"windows-1251\"?><описаниеПисьма><тема>Ответ на запрос о сверке</тема><датаВремяОтправки>2024-02-06T10:00:00</датаВремяОтправки>" +
						"<идентификаторПисьма>" + answerId + "</идентификаторПисьма><ответНаПисьмо>" + doc.GUID + "</ответНаПисьмо><категорияПисьма>Общая</категорияПисьма><телоПисьма><подписи/></телоПисьма><списокПриложений><приложение><имяФайла>акт.txt</имяФайла>" +
						"<идентификаторДокумента>" + act.DocGUID + "</идентификаторДокумента></приложение></списокПриложений></описаниеПисьма>"),
					pfrDoc("письмо", "Сверка назначена на 10.02.2024."), act);
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				CourierDocument answer = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", true, doc.GUID);
				Assert.NotNull(answer);
				// the answer is stored in the letter's chain under its subject; its receipt (письмоКвитанция),
				// signed by the organisation, went back to the office
				Assert.Equal("Ответ на запрос о сверке", answer.description);
				Assert.Equal(doc.Id, answer.relatedDocId);
				Assert.Equal("ANSWERED", answer.state);
				// its attachment is named as the letter's description names it
				Assert.Contains(answer.getAttachments(), a => a.FileName == "акт.txt");
				Assert.Equal(2, portalBox(office.code + "@localhost").Length);
				Assert.Equal("SENT", AGenericDBRecord.get<CourierDocument>("DOC_REL_DOC_ID=@param1 AND DOC_ID<>@param1", answer.Id).state);
			}
		}

		[Fact]
		public void RetroConversionLetterOfTheFundIsConfirmed()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			CourierAbonent office = recipient("УПФР в г. Москве", "087-001", "ПФР");
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				// the office's letter of category Ретроконверсия is received (the user is in a folder of the main window)
				engine.getGUI().selectGUIFolder("DRAFT");
				startPortal(engine, office.code);
				string letterId = Guid.NewGuid().ToString();
				fromFund(engine, office, "087-001_087-001-000001_" + letterId + ".zip", letterId,
					new PFRUniContainer(new UniFormatAbonent("087-001", "ПФР"), new UniFormatAbonent("087-001-000001", "АбонентСЭД"), letterId, "Письмо", "письмо"),
					pfrDoc("описаниеПисьма", "<?xml version=\"1.0\" encoding=\"windows-1251\"?><описаниеПисьма><тема>Ретроконверсия за 2002 год</тема><датаВремяОтправки>2024-02-06T10:00:00</датаВремяОтправки>" +
						"<идентификаторПисьма>" + letterId + "</идентификаторПисьма><категорияПисьма>Ретроконверсия</категорияПисьма><телоПисьма><подписи/></телоПисьма></описаниеПисьма>"),
					pfrDoc("письмо", "Просим подтвердить сведения."));
				Assert.True(run("MAIL"), String.Join("\n", dialogs.Texts));
				CourierDocument letter = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", true, letterId);
				Assert.Equal("Ретроконверсия", letter.getHeader("категорияПисьма"));
				// Документ -> Подтвердить: the reply letter is made and the fund's letter goes to the archive
				Assert.True(letter.getDocPlugin().performAction("REPLY_RETRO_YES"), String.Join("\n", dialogs.Texts));
				CourierDocument reply = lastDocument();
				Assert.Equal(letter.Id, reply.relatedDocId);
				Assert.Equal("Ретроконверсия", reply.getHeader("категорияПисьма"));
				Assert.Equal("Ретроконверсия подтверждена", reply.getHeader("Содержимое"));
				Assert.True(AGenericDBRecord.getById<CourierDocument>(letter.Id).isArchived);
			}
		}

		[Fact]
		public void PaymentClarificationRequestIsMadeSignedAndPacked()
		{
			CourierEngine engine = startProgram("Страхователь", "087-001-000001", "КодУчасткаПФР", "087-001");
			recipient("УПФР в г. Москве", "087-001", "ПФР");
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				Assert.True(run("CREATE УточнениеПлатежей 1"), String.Join("\n", dialogs.Texts));
				CourierDocument doc = lastDocument();
				Assert.Equal("УточнениеПлатежей", doc.docType);
				Assert.Equal("1", doc.Code);
				// the description names the date chosen in the form (the form is closed by then)
				Assert.Equal("Запрос об уточнении платежей на " + DateTime.Now.ToShortDateString(), doc.description);
				// EDIT (the document's menu) opens the request's own form again, not the text editor
				dialogs.Texts.Clear();
				Assert.True(doc.getDocPlugin().performAction("EDIT"), String.Join("\n", dialogs.Texts));
				Assert.StartsWith("Запрос об уточнении платежей:", dialogs.Texts.First());
				doc = AGenericDBRecord.getById<CourierDocument>(doc.Id);
				Assert.Equal("Запрос об уточнении платежей на " + DateTime.Now.ToShortDateString(), doc.description);
				signAndPack(doc, dialogs);
			}
		}

		private CourierEngine startRespondent()
		{
			CourierEngine engine = startProgram(CourierAbonentRespondent.ABN_TYPE, "12345678", CourierAbonentRespondent.PROP_TOGS_CODE, "45-12");
			Assert.IsType<CourierAbonentRespondent>(engine.LocalOrganization);
			// the respondent's identifier at the operator's transport server ([server prefix].[OKPO])
			new CourierAbonent { Name = "Транспортный сервер", code = "2AE", type = "Сервер CSCP", subjectIdentifier = "2AE" }.insert();
			engine.LocalOrganization.subjectIdentifier = "2AE.12345678";
			engine.LocalOrganization.update();
			recipient("Мосстат, отдел 12", "45-12", "Росстат");
			return engine;
		}

		private string rosstatReport(string name, string okpo)
		{
			string f = Path.Combine(dir, name);
			File.WriteAllText(f, "<?xml version=\"1.0\" encoding=\"windows-1251\"?><report code=\"0601013\" form=\"П-1\" year=\"2023\" period=\"2\">" +
				"<title><item name=\"okpo\" value=\"" + okpo + "\"/><item name=\"name\" value=\"ООО Ромашка\"/></title>" +
				"<sections><section code=\"1\"><row code=\"1\"><col code=\"1\">100</col></row></section></sections></report>", Encoding.GetEncoding(1251));
			return f;
		}

		[Fact]
		public void RosstatReportIsImportedSignedSentAndItsReceiptReceived()
		{
			CourierEngine engine = startRespondent();
			rosstatReport("0601013_1_2_12345678_2023_1.xml", "12345678");
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				Assert.True(run("IMPORT РОССТАТотчетСтат * * " + dir + " 0601013_*.xml"), String.Join("\n", dialogs.Texts));
				CourierDocument doc = lastDocument();
				Assert.Equal("РОССТАТотчетСтат", doc.docType);
				Assert.Equal("0601013", doc.Code);
				Assert.Equal("CHECKED", doc.state);
				signAndPack(doc, dialogs);

				// sent with the Rosstat mail exchange through the operator's (stand-in) mail server
				string mail = Path.Combine(dir, "mail");
				Directory.CreateDirectory(mail);
				File.WriteAllText(Path.Combine(mail, "users.txt"), "12345678@stat.local secret\n12345678 secret\n45-12@stat.local togs\n");
				int smtp = ExchangeTests.freePort(), pop3 = ExchangeTests.freePort();
				using (System.Diagnostics.Process server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
					"\"" + Path.Combine(ExchangeTests.repoDir(), "stubs", "bin", "MailServer.exe") + "\" --smtp-port " + smtp + " --pop3-port " + pop3 + " --data \"" + mail + "\"") { UseShellExecute = false }))
				{
					try
					{
						for (int i = 0; i < 100; i++)
						{
							try { using (new System.Net.Sockets.TcpClient("127.0.0.1", pop3)) break; }
							catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(100); }
						}
						CourierAbonent soed = new CourierAbonent { Name = "Сервер обмена", code = "2AE", type = "СОЭД", email = "server@stat.local" };
						soed.insert();
						soed.setExtInfoProperty("host", "127.0.0.1");
						soed.setExtInfoProperty("smtpport", smtp.ToString());
						soed.setExtInfoProperty("pop3port", pop3.ToString());
						engine.LocalOrganization.setExtInfoProperty("РосстатEmail", "12345678@stat.local");
						engine.LocalOrganization.setExtInfoProperty("ПарольРосстат", "secret");
						CourierAbonent togs = AGenericDBRecord.get<CourierAbonent>("ABN_CODE=@param1", "45-12");
						togs.email = "45-12@stat.local";
						togs.update();
						// the office's certificate on its card lacks the right the office's notices need (512)
						AGenericDBRecord.executeNonQuery("UPDATE CERTIFICATES SET CERT_SIGN_RIGHTS=@param1 WHERE CERT_USER_ID=@param2", 0xFFFF & ~512, togs.getDefaultUser().Id);
						Assert.True(run("EXCHANGE_RS_MAIL"), String.Join("\n", dialogs.Texts));
						Assert.Equal("SENT", AGenericDBRecord.getById<CourierDocument>(doc.Id).state);
						Assert.Single(Directory.GetFiles(Path.Combine(mail, "45-12@stat.local"), "*.eml"));

						// the office's notice of acceptance, signed by it and encrypted for the respondent
						RSUniContainer reply = new RSUniContainer(new UniFormatAbonent("45-12", "ТОГС"), new UniFormatAbonent("2AE.12345678", "респондент"), doc.GUID, "отчетСтат", "протокол");
						reply.FileName = "STAT_45-12_2AE.12345678_" + doc.GUID + "_4_3.zip";
						RSUniDocument izv = new RSUniDocument { DocType = "уведомлениеОПриеме", DocFileName = Guid.NewGuid().ToString("N") + ".bin",
							UseOriginalFileName = true, OriginalDocFileName = "уведомление.xml", DocContentType = "xml",
							DocContent = Encoding.GetEncoding(1251).GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?><уведомление>Отчет принят</уведомление>") };
						System.Security.Cryptography.Pkcs.SignedCms cms;
						izv.appendSignature(CryptUtils.sign(izv.DocContent, togs.getCertificates()[0].getX509Certificate(), out cms, true), "ТОГС");
						izv.compress();
						izv.encrypt(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(engine.User.getCertificates()[0].getX509Certificate()));
						reply.addDocument(izv);
						string eml = new MelveLin.network.SimpleSMTPMessage("45-12@stat.local", "Мосстат").composeMessage("12345678@stat.local", "ООО Ромашка", "Росстат", reply.FileName, reply.createContainer(), new string[0]);
						Directory.CreateDirectory(Path.Combine(mail, "12345678@stat.local"));
						File.WriteAllText(Path.Combine(mail, "12345678@stat.local", "20240121000000000-000001.eml"), eml, Encoding.ASCII);
						Assert.True(run("EXCHANGE_RS_MAIL"), String.Join("\n", dialogs.Texts));
						CourierDocument notice = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", true, doc.GUID);
						Assert.NotNull(notice);
						Assert.Equal("PROCESSING_ERROR", notice.state);
						// the right given on the card, the notice is processed again (Документ -> Обработать повторно)
						AGenericDBRecord.executeNonQuery("UPDATE CERTIFICATES SET CERT_SIGN_RIGHTS=@param1 WHERE CERT_USER_ID=@param2", 0xFFFF, togs.getDefaultUser().Id);
						Assert.True(notice.getDocPlugin().performAction("PROCESS_AGAIN"), String.Join("\n", dialogs.Texts));
						notice = AGenericDBRecord.getById<CourierDocument>(notice.Id);
						Assert.Equal("PROCESSED", notice.state);
						Assert.Equal("CONFIRMED", notice.extState);
						Assert.Equal("Протокол ОГС - Уведомление о приеме", notice.description);
						// the report is accepted
						Assert.Equal("ACCEPTED", AGenericDBRecord.getById<CourierDocument>(doc.Id).extState);
						// the notice's confirmation (протоколИзвещение), signed by the respondent, goes back to the office;
						// the next sessions do not process the notice again (no second confirmation)
						for (int i = 0; i < 2; i++)
							Assert.True(run("EXCHANGE_RS_MAIL"), String.Join("\n", dialogs.Texts));
						Assert.Equal(2, Directory.GetFiles(Path.Combine(mail, "45-12@stat.local"), "*.eml").Length);
					}
					finally
					{
						server.Kill();
					}
				}
			}
		}

		[Fact]
		public void AccountingReportIsImportedAndPassesTheFormatCheck()
		{
			CourierEngine engine = startRespondent();
			string f = Path.Combine(dir, "NO_BUHOTCH_45-12_45-12_7701000001770101001_20240325_" + Guid.NewGuid().ToString("N").ToUpper() + ".xml");
			File.WriteAllText(f,
				"<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ИдФайл=\"NO_BUHOTCH_1\" ВерсПрог=\"1\" ВерсФорм=\"5.08\">" +
				"<Документ КНД=\"0710099\" ДатаДок=\"25.03.2024\" Период=\"34\" ОтчетГод=\"2023\"><СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701000001\" КПП=\"770101001\"/></СвНП>" +
				"<Баланс ОКУД=\"0710001\"><Актив><ИтогАктив СумОтч=\"100\"/></Актив></Баланс></Документ></Файл>", Encoding.GetEncoding(1251));
			// the format of the accounting report (КНД 0710099, 5.08) is known to the checker the import runs
			Assert.Empty(engine.getMNSFileParser().getInternalJavaParser().checkMNSFile(File.ReadAllBytes(f)).Select(e => e.getErrorDesc()));
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				// the report is checked, not a draft
				Assert.True(run("IMPORT РОССТАТБухСтатОтч * * " + dir + " NO_*.xml"), String.Join("\n", dialogs.Texts));
				CourierDocument doc = lastDocument();
				Assert.Equal("БухСтатОтч", doc.Code);
				Assert.Equal("CHECKED", doc.state);
			}
		}

		[Fact]
		public void ReportOfWrongFormatIsRefusedWithItsMessage()
		{
			CourierEngine engine = startRespondent();
			// the OKPO inside is not the one of the file name
			rosstatReport("0601013_1_2_12345678_2023_1.xml", "87654321");
			using (DialogAnswerer dialogs = new DialogAnswerer())
			{
				Assert.False(run("IMPORT РОССТАТотчетСтат * * " + dir + " 0601013_*.xml"));
				Assert.Contains(dialogs.Texts, s => s.Contains("Ошибка выполнения действия IMPORT"));
				Assert.Contains(dialogs.Texts, s => s.Contains("ОКПО 12345678 в имени файла не соответствует ОКПО 87654321 внутри!"));
				Assert.Null(lastDocument());
			}
		}

		[Fact]
		public void RosstatLetterIsWrittenSignedPackedAndSent()
		{
			CourierEngine engine = startRespondent();
			using (DialogAnswerer dialogs = new DialogAnswerer(DialogResult.OK, f => { DialogAnswerer.type(f, "SubjectBox", "О сроках"); DialogAnswerer.type(f, "MsgTextBox", "Просим уточнить сроки."); }))
			{
				Assert.True(run("CREATE РОССТАТписьмоРеспондент письмо"), String.Join("\n", dialogs.Texts));
				CourierDocument doc = lastDocument();
				Assert.Equal("РОССТАТписьмоРеспондент", doc.docType);
				signAndPack(doc, dialogs);

				// sent through the portal (login [identifier]@localhost, ПарольРосстат); the session names it a message, not a report
				startPortal(engine, "45-12");
				File.AppendAllText(Path.Combine(portalData, "users.txt"), "2AE.12345678@localhost secret\n");
				engine.LocalOrganization.setExtInfoProperty("ПарольРосстат", "secret", true);
				CourierAbonent togs = doc.recipient;
				togs.email = "45-12@localhost";
				togs.update();
				Assert.True(run("EXCHANGE_RS_HTTP"), String.Join("\n", dialogs.Texts));
				Assert.Equal("SENT", AGenericDBRecord.getById<CourierDocument>(doc.Id).state);
				Assert.Contains(dialogs.Texts, s => s.Contains("Сообщение в Росстат: STAT_2AE.12345678_") && s.Contains(doc.GUID + "_1_1.zip (О сроках)"));
			}
		}

		private string ionFile(string knd)
		{
			string f = Path.Combine(dir, "ZAPROS_" + knd + ".xml");
			File.WriteAllText(f, "<?xml version=\"1.0\" encoding=\"windows-1251\"?>" +
				"<Файл ИдФайл=\"ZAPROS_1\" ВерсПрог=\"1\" ВерсФорм=\"5.04\"><Документ КНД=\"" + knd + "\" ДатаДок=\"05.04.2024\">" +
				"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701000001\" КПП=\"770101001\"/></СвНП></Документ></Файл>",
				Encoding.GetEncoding(1251));
			return f;
		}

		[Fact]
		public void IonFilterTakesOnlyInformationRequests()
		{
			IONParsingFilterPlugin filter = new IONParsingFilterPlugin();
			Assert.True(filter.parse(ionFile("1166101")));
			Assert.True(filter.isContentSuitable());
			Assert.Equal("7701000001", filter.Headers["ИНН НП"]);
			Assert.Equal("05.04.2024", filter.Headers["Дата док."]);

			Assert.True(filter.parse(ionFile("1151001")));
			Assert.False(filter.isContentSuitable());
		}
	}
}
