using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MelveLin.network;
using MelveLin.network.mime;
using Xunit;

namespace CourierTests
{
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

		static int freePort()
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
	}
}
