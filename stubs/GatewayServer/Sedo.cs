// Stand-in SFR SEDO gateway (СЭДО): putMessageRequest / getCntMessageRequest / getMessageRequest.
//   putMessageRequest    -> the request kept as sedo/sent/<uuid>.xml, answered with <uuid>; the fund's
//                           answer is queued for the sender (7, 1 -> 12; 3, 4 -> 13; 1000 -> 1001 letter;
//                           202 -> 208 list of the powers of attorney kept in sedo/mchd/, answering with
//                           responseOn; others -> 11), naming the request's uuid, status SUCCESS; a request
//                           that names the insurer only by its org block (INN) is answered in that box,
//                           interaction type 3
//   getCntMessageRequest -> result: messageCount and a messageList entry per message queued in
//                           sedo/<recipientId>/ for that interaction type
//   getMessageRequest    -> result: the message (base64) for the uuid asked; it leaves the queue
// A message for an insurer can be queued by hand: sedo/<regNum>/<messageType>_<any name>.xml (its XML).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace StubServers.Gateway
{
	public class Sedo
	{
		private const string Ns = "http://www.fss.ru/integration/types/sedo/v01";
		private const string MchdNs = "urn:ru:fss:integration:types:mchd:v01";

		private readonly string root;

		public Sedo(string root)
		{
			this.root = Path.Combine(root, "sedo");
			Directory.CreateDirectory(Path.Combine(this.root, "sent"));
		}

		public static bool IsSedo(XmlElement op)
		{
			return op.LocalName == "putMessageRequest" || op.LocalName == "getCntMessageRequest" || op.LocalName == "getMessageRequest";
		}

		private static string safe(string s)
		{
			return string.IsNullOrEmpty(s) || s.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || s.Contains("..") ? null : s;
		}

		/// <summary>recipientId of the request (the insurer's registration number)</summary>
		private static string recipient(XmlElement op)
		{
			string r = Soap.text(op, "recipientId");
			if (r.Length == 0)
				r = Soap.text(op, "inn");
			return r;
		}

		private string inbox(string regNum)
		{
			string dir = Path.Combine(root, safe(regNum) ?? "_");
			Directory.CreateDirectory(dir);
			// messages put by hand: <messageType>_<name>.xml become queued messages
			foreach (string f in Directory.GetFiles(dir, "*.xml"))
			{
				string type = Path.GetFileNameWithoutExtension(f).Split('_')[0];
				queue(regNum, type, "2", File.ReadAllBytes(f));
				File.Delete(f);
			}
			return dir;
		}

		private void queue(string regNum, string messageType, string interactionType, byte[] content)
		{
			string dir = Path.Combine(root, safe(regNum) ?? "_");
			Directory.CreateDirectory(dir);
			XmlDocument d = new XmlDocument();
			XmlElement m = d.CreateElement("sedoMessage");
			d.AppendChild(m);
			string uuid = Guid.NewGuid().ToString();
			m.SetAttribute("uuid", uuid);
			m.SetAttribute("messageType", messageType);
			m.SetAttribute("interactionType", interactionType);
			m.SetAttribute("recipientId", regNum);
			m.SetAttribute("messageDate", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			m.InnerText = Convert.ToBase64String(content);
			d.Save(Path.Combine(dir, uuid + ".msg"));
			Console.WriteLine("  queued SEDO message " + messageType + " for " + regNum + " as " + uuid);
		}

		public XmlElement Answer(Soap soap)
		{
			XmlElement op = soap.Operation;
			if (op.LocalName == "putMessageRequest")
				return put(soap);
			if (op.LocalName == "getCntMessageRequest")
				return list(soap);
			return get(soap);
		}

		private XmlElement reply(Soap soap, string name)
		{
			return soap.Reply.CreateElement("ns", name, Ns);
		}

		private XmlElement put(Soap soap)
		{
			XmlElement op = soap.Operation;
			string regNum = recipient(op);
			string messageType = Soap.text(op, "messageType");
			string uuid = Guid.NewGuid().ToString();
			File.WriteAllText(Path.Combine(root, "sent", uuid + ".xml"), soap.Request.OuterXml, Encoding.UTF8);
			Console.WriteLine("  stored SEDO message " + messageType + " from " + regNum + " as " + uuid);

			string answerType = messageType == "1" || messageType == "7" ? "12"
				: messageType == "3" || messageType == "4" ? "13"
				: messageType == "1000" ? "1001" : messageType == "202" ? "208" : "11";
			string answer = answerType == "1001"
				? "<appealMessage xmlns=\"" + Ns + "\"><uuid>" + uuid + "</uuid><appealTitle>Ответ на обращение</appealTitle>"
					+ "<appealText>Ваше обращение получено и зарегистрировано.</appealText></appealMessage>"
				: answerType == "208" ? powersOfAttorney(uuid)
				: "<answerMessage xmlns=\"" + Ns + "\"><uuid>" + uuid + "</uuid><status>SUCCESS</status><code>0</code>"
					+ "<details>Сообщение принято</details></answerMessage>";
			// the program asks for its box by registration number (type 2) and by its org block (type 3)
			queue(regNum, answerType, Soap.text(op, "recipientId").Length == 0 && Soap.text(op, "inn").Length > 0 ? "3" : "2",
				Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + answer));

			XmlElement r = reply(soap, "putMessageResponse");
			soap.Element(r, "", "uuid", uuid);
			return r;
		}

		/// <summary>the 208 answer to the request uuid: each powerOfAttorney element of sedo/mchd/*.xml</summary>
		private string powersOfAttorney(string uuid)
		{
			StringBuilder list = new StringBuilder();
			string dir = Path.Combine(root, "mchd");
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*.xml").OrderBy(f => f))
				{
					XmlDocument d = new XmlDocument();
					d.Load(f);
					foreach (XmlElement e in d.GetElementsByTagName("*").OfType<XmlElement>().Where(e => e.LocalName == "powerOfAttorney").ToList())
						list.Append(e.OuterXml);
				}
			return "<powerOfAttorneyList xmlns=\"" + MchdNs + "\" responseOn=\"" + uuid + "\"><list>" + list + "</list></powerOfAttorneyList>";
		}

		private XmlElement list(Soap soap)
		{
			XmlElement op = soap.Operation;
			string regNum = recipient(op);
			string interactionType = Soap.text(op, "interactionType");
			XmlElement r = reply(soap, "getCntMessageResponse");
			XmlElement result = soap.Element(r, "", "result");
			XmlElement count = soap.Element(result, "", "messageCount", "0");
			int n = 0;
			foreach (string f in Directory.GetFiles(inbox(regNum), "*.msg").OrderBy(f => File.GetLastWriteTime(f)))
			{
				XmlElement m = load(f);
				if (interactionType.Length > 0 && m.GetAttribute("interactionType") != interactionType)
					continue;
				XmlElement e = soap.Element(result, "", "messageList");
				describe(soap, e, m);
				n++;
			}
			count.InnerText = n.ToString();
			return r;
		}

		private XmlElement get(Soap soap)
		{
			XmlElement op = soap.Operation;
			string regNum = recipient(op);
			string uuid = safe(Soap.text(op, "uuid"));
			string file = uuid == null ? null : Path.Combine(inbox(regNum), uuid + ".msg");
			if (file == null || !File.Exists(file))
				throw new SoapFault("E_SEDO_3010: сообщение " + uuid + " не найдено");
			XmlElement m = load(file);
			XmlElement r = reply(soap, "getMessageResponse");
			XmlElement result = soap.Element(r, "", "result");
			describe(soap, result, m);
			soap.Element(result, "", "message", m.InnerText);
			Directory.CreateDirectory(Path.Combine(root, "delivered"));
			File.Move(file, Path.Combine(root, "delivered", uuid + ".msg"));
			return r;
		}

		private static XmlElement load(string file)
		{
			XmlDocument d = new XmlDocument();
			d.Load(file);
			return d.DocumentElement;
		}

		private static void describe(Soap soap, XmlElement e, XmlElement m)
		{
			soap.Element(e, "", "uuid", m.GetAttribute("uuid"));
			soap.Element(e, "", "messageType", m.GetAttribute("messageType"));
			soap.Element(e, "", "interactionType", m.GetAttribute("interactionType"));
			soap.Element(e, "", "recipientId", m.GetAttribute("recipientId"));
			soap.Element(e, "", "regNumSfr", m.GetAttribute("recipientId"));
			soap.Element(e, "", "needConfirm", "false");
			soap.Element(e, "", "messageDate", m.GetAttribute("messageDate"));
		}
	}
}
