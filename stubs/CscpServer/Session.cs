// Stand-in CSCP server: one client connection. Commands are UTF-8 lines (CRLF), the arguments after a
// space and separated by tabs; a reply is "OK [value]" or "ERR text". Nothing but LOGIN and QUIT is
// served before a good login; paths are taken inside the login's folder and may not leave it.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace StubServers.Cscp
{
	public class Session
	{
		private readonly Stream stream;
		private readonly string data;
		private string root;

		public Session(Stream stream, string data)
		{
			this.stream = stream;
			this.data = data;
		}

		public void Run()
		{
			reply("OK CSCP stand-in ready");
			string line;
			while ((line = readLine()) != null)
			{
				int sp = line.IndexOf(' ');
				string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant();
				string[] args = sp < 0 ? new string[0] : line.Substring(sp + 1).Split('\t');
				try
				{
					if (cmd == "QUIT")
					{
						reply("OK bye");
						return;
					}
					if (cmd == "LOGIN")
						login(args[0], args.Length > 1 ? args[1] : "");
					else if (root == null)
						reply("ERR Сначала выполните вход (LOGIN)");
					else if (cmd == "LIST")
						list(local(args[0]));
					else if (cmd == "PUT")
						put(local(args[0]), long.Parse(args[1]));
					else if (cmd == "GET")
					{
						byte[] content = File.ReadAllBytes(local(args[0]));
						reply("OK " + content.Length);
						stream.Write(content, 0, content.Length);
					}
					else if (cmd == "DELE")
					{
						File.Delete(local(args[0]));
						reply("OK");
					}
					else
						reply("ERR Неизвестная команда " + cmd);
				}
				catch (Exception ex)
				{
					reply("ERR " + ex.Message);
				}
			}
		}

		private void login(string user, string password)
		{
			string users = Path.Combine(data, "users.txt");
			bool ok = File.Exists(users) && File.ReadAllLines(users)
				.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries))
				.Any(u => u[0] == user && u.Length > 1 && u[1].Trim() == password);
			if (!ok)
			{
				Console.WriteLine("login refused: " + user);
				reply("ERR Доступ запрещен: неверное имя пользователя или пароль (" + user + ")");
				return;
			}
			root = Path.Combine(data, user);
			Directory.CreateDirectory(root);
			reply("OK");
		}

		/// <summary>A path of the login's store as a local path; ".." and the like are refused.</summary>
		private string local(string path)
		{
			string[] parts = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Any(p => p == "." || p == ".." || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
				throw new UnauthorizedAccessException("Недопустимый путь " + path);
			return Path.Combine(new[] { root }.Concat(parts).ToArray());
		}

		private void list(string dir)
		{
			if (!Directory.Exists(dir))
			{
				reply("OK 0");
				return;
			}
			string[] names = Directory.GetDirectories(dir).Select(d => Path.GetFileName(d) + "/")
				.Concat(Directory.GetFiles(dir).Select(Path.GetFileName)).OrderBy(n => n, StringComparer.Ordinal).ToArray();
			reply("OK " + names.Length);
			foreach (string n in names)
				reply(n);
		}

		private void put(string file, long length)
		{
			byte[] content = new byte[length];
			for (int read = 0, n; read < length; read += n)
				if ((n = stream.Read(content, read, (int)(length - read))) <= 0)
					throw new IOException("connection closed during PUT");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, content);
			Console.WriteLine("stored " + file + " (" + length + " bytes)");
			reply("OK");
		}

		private void reply(string line)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
			stream.Write(bytes, 0, bytes.Length);
		}

		private string readLine()
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) != '\n')
			{
				if (b < 0)
					return line.Length > 0 ? Encoding.UTF8.GetString(line.ToArray()) : null;
				if (b != '\r')
					line.WriteByte((byte)b);
			}
			return Encoding.UTF8.GetString(line.ToArray());
		}
	}
}
