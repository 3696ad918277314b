// Stand-in for the CSCP (ЦСЦП) exchange server of the PFR, Rosstat and EGRN exchanges, listening on
// 127.0.0.1 only. It speaks the protocol written at the top of MelveLin.network.CSCPProtocol (the
// program's client): LOGIN, LIST, PUT, GET, DELE, QUIT. Each login has its own file store, the
// folder DATA/<login>/; users and passwords come from DATA/users.txt ("login password" lines).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StubServers.Cscp
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8092;
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "cscp");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					default:
						Console.Error.WriteLine("usage: CscpServer.exe [--port N] [--data DIR]");
						return 2;
				}
			}
			data = Path.GetFullPath(data);
			Directory.CreateDirectory(data);
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("CSCP on 127.0.0.1:" + port + ", file stores in " + data + ", users from " + Path.Combine(data, "users.txt"));
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Thread t = new Thread(() =>
				{
					try
					{
						using (client)
							new Session(client.GetStream(), data).Run();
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
