// Stand-in for the operator's mail server: SMTP (EHLO/HELO, AUTH LOGIN/PLAIN, MAIL, RCPT, DATA, BDAT)
// and POP3 (USER/PASS, AUTH PLAIN, STAT, LIST, UIDL, RETR, DELE, RSET, NOOP, QUIT), listening on
// 127.0.0.1 only. Mailboxes are folders of .eml files under the data folder; users and passwords
// come from users.txt there.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StubServers.Mail
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int smtpPort = 50025;
			int pop3Port = 50110;
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "mail");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--smtp-port": smtpPort = int.Parse(args[i + 1]); break;
					case "--pop3-port": pop3Port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					default:
						Console.Error.WriteLine("usage: MailServer.exe [--smtp-port N] [--pop3-port N] [--data DIR]");
						return 2;
				}
			}

			Mailboxes boxes = new Mailboxes(Path.GetFullPath(data));
			TcpListener smtp = new TcpListener(IPAddress.Loopback, smtpPort);
			TcpListener pop3 = new TcpListener(IPAddress.Loopback, pop3Port);
			smtp.Start();
			pop3.Start();
			Console.WriteLine("SMTP on 127.0.0.1:" + smtpPort + ", POP3 on 127.0.0.1:" + pop3Port + ", mailboxes in " + boxes.Root
				+ ", users from " + boxes.UsersFile);

			Thread pop3Thread = new Thread(() => accept(pop3, client => new Pop3Session(client, boxes).Run()));
			pop3Thread.IsBackground = true;
			pop3Thread.Start();
			accept(smtp, client => new SmtpSession(client, boxes).Run());
			return 0;
		}

		private static void accept(TcpListener listener, Action<TcpClient> serve)
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Thread t = new Thread(() =>
				{
					try
					{
						using (client)
							serve(client);
					}
					catch (Exception ex)
					{
						Console.WriteLine("session ended: " + ex.Message);
					}
				});
				t.IsBackground = true;
				t.Start();
			}
		}
	}
}
