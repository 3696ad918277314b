// Stand-in portal: the operations and their storage. Each mailbox is a folder under the data folder
// named by its e-mail address; a message is <id>.dat (the file) with <id>.xml (sender, exchange id,
// file name, subject, read mark). Users and passwords come from users.txt ("address password" lines),
// contragent names from contragents.xml (<Абоненты><Абонент Тип="" ИНН="" КПП="" Наим="" Идентификатор=""/>...),
// asked for by INN or identifier.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace StubServers.Portal
{
	public class Portal
	{
		private static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);
		private static int counter;

		public string Root { get; private set; }
		public string UsersFile { get; private set; }
		public string ContragentsFile { get; private set; }

		public Portal(string root)
		{
			Root = root;
			UsersFile = Path.Combine(root, "users.txt");
			ContragentsFile = Path.Combine(root, "contragents.xml");
			Directory.CreateDirectory(Path.Combine(root, ".partial"));
		}

		private class PortalError : Exception
		{
			public readonly int Status;

			public PortalError(int status, string message) : base(message)
			{
				Status = status;
			}
		}

		public static void Reply(HttpListenerResponse response, int status, string xml)
		{
			byte[] body = Cp1251.GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?>" + xml);
			response.StatusCode = status;
			response.ContentType = "text/xml; charset=windows-1251";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		private static string esc(string s)
		{
			return SecurityElement.Escape(s ?? "");
		}

		public void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string operation = request.Url.AbsolutePath.TrimEnd('/');
			operation = operation.Substring(operation.LastIndexOf('/') + 1);
			Console.WriteLine(request.HttpMethod + " " + operation);
			try
			{
				if (request.Headers["RennefenClient"] != "CourierNET")
					throw new PortalError(403, "Неизвестный клиент портала (нет заголовка RennefenClient)");
				string result;
				lock (this)
				{
					if (operation.Equals("PostMessage", StringComparison.OrdinalIgnoreCase))
						result = postMessage(request);
					else if (operation.Equals("GetMessage", StringComparison.OrdinalIgnoreCase))
					{
						getMessage(request, context.Response);
						return;
					}
					else
						result = get(operation, request);
				}
				Reply(context.Response, 200, result);
			}
			catch (PortalError ex)
			{
				Console.WriteLine("  error: " + ex.Message);
				Reply(context.Response, ex.Status, "<Error>" + esc(ex.Message) + "</Error>");
			}
		}

		private string get(string operation, HttpListenerRequest request)
		{
			switch (operation.ToLowerInvariant())
			{
				case "getmessagestat":
				{
					List<XmlElement> unread = unreadMessages(login(request.QueryString["email"], request.QueryString["password"]));
					long size = unread.Sum(m => long.Parse(m.GetAttribute("Size")));
					return "<Stat Count=\"" + unread.Count + "\" Size=\"" + size + "\"/>";
				}
				case "getmessagelist":
				{
					StringBuilder sb = new StringBuilder("<Messages>");
					foreach (XmlElement m in unreadMessages(login(request.QueryString["email"], request.QueryString["password"])))
					{
						sb.Append("<Message Id=\"" + esc(m.GetAttribute("Id")) + "\" From=\"" + esc(m.GetAttribute("From"))
							+ "\" ExchangeId=\"" + esc(m.GetAttribute("ExchangeId")) + "\" Filename=\"" + esc(m.GetAttribute("Filename"))
							+ "\" Size=\"" + esc(m.GetAttribute("Size")) + "\"/>");
					}
					return sb.Append("</Messages>").ToString();
				}
				case "markmessageread":
				{
					string folder = login(request.QueryString["email"], request.QueryString["password"]);
					string metaFile = messageFile(folder, request.QueryString["id"], ".xml");
					XmlDocument meta = new XmlDocument();
					meta.Load(metaFile);
					meta.DocumentElement.SetAttribute("Read", "1");
					meta.Save(metaFile);
					return "<Result Status=\"OK\"/>";
				}
				case "getcontragentnames":
					return contragentNames(request.QueryString["type"] ?? "", request.QueryString["inns"] ?? "");
				default:
					throw new PortalError(404, "Неизвестная операция портала: " + operation);
			}
		}

		/// <summary>The mailbox folder of a user whose password matches users.txt.</summary>
		private string login(string email, string password)
		{
			email = (email ?? "").Trim();
			bool ok = false;
			if (File.Exists(UsersFile))
			{
				foreach (string raw in File.ReadAllLines(UsersFile))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
					if (parts[0].Equals(email, StringComparison.OrdinalIgnoreCase))
					{
						ok = parts.Length > 1 && parts[1].Trim() == password;
						break;
					}
				}
			}
			if (!ok)
				throw new PortalError(403, "Неверный адрес электронной почты или пароль: " + email);
			return folder(email);
		}

		private string folder(string email)
		{
			string name = new string(email.Trim().ToLowerInvariant()
				.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
			return Path.Combine(Root, name);
		}

		private static string messageFile(string folder, string id, string extension)
		{
			id = id ?? "";
			if (id.Length == 0 || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(Path.Combine(folder, id + extension)))
				throw new PortalError(404, "Сообщение не найдено: " + id);
			return Path.Combine(folder, id + extension);
		}

		private static List<XmlElement> unreadMessages(string folder)
		{
			List<XmlElement> result = new List<XmlElement>();
			if (!Directory.Exists(folder))
				return result;
			foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
			{
				XmlDocument meta = new XmlDocument();
				meta.Load(file);
				if (meta.DocumentElement.GetAttribute("Read") != "1")
					result.Add(meta.DocumentElement);
			}
			return result;
		}

		private void getMessage(HttpListenerRequest request, HttpListenerResponse response)
		{
			string folder = login(request.QueryString["email"], request.QueryString["password"]);
			byte[] content = File.ReadAllBytes(messageFile(folder, request.QueryString["id"], ".dat"));
			long start;
			long max;
			if (!long.TryParse(request.QueryString["start"], out start) || start < 0)
				start = 0;
			if (!long.TryParse(request.QueryString["max"], out max) || max <= 0)
				max = content.Length;
			int from = (int)Math.Min(start, content.Length);
			int count = (int)Math.Min(max, content.Length - from);
			response.StatusCode = 200;
			response.ContentType = "application/octet-stream";
			response.AddHeader("X-Total-Size", content.Length.ToString());
			response.ContentLength64 = count;
			response.OutputStream.Write(content, from, count);
			response.Close();
		}

		private string postMessage(HttpListenerRequest request)
		{
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			Multipart form;
			try
			{
				form = new Multipart(request.ContentType ?? "", body);
			}
			catch (FormatException ex)
			{
				throw new PortalError(400, ex.Message);
			}
			string sender = form.Field("email").Trim();
			login(sender, form.Field("password"));
			if (form.File == null)
				throw new PortalError(400, "Нет файла сообщения (поле filein)");
			string[] recipients = form.Field("mailto").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(r => r.Trim()).Where(r => r.Length > 0).ToArray();
			if (recipients.Length == 0)
				throw new PortalError(400, "Не указан адрес получателя (mailto)");
			long offset;
			long total;
			long.TryParse(form.Field("offset"), out offset);
			if (!long.TryParse(form.Field("totalsize"), out total))
				total = offset + form.File.Length;
			if (total == 0)
				throw new PortalError(400, "Пустое сообщение " + form.FileName);

			string key = string.Join("|", sender, form.Field("mailto"), form.Field("exchangeid"), form.FileName).ToLowerInvariant();
			string partial = Path.Combine(Root, ".partial", BitConverter.ToString(
				System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "") + ".part");
			if (offset == 0 && File.Exists(partial))
				File.Delete(partial);
			long received = File.Exists(partial) ? new FileInfo(partial).Length : 0;
			if (offset != received)
				throw new PortalError(400, "Неверное смещение части сообщения " + form.FileName + ": " + offset + ", получено " + received);
			using (FileStream fs = new FileStream(partial, FileMode.Append))
				fs.Write(form.File, 0, form.File.Length);
			received += form.File.Length;
			if (received < total)
				return "<Result Status=\"Partial\" Received=\"" + received + "\"/>";
			if (received > total)
			{
				File.Delete(partial);
				throw new PortalError(400, "Получено больше данных (" + received + "), чем объявлено (" + total + ")");
			}

			byte[] content = File.ReadAllBytes(partial);
			File.Delete(partial);
			string id = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref counter).ToString("D6");
			foreach (string recipient in recipients)
			{
				string dir = folder(recipient);
				Directory.CreateDirectory(dir);
				File.WriteAllBytes(Path.Combine(dir, id + ".dat"), content);
				XmlDocument meta = new XmlDocument();
				XmlElement m = meta.CreateElement("Message");
				meta.AppendChild(m);
				m.SetAttribute("Id", id);
				m.SetAttribute("From", sender);
				m.SetAttribute("To", recipient);
				m.SetAttribute("ExchangeId", form.Field("exchangeid"));
				m.SetAttribute("Filename", form.FileName);
				m.SetAttribute("Subject", form.Field("subject"));
				m.SetAttribute("ExtraHeaders", form.Field("extraheaders"));
				m.SetAttribute("Size", content.Length.ToString());
				m.SetAttribute("Read", "0");
				meta.Save(Path.Combine(dir, id + ".xml"));
				Console.WriteLine("  delivered " + form.FileName + " (" + content.Length + " bytes) from " + sender + " to " + recipient + " as " + id);
			}
			return "<Result Status=\"Accepted\" Id=\"" + id + "\"/>";
		}

		private string contragentNames(string type, string inns)
		{
			HashSet<string> wanted = new HashSet<string>(inns.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
			XmlDocument result = new XmlDocument();
			result.AppendChild(result.CreateElement("Абоненты"));
			if (File.Exists(ContragentsFile))
			{
				XmlDocument all = new XmlDocument();
				all.Load(ContragentsFile);
				foreach (XmlElement a in all.GetElementsByTagName("Абонент"))
				{
					string aType = a.GetAttribute("Тип");
					if ((wanted.Contains(a.GetAttribute("ИНН")) || wanted.Contains(a.GetAttribute("Идентификатор"))) && (aType.Length == 0 || aType == type))
						result.DocumentElement.AppendChild(result.ImportNode(a, true));
				}
			}
			return result.DocumentElement.OuterXml;
		}
	}
}
