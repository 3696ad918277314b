// Stand-in mail server: one POP3 session over the user's mailbox folder. The list of messages is
// taken at login; DELE marks, QUIT removes the marked files (a dropped connection removes nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace StubServers.Mail
{
	public class Pop3Session
	{
		private readonly LineStream io;
		private readonly Mailboxes boxes;
		private string user;
		private string mailbox;
		private List<string> messages;
		private bool[] deleted;

		public Pop3Session(TcpClient client, Mailboxes boxes)
		{
			io = new LineStream(client);
			this.boxes = boxes;
		}

		public void Run()
		{
			try
			{
				io.WriteLine("+OK stand-in POP3 server ready");
				string line;
				while ((line = io.ReadLine()) != null)
				{
					string verb = line.Split(' ')[0].ToUpperInvariant();
					string arg = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
					if (!command(verb, arg))
						return;
				}
			}
			finally
			{
				if (mailbox != null)
					boxes.Unlock(mailbox);
			}
		}

		private bool command(string verb, string arg)
		{
			switch (verb)
			{
				case "CAPA":
					io.WriteLine("+OK Capability list follows");
					io.WriteLine("USER");
					io.WriteLine("UIDL");
					io.WriteLine("SASL PLAIN");
					io.WriteLine(".");
					return true;
				case "USER":
					if (mailbox != null)
						io.WriteLine("-ERR already logged in");
					else
					{
						user = arg;
						io.WriteLine("+OK send PASS");
					}
					return true;
				case "PASS":
					if (mailbox != null || user == null)
						io.WriteLine("-ERR send USER first");
					else
						login(user, arg);
					return true;
				case "AUTH":
					authPlain(arg);
					return true;
				case "QUIT":
					quit();
					return false;
				case "NOOP":
					io.WriteLine("+OK");
					return true;
			}

			if (mailbox == null)
			{
				io.WriteLine("-ERR not logged in");
				return true;
			}

			int n;
			bool hasNumber = int.TryParse(arg, out n);
			if (hasNumber && (n < 1 || n > messages.Count || deleted[n - 1]))
			{
				io.WriteLine("-ERR no such message");
				return true;
			}

			switch (verb)
			{
				case "STAT":
					long total = 0;
					int count = 0;
					for (int i = 0; i < messages.Count; i++)
						if (!deleted[i])
						{
							count++;
							total += new FileInfo(messages[i]).Length;
						}
					io.WriteLine("+OK " + count + " " + total);
					break;
				case "LIST":
				case "UIDL":
					if (hasNumber)
						io.WriteLine("+OK " + n + " " + describe(verb, n - 1));
					else
					{
						io.WriteLine("+OK");
						for (int i = 0; i < messages.Count; i++)
							if (!deleted[i])
								io.WriteLine((i + 1) + " " + describe(verb, i));
						io.WriteLine(".");
					}
					break;
				case "RETR":
					if (!hasNumber)
						io.WriteLine("-ERR message number required");
					else
						retrieve(n - 1);
					break;
				case "DELE":
					if (!hasNumber)
						io.WriteLine("-ERR message number required");
					else
					{
						deleted[n - 1] = true;
						io.WriteLine("+OK message " + n + " deleted");
					}
					break;
				case "RSET":
					deleted = new bool[messages.Count];
					io.WriteLine("+OK");
					break;
				default:
					io.WriteLine("-ERR unknown command " + verb);
					break;
			}
			return true;
		}

		private string describe(string verb, int index)
		{
			return verb == "LIST" ? new FileInfo(messages[index]).Length.ToString() : Path.GetFileNameWithoutExtension(messages[index]);
		}

		private void login(string name, string password)
		{
			if (!boxes.CheckPassword(name, password))
			{
				Console.WriteLine("POP3 login refused for " + name);
				io.WriteLine("-ERR [AUTH] Authentication failed: wrong user name or password for " + name);
				return;
			}
			if (!boxes.Lock(name))
			{
				io.WriteLine("-ERR [IN-USE] Mailbox " + name + " is in use by another session");
				return;
			}
			mailbox = name;
			messages = boxes.List(boxes.Address(name));
			deleted = new bool[messages.Count];
			Console.WriteLine("POP3 login " + name + ", " + messages.Count + " message(s)");
			io.WriteLine("+OK " + messages.Count + " message(s)");
		}

		private void authPlain(string arg)
		{
			string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (mailbox != null || parts.Length == 0 || !parts[0].Equals("PLAIN", StringComparison.OrdinalIgnoreCase))
			{
				io.WriteLine("-ERR only AUTH PLAIN is supported, before login");
				return;
			}
			string token = parts.Length > 1 ? parts[1] : null;
			if (token == null)
			{
				io.WriteLine("+ ");
				token = io.ReadLine() ?? "";
			}
			string[] fields;
			try
			{
				fields = Encoding.UTF8.GetString(Convert.FromBase64String(token)).Split('\0');
			}
			catch (FormatException)
			{
				fields = new string[0];
			}
			if (fields.Length != 3)
				io.WriteLine("-ERR cannot decode the authentication data");
			else
				login(fields[1], fields[2]);
		}

		private void retrieve(int index)
		{
			byte[] content = File.ReadAllBytes(messages[index]);
			io.WriteLine("+OK " + content.Length + " octets");
			MemoryStream output = new MemoryStream(content.Length + 1024);
			bool lineStart = true;
			foreach (byte b in content)
			{
				if (lineStart && b == (byte)'.')
					output.WriteByte((byte)'.');
				output.WriteByte(b);
				lineStart = b == 10;
			}
			if (!lineStart)
				output.Write(new byte[] { 13, 10 }, 0, 2);
			output.Write(new byte[] { (byte)'.', 13, 10 }, 0, 3);
			io.Write(output.GetBuffer(), 0, (int)output.Length);
		}

		private void quit()
		{
			if (mailbox != null)
			{
				for (int i = 0; i < messages.Count; i++)
					if (deleted[i])
						File.Delete(messages[i]);
			}
			io.WriteLine("+OK bye");
		}
	}
}
