// Stand-in for the operator's HTTP exchange portal, listening on 127.0.0.1 only. It answers the
// calls of MelveLin.network.SOEDHttpPortalClient (the protocol is written at the top of that file):
// GetMessageStat, GetMessageList, GetMessage, MarkMessageRead, PostMessage (multipart, in parts) and
// GetContragentNames, whatever path precedes the operation name. Replies are XML in windows-1251;
// an error is an HTTP error status with <Error>text</Error>.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace StubServers.Portal
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8090;
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "portal");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					default:
						Console.Error.WriteLine("usage: PortalServer.exe [--port N] [--data DIR]");
						return 2;
				}
			}

			Portal portal = new Portal(Path.GetFullPath(data));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("portal on http://127.0.0.1:" + port + "/SOEDHttpPortal, mailboxes in " + portal.Root
				+ ", users from " + portal.UsersFile + ", contragents from " + portal.ContragentsFile);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					portal.Handle(context);
				}
				catch (Exception ex)
				{
					Console.WriteLine("request failed: " + ex);
					try
					{
						Portal.Reply(context.Response, 500, "<Error>" + System.Security.SecurityElement.Escape(ex.Message) + "</Error>");
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
