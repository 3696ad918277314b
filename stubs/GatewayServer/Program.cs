// Stand-in for the social fund's (FSS/SFR) gateways, listening on 127.0.0.1 only: plain HTTP SOAP
// (1.1 or 1.2, with WS-Addressing answered when the request has it) on any path, and the Form-4
// upload page POST .../uploadfile. It keeps what is sent under the data folder and answers from it.
using System;
using System.IO;
using System.Net;

namespace StubServers.Gateway
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8091;
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "gateway");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					default:
						Console.Error.WriteLine("usage: GatewayServer.exe [--port N] [--data DIR]");
						return 2;
				}
			}

			Gateway gateway = new Gateway(Path.GetFullPath(data));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("gateway on http://127.0.0.1:" + port + "/, stored data in " + gateway.Root);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					gateway.Handle(context);
				}
				catch (Exception ex)
				{
					Console.WriteLine("request failed: " + ex);
					try
					{
						context.Response.StatusCode = 500;
						context.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
