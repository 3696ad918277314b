using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.DB;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using CourierPluginNalogPFR.FSSOkved;
using CourierPluginNalogPFR.standard_plugins.fss;
using CourierPluginNalogPFR.standard_plugins.fss.OKVED;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using MelveLin.util;
using Xunit;

namespace CourierTests
{
	/// <summary>
	/// The program started as Main starts it (settings, plug-ins, actions, a new database, an
	/// organisation of type КлиентФСС with its user and certificate, the fund's card with the
	/// gateway's certificate), working against the gateway stand-in (stubs/bin/GatewayServer.exe) on a
	/// free port of 127.0.0.1; the settings' gateway addresses point at it.
	/// </summary>
	class FssProgram : IDisposable
	{
		public const string RegNum = "7701000001";
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "courier_fss_" + Guid.NewGuid().ToString("N"));
		public readonly string GatewayData;
		public readonly CourierEngine Engine;
		public readonly CourierAbonent Org;
		public readonly CourierNETMainForm Main;
		readonly Process gateway;

		static string repoDir()
		{
			for (string d = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory); d != null; d = Path.GetDirectoryName(d))
				if (File.Exists(Path.Combine(d, "bin", "Courier.NET.exe")) && File.Exists(Path.Combine(d, "stubs", "bin", "GatewayServer.exe")))
					return d;
			throw new DirectoryNotFoundException("bin/Courier.NET.exe and stubs/bin/GatewayServer.exe");
		}

		public FssProgram()
		{
			Directory.CreateDirectory(Dir);
			string repo = repoDir();
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			GatewayData = Path.Combine(Dir, "gateway");
			gateway = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(repo, "stubs", "bin", "GatewayServer.exe") + "\" --port " + port + " --data \"" + GatewayData + "\"")
				{ UseShellExecute = false, RedirectStandardOutput = true });
			gateway.StandardOutput.ReadLine();
			new Thread(() => { try { while (gateway.StandardOutput.ReadLine() != null) { } } catch (Exception) { } }) { IsBackground = true }.Start();

			string bin = Path.Combine(repo, "bin");
			Engine = Program.createEngine(bin);
			// incoming documents skipped by an earlier exchange were of another database
			Courier.NET.standard_actions.StandardExchangeAction.incomingDocsToSkip.Clear();
			string settings = Path.Combine(Dir, "settings.xml");
			File.WriteAllText(settings, File.ReadAllText(Path.Combine(bin, "config", "settings.xml")).Replace("127.0.0.1:8091", "127.0.0.1:" + port));
			Engine.loadSettings(settings);
			Program.openDatabase(Engine, CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(Dir, "courier6.sdf"), "", ""));
			Engine.Filestore = new CourierFilestore(Path.Combine(Dir, "filestore"));
			Program.startEngine(Engine);

			Org = new CourierAbonent { Name = "ООО Ромашка", code = RegNum, CardId = "7707083893", type = "КлиентФСС", local = true };
			Org.insert();
			CourierAbonentFSSClient.setRegNumSFR(Org, RegNum);
			CourierUser user = new CourierUser { login = "fss", name = "Иванов Иван", abnId = Org.Id };
			user.insert();
			X509Certificate2 mine = TransportTests.makeGostCert("ООО Ромашка " + Guid.NewGuid().ToString("N"));
			using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				store.Add(mine);
			}
			addCert(user, mine);

			CourierAbonent fund = new CourierAbonent { Name = "СФР", code = "SFR", type = "Оператор" };
			fund.insert();
			fund.setExtInfoProperty("FSSSite", Engine.getSetting("FSS", "FSSSite", ""));
			CourierUser fundUser = new CourierUser { login = "sfr", name = "СФР", abnId = fund.Id };
			fundUser.insert();
			addCert(fundUser, new X509Certificate2(Path.Combine(GatewayData, "fund.cer")));

			string login = user.login;
			Assert.True(Engine.switchUserAccount(ref login, Org.Id));
			// the main window as Main opens it (not shown): folders, lists and actions work on it
			Main = new CourierNETMainForm(Engine, Engine.getGUI());
			Engine.getGUI().setMainForm(Main);
			Engine.getGUI().initMainForm(Program.ConfigDir);
			Engine.getGUI().selectGUIFolder("DRAFT");
		}

		static void addCert(CourierUser user, X509Certificate2 cert)
		{
			new CourierCert { UserId = user.Id, Thumbprint = cert.Thumbprint, OwnerFIO = cert.GetNameInfo(X509NameType.SimpleName, false), SignRights = int.MaxValue,
				StartDate = cert.NotBefore, EndDate = cert.NotAfter, CertFile = cert.RawData }.insert();
		}

		public List<CourierDocument> docs(string code)
		{
			return AGenericDBRecord.getAll<CourierDocument>("DOC_ID>0", "DOC_ID").FindAll(d => d.Code == code);
		}

		public void Dispose()
		{
			try { Main.Dispose(); } catch (Exception) { }
			try { gateway.Kill(); } catch (Exception) { }
			try { Directory.Delete(Dir, true); } catch (Exception) { }
		}
	}

	/// <summary>
	/// Answers the program's windows as a user would: while an action runs, each window that opens is
	/// given to the first waiting answer for its type (filled in and confirmed); any other window is
	/// noted with its texts and closed.
	/// </summary>
	class Answers : IDisposable
	{
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 150 };
		readonly List<KeyValuePair<string, Action<Form>>> waiting = new List<KeyValuePair<string, Action<Form>>>();
		public readonly List<string> Unasked = new List<string>();
		readonly HashSet<Form> answered = new HashSet<Form>();

		public Answers()
		{
			timer.Tick += (s, e) => tick();
			timer.Start();
		}

		public Answers On(string formType, Action<Form> answer)
		{
			waiting.Add(new KeyValuePair<string, Action<Form>>(formType, answer));
			return this;
		}

		public static IEnumerable<Control> all(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control cc in all(child))
					yield return cc;
			}
		}

		void tick()
		{
			List<Form> open = Application.OpenForms.Cast<Form>().ToList();
			// Mono's message box is not among the open forms: it is the active one
			if (Form.ActiveForm != null && !open.Contains(Form.ActiveForm))
				open.Add(Form.ActiveForm);
			foreach (Form f in open)
			{
				if (!f.Visible || !f.Modal)
					continue;
				int i = waiting.FindIndex(w => w.Key == f.GetType().Name);
				if (i >= 0 && !answered.Contains(f))
				{
					Action<Form> answer = waiting[i].Value;
					waiting.RemoveAt(i);
					answered.Add(f);
					answer(f);
				}
				else
				{
					// a window not asked for, or one that stayed open after its answer
					Unasked.Add(f.GetType().Name + ": " + string.Join(" | ", all(f).Where(c => c is Label || c is TextBoxBase).Select(c => c.Text).Where(s => !string.IsNullOrEmpty(s))));
					f.DialogResult = DialogResult.Cancel;
				}
			}
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}

	[Collection("database")]
	public class FSSTests
	{
		// A loopback HTTP endpoint answering each POST with the reply the test gives for the request body.
		class SoapEndpoint : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			readonly Func<string, string> answer;
			public string LastRequest;
			public string LastAction;
			public readonly string Url;

			public SoapEndpoint(Func<string, string> answer, int status = 200)
			{
				this.answer = answer;
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Url = "http://127.0.0.1:" + port + "/svc/";
				listener.Prefixes.Add(Url);
				listener.Start();
				new Thread(() =>
				{
					try
					{
						while (true)
						{
							HttpListenerContext c = listener.GetContext();
							using (StreamReader r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
								LastRequest = r.ReadToEnd();
							LastAction = c.Request.Headers["SOAPAction"] ?? c.Request.ContentType;
							string reply = answer(LastRequest);
							byte[] data = Encoding.UTF8.GetBytes(reply);
							c.Response.StatusCode = reply.Contains("Fault>") ? 500 : status;
							c.Response.ContentType = (reply.Contains("2003/05/soap-envelope") ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
							c.Response.ContentLength64 = data.Length;
							c.Response.OutputStream.Write(data, 0, data.Length);
							c.Response.Close();
						}
					}
					catch (HttpListenerException) { }
					catch (ObjectDisposedException) { }
					catch (InvalidOperationException) { }
				}) { IsBackground = true }.Start();
			}

			public void Dispose()
			{
				listener.Close();
			}
		}

		const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";
		const string Fss4Model = "http://schemas.datacontract.org/2004/07/ExtServices.Model";

		static string soap12(string body, string action)
		{
			return "<s:Envelope xmlns:s=\"" + Soap12 + "\" xmlns:a=\"http://www.w3.org/2005/08/addressing\"><s:Header><a:Action s:mustUnderstand=\"1\">" + action
				+ "</a:Action></s:Header><s:Body>" + body + "</s:Body></s:Envelope>";
		}

		static void ok(Form f)
		{
			IButtonControl b = f.AcceptButton ?? Answers.all(f).OfType<Button>().FirstOrDefault(x => x.DialogResult == DialogResult.OK || x.DialogResult == DialogResult.Yes || x.Text == "OK");
			if (b != null)
				b.PerformClick();
			else
				f.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// "Импорт документа ФСС Форма4" from a folder: the report is checked on import, signed, encrypted
		/// ("Зашифровать"), sent by "Обмен с СФР (ФСС)" to the fund's upload page and its protocol fetched.
		/// </summary>
		[Fact]
		public void Form4ImportedCheckedSignedSentAndItsProtocolFetched()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers().On("DefaultImportDocForm", ok))
			{
				string dir = Path.Combine(p.Dir, "import");
				Directory.CreateDirectory(dir);
				File.WriteAllText(Path.Combine(dir, FssProgram.RegNum + "_2023_12.xml"), "<?xml version=\"1.0\" encoding=\"windows-1251\"?><?F4FORM version=\"0.93\"?>"
					+ "<F4REPORT><TITLE REG_NUM=\"" + FssProgram.RegNum + "\" YEAR_NUM=\"2023\" QUART_NUM=\"12\" INN=\"7707083893\" NAME=\"ООО Ромашка\"/><R1/></F4REPORT>", Encoding.GetEncoding(1251));
				Assert.True(p.Engine.performAction("IMPORT ФСС Форма4 * " + dir + " *.xml"), string.Join("\n", answers.Unasked));
				CourierDocument f4 = Assert.Single(p.docs("Форма4"));
				Assert.True(f4.state == "CHECKED", string.Join("\n", answers.Unasked));
				// checked by the Form-4 schema of XDesc, not passed for want of one
				Assert.DoesNotContain(answers.Unasked, s => s.Contains("схем"));
				Assert.True(f4.getDocPlugin().performAction("SIGN"), string.Join("\n", answers.Unasked));
				Assert.True(f4.getDocPlugin().performAction("CRYPT"), string.Join("\n", answers.Unasked));
				Assert.Equal("CRYPTED", AGenericDBRecord.getById<CourierDocument>(f4.Id).state);
				Assert.True(p.Engine.performAction("EXCHANGE_FSS"), string.Join("\n", answers.Unasked));
				f4 = AGenericDBRecord.getById<CourierDocument>(f4.Id);
				Assert.Equal("SENT", f4.state);
				Assert.NotEmpty(Directory.GetFiles(Path.Combine(p.GatewayData, "uploads")));
				Assert.True(f4.getDocPlugin().performAction("FSS_GETPROTOCOL"), string.Join("\n", answers.Unasked));
			}
		}

		/// <summary>
		/// "Импорт документа ФСС Форма4а": the report is checked by its schema on import.
		/// </summary>
		[Fact]
		public void Form4aImportedAndCheckedByItsSchema()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers().On("DefaultImportDocForm", ok))
			{
				string dir = Path.Combine(p.Dir, "import");
				Directory.CreateDirectory(dir);
				File.WriteAllText(Path.Combine(dir, FssProgram.RegNum + "_2023.xml"), "<?xml version=\"1.0\" encoding=\"windows-1251\"?>"
					+ "<F4AREPORT><TITLE REG_NUM=\"" + FssProgram.RegNum + "\" YEAR_NUM=\"2023\"/><R1/></F4AREPORT>", Encoding.GetEncoding(1251));
				Assert.True(p.Engine.performAction("IMPORT ФСС Форма4а * " + dir + " *.xml"), string.Join("\n", answers.Unasked));
				CourierDocument f4a = Assert.Single(p.docs("Форма4а"));
				Assert.Equal("CHECKED", f4a.state);
				// sent under a power of attorney: the gateway gets its UUID with the file
				f4a.setHeader("DoverGUID", "2f6c1e2a-0001");
				Assert.True(f4a.getDocPlugin().performAction("SIGN") && f4a.getDocPlugin().performAction("CRYPT"), string.Join("\n", answers.Unasked));
				Assert.True(p.Engine.performAction("EXCHANGE_FSS"), string.Join("\n", answers.Unasked));
				Assert.Contains("PaUuid=\"2f6c1e2a-0001\"", File.ReadAllText(Directory.GetFiles(Path.Combine(p.GatewayData, "uploads"), "*.xml").Single()));
			}
		}

		/// <summary>
		/// "Получить ЭЛН" with a number and no SNILS: the fund refuses and the program shows its message; nothing is stored.
		/// </summary>
		[Fact]
		public void ElnRequestWithEmptySnilsIsRefusedWithTheFundsMessage()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers().On("InputELNSNILSForm", f =>
				{
					((CourierPluginNalogPFR.standard_plugins.fss.FSSELN.InputELNSNILSForm)f).ELNNumEdit.setValue("900000000001");
					ok(f);
				}))
			{
				Assert.False(p.Engine.performAction("GET_ELN"));
				Assert.Contains(answers.Unasked, s => s.Contains("Не указан СНИЛС застрахованного лица"));
				Assert.Empty(p.docs("ЭЛН"));
			}
		}

		/// <summary>
		/// "Получить ЭЛН" by number and SNILS from the fund's gateway: the signed reply is checked and kept
		/// as an unread incoming ЭЛН with its treatment period; its answer is made, edited ("Редактировать"),
		/// signed and sent to the gateway, which keeps its row.
		/// </summary>
		[Fact]
		public void ElnFetchedAnsweredSignedAndSent()
		{
			using (FssProgram p = new FssProgram())
			{
				File.WriteAllText(Path.Combine(p.GatewayData, "eln", "900000000001.xml"), "<ROW><LN_CODE>900000000001</LN_CODE><SNILS>12345678901</SNILS>"
					+ "<SURNAME>Петров</SURNAME><NAME>Петр</NAME><PATRONIMIC>Петрович</PATRONIMIC><LN_DATE>2024-03-01</LN_DATE><LN_STATE>030</LN_STATE>"
					+ "<TREAT_PERIODS><TREAT_FULL_PERIOD><TREAT_PERIOD><TREAT_DT1>2024-03-01</TREAT_DT1><TREAT_DT2>2024-03-10</TREAT_DT2></TREAT_PERIOD></TREAT_FULL_PERIOD></TREAT_PERIODS></ROW>");
				using (Answers answers = new Answers().On("InputELNSNILSForm", ok))
				{
					Assert.True(p.Engine.performAction("GET_ELN 900000000001 12345678901"), string.Join("\n", answers.Unasked));
					CourierDocument eln = Assert.Single(p.docs("ЭЛН"));
					Assert.True(eln.isIncoming);
					Assert.Equal("UNREAD", eln.extState);
					Assert.Equal("Петров Петр Петрович", eln.getHeader("FIO"));
					Assert.Equal("10.03.2024", eln.getHeader("END_DATE"));
				}
				CourierDocument eln1 = p.docs("ЭЛН")[0];
				using (Answers answers = new Answers().On("FSSELNEditForm20", ok).On("FSSELNEditForm20", f =>
					{
						((FSSELNEditForm)f).EmplPayEdit.setValue("1234.50");
						ok(f);
					}))
				{
					Assert.True(eln1.getDocPlugin().performAction("CREATE_ANSWER"), string.Join("\n", answers.Unasked));
					CourierDocument answer = Assert.Single(p.docs("ЭЛН_Ответ"));
					Assert.Equal("CHECKED", answer.state);
					// edited, the stored file stays the SOAP request the sending reads
					Assert.True(answer.getDocPlugin().performAction("EDIT"), string.Join("\n", answers.Unasked));
					string edited = Encoding.UTF8.GetString(AGenericDBRecord.getById<CourierDocument>(answer.Id).getFile());
					Assert.Contains("Body", edited);
					Assert.Contains("1234.50", edited);
					// the answer is signed as it is sent (the SOAP request carries the signature)
					Assert.False(answer.getDocPlugin().isActionEnabled("SIGN"));
					Assert.True(answer.getDocPlugin().performAction("SEND_TO_SERVER"), string.Join("\n", answers.Unasked));
					answer = AGenericDBRecord.getById<CourierDocument>(answer.Id);
					Assert.Equal("SENT", answer.state);
				}
				Assert.Contains(Directory.GetFiles(Path.Combine(p.GatewayData, "eln")), f => Path.GetFileName(f).StartsWith("request-"));
				// the fund's receipt is named with the number of the ELN it took
				CourierDocument receipt = Assert.Single(p.docs("ЭЛН_Квит"));
				Assert.Equal("Квитанция (OK) на данные работодателя для ЭЛН №900000000001", receipt.description);
				// and records the certificate's state
				Assert.Equal("030", receipt.getHeader("LN_STATE"));
			}
		}

		/// <summary>
		/// "Создать документ ФСС ОКВЭД_Заяв": the confirmation of the main activity is filled from the
		/// organisation's card, sent to the OKVED gateway (signed as it is sent) and its result asked.
		/// </summary>
		[Fact]
		public void OkvedConfirmationMadeAndSent()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers().On("OKVEDConfirmForm", f =>
				{
					var form = (CourierPluginNalogPFR.standard_plugins.fss.OKVED.util.OKVEDConfirmForm)f;
					form.YearEdit.setValue("2023");
					form.OKVEDEdit.setValue("62.01");
					form.IncomeShareEdit.setValue("100");
					ok(f);
				}))
			{
				Assert.True(p.Engine.performAction("CREATE ФСС ОКВЭД_Заяв"), string.Join("\n", answers.Unasked));
				CourierDocument req = Assert.Single(p.docs("ОКВЭД_Заяв"));
				Assert.Equal("CHECKED", req.state);
				Assert.True(req.getDocPlugin().performAction("SEND_TO_SERVER"), string.Join("\n", answers.Unasked));
				req = AGenericDBRecord.getById<CourierDocument>(req.Id);
				Assert.Equal("SENT", req.state);
				string kept = File.ReadAllText(Directory.GetFiles(Path.Combine(p.GatewayData, "okved"))[0]);
				Assert.Contains("62.01", kept);
				// the service's answer to the sending (REGISTERED) is a state whose result can be asked
				Assert.True(req.getDocPlugin().isActionEnabled("QUERY_PROCESS_RESULT"), req.extState);
				Assert.Equal("Подтверждение отправки", CourierPluginNalogPFR.standard_plugins.VerboseExtDocStatePlugin.verboseExtState(req));
				Assert.True(req.getDocPlugin().performAction("QUERY_PROCESS_RESULT"), string.Join("\n", answers.Unasked));
				// the list names the fund's result in the words of the fund's documents
				req = AGenericDBRecord.getById<CourierDocument>(req.Id);
				Assert.Equal("ПРИНЯТ", CourierPluginNalogPFR.standard_plugins.VerboseExtDocStatePlugin.verboseExtState(req));
			}
		}

		/// <summary>
		/// "Создать документ ФССЭДО ПодпСтр": the insurer's SEDO subscription is made, signed ("Зашифровать")
		/// and sent by "Обмен с сервером" (MAIL, the SEDO exchange for a social-insurance client), which also receives the
		/// fund's answer queued for it and shows it.
		/// </summary>
		[Fact]
		public void SedoSubscriptionSentAndTheFundsAnswerReceived()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers().On("CustomDialogBox", ok))
			{
				Assert.True(p.Engine.performAction("CREATE ФССЭДО ПодпСтр"), string.Join("\n", answers.Unasked));
				CourierDocument sub = Assert.Single(p.docs("ПодпСтр"));
				// the organisation subscribes itself
				Assert.Contains("<regNum>" + FssProgram.RegNum + "</regNum>", Encoding.UTF8.GetString(sub.getFile()));
				Assert.True(sub.getDocPlugin().performAction("CRYPT"), string.Join("\n", answers.Unasked));
				Assert.Equal("CRYPTED", AGenericDBRecord.getById<CourierDocument>(sub.Id).state);
				Assert.True(p.Engine.performAction("MAIL"), string.Join("\n", answers.Unasked));
				Assert.Equal("SENT", AGenericDBRecord.getById<CourierDocument>(sub.Id).state);
				Assert.Single(Directory.GetFiles(Path.Combine(p.GatewayData, "sedo", "sent")));
				CourierDocument incoming = AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", true).Single();
				Assert.Equal("ФССЭДО", incoming.docType);
				Assert.Equal("UNREAD", incoming.extState);
				// VIEW reads xml/ФССЭДО_<code>.xsl.saxon beside the program (under the test runner, the runner's folder):
				// the stylesheet the build puts there, through the same transform
				string html = MelveLin.GUI.GenericArmGUI.getInstance().createHtmlFile(incoming.filename, incoming.getFile(),
					File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xml", "ФССЭДО_" + incoming.Code + ".xsl.saxon")), true, true, "");
				Assert.Contains("Сообщение принято", File.ReadAllText(html));
			}
		}

		/// <summary>
		/// Messages signed, checked, encrypted and decrypted as the SEDO and ELN exchanges do it: a request signed with a
		/// 512-bit GOST 2012 key names the 512-bit algorithms and a message for that key opens with it; a message for
		/// several recipients opens with one's own key wherever it stands; a signature written with the ds:
		/// prefix is checked; a document without a signature is reported.
		/// </summary>
		[Fact]
		public void FundMessagesSignedCheckedAndDecryptedWhateverTheKeyPrefixOrRecipients()
		{
			const string ds = SignedXmlCryptUtil.XMLNS_DS;
			using (FssProgram p = new FssProgram())
			{
				X509Certificate2 longKey = TransportTests.makeGostCert("Подписант 512", true), mine = TransportTests.makeGostCert("Получатель");
				XmlDocument soap = new XmlDocument();
				soap.LoadXml("<s:Envelope xmlns:s=\"" + Soap11 + "\"><s:Header/><s:Body xmlns:wsu=\"" + SignedXmlCryptUtil.XMLNS_WSU + "\" wsu:Id=\"OGRN_1\"><a>1</a></s:Body></s:Envelope>");
				CourierPluginNalogPFR.standard_plugins.fss.GOST.FSSCryptUtilGOST.GenerateSignedXml(soap, "insurer/1", longKey, "OGRN", "1");
				Assert.Equal(SignedXmlCryptUtil.XML_DSIG_GOST3410_2012_512_URL, ((XmlElement)soap.GetElementsByTagName("SignatureMethod", ds)[0]).GetAttribute("Algorithm"));
				XmlDocument secret = new XmlDocument();
				secret.LoadXml("<doc><a>секрет</a></doc>");
				SignedXmlCryptUtil.EncryptXmlDocument((XmlElement)secret.DocumentElement.FirstChild, mine, longKey, new SignedXmlCryptUtil.XmlEncryptionSettings());
				Assert.Contains("секрет", SignedXmlCryptUtil.DecryptXml(secret.OuterXml, longKey));

				// encrypted for the fund and for oneself, the fund's key first
				secret.LoadXml("<doc><a>секрет</a></doc>");
				SignedXmlCryptUtil.EncryptXmlDocument((XmlElement)secret.DocumentElement.FirstChild, mine, new List<X509Certificate2> { TransportTests.makeGostCert("Фонд"), mine }, new SignedXmlCryptUtil.XmlEncryptionSettings());
				Assert.Contains("секрет", SignedXmlCryptUtil.DecryptXml(secret.OuterXml, mine));

				// the signature written with the ds: prefix, its SignedInfo signed again
				foreach (XmlElement e in soap.GetElementsByTagName("*").Cast<XmlElement>().Where(e => e.NamespaceURI == ds).ToList())
					e.Prefix = "ds";
				soap.LoadXml(soap.OuterXml);
				XmlDocument signedInfo = new XmlDocument();
				signedInfo.LoadXml(soap.GetElementsByTagName("SignedInfo", ds)[0].OuterXml);
				var c14n = new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform();
				c14n.LoadInput(signedInfo);
				var key = (GostCryptography.Cryptography.Gost3410AsymmetricAlgorithmBase)GostCryptography.Cryptography.X509CertificateHelper.GetPrivateKeyAlgorithm(longKey);
				soap.GetElementsByTagName("SignatureValue", ds)[0].InnerText = Convert.ToBase64String(key.SignHash(key.CreateHash(((MemoryStream)c14n.GetOutput()).ToArray())));
				List<SignedXmlCryptUtil.XmlSignatureData> sigs;
				CourierPluginNalogPFR.standard_plugins.fss.GOST.FSSCryptUtilGOST.checkSignature(soap.OuterXml, out sigs);
				Assert.True(Assert.Single(sigs).IsCorrect, sigs[0].errMsg);

				secret.LoadXml("<doc/>");
				Assert.Contains("Signature", SignedXmlCryptUtil.checkSignature(secret).errMsg);
			}
		}

		/// <summary>
		/// "Обмен с сервером" with the fund's message type in the SEDO skip list: the message is passed over
		/// and not left among the messages waiting to be received.
		/// </summary>
		[Fact]
		public void SedoMessageOfASkippedTypeIsNotLeftWaiting()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers())
			{
				((XmlElement)p.Engine.Settings.SelectSingleNode("Settings/FSS")).SetAttribute("EDOSkipList", "303");
				Directory.CreateDirectory(Path.Combine(p.GatewayData, "sedo", FssProgram.RegNum));
				File.WriteAllText(Path.Combine(p.GatewayData, "sedo", FssProgram.RegNum, "303_note.xml"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note/>");
				string pending = Path.Combine(CourierPluginNalogPFR.standard_actions.FSSEDOExchangeAction.getPendingMsgsListDir(),
					CourierPluginNalogPFR.standard_actions.FSSEDOExchangeAction.getPendingRcvMsgsListFileName(p.Org));
				File.Delete(pending);
				Assert.True(p.Engine.performAction("MAIL"), string.Join("\n", answers.Unasked));
				Assert.Empty(AGenericDBRecord.getAll<CourierDocument>("DOC_INCOMING=@param1", "DOC_ID", true));
				Assert.Empty(CourierPluginNalogPFR.standard_actions.FSSEDOExchangeAction.readPendingRcvMsgsList(pending).msgList);
			}
		}

		/// <summary>
		/// "Создать документ ФССЭДО ПодпЗастрМО", "ОтписЗастрМО", "ИнфОЗастрЛице", "ЗаявлСправРасч": each is filled in its form,
		/// signed ("Зашифровать") and sent by the SEDO exchange under its message type.
		/// </summary>
		[Fact]
		public void SedoStatementsMadeInTheirFormsAndSent()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers()
				.On("FSSEDOSubEmplForm", f =>
				{
					((CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO.FSSEDOSubEmplForm)f).SnilsListEdit.setValue("123-456-789 01\r\n98765432100");
					ok(f);
				})
				.On("FSSEDOUnsubEmplForm", f =>
				{
					((CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO.FSSEDOSubEmplForm)f).SnilsListEdit.setValue("98765432100");
					ok(f);
				})
				.On("FSSEDOBenefitEmplInfoForm", f =>
				{
					var form = (CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.EmployeeInfo.FSSEDOBenefitEmplInfoForm)f;
					form.SnilsEdit.setValue("12345678901");
					form.LastNameEdit.setValue("Петров");
					form.FirstNameEdit.setValue("Петр");
					form.BirthDateEdit.setValue("01.02.1980");
					// confirmed without its OK button: for want of a schema its check shows a message, which a
					// window that is not shown (the tests' main window) leaves hanging under Mono
					f.DialogResult = DialogResult.OK;
				})
				.On("FSSEDOApplicationForm", f => f.DialogResult = DialogResult.OK))
			{
				string[] codes = { "ПодпЗастрМО", "ОтписЗастрМО", "ИнфОЗастрЛице", "ЗаявлСправРасч" };
				foreach (string code in codes)
				{
					Assert.True(p.Engine.performAction("CREATE ФССЭДО " + code), code + ": " + string.Join("\n", answers.Unasked));
					Assert.True(Assert.Single(p.docs(code)).getDocPlugin().performAction("CRYPT"), string.Join("\n", answers.Unasked));
				}
				Assert.True(p.Engine.performAction("EXCHANGE_FSSEDO"), string.Join("\n", answers.Unasked));
				Assert.Equal(new[] { "SENT 3", "SENT 4", "SENT 86", "SENT 317" }, codes.Select(c => p.docs(c)[0]).Select(d => d.state + " " + d.getHeader("MessageType")));
				Assert.Contains("<snils>12345678901</snils>", Encoding.UTF8.GetString(p.docs("ПодпЗастрМО")[0].getFile()));
			}
		}

		/// <summary>
		/// A benefit check request of SFR (SEDO message 100) is received by the SEDO exchange and shown by its
		/// view; it is answered by importing the answer (ОтветНаПровВыплат), so "Ответить" is not offered on it.
		/// </summary>
		[Fact]
		public void SedoBenefitCheckRequestReceivedAndShown()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers())
			{
				string inbox = Path.Combine(p.GatewayData, "sedo", FssProgram.RegNum);
				Directory.CreateDirectory(inbox);
				File.WriteAllText(Path.Combine(inbox, "100_check.xml"), "<approveSocialAssistRequest xmlns=\"http://www.fss.ru/integration/types/sedo/v01\">"
					+ "<snils>12345678901</snils><lastName>Петров</lastName><firstName>Петр</firstName></approveSocialAssistRequest>");
				Assert.True(p.Engine.performAction("EXCHANGE_FSSEDO"), string.Join("\n", answers.Unasked));
				CourierDocument request = Assert.Single(p.docs("100"));
				Assert.Equal("Петров Петр", request.getHeader("ФИО"));
				Assert.False(request.getDocPlugin().isActionEnabled("REPLY"));
				string html = MelveLin.GUI.GenericArmGUI.getInstance().createHtmlFile(request.filename, request.getFile(),
					File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xml", "ФССЭДО_100.xsl.saxon")), true, true, "");
				Assert.Contains("12345678901", File.ReadAllText(html));
			}
		}

		/// <summary>
		/// "Создать документ ФССЭДО ЗапросМЧД": the request of the powers of attorney registered in SFR is sent by
		/// the SEDO exchange; the fund's list (message 208) answering it is received, linked to the request
		/// (accepted) and kept on the organisation, whose card shows it through its list view.
		/// </summary>
		[Fact]
		public void PowersOfAttorneyListRequestedAndKept()
		{
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers())
			{
				Directory.CreateDirectory(Path.Combine(p.GatewayData, "sedo", "mchd"));
				File.WriteAllText(Path.Combine(p.GatewayData, "sedo", "mchd", "1.xml"), "<powerOfAttorney><uuid>2f6c1e2a-0001</uuid><paStatus>REGISTERED</paStatus>"
					+ "<startDate>2024-01-01</startDate><endDate>2030-12-31</endDate><principal>ООО Ромашка</principal><representative>Иванов Иван</representative></powerOfAttorney>");
				Assert.True(p.Engine.performAction("CREATE ФССЭДО ЗапросМЧД"), string.Join("\n", answers.Unasked));
				CourierDocument request = Assert.Single(p.docs("ЗапросМЧД"));
				Assert.True(request.getDocPlugin().performAction("CRYPT"), string.Join("\n", answers.Unasked));
				Assert.True(p.Engine.performAction("EXCHANGE_FSSEDO"), string.Join("\n", answers.Unasked));
				request = AGenericDBRecord.getById<CourierDocument>(request.Id);
				Assert.Equal("SENT ACCEPTED", request.state + " " + request.extState);
				string list = p.Engine.LocalOrganization.getExtPropertyXml("powerOfAttorneyList", true);
				string html = MelveLin.GUI.GenericArmGUI.getInstance().createHtmlFile("1.xml", Encoding.UTF8.GetBytes(list),
					File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xml", "powerOfAttorneyList.xsl.saxon")), true, true, "");
				Assert.Contains("2f6c1e2a-0001", File.ReadAllText(html));
			}
		}

		/// <summary>
		/// A letter of SFR (SEDO message 1001) queued at the gateway is received by the SEDO exchange; the
		/// letter to SFR answering it ("Ответить") is written, signed and sent; a letter of one's own is made from the menu.
		/// </summary>
		[Fact]
		public void LetterToSfrSent()
		{
			Action<Form> write = f =>
				{
					var form = (CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR.FSSEDOEditSfrMsgForm)f;
					form.SubjectBox.Text = "Уточнение реквизитов";
					form.MsgTextBox.Text = "Реквизиты для перечисления пособия прилагаем.";
					ok(f);
				};
			using (FssProgram p = new FssProgram())
			using (Answers answers = new Answers().On("FSSEDOEditSfrMsgForm", write).On("FSSEDOEditSfrMsgForm", write))
			{
				string inbox = Path.Combine(p.GatewayData, "sedo", FssProgram.RegNum);
				Directory.CreateDirectory(inbox);
				File.WriteAllText(Path.Combine(inbox, "1001_letter.xml"), "<appealMessage xmlns=\"http://www.fss.ru/integration/types/sedo/appeal/v01\">"
					+ "<appealTitle>Запрос реквизитов</appealTitle><appealText>Сообщите реквизиты.</appealText></appealMessage>");
				Assert.True(p.Engine.performAction("EXCHANGE_FSSEDO"), string.Join("\n", answers.Unasked));
				Assert.True(p.docs("1001").Count == 1, string.Join(",", Directory.GetFileSystemEntries(Path.Combine(p.GatewayData, "sedo"), "*", SearchOption.AllDirectories)) + string.Join("\n", answers.Unasked));
				CourierDocument sfrLetter = p.docs("1001")[0];
				Assert.Equal("PROCESSED", sfrLetter.state);
				Assert.Equal("Запрос реквизитов", sfrLetter.description);

				Assert.True(sfrLetter.getDocPlugin().performAction("REPLY"), string.Join("\n", answers.Unasked));
				CourierDocument letter = Assert.Single(p.docs("Обращение"));
				Assert.Equal("Уточнение реквизитов", letter.description);
				Assert.True(letter.getDocPlugin().performAction("CRYPT"), string.Join("\n", answers.Unasked));
				// the next session, after a restart (which forgets what the exchange held in memory), leaves the received letter as it is
				Courier.NET.standard_actions.StandardExchangeAction.incomingDocsToSkip.Clear();
				Assert.True(p.Engine.performAction("EXCHANGE_FSSEDO"), string.Join("\n", answers.Unasked));
				Assert.Equal("SENT", AGenericDBRecord.getById<CourierDocument>(letter.Id).state);
				Assert.Equal("PROCESSED", AGenericDBRecord.getById<CourierDocument>(sfrLetter.Id).state);
				Assert.Single(Directory.GetFiles(Path.Combine(p.GatewayData, "sedo", "sent")));

				// a letter of one's own, from the menu (no letter to answer): addressed to the organisation's operator
				Assert.True(p.Engine.performAction("CREATE ФССЭДО Обращение"), string.Join("\n", answers.Unasked));
				CourierDocument own = p.docs("Обращение").Single(d => d.Id != letter.Id);
				Assert.Equal(p.Org.getMailServer().Id, own.receiverAbnId);
			}
		}

		/// <summary>
		/// "Обмен с СФР через портал" with no portal address in the settings: the portal is on the host of the
		/// organisation's exchange server card.
		/// </summary>
		[Fact]
		public void PortalExchangeWithoutPortalSettingGoesToTheServerCardsHost()
		{
			using (FssProgram p = new FssProgram())
			{
				((XmlElement)p.Engine.Settings.SelectSingleNode("Settings/FSS")).SetAttribute("SOEDHTTPPortalURL", "");
				p.Org.getMailServer().setExtInfoProperty("host", "127.0.0.1:8090");
				Assert.Equal("Портал на http://127.0.0.1:8090/SOEDHttpPortal", new FSSHttpExchangeProbe().init(p.Engine));
			}
		}

		class FSSHttpExchangeProbe : CourierPluginNalogPFR.standard_actions.FSSHttpExchangeAction
		{
			public string init(CourierEngine e)
			{
				engine = e;
				currentAccount = e.LocalOrganization;
				initExchangeEngine();
				return ExchangeServerName;
			}
		}

		[Fact]
		public void Form4FileGoesThroughExtServiceContractAndGetsItsId()
		{
			using (SoapEndpoint ep = new SoapEndpoint(req => soap12(
				"<SendFileResponse xmlns=\"http://tempuri.org/\"><SendFileResult xmlns:b=\"" + Fss4Model + "\"><b:ExtID>20240115-123456-987654321-123</b:ExtID><b:RegNum>7701000001</b:RegNum></SendFileResult></SendFileResponse>",
				"http://tempuri.org/IExtService/SendFileResponse")))
			{
				var client = new CourierPluginNalogPFR.FSS4.ExtServiceClient("CustomBinding_IExtService", ep.Url);
				CourierPluginNalogPFR.FSS4.UploadResult res = client.SendFile(Encoding.UTF8.GetBytes("<F4REPORT/>"), "7701000001_2023_04.ef4");
				Assert.Equal("20240115-123456-987654321-123", res.ExtID);
				Assert.Contains("7701000001_2023_04.ef4", ep.LastRequest);
				Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("<F4REPORT/>")), ep.LastRequest);
				Assert.Contains("http://tempuri.org/IExtService/SendFile", ep.LastRequest);
			}
		}

		[Fact]
		public void FundRefusalOfAForm4FileReachesTheCallerAsItsTypedDetail()
		{
			string fault = "<s:Fault><s:Code><s:Value>s:Sender</s:Value></s:Code><s:Reason><s:Text xml:lang=\"ru-RU\">Пустой файл</s:Text></s:Reason>"
				+ "<s:Detail><ExtServiceException xmlns=\"" + Fss4Model + "\"><InnerException>Файл не прошел проверку</InnerException></ExtServiceException></s:Detail></s:Fault>";
			using (SoapEndpoint ep = new SoapEndpoint(req => soap12(fault, "http://www.w3.org/2005/08/addressing/soap/fault")))
			{
				var client = new CourierPluginNalogPFR.FSS4.ExtServiceClient("CustomBinding_IExtService", ep.Url);
				var ex = Assert.Throws<FaultException<CourierPluginNalogPFR.FSS4.ExtServiceException>>(() => client.UploadGetByExtID("1"));
				Assert.Equal("Файл не прошел проверку", ex.Detail.InnerException);
				Assert.Equal("Пустой файл", ex.Message);
			}
		}

		static string text(string soap, string localName)
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml(soap);
			foreach (XmlNode n in d.GetElementsByTagName("*"))
				if (n.LocalName == localName)
					return n.InnerText;
			return null;
		}

		[Fact]
		public void ElnRequestWithEmptySnilsComesBackRefusedWithTheFundsMessage()
		{
			using (SoapEndpoint ep = new SoapEndpoint(req => soap12(
				"<getPrivateLNDataResponse xmlns=\"http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl\"><FileOperationsLnUserGetPrivateLNDataOut><REQUEST_ID>42</REQUEST_ID><STATUS>"
				+ (text(req, "snils") == "" ? "0</STATUS><MESS>Не указан СНИЛС застрахованного лица</MESS>" : "1</STATUS><MESS></MESS>")
				+ "</FileOperationsLnUserGetPrivateLNDataOut></getPrivateLNDataResponse>", "r")))
			{
				CourierPluginNalogPFR.FSSELN.FileOperationsLn client = new CourierPluginNalogPFR.FSSELN.FileOperationsLnClient("FileOperationsLnPort", ep.Url);
				var refused = client.getPrivateLNData("7701000001", "900000000001", "");
				Assert.Equal(0, refused.STATUS);
				Assert.Equal("Не указан СНИЛС застрахованного лица", refused.MESS);
				Assert.Equal("42", refused.REQUEST_ID);
				Assert.Contains("getPrivateLNData", ep.LastAction);
				Assert.Equal(1, client.getPrivateLNData("7701000001", "900000000001", "12345678901").STATUS);
			}
		}

		[Fact]
		public void OkvedConfirmationGetsTransportIdAndThenItsResult()
		{
			const string ns = "http://ws.fss.ru/services/okvedconfirm";
			using (SoapEndpoint ep = new SoapEndpoint(req => req.Contains("getResultByIdRequest")
				? soap12("<getResultByIdResponse xmlns=\"" + ns + "\"><transportId>T-1</transportId><requestStatus>PROCESSED</requestStatus><crDate>2024-02-01</crDate>"
					+ "<processingResult><claimStatusInfo><status>REGISTERED</status></claimStatusInfo><claimStatusInfo><status>CONFIRMED</status><reason>ok</reason></claimStatusInfo>"
					+ "<results><message>Подтвержден</message></results></processingResult></getResultByIdResponse>", "r")
				: soap12("<okvedConfirmResponse xmlns=\"" + ns + "\"><transportId>T-1</transportId><requestStatus>REGISTERED</requestStatus><crDate>2024-02-01</crDate></okvedConfirmResponse>", "r")))
			{
				var client = new OkvedConfirmOpenServiceClient("OkvedConfirmOpenServicePort", ep.Url);
				var request = new OKVEDConfirmationRequestType() { insurerInfo = new insurerInfoType() { regNumFund = "7701000001", INN = "7707083893" } };
				baseResponse sent = client.confirmOkved(request);
				Assert.Equal("T-1", sent.transportId);
				Assert.Equal(enumRequestStatus.REGISTERED, sent.requestStatus);
				Assert.Contains("<regNumFund>7701000001</regNumFund>", ep.LastRequest);

				requestHistoryResponse result = client.getResultById(new getResultByIdRequest() { transportId = "T-1" });
				Assert.Equal(enumRequestStatus.PROCESSED, result.requestStatus);
				Assert.Equal(enumOKVEDStatus.CONFIRMED, result.processingResult.claimStatusInfo[1].status);
				Assert.Equal("Подтвержден", result.processingResult.results[0].message);
			}
		}

		static XmlNode xml(string s)
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml(s);
			return d.DocumentElement;
		}

		[Fact]
		public void SedoMessageListOfTheFundIsRead()
		{
			FSSMailListInfo list = new FSSMailListInfo(xml("<result><messageCount>2</messageCount>"
				+ "<messageList><uuid>u-1</uuid><messageType>12</messageType><recipientId>7701000001</recipientId><regNumSfr>7701000001</regNumSfr>"
				+ "<needConfirm>true</needConfirm><messageDate>2024-03-10T12:30:00.000+03:00</messageDate><expiryDate>2024-04-10+03:00</expiryDate></messageList>"
				+ "<messageList><uuid>u-2</uuid><messageType>1001</messageType><org><ogrn>1</ogrn><inn>7707083893</inn></org></messageList></result>"));
			Assert.Equal(2, list.msgList.Count);
			Assert.Equal("u-1", list.msgList[0].uuid);
			Assert.Equal("12", list.msgList[0].messageType);
			Assert.True(list.msgList[0].isConfirmNeeded);
			Assert.Equal("2", list.msgList[0].interactionType);
			Assert.Equal(new DateTimeOffset(2024, 3, 10, 12, 30, 0, TimeSpan.FromHours(3)).LocalDateTime, list.msgList[0].messageDate);
			// a message about an organisation (org block) is of interaction type 3
			Assert.Equal("3", list.msgList[1].interactionType);
			Assert.Equal("7707083893", list.msgList[1].Organization.Inn);
		}

		[Fact]
		public void PendingSedoMessagesSurviveTheirFileAndUndatedOnesNeverExpire()
		{
			FSSMailListInfo list = new FSSMailListInfo(xml("<result><messageCount>1</messageCount><messageList><uuid>u-9</uuid><messageType>303</messageType>"
				+ "<interactionType>2</interactionType><recipientId>7701000001</recipientId><org><ogrn>1</ogrn><inn>7707083893</inn><kpp>770701001</kpp></org></messageList></result>"));
			Assert.True(list.msgList[0].ExpireDate > DateTime.Now.AddYears(99));

			XmlDocument pending = new XmlDocument();
			XmlNode root = pending.AppendChild(pending.CreateElement("messages"));
			foreach (var m in list.msgList)
				m.writeToXml(root);
			string file = Path.GetTempFileName();
			pending.Save(file);
			FSSMailListInfo again = new FSSMailListInfo(file);
			File.Delete(file);
			Assert.Single(again.msgList);
			Assert.Equal("u-9", again.msgList[0].uuid);
			Assert.Equal("303", again.msgList[0].messageType);
			Assert.Equal("2", again.msgList[0].interactionType);
			// the organisation's block comes back whole, its kpp too
			Assert.Equal("770701001", again.msgList[0].Organization.Kpp);
		}

		[Fact]
		public void SedoAnswerDatesAndNamesAreTakenAsTheFundWritesThem()
		{
			Assert.Equal("10.03.2024", FSSEDOVnimUtilProxy.date("2024-03-10+03:00"));
			XmlDocument d = new XmlDocument();
			d.LoadXml("<appeal><person><lastName>Иванов</lastName><firstName>Иван</firstName></person></appeal>");
			Assert.Equal("Иванов Иван", FSSEDOUtil.getFIO(d.GetElementsByTagName("person")[0]));
		}

		static class FSSEDOVnimUtilProxy
		{
			public static string date(string s)
			{
				return CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.FSSEDOVnimUtil.ConvertDateFromYMD(s);
			}
		}

		[Fact]
		public void OkvedRequestFileWithoutItsMainTagIsRefused()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<OtherRequest><regNumFund>7701000001</regNumFund></OtherRequest>");
			try
			{
				var ex = Assert.Throws<Exception>(() => new FSSOKVEDRequestParser().parse(file));
				Assert.Contains("OKVEDConfirmationRequest", ex.Message);

				File.WriteAllText(file, "<OKVEDConfirmationRequest><regNumFund>7701000001</regNumFund><year>2023</year><codeOKVED2>62.01</codeOKVED2></OKVEDConfirmationRequest>");
				var parser = new FSSOKVEDRequestParser();
				parser.parse(file);
				Assert.Equal("7701000001", parser.RegNum);
				Assert.Equal("62.01", parser.OKVED);
				Assert.True(new FSSOKVEDParsingPluginProbe().accepts(file));

				// the main tag with a namespace prefix is the same tag
				File.WriteAllText(file, "<o:OKVEDConfirmationRequest xmlns:o=\"http://ws.fss.ru/services/okvedconfirm\"><o:regNumFund>7701000001</o:regNumFund><o:codeOKVED2>62.01</o:codeOKVED2></o:OKVEDConfirmationRequest>");
				parser = new FSSOKVEDRequestParser();
				parser.parse(file);
				Assert.Equal("62.01", parser.OKVED);
			}
			finally
			{
				File.Delete(file);
			}
		}

		class FSSOKVEDParsingPluginProbe : FSSOKVEDParsingPlugin
		{
			public bool accepts(string file)
			{
				return parse(file) && isContentSuitable();
			}
		}

		[Fact]
		public void SedoOkvedStatementNoteFileBecomesAnAttachmentNamedWithItsExtension()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<statementPovedRequest xmlns=\"x\"><regNumFund>7701000001</regNumFund><note><noteFile><name>Пояснение</name><ext>pdf</ext>"
				+ "<content>" + Convert.ToBase64String(new byte[] { 1, 2, 3 }) + "</content></noteFile></note></statementPovedRequest>");
			try
			{
				var parser = new FSSEDOOKVEDRequestParser();
				parser.parse(file);
				Assert.Equal("Пояснение.pdf", parser.Attachment.FileName);
				Assert.Equal(new byte[] { 1, 2, 3 }, parser.Attachment.Content);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void RegisterOfSickLeaveFileNameNeedsAllItsParts()
		{
			var p = new FSSRLNFilenameParser("L_7701000001_2024_03_15_001.xml");
			Assert.Equal("7701000001", p.regNumber);
			Assert.Equal("15", p.day);
			Assert.Equal("001", p.numberInADay);
			Assert.Throws<IndexOutOfRangeException>(() => new FSSRLNFilenameParser("L_7701000001_2024.xml"));
			Assert.Equal("1.1", FSSRLNFilenameParser.getVersion(Encoding.UTF8.GetBytes("<ROWSET version=\"1.1\"/>")));
			Assert.Equal("", FSSRLNFilenameParser.getVersion(Encoding.UTF8.GetBytes("not xml")));
		}

		const string Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";

		static string soap11(string body)
		{
			return "<s:Envelope xmlns:s=\"" + Soap11 + "\"><s:Header/><s:Body>" + body + "</s:Body></s:Envelope>";
		}

		[Fact]
		public void SedoGatewayListOfWaitingMessagesIsReadFromItsReply()
		{
			var resp = new FSSGetCntMessageResponse(soap11("<ns:getCntMessageResponse xmlns:ns=\"http://www.fss.ru/integration/types/sedo/v01\"><result><messageCount>1</messageCount>"
				+ "<messageList><uuid>u-5</uuid><messageType>1001</messageType><recipientId>7701000001</recipientId></messageList></result></ns:getCntMessageResponse>"));
			Assert.Single(resp.msgList.msgList);
			Assert.Equal("1001", resp.msgList.msgList[0].messageType);
			Assert.Empty(resp.signatures);

			var put = new FSSEDOPutMessageResponse(soap11("<ns:putMessageResponse xmlns:ns=\"http://www.fss.ru/integration/types/sedo/v01\"><uuid>p-1</uuid></ns:putMessageResponse>"));
			Assert.Equal("p-1", put.uuid);
		}

		[Fact]
		public void SedoReplyWithoutResultIsRefusedWithTheGatewaysErrors()
		{
			var ex = Assert.Throws<Exception>(() => new FSSGetCntMessageResponse(soap11("<ns:getCntMessageResponse xmlns:ns=\"http://www.fss.ru/integration/types/sedo/v01\">"
				+ "<errorList><code>E_SEDO_3010</code><message>Сообщение не найдено</message></errorList></ns:getCntMessageResponse>")));
			Assert.Contains("[E_SEDO_3010]Сообщение не найдено", ex.Message);
			var noUuid = Assert.Throws<Exception>(() => new FSSEDOPutMessageResponse(soap11("<ns:putMessageResponse xmlns:ns=\"x\"/>")));
			Assert.Contains("uuid", noUuid.Message);
		}

		[Fact]
		public void ElnAnswerRefusedByTheFundKeepsEachErrorWithItsCode()
		{
			const string ns = "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl";
			var resp = new FSSELNReestrResponse(soap11("<fil:prParseReestrFileResponse xmlns:fil=\"" + ns + "\"><fil:WSResult><fil:REQUEST_ID>77</fil:REQUEST_ID>"
				+ "<fil:STATUS>0</fil:STATUS><fil:MESS>Ошибки в реестре</fil:MESS><fil:INFO><fil:ROWSET><fil:ROW><fil:LN_CODE>900000000001</fil:LN_CODE>"
				+ "<fil:ERRORS><fil:ERROR><fil:ERR_CODE>E01</fil:ERR_CODE><fil:ERR_MESS>Не заполнен средний заработок</fil:ERR_MESS></fil:ERROR></fil:ERRORS></fil:ROW></fil:ROWSET></fil:INFO>"
				+ "</fil:WSResult></fil:prParseReestrFileResponse>"), FSSELNUtil.ElnVersions.V11);
			Assert.Equal("0", resp.Status);
			Assert.Equal("77", resp.Request_ID);
			Assert.Equal("900000000001", resp.LNNumber);
			Assert.Equal(new[] { "[E01] Не заполнен средний заработок" }, resp.errors.ToArray());
		}
	}
}
