// Stand-in FSS/SFR gateway: reads a SOAP request and writes the reply envelope in the same SOAP
// version, with WS-Addressing Action/RelatesTo when the request carried a MessageID.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace StubServers.Gateway
{
	public class SoapFault : Exception
	{
		public readonly XmlElement Detail;

		public SoapFault(string message, XmlElement detail = null) : base(message)
		{
			Detail = detail;
		}
	}

	public class Soap
	{
		public const string Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";
		public const string Wsa = "http://www.w3.org/2005/08/addressing";

		public readonly XmlDocument Request = new XmlDocument();
		public readonly XmlDocument Reply = new XmlDocument();
		public readonly string EnvelopeNs;
		public readonly string Action;
		public readonly XmlElement Operation;
		private readonly string messageId;

		/// <summary>When set, a successful reply is signed by the fund (see Signer.cs).</summary>
		public Signer Signer;

		public Soap(HttpListenerRequest request, byte[] body)
		{
			Request.PreserveWhitespace = true;
			Request.Load(new MemoryStream(body));
			EnvelopeNs = Request.DocumentElement.NamespaceURI;
			if (Request.DocumentElement.LocalName != "Envelope" || (EnvelopeNs != Soap11 && EnvelopeNs != Soap12))
				throw new FormatException("not a SOAP envelope");
			XmlElement header = child(Request.DocumentElement, "Header");
			XmlElement bodyEl = child(Request.DocumentElement, "Body");
			Operation = bodyEl == null ? null : firstElement(bodyEl);
			if (Operation == null)
				throw new FormatException("SOAP body is empty");

			string action = (request.Headers["SOAPAction"] ?? "").Trim('"');
			string contentType = request.ContentType ?? "";
			int i = contentType.IndexOf("action=", StringComparison.OrdinalIgnoreCase);
			if (action.Length == 0 && i >= 0)
				action = contentType.Substring(i + 7).Split(';')[0].Trim('"');
			if (header != null)
			{
				XmlElement a = child(header, "Action", Wsa);
				if (action.Length == 0 && a != null)
					action = a.InnerText.Trim();
				XmlElement id = child(header, "MessageID", Wsa);
				if (id != null)
					messageId = id.InnerText.Trim();
			}
			Action = action;
		}

		public static XmlElement child(XmlElement parent, string localName, string ns = null)
		{
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement && n.LocalName == localName && (ns == null || n.NamespaceURI == ns))
					return (XmlElement)n;
			return null;
		}

		public static XmlElement firstElement(XmlElement parent)
		{
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement)
					return (XmlElement)n;
			return null;
		}

		/// <summary>Text of the first descendant with this local name (any namespace), or "".</summary>
		public static string text(XmlElement parent, string localName)
		{
			foreach (XmlNode n in parent.GetElementsByTagName("*"))
				if (n.LocalName.Equals(localName, StringComparison.OrdinalIgnoreCase))
					return n.InnerText.Trim();
			return "";
		}

		public XmlElement Element(XmlNode parent, string ns, string name, string value = null)
		{
			XmlElement e = Reply.CreateElement(name, ns);
			if (value != null)
				e.InnerText = value;
			parent.AppendChild(e);
			return e;
		}

		public void Send(HttpListenerResponse response, XmlElement payload)
		{
			write(response, 200, payload, Action + "Response");
		}

		public void SendFault(HttpListenerResponse response, SoapFault fault)
		{
			XmlElement f = Reply.CreateElement("s", "Fault", EnvelopeNs);
			if (EnvelopeNs == Soap12)
			{
				XmlElement code = Element(f, EnvelopeNs, "s:Code");
				Element(code, EnvelopeNs, "s:Value", "s:Sender");
				XmlElement text = Element(Element(f, EnvelopeNs, "s:Reason"), EnvelopeNs, "s:Text", fault.Message);
				text.SetAttribute("xml:lang", "ru-RU");
				if (fault.Detail != null)
					Element(f, EnvelopeNs, "s:Detail").AppendChild(fault.Detail);
			}
			else
			{
				Element(f, "", "faultcode", "s:Client");
				Element(f, "", "faultstring", fault.Message).SetAttribute("xml:lang", "ru-RU");
				if (fault.Detail != null)
					Element(f, "", "detail").AppendChild(fault.Detail);
			}
			write(response, 500, f, Wsa + "/soap/fault");
		}

		private void write(HttpListenerResponse response, int status, XmlElement payload, string replyAction)
		{
			XmlElement envelope = Reply.CreateElement("s", "Envelope", EnvelopeNs);
			Reply.AppendChild(envelope);
			XmlElement header = null;
			if (messageId != null || Signer != null)
				header = Element(envelope, EnvelopeNs, "s:Header");
			if (messageId != null)
			{
				Element(header, Wsa, "a:Action", replyAction);
				Element(header, Wsa, "a:RelatesTo", messageId);
			}
			XmlElement body = Element(envelope, EnvelopeNs, "s:Body");
			body.AppendChild(payload);
			if (Signer != null && status == 200)
				Signer.Sign(Reply, header, body);

			byte[] bytes = new UTF8Encoding(false).GetBytes(Reply.OuterXml);
			response.StatusCode = status;
			response.ContentType = (EnvelopeNs == Soap12 ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}
}
