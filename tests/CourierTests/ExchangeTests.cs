using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using GostCryptography.Cryptography;
using MelveLin.DB;
using MelveLin.GUI;
using MelveLin.network;
using MelveLin.network.mime;
using MelveLin.transport;
using MelveLin.util;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace CourierTests
{
	[Collection("database")]
	public class ExchangeTests
	{
		// A loopback SMTP/POP3 server with one mailbox (login "user", password "secret"), enough to
		// drive the clients through their protocol steps.
		class LoopbackMailServer : IDisposable
		{
			public readonly List<byte[]> Mailbox = new List<byte[]>();
			readonly TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
			readonly TcpListener pop3 = new TcpListener(IPAddress.Loopback, 0);
			public int SmtpPort { get { return ((IPEndPoint)smtp.LocalEndpoint).Port; } }
			public int Pop3Port { get { return ((IPEndPoint)pop3.LocalEndpoint).Port; } }

			public LoopbackMailServer()
			{
				smtp.Start();
				pop3.Start();
				new Thread(() => serve(smtp, smtpSession)) { IsBackground = true }.Start();
				new Thread(() => serve(pop3, pop3Session)) { IsBackground = true }.Start();
			}

			static void serve(TcpListener l, Action<StreamReader, StreamWriter, Stream> session)
			{
				try
				{
					while (true)
					{
						using (TcpClient c = l.AcceptTcpClient())
						{
							NetworkStream ns = c.GetStream();
							var r = new StreamReader(ns, Encoding.GetEncoding(28591));
							var w = new StreamWriter(ns, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
							try { session(r, w, ns); } catch (IOException) { }
						}
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}

			static string b64(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

			void smtpSession(StreamReader r, StreamWriter w, Stream ns)
			{
				w.WriteLine("220 loopback ESMTP");
				string line;
				while ((line = r.ReadLine()) != null)
				{
					if (line.StartsWith("EHLO")) { w.WriteLine("250-loopback"); w.WriteLine("250-SIZE 10000000"); w.WriteLine("250 AUTH LOGIN"); }
					else if (line == "AUTH LOGIN")
					{
						w.WriteLine("334 VXNlcm5hbWU6");
						string u = b64(r.ReadLine());
						w.WriteLine("334 UGFzc3dvcmQ6");
						string p = b64(r.ReadLine());
						w.WriteLine(u == "user" && p == "secret" ? "235 Authentication succeeded" : "535 Неверный логин или пароль");
					}
					else if (line.StartsWith("MAIL FROM:") || line.StartsWith("RCPT TO:")) w.WriteLine("250 OK");
					else if (line == "DATA")
					{
						w.WriteLine("354 End data with <CR><LF>.<CR><LF>");
						var msg = new StringBuilder();
						while ((line = r.ReadLine()) != ".") msg.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
						lock (Mailbox) Mailbox.Add(Encoding.GetEncoding(28591).GetBytes(msg.ToString()));
						w.WriteLine("250 Queued");
					}
					else if (line == "QUIT") { w.WriteLine("221 Bye"); return; }
					else w.WriteLine("500 Unknown command");
				}
			}

			void pop3Session(StreamReader r, StreamWriter w, Stream ns)
			{
				w.WriteLine("+OK loopback POP3");
				string line, user = "";
				bool authed = false;
				var deleted = new HashSet<int>();
				while ((line = r.ReadLine()) != null)
				{
					string[] a = line.Split(' ');
					if (a[0] == "USER") { user = a[1]; w.WriteLine("+OK"); }
					else if (a[0] == "PASS")
					{
						authed = user == "user" && line.Substring(5) == "secret";
						w.WriteLine(authed ? "+OK logged in" : "-ERR Неверный логин или пароль");
					}
					else if (!authed) w.WriteLine("-ERR Not authenticated");
					else if (a[0] == "STAT") { long s = 0; foreach (var m in Mailbox) s += m.Length; w.WriteLine("+OK " + Mailbox.Count + " " + s); }
					else if (a[0] == "LIST")
					{
						w.WriteLine("+OK");
						for (int i = 0; i < Mailbox.Count; i++) w.WriteLine((i + 1) + " " + Mailbox[i].Length);
						w.WriteLine(".");
					}
					else if (a[0] == "RETR")
					{
						w.WriteLine("+OK");
						string text = Encoding.GetEncoding(28591).GetString(Mailbox[int.Parse(a[1]) - 1]);
						foreach (string l in text.Split(new[] { "\r\n" }, StringSplitOptions.None))
							w.Write((l.StartsWith(".") ? "." : "") + l + "\r\n");
						w.WriteLine(".");
					}
					else if (a[0] == "DELE") { deleted.Add(int.Parse(a[1]) - 1); w.WriteLine("+OK"); }
					else if (a[0] == "QUIT")
					{
						lock (Mailbox) for (int i = Mailbox.Count - 1; i >= 0; i--) if (deleted.Contains(i)) Mailbox.RemoveAt(i);
						w.WriteLine("+OK Bye");
						return;
					}
					else w.WriteLine("-ERR Unknown command");
				}
			}

			public void Dispose() { smtp.Stop(); pop3.Stop(); }
		}

		[Fact]
		public void MailSentBySmtpIsReceivedByPop3WithItsAttachment()
		{
			using (var server = new LoopbackMailServer())
			{
				byte[] container = new byte[5000];
				new Random(7).NextBytes(container);
				var composer = new SimpleSMTPMessage("7701000000@post.example", "ООО Ромашка");
				string msg = composer.composeMessage("7700@post.example", "Инспекция", "Декларация НДС", "FNS_7701000000_7700_x.zip", container,
					new[] { "X-Message-ID: 0a1b2c3d" });
				byte[] bytes = Encoding.ASCII.GetBytes(msg);

				var smtp = new SMTPClient(new TcpClient()) { UserName = "user", Password = "secret", AuthType = "LOGIN" };
				smtp.connect("127.0.0.1", server.SmtpPort, 10000, 10000);
				Assert.True(smtp.login(), smtp.LastServerResponse);
				Assert.Equal(10000000, smtp.maxMsgSize);
				Assert.True(smtp.sendMail("7701000000@post.example", "7700@post.example", bytes.Length, bytes, "FNS_7701000000_7700_x.zip"), smtp.LastServerResponse);
				Assert.True(smtp.quit());
				smtp.Disconnect();

				var pop3 = new POP3Client(new TcpClient()) { UserName = "user", Password = "secret", AuthType = "PLAIN" };
				pop3.connect("127.0.0.1", server.Pop3Port, 10000, 10000);
				Assert.True(pop3.login(), pop3.LastServerResponse);
				Assert.True(pop3.list());
				Assert.Equal(1, pop3.TotalMsgCount);
				byte[] received = pop3.retrieveMessageBytes(1);
				Assert.True(pop3.deleteMessage(1));
				Assert.True(pop3.quit());
				pop3.Disconnect();

				var parsed = new SharpMessage(new MemoryStream(received));
				Assert.Equal("Декларация НДС", parsed.Subject);
				Assert.Equal("7701000000@post.example", parsed.FromAddress);
				Assert.Equal("0a1b2c3d", parsed.GetHeaderField("X-Message-ID"));
				Assert.Single(parsed.Attachments);
				Assert.Equal("FNS_7701000000_7700_x.zip", parsed.Attachments[0].Name);
				Assert.Equal(container, ((MemoryStream)parsed.Attachments[0].Stream).ToArray());
				Assert.Empty(server.Mailbox);
			}
		}

		[Fact]
		public void WrongPasswordIsRefusedWithTheServersMessage()
		{
			using (var server = new LoopbackMailServer())
			{
				var smtp = new SMTPClient(new TcpClient()) { UserName = "user", Password = "wrong", AuthType = "LOGIN" };
				smtp.connect("127.0.0.1", server.SmtpPort, 10000, 10000);
				Assert.False(smtp.login());
				Assert.Equal("535 Неверный логин или пароль", smtp.LastServerResponse);
				smtp.Disconnect();

				var pop3 = new POP3Client(new TcpClient()) { UserName = "user", Password = "wrong" };
				pop3.connect("127.0.0.1", server.Pop3Port, 10000, 10000);
				Assert.False(pop3.login());
				Assert.Equal("-ERR Неверный логин или пароль", pop3.LastServerResponse);
				pop3.Disconnect();
			}
		}

		internal static int freePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		// Serves one portal request with the given status and body (windows-1251) and returns the
		// request's query string.
		static Thread servePortalOnce(HttpListener listener, int status, string contentType, byte[] body, Action<HttpListenerRequest> check)
		{
			var t = new Thread(() =>
			{
				HttpListenerContext ctx = listener.GetContext();
				check(ctx.Request);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = contentType;
				ctx.Response.Headers.Add("X-Total-Size", "10");
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}) { IsBackground = true };
			t.Start();
			return t;
		}

		[Fact]
		public void PortalRefusalOfWrongPasswordCarriesThePortalsMessage()
		{
			string url = "http://127.0.0.1:" + freePort() + "/soed/";
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add(url);
				listener.Start();
				string query = null;
				Thread t = servePortalOnce(listener, 403, "text/xml; charset=windows-1251",
					Encoding.GetEncoding(1251).GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?><Error>Неверный пароль</Error>"),
					req => query = req.Url.PathAndQuery);
				var client = new SOEDHttpPortalClient { Url = url, Email = "7701000000@post.example", Password = "wrong" };
				var ex = Assert.Throws<HttpPortalException>(() => client.GetMessageList());
				t.Join(5000);
				Assert.Contains("Неверный пароль", ex.Message);
				Assert.Equal("/soed/GetMessageList?email=7701000000%40post.example&password=wrong&quick=0", query);
			}
		}

		[Fact]
		public void PortalMessageIsDownloadedInChunksUpToItsTotalSize()
		{
			string url = "http://127.0.0.1:" + freePort() + "/soed";
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add(url + "/");
				listener.Start();
				var starts = new List<string>();
				var client = new SOEDHttpPortalClient { Url = url, Email = "a@b", Password = "p", MaxChunkSize = 6 };
				Thread t1 = servePortalOnce(listener, 200, "application/octet-stream", new byte[] { 1, 2, 3, 4, 5, 6 }, r => starts.Add(r.QueryString["start"]));
				var t2 = new Thread(() => { t1.Join(); servePortalOnce(listener, 200, "application/octet-stream", new byte[] { 7, 8, 9, 10 }, r => starts.Add(r.QueryString["start"])).Join(); }) { IsBackground = true };
				t2.Start();
				byte[] got = client.getMessage("1", "FNS_x.zip");
				Assert.True(got != null, client.LastError);
				Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, got);
				Assert.Equal(new[] { "0", "6" }, starts.ToArray());
				Assert.Equal(10, client.currentMsgSize);
			}
		}
	
		#region the program's start with the stand-in mail server

		internal static string repoDir()
		{
			for (string d = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory); d != null; d = Path.GetDirectoryName(d))
				if (File.Exists(Path.Combine(d, "bin", "Courier.NET.exe")) && File.Exists(Path.Combine(d, "stubs", "bin", "MailServer.exe")))
					return d;
			throw new DirectoryNotFoundException("bin/Courier.NET.exe and stubs/bin/MailServer.exe");
		}

		// A GOST R 34.10-2012 certificate with its key in the key container and in the user's store
		// (where the program looks for the key to decrypt with).
		internal static X509Certificate2 gostCert(string cn)
		{
			Environment.SetEnvironmentVariable("GOST_KEYS_DIR", Path.Combine(Path.GetTempPath(), "courier-test-gost-keys"));
			SecureRandom random = new SecureRandom();
			var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
			var domain = new ECGost3410Parameters(new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid, RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null);
			ECKeyPairGenerator gen = new ECKeyPairGenerator("ECGOST3410");
			gen.Init(new ECKeyGenerationParameters(domain, random));
			AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
			X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
			var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=" + cn);
			cg.SetSerialNumber(BigInteger.ProbablePrime(64, random));
			cg.SetIssuerDN(name);
			cg.SetSubjectDN(name);
			cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			cg.SetNotAfter(DateTime.UtcNow.AddYears(1));
			cg.SetPublicKey(pair.Public);
			// Mono's store names a certificate's file by its key identifier
			cg.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.SubjectKeyIdentifier, false, new Org.BouncyCastle.Asn1.X509.SubjectKeyIdentifier(Guid.NewGuid().ToByteArray()));
			X509Certificate2 cert = new X509Certificate2(cg.Generate(new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private)).GetEncoded());
			GostKeyContainer.Save(cert, pair.Private);
			return cert;
		}

		static CourierCert certOf(CourierAbonent abn, X509Certificate2 x)
		{
			CourierUser u = abn.getDefaultUser();
			if (u == null)
			{
				u = new CourierUser { login = "u" + abn.code, name = abn.Name, abnId = abn.Id };
				u.insert();
			}
			CourierCert c = new CourierCert { UserId = u.Id, Thumbprint = x.Thumbprint, OwnerFIO = x.GetNameInfo(X509NameType.SimpleName, false),
				SignRights = 0x7FFFFFFF, IsForEncryption = true, StartDate = x.NotBefore, EndDate = x.NotAfter, CertFile = x.RawData };
			c.insert();
			return c;
		}

		/// <summary>
		/// The program as Main starts it (engine, plug-ins, actions, a new database, the main window),
		/// a taxpayer whose account is on the stand-in mail server, its tax office, and a modal-dialog
		/// closer that keeps what the dialogs said.
		/// </summary>
		internal class ProgramWithMailServer : IDisposable
		{
			public readonly string Dir = Path.Combine(Path.GetTempPath(), "courier_exch_" + Guid.NewGuid().ToString("N"));
			public readonly string MailData;
			public CourierEngine Engine;
			public CourierAbonent Org, TaxOffice;
			public X509Certificate2 OrgCert, TaxOfficeCert;
			public readonly List<string> Dialogs = new List<string>();
			/// <summary>The answer to a dialog by its texts (OK unless a test says otherwise)</summary>
			public Func<string, DialogResult> Answer = text => DialogResult.OK;
			public string PortalUrl;
			/// <summary>The stand-in CSCP server: its data folder (users.txt: EGRUL_ORG egrn) and port</summary>
			public readonly string CscpData;
			public readonly int CscpPort = freePort();
			/// <summary>Fills in a modal form before it is answered</summary>
			public Action<Form> Fill = f => { };
			Process server, portal, cscp;
			System.Windows.Forms.Timer closer;

			public ProgramWithMailServer()
			{
				Directory.CreateDirectory(Dir);
				string repo = repoDir();
				MailData = Path.Combine(Dir, "mail");
				Directory.CreateDirectory(MailData);
				File.WriteAllText(Path.Combine(MailData, "users.txt"), "7701234567@mail.local secret\n7701@mail.local fns\n");
				int smtp = freePort(), pop3 = freePort();
				server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(repo, "stubs", "bin", "MailServer.exe") + "\" --smtp-port " + smtp + " --pop3-port " + pop3 + " --data \"" + MailData + "\"")
					{ UseShellExecute = false, RedirectStandardOutput = true });
				server.OutputDataReceived += (s, e) => { };
				server.BeginOutputReadLine();
				string portalData = Path.Combine(Dir, "portal");
				Directory.CreateDirectory(portalData);
				File.Copy(Path.Combine(MailData, "users.txt"), Path.Combine(portalData, "users.txt"));
				int http = freePort();
				PortalUrl = "http://127.0.0.1:" + http + "/SOEDHttpPortal";
				portal = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(repo, "stubs", "bin", "PortalServer.exe") + "\" --port " + http + " --data \"" + portalData + "\"")
					{ UseShellExecute = false, RedirectStandardOutput = true });
				portal.OutputDataReceived += (s, e) => { };
				portal.BeginOutputReadLine();
				CscpData = Path.Combine(Dir, "cscp");
				Directory.CreateDirectory(CscpData);
				File.WriteAllText(Path.Combine(CscpData, "users.txt"), "EGRUL_ORG egrn\n");
				cscp = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(repo, "stubs", "bin", "CscpServer.exe") + "\" --port " + CscpPort + " --data \"" + CscpData + "\"")
					{ UseShellExecute = false, RedirectStandardOutput = true });
				cscp.OutputDataReceived += (s, e) => { };
				cscp.BeginOutputReadLine();
				foreach (int port in new[] { pop3, http, CscpPort })
					for (int i = 0; i < 100; i++)
					{
						try { using (new TcpClient("127.0.0.1", port)) break; }
						catch (SocketException) { Thread.Sleep(100); }
					}

				Engine = Program.createEngine(Path.Combine(repo, "bin"));
				// incoming documents skipped by an earlier exchange were of another database
				Courier.NET.standard_actions.StandardExchangeAction.incomingDocsToSkip.Clear();
				Program.startEngine(Engine);
				CourierDBAdapter adapter = CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(Dir, "courier6.sdf"), "", "");
				Program.openDatabase(Engine, adapter);
				AGenericDBRecord.Adapter = adapter;
				Engine.Filestore = new CourierFilestore(Path.Combine(Dir, "filestore"));
				AGenericDBRecord.Adapter = null; // records go to the engine's database (other tests set their own)

				CourierAbonent oper = new CourierAbonent { Name = "Оператор", code = "2AA", subjectIdentifier = "2AA", type = "Оператор", email = "operator@mail.local" };
				oper.insert();
				oper.setExtInfoProperty("host", "127.0.0.1");
				oper.setExtInfoProperty("smtpport", smtp.ToString());
				oper.setExtInfoProperty("pop3port", pop3.ToString());
				Org = new CourierAbonent { Name = "ООО Ромашка", code = "7701234567", subjectIdentifier = "2AA7701234567770101001", type = "НП", email = "7701234567@mail.local", local = true, mailServerId = oper.Id };
				Org.insert();
				Org.setExtInfoProperty("КПП", "770101001");
				Org.setExtInfoProperty("ПарольСОЭД", "secret");
				TaxOffice = new CourierAbonent { Name = "ИФНС России № 1 по г. Москве", code = "7701", type = "НО", email = "7701@mail.local" };
				TaxOffice.insert();
				CourierUser user = new CourierUser { login = "test", name = "Иванов Иван", abnId = Org.Id };
				user.insert();
				string login = "test";
				Assert.True(Engine.switchUserAccount(ref login, Org.Id));
				OrgCert = gostCert("Иванов Иван");
				certOf(Org, OrgCert);
				TaxOfficeCert = gostCert("ИФНС 7701");
				certOf(TaxOffice, TaxOfficeCert);
				X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadWrite);
				store.Add(OrgCert);
				store.Close();

				CourierGUI gui = Engine.getGUI();
				CourierNETMainForm form = new CourierNETMainForm(Engine, gui);
				gui.setMainForm(form);
				gui.initMainForm(Program.ConfigDir);
				closer = new System.Windows.Forms.Timer { Interval = 300 };
				closer.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
						if (f.Modal)
						{
							Fill(f);
							string text = String.Join(" ", f.Controls.Cast<Control>().SelectMany(allControls).Select(c => c.Text).Where(x => !String.IsNullOrEmpty(x)));
							Dialogs.Add(text);
							f.DialogResult = Answer(text);
						}
				};
				closer.Start();
				form.Show();
				gui.selectGUIFolder("OUTBOX");
				Application.DoEvents();

			}

			static IEnumerable<Control> allControls(Control c)
			{
				return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(allControls));
			}

			public List<string> Mailbox(string address)
			{
				string d = Path.Combine(MailData, address);
				return Directory.Exists(d) ? Directory.GetFiles(d, "*.eml").OrderBy(f => f).ToList() : new List<string>();
			}

			public void Dispose()
			{
				closer.Stop();
				foreach (Process s in new[] { server, portal, cscp })
					try { s.Kill(); s.WaitForExit(5000); } catch (InvalidOperationException) { }
				X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadWrite);
				store.Remove(OrgCert);
				store.Close();
				try { Directory.Delete(Dir, true); } catch (IOException) { }
			}
		}

		static byte[] cp1251(string s) { return Encoding.GetEncoding(1251).GetBytes(s); }

		const string Nds =
			"<?xml version=\"1.0\" encoding=\"windows-1251\"?>" +
			"<Файл ИдФайл=\"NO_NDS_7701_7701_7701234567770101001_20250120_A1\" ВерсПрог=\"Courier\" ВерсФорм=\"5.08\">" +
			"<Документ КНД=\"1151001\" ДатаДок=\"20.01.2025\" Период=\"24\" ОтчетГод=\"2024\" КодНО=\"7701\" НомКорр=\"0\" ПоМесту=\"214\">" +
			"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701234567\" КПП=\"770101001\"/></СвНП>" +
			"<Подписант ПрПодп=\"1\"><ФИО Фамилия=\"Иванов\" Имя=\"Иван\"/></Подписант>" +
			"<НДС><СумУплНП/></НДС></Документ></Файл>";

		/// <summary>
		/// A declaration to the tax office, signed and encrypted by its plug-ins (SIGN, CRYPT).
		/// </summary>
		static CourierDocument declaration(ProgramWithMailServer p)
		{
			CourierDocument doc = new CourierDocument(p.Engine.getDBConnection(), p.Engine);
			doc.init("NALOGXML534", "", "", "NO_NDS_7701_7701_7701234567770101001_20250120_A1.xml", "Декларация НДС", p.Org.Id, p.TaxOffice.Id, "CHECKED");
			doc.insert();
			doc.setHeader("Подписант", "Иванов Иван");
			// the declaration's details as its import writes them
			System.Xml.XmlDocument content = doc.generateXmlHeaders();
			foreach (var a in new[] { "КНД=1151001", "НаимФОтч=Декларация по НДС", "ГодОтч=2024", "ПериодОтч=24", "КодНОРег=7701", "КоррНом=0" })
				((System.Xml.XmlElement)doc.getDocumentXmlNode(content)).SetAttribute(a.Split('=')[0], a.Split('=')[1]);
			doc.updateDocContentXML(content);
			p.Engine.getFileStore().writeFile(doc.Id, doc.filename, cp1251(Nds));
			Assert.True(p.Engine.PluginsManager.getSignDocPlugin(doc).sign(p.Engine.User.getCryptCert()), String.Join("\n", p.Dialogs));
			DefaultDocumentPlugin type = (DefaultDocumentPlugin)p.Engine.PluginsManager.getDocPlugin(doc.docType);
			doc.getById(doc.Id);
			type.setDocument(doc);
			Assert.True(type.performAction("CRYPT"), String.Join("\n", p.Dialogs));
			return doc;
		}

		/// <summary>
		/// The container as it left: the declaration encrypted for the tax office, with its signature.
		/// </summary>
		static void assertSentDeclaration(ProgramWithMailServer p, CourierDocument doc, string attName, byte[] container)
		{
			doc.getById(doc.Id);
			Assert.Equal("SENT", doc.state);
			Assert.StartsWith("FNS_2AA7701234567770101001_7701_" + doc.GUID + "_01_01_", attName);
			UniFormDocument decl = new UniFormatContainer(attName, container).Docs.First(d => d.DocType == "декларация");
			Assert.True(decl.Crypted);
			Assert.NotEmpty(decl.SignList);
			decl.decrypt(new X509Certificate2Collection(p.TaxOfficeCert));
			decl.decompress();
			Assert.Equal(cp1251(Nds), decl.DocContent);
		}

		/// <summary>
		/// The tax office's notice of receipt of the declaration, signed by it and encrypted for the taxpayer.
		/// </summary>
		static byte[] noticeOfReceipt(ProgramWithMailServer p, CourierDocument doc, out string name)
		{
			var reply = new UniFormatContainer(new UniFormatAbonent("7701", "налоговыйОрган"), new UniFormatAbonent("2AA7701234567770101001", "абонент"),
				doc.GUID, "Декларация", "ИзвещениеДекларацияНО") { ExchangeTypeCode = "01", TransactionTypeCode = "02", FormatVersion = "ФНС:1.0" };
			name = reply.FileName = "FNS_7701_2AA7701234567770101001_" + doc.GUID + "_01_02_09.zip";
			UniFormDocument izv = new UniFormDocument { DocType = "извещениеОПолучении", DocTypeCode = "09", DocFileName = Guid.NewGuid().ToString("N") + ".bin",
				UseOriginalFileName = true, OriginalDocFileName = "IZ_NOPOL_7701_7701_7701234567770101001_20250121_1.xml", DocContentType = "xml",
				DocContent = cp1251("<?xml version=\"1.0\" encoding=\"windows-1251\"?><Файл ИдФайл=\"IZ_NOPOL\"><Документ/></Файл>") };
			SignedCms cms;
			izv.appendSignature(CryptUtils.sign(izv.DocContent, p.TaxOfficeCert, out cms, true), "налоговыйОрган");
			izv.compress();
			izv.encrypt(new X509Certificate2Collection(p.OrgCert));
			reply.addDocument(izv);
			return reply.createContainer();
		}

		static void assertDelivered(CourierDocument doc)
		{
			CourierDocument notice = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1 AND DOC_GUID=@param2", true, doc.GUID);
			Assert.NotNull(notice);
			Assert.Equal("PROCESSED", notice.state);
			doc.getById(doc.Id);
			Assert.Equal("DELIVERED", doc.extState);
		}

		/// <summary>
		/// Over mail: MAIL sends the declaration to the tax office's mailbox on the stand-in server;
		/// the tax office's notice of receipt, put in the taxpayer's mailbox, is received, decrypted and
		/// handled by its exchange plug-in, which marks the declaration delivered; a wrong password is
		/// refused with the server's message.
		/// </summary>
		[Fact]
		public void MailSendsSignedEncryptedReportAndHandlesTheTaxOfficesReply()
		{
			using (var p = new ProgramWithMailServer())
			{
				CourierDocument doc = declaration(p);
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				var sent = p.Mailbox("7701@mail.local");
				Assert.Single(sent);
				SharpMessage msg = new SharpMessage(new MemoryStream(File.ReadAllBytes(sent[0])));
				Assert.Equal("7701234567@mail.local", msg.FromAddress);
				assertSentDeclaration(p, doc, msg.Attachments[0].Name, ((MemoryStream)msg.Attachments[0].Stream).ToArray());

				string name;
				byte[] reply = noticeOfReceipt(p, doc, out name);
				string eml = new SimpleSMTPMessage("7701@mail.local", "ИФНС").composeMessage("7701234567@mail.local", "ООО Ромашка", "ФНС:1.0-извещениеОПолучении", name, reply, new string[0]);
				string box = Path.Combine(p.MailData, "7701234567@mail.local");
				Directory.CreateDirectory(box);
				File.WriteAllText(Path.Combine(box, "20250121000000000-000001.eml"), eml, Encoding.ASCII);

				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				Assert.Empty(p.Mailbox("7701234567@mail.local"));
				assertDelivered(doc);

				// a wrong password: the server's refusal is shown
				p.Org.setExtInfoProperty("ПарольСОЭД", "wrong");
				p.Engine.LocalOrganization.refresh();
				p.Dialogs.Clear();
				p.Engine.performAction("MAIL RECEIVE");
				Assert.Contains(p.Dialogs, d => d.Contains("wrong user name or password"));
			}
		}

		/// <summary>
		/// Over the HTTP portal (MailServer/HttpPortal on, the account's portal address on its card):
		/// MAIL posts the declaration to the tax office on the stand-in portal and takes the notice of
		/// receipt the tax office posted back; a wrong password is refused with the portal's message.
		/// </summary>
		[Fact]
		public void PortalSendsReportAndHandlesTheTaxOfficesReply()
		{
			using (var p = new ProgramWithMailServer())
			{
				((System.Xml.XmlElement)p.Engine.Settings.SelectSingleNode("Settings/MailServer")).SetAttribute("HttpPortal", "true");
				p.Org.setExtInfoProperty("host", p.PortalUrl);
				p.Engine.LocalOrganization.refresh();
				CourierDocument doc = declaration(p);
				Assert.True(p.Engine.performAction("MAIL SEND"), String.Join("\n", p.Dialogs));
				var taxOffice = new SOEDHttpPortalClient { Url = p.PortalUrl, Email = "7701@mail.local", Password = "fns" };
				List<HttpMsgInfo> got = taxOffice.GetMessageList();
				Assert.Single(got);
				Assert.Equal("7701234567@mail.local", got[0].From);
				assertSentDeclaration(p, doc, got[0].Filename, taxOffice.getMessage(got[0].Id, got[0].Filename));

				string name, warning;
				byte[] reply = noticeOfReceipt(p, doc, out name);
				Assert.NotNull(taxOffice.PostMessage(name, doc.GUID, "7701234567@mail.local", reply, out warning));
				Assert.True(p.Engine.performAction("MAIL RECEIVE"), String.Join("\n", p.Dialogs));
				assertDelivered(doc);

				p.Org.setExtInfoProperty("ПарольСОЭД", "wrong");
				p.Engine.LocalOrganization.refresh();
				p.Dialogs.Clear();
				p.Engine.performAction("MAIL RECEIVE");
				Assert.Contains(p.Dialogs, d => d.Contains("пароль") || d.Contains("password"));
			}
		}
		/// <summary>
		/// The main window's mailbox check (MAIL CHECKMAIL) counts the waiting mail, leaves it
		/// on the server and tells of it in the tray.
		/// </summary>
		[Fact]
		public void MailboxCheckTellsOfWaitingMailAndLeavesIt()
		{
			using (var p = new ProgramWithMailServer())
			{
				string box = Path.Combine(p.MailData, "7701234567@mail.local");
				Directory.CreateDirectory(box);
				File.WriteAllText(Path.Combine(box, "20250121000000000-000001.eml"), new SimpleSMTPMessage("7701@mail.local", "ИФНС")
					.composeMessage("7701234567@mail.local", "ООО Ромашка", "Письмо", "letter.zip", new byte[1200], new string[0]), Encoding.ASCII);
				Assert.True(p.Engine.performAction("MAIL CHECKMAIL"), String.Join("\n", p.Dialogs));
				Assert.Single(p.Mailbox("7701234567@mail.local"));
				NotifyIcon tray = p.Engine.getGUI().getTrayIcon();
				Assert.Equal("Проверьте почтовый ящик!", tray.BalloonTipTitle);
				Assert.Contains("ООО Ромашка", tray.BalloonTipText);
				Assert.Contains("Неполученная почта: 1", tray.BalloonTipText);
				// the notice of 2 КБ is 64 characters, cut for the tray's tip of at most 63
				Assert.Equal(63, tray.Text.Length);

				// CHECKMAILBOXES (Обмен > Проверка почтовых ящиков) checks the portal account too
				((System.Xml.XmlElement)p.Engine.Settings.SelectSingleNode("Settings/MailServer")).SetAttribute("HttpPortal", "true");
				p.Org.setExtInfoProperty("host", p.PortalUrl);
				p.Engine.LocalOrganization.refresh();
				string warning;
				Assert.NotNull(new SOEDHttpPortalClient { Url = p.PortalUrl, Email = "7701@mail.local", Password = "fns" }
					.PostMessage("FNS_7701_2AA7701234567770101001_X_01_02_09.zip", "X", "7701234567@mail.local", new byte[2000], out warning));
				tray.BalloonTipText = "";
				Assert.True(p.Engine.performAction("CHECKMAILBOXES"), String.Join("\n", p.Dialogs));
				Assert.Contains("Неполученная почта: 1", tray.BalloonTipText);
			}
		}

		/// <summary>
		/// A letter the program cannot take (from an unknown sender) stays on the server; with
		/// MailServer/MaxPOP3MsgCount reached by it, the receiving ends after one pass instead of
		/// fetching it again and again (here the letter is taken off the server after 15 s, which
		/// ends a run that repeats).
		/// </summary>
		[Fact]
		public void RejectedLetterStaysOnTheServerAndIsFetchedOnce()
		{
			using (var p = new ProgramWithMailServer())
			{
				((System.Xml.XmlElement)p.Engine.Settings.SelectSingleNode("Settings/MailServer")).SetAttribute("MaxPOP3MsgCount", "1");
				string box = Path.Combine(p.MailData, "7701234567@mail.local");
				Directory.CreateDirectory(box);
				string eml = Path.Combine(box, "20250121000000000-000001.eml");
				File.WriteAllText(eml, new SimpleSMTPMessage("stranger@mail.local", "Неизвестный")
					.composeMessage("7701234567@mail.local", "ООО Ромашка", "Письмо", "FNS_9999_7701234567_x.zip", new byte[1200], new string[0]), Encoding.ASCII);
				var done = new ManualResetEvent(false);
				new Thread(() => { if (!done.WaitOne(15000)) File.Delete(eml); }) { IsBackground = true }.Start();
				p.Engine.performAction("MAIL RECEIVE");
				done.Set();
				Assert.Single(p.Dialogs, d => d.Contains("Не удалось принять сообщение от stranger@mail.local"));
				Assert.Single(p.Mailbox("7701234567@mail.local"));
			}
		}

		/// <summary>
		/// An exchange that fails (the account's type has its exchange in a plug-in that is not
		/// installed) does not leave the next exchange refused as "already running".
		/// </summary>
		[Fact]
		public void FailedExchangeDoesNotBlockTheNextOne()
		{
			using (var p = new ProgramWithMailServer())
			{
				p.Engine.LocalOrganization.type = "КлиентСФ";
				Assert.NotNull(Record.Exception(() => p.Engine.performAction("MAIL RECEIVE")));
				p.Engine.LocalOrganization.type = "НП";
				p.Dialogs.Clear();
				p.Engine.performAction("MAIL RECEIVE");
				Assert.DoesNotContain(p.Dialogs, d => d.Contains("уже производится обмен"));
			}
		}

		/// <summary>
		/// The journal (DAILY_JOURNAL) shows history comments as text: quotes and angle brackets
		/// are escaped, and a long comment is shortened in the middle with its line break kept whole.
		/// </summary>
		[Fact]
		public void JournalShowsHistoryCommentsAsText()
		{
			using (var p = new ProgramWithMailServer())
			{
				CourierDocument doc = new CourierDocument(p.Engine.getDBConnection(), p.Engine);
				doc.init("NALOGXML534", "", "", "NO_NDS_7701_7701_7701234567770101001_20250120_A1.xml", "Декларация НДС", p.Org.Id, p.TaxOffice.Id, "CHECKED");
				doc.insert();
				doc.addDocHistoryItem("ERROR", "MAIL", "Отвергнуто: налогоплательщик \"ООО Ромашка\" <7701234567> не найден");
				doc.addDocHistoryItem("ERROR", "MAIL", new string('а', 64) + "\r\n" + new string('б', 60));
				StringBuilder page = new StringBuilder("###doclist###");
				new Journal().fill(page);
				Assert.Contains("title=\"Отвергнуто: налогоплательщик &quot;ООО Ромашка&quot; &lt;7701234567&gt; не найден\">", page.ToString());
				Assert.Contains(new string('а', 64) + "<br/>б..." + new string('б', 30) + "</p>", page.ToString());
			}
		}

		class Journal : CourierPluginNalogPFR.standard_actions.DailyJournalPlugin
		{
			public void fill(StringBuilder page) { fillDailyBlog(page, null, null); }
		}

		/// <summary>
		/// ЕГРН over the CSCP server: an EGRUL request made in its form (CREATE EGRUL REQUEST),
		/// signed and put in its container (CRYPT) goes by EXCHANGE_EGRN_CSCP into the store of the
		/// [EGRNParams] login on the stand-in server, encrypted for the ЕГРН operator; the operator's
		/// signed reply with the extract, put in that store, is received, decrypted and parsed, and
		/// leaves the server; a wrong password is refused with the server's message.
		/// </summary>
		[Fact]
		public void EgrnRequestGoesByCscpAndTheExtractComesBack()
		{
			using (var p = new ProgramWithMailServer())
			{
				System.Xml.XmlElement egrnParams = p.Engine.Settings.CreateElement("EGRNParams");
				egrnParams.SetAttribute("Login", "EGRUL_ORG");
				egrnParams.SetAttribute("Password", "egrn");
				p.Engine.Settings.SelectSingleNode("Settings").AppendChild(egrnParams);
				CourierAbonent egrn = new CourierAbonent { Name = "Оператор ЕГРН", code = "EGRN01", subjectIdentifier = "EGRN01", type = "ЕГРН", email = "egrn@mail.local" };
				egrn.insert();
				egrn.setExtInfoProperty("host", "127.0.0.1");
				egrn.setExtInfoProperty("port", p.CscpPort.ToString());
				X509Certificate2 egrnCert = gostCert("Оператор ЕГРН");
				certOf(egrn, egrnCert);
				p.Org.setExtInfoProperty("EGRN_SOS", "EGRN01");
				p.Org.setExtInfoProperty("EGRNPWD", "1");
				p.Engine.LocalOrganization.refresh();

				p.Fill = f => { if (f is CourierPluginNalogPFR.standard_plugins.egrul.EGRULQueryForm) f.Controls.Find("INN", true)[0].Text = "7702000002"; };
				Assert.True(p.Engine.performAction("CREATE EGRUL REQUEST"), String.Join("\n", p.Dialogs));
				CourierDocument doc = AGenericDBRecord.get<CourierDocument>("DOC_TYPE_ID IN (SELECT DT_ID FROM DOC_TYPES WHERE DT_TYPE='EGRUL')");
				X509Certificate2 innCert = gostCert("Иванов Иван,1.2.643.3.131.1.1=7701234567");
				CourierCert signer = new CourierCert { UserId = p.Engine.User.Id, Thumbprint = innCert.Thumbprint, OwnerFIO = "Иванов Иван", SignRights = 1,
					CertFile = innCert.RawData, StartDate = innCert.NotBefore, EndDate = innCert.NotAfter };
				signer.insert();
				Assert.True(p.Engine.PluginsManager.getSignDocPlugin(doc).sign(signer), String.Join("\n", p.Dialogs));
				doc.getById(doc.Id);
				Assert.True(doc.getDocPlugin().performAction("CRYPT", null), String.Join("\n", p.Dialogs));
				Assert.True(p.Engine.performAction("EXCHANGE_EGRN_CSCP"), String.Join("\n", p.Dialogs));

				doc.getById(doc.Id);
				Assert.Equal("SENT", doc.state);
				string name = Path.GetFileNameWithoutExtension(doc.filename);
				System.Security.Cryptography.Pkcs.EnvelopedCms ecms;
				byte[] zip = CryptUtils.decrypt(File.ReadAllBytes(Path.Combine(p.CscpData, "EGRUL_ORG", "EGRUL_ORG", "EGRUL_Abonent", name)), new X509Certificate2Collection(egrnCert), out ecms);
				string request = Encoding.UTF8.GetString(ZipUtils.unzipToMemory(zip)[0].Content);
				Assert.Contains("<field name=\"INN\">7702000002</field>", request);
				Assert.Contains("<signdata", request);

				// the operator's reply: the extract in an attachment, signed by the operator, encrypted for the taxpayer
				byte[] extract = Encoding.UTF8.GetBytes("%PDF-1.4 выписка ЕГРЮЛ 7702000002");
				System.Xml.XmlDocument je = new System.Xml.XmlDocument();
				je.LoadXml("<document type=\"EGRUL\" id=\"1\" creator=\"EGRN\" created=\"2026/12/14 10:00:00\"><fieldlist><field name=\"INN\">7702000002</field>" +
					"<field name=\"FULLNAME\">ООО Лютик</field></fieldlist><attach type=\"Выписка\"><field name=\"FileName\">vypiska.pdf</field><attdata>" +
					BitConverter.ToString(extract).Replace("-", "") + "</attdata></attach></document>");
				SignedCms cms;
				byte[] sig = CryptUtils.sign(CourierPluginNalogPFR.standard_plugins.egrul.CourierJEUtil.generateJESignableData(je), egrnCert, out cms, true);
				je.DocumentElement.AppendChild(je.CreateElement("sign")).AppendChild(je.CreateElement("signdata")).InnerText = BitConverter.ToString(sig).Replace("-", "");
				string box = Path.Combine(p.CscpData, "EGRUL_ORG", "EGRUL_Abonent", "EGRUL_ORG");
				Directory.CreateDirectory(box);
				File.WriteAllBytes(Path.Combine(box, name), CryptUtils.encrypt(ZipUtils.zipToMemory(new List<MemoryFile> { new MemoryFile(name + ".xml", Encoding.UTF8.GetBytes(je.OuterXml)) }),
					new X509Certificate2Collection(p.OrgCert)));
				Assert.True(p.Engine.performAction("EXCHANGE_EGRN_CSCP"), String.Join("\n", p.Dialogs));

				Assert.Empty(Directory.GetFiles(box));
				CourierDocument answer = AGenericDBRecord.get<CourierDocument>("DOC_INCOMING=@param1", true);
				Assert.Equal("RESPONSE", answer.Code);
				Assert.Equal("PROCESSED", answer.state);
				Assert.Equal(extract, answer.getAttachments().Single().getFile());
				Assert.Single(answer.getSignatures(false, false));

				egrnParams.SetAttribute("Password", "wrong");
				p.Dialogs.Clear();
				Assert.False(p.Engine.performAction("EXCHANGE_EGRN_CSCP"));
				Assert.Contains(p.Dialogs, d => d.Contains("неверное имя пользователя или пароль"));
			}
		}
		#endregion
}
}
