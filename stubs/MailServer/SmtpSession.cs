// Stand-in mail server: one SMTP session. Mail is taken for any recipient and put in that
// address's mailbox folder. AUTH is checked against users.txt; sending without AUTH is allowed too
// (the program authenticates only when the mail-server card says SMTPAuth=true).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace StubServers.Mail
{
	public class SmtpSession
	{
		private const long MaxSize = 52428800;

		private readonly LineStream io;
		private readonly Mailboxes boxes;
		private string from;
		private bool binaryMime;
		private readonly List<string> recipients = new List<string>();
		private MemoryStream chunks;

		public SmtpSession(TcpClient client, Mailboxes boxes)
		{
			io = new LineStream(client);
			this.boxes = boxes;
		}

		public void Run()
		{
			io.WriteLine("220 127.0.0.1 ESMTP stand-in mail server ready");
			string line;
			while ((line = io.ReadLine()) != null)
			{
				string verb = line.Split(' ')[0].ToUpperInvariant();
				string arg = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
				switch (verb)
				{
					case "EHLO":
						io.WriteLine("250-127.0.0.1 Hello " + arg);
						io.WriteLine("250-SIZE " + MaxSize);
						io.WriteLine("250-8BITMIME");
						io.WriteLine("250-BINARYMIME");
						io.WriteLine("250-CHUNKING");
						io.WriteLine("250-AUTH LOGIN PLAIN");
						io.WriteLine("250 HELP");
						reset();
						break;
					case "HELO":
						io.WriteLine("250 127.0.0.1 Hello " + arg);
						reset();
						break;
					case "AUTH":
						auth(arg);
						break;
					case "MAIL":
						mail(arg);
						break;
					case "RCPT":
						if (from == null)
							io.WriteLine("503 5.5.1 Error: need MAIL command");
						else
						{
							recipients.Add(address(arg, "TO:"));
							io.WriteLine("250 2.1.5 Ok");
						}
						break;
					case "DATA":
						data();
						break;
					case "BDAT":
						bdat(arg);
						break;
					case "RSET":
						reset();
						io.WriteLine("250 2.0.0 Ok");
						break;
					case "NOOP":
						io.WriteLine("250 2.0.0 Ok");
						break;
					case "VRFY":
						io.WriteLine("252 2.0.0 Cannot verify, but will accept the message");
						break;
					// STARTTLS is always refused with 454 and is never offered in the EHLO list,
					// so this stub speaks SMTP only in the clear; a server that supports RFC 3207
					// answers 220 here and starts the TLS handshake.
					case "STARTTLS":
						io.WriteLine("454 4.7.0 TLS not available");
						break;
					case "QUIT":
						io.WriteLine("221 2.0.0 Bye");
						return;
					default:
						io.WriteLine("502 5.5.2 Error: command not recognized");
						break;
				}
			}
		}

		private void reset()
		{
			from = null;
			binaryMime = false;
			recipients.Clear();
			chunks = null;
		}

		private static string address(string arg, string prefix)
		{
			string rest = arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? arg.Substring(prefix.Length).Trim() : arg;
			int lt = rest.IndexOf('<');
			int gt = rest.IndexOf('>');
			if (lt >= 0 && gt > lt)
				return rest.Substring(lt + 1, gt - lt - 1);
			return rest.Split(' ')[0];
		}

		private string decode(string base64)
		{
			try
			{
				return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
			}
			catch (FormatException)
			{
				return null;
			}
		}

		/// <summary>
		/// A successful AUTH is only logged and answered 235, and no session state records it, so a
		/// later AUTH in the same session is checked again; RFC 4954 has a server answer 503 to any
		/// AUTH after a successful one.
		/// </summary>
		private void auth(string arg)
		{
			string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string mechanism = parts.Length > 0 ? parts[0].ToUpperInvariant() : "";
			string user;
			string password;
			if (mechanism == "LOGIN")
			{
				if (parts.Length > 1)
					user = decode(parts[1]);
				else
				{
					io.WriteLine("334 VXNlcm5hbWU6");
					user = decode(io.ReadLine() ?? "");
				}
				io.WriteLine("334 UGFzc3dvcmQ6");
				password = decode(io.ReadLine() ?? "");
			}
			else if (mechanism == "PLAIN")
			{
				string token = parts.Length > 1 ? parts[1] : null;
				if (token == null)
				{
					io.WriteLine("334 ");
					token = io.ReadLine() ?? "";
				}
				string plain = decode(token);
				string[] fields = plain == null ? new string[0] : plain.Split('\0');
				user = fields.Length == 3 ? fields[1] : null;
				password = fields.Length == 3 ? fields[2] : null;
			}
			else
			{
				io.WriteLine("504 5.5.4 Unrecognized authentication type");
				return;
			}

			if (user == null || password == null)
				io.WriteLine("501 5.5.2 Cannot decode the authentication data");
			else if (boxes.CheckPassword(user, password))
			{
				Console.WriteLine("SMTP login " + user);
				io.WriteLine("235 2.7.0 Authentication successful");
			}
			else
			{
				Console.WriteLine("SMTP login refused for " + user);
				io.WriteLine("535 5.7.8 Authentication failed: wrong user name or password for " + user);
			}
		}

		private void mail(string arg)
		{
			if (from != null)
			{
				io.WriteLine("503 5.5.1 Error: nested MAIL command");
				return;
			}
			string sender = address(arg, "FROM:");
			bool binary = false;
			foreach (string p in arg.Substring(arg.IndexOf('>') + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = p.Split('=');
				long size;
				if (kv[0].Equals("SIZE", StringComparison.OrdinalIgnoreCase) && kv.Length > 1 && long.TryParse(kv[1], out size) && size > MaxSize)
				{
					io.WriteLine("552 5.3.4 Message size exceeds fixed limit of " + MaxSize + " bytes");
					return;
				}
				if (kv[0].Equals("BODY", StringComparison.OrdinalIgnoreCase) && kv.Length > 1 && kv[1].Equals("BINARYMIME", StringComparison.OrdinalIgnoreCase))
					binary = true;
			}
			from = sender;
			binaryMime = binary;
			io.WriteLine("250 2.1.0 Ok");
		}

		private void data()
		{
			if (recipients.Count == 0)
			{
				io.WriteLine("503 5.5.1 Error: need RCPT command");
				return;
			}
			if (binaryMime || chunks != null)
			{
				io.WriteLine("503 5.5.1 Error: BINARYMIME or BDAT mail must be sent with BDAT");
				return;
			}
			io.WriteLine("354 End data with <CR><LF>.<CR><LF>");
			MemoryStream message = new MemoryStream();
			while (true)
			{
				byte[] line = io.ReadLineBytes();
				if (line == null)
					return;
				if (line.Length == 1 && line[0] == (byte)'.')
					break;
				int offset = line.Length > 0 && line[0] == (byte)'.' ? 1 : 0;
				message.Write(line, offset, line.Length - offset);
				message.WriteByte(13);
				message.WriteByte(10);
				if (message.Length > MaxSize)
				{
					io.WriteLine("552 5.3.4 Message size exceeds fixed limit");
					reset();
					return;
				}
			}
			deliver(message.ToArray());
		}

		private void bdat(string arg)
		{
			string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int size;
			if (parts.Length == 0 || !int.TryParse(parts[0], out size) || size < 0)
			{
				io.WriteLine("501 5.5.4 Syntax: BDAT size [LAST]");
				return;
			}
			bool last = parts.Length > 1 && parts[1].Equals("LAST", StringComparison.OrdinalIgnoreCase);
			byte[] chunk = io.ReadExact(size);
			if (recipients.Count == 0)
			{
				io.WriteLine("503 5.5.1 Error: need RCPT command");
				return;
			}
			if (chunks == null)
				chunks = new MemoryStream();
			chunks.Write(chunk, 0, chunk.Length);
			if (chunks.Length > MaxSize)
			{
				io.WriteLine("552 5.3.4 Message size exceeds fixed limit");
				reset();
				return;
			}
			if (last)
				deliver(chunks.ToArray());
			else
				io.WriteLine("250 2.0.0 " + size + " octets received");
		}

		private void deliver(byte[] message)
		{
			foreach (string rcpt in recipients)
				boxes.Deliver(rcpt, message);
			io.WriteLine("250 2.0.0 Ok: " + message.Length + " octets queued for " + recipients.Count + " recipient(s)");
			reset();
		}
	}
}
