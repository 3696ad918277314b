// Stand-in mail server storage: one folder per address under the data folder, one .eml file per
// message (named by arrival time, so they list in order); users.txt holds "address password" lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace StubServers.Mail
{
	public class Mailboxes
	{
		private readonly HashSet<string> locked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private static int counter;

		public string Root { get; private set; }
		public string UsersFile { get; private set; }

		public Mailboxes(string root)
		{
			Root = root;
			UsersFile = Path.Combine(root, "users.txt");
			Directory.CreateDirectory(root);
		}

		/// <summary>True when users.txt has this address with this password (read anew each time).</summary>
		public bool CheckPassword(string address, string password)
		{
			string[] user = Find(address);
			return user != null && user.Length > 1 && user[1].Trim() == password;
		}

		/// <summary>
		/// The mailbox address of a login: the address itself, or for a login without "@" (as the
		/// program logs in, with the part before "@") the address of users.txt that starts with it.
		/// </summary>
		public string Address(string login)
		{
			string[] user = Find(login);
			return user == null ? login : user[0];
		}

		private string[] Find(string login)
		{
			if (!File.Exists(UsersFile))
				return null;
			foreach (string raw in File.ReadAllLines(UsersFile))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (parts[0].Equals(login, StringComparison.OrdinalIgnoreCase)
					|| (login.IndexOf('@') < 0 && parts[0].StartsWith(login + "@", StringComparison.OrdinalIgnoreCase)))
					return parts;
			}
			return null;
		}

		public string Folder(string address)
		{
			string name = new string(address.Trim().ToLowerInvariant()
				.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
			return Path.Combine(Root, name);
		}

		public void Deliver(string address, byte[] message)
		{
			string folder = Folder(address);
			Directory.CreateDirectory(folder);
			string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref counter).ToString("D6");
			string tmp = Path.Combine(folder, name + ".tmp");
			File.WriteAllBytes(tmp, message);
			File.Move(tmp, Path.Combine(folder, name + ".eml"));
			Console.WriteLine("delivered " + message.Length + " bytes to " + address + " (" + name + ".eml)");
		}

		/// <summary>The mailbox's messages in arrival order.</summary>
		public List<string> List(string address)
		{
			string folder = Folder(address);
			if (!Directory.Exists(folder))
				return new List<string>();
			return Directory.GetFiles(folder, "*.eml").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToList();
		}

		public bool Lock(string address)
		{
			lock (locked)
				return locked.Add(address);
		}

		public void Unlock(string address)
		{
			lock (locked)
				locked.Remove(address);
		}
	}
}
