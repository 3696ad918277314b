// Stand-in FSS/SFR gateway: the operations. What is sent is kept under the data folder and what was
// kept for the id asked is answered:
//   SendFile / SendFilePa (FSS Gateway, FSS4 ExtService)   -> uploads/<ExtID>.bin and .xml; UploadResult {ExtID, RegNum}
//   UploadGetByExtID(id), UploadsGet(regNum)               -> UPLOADS {ExtID, FileName, RegNum, Status, UploadDate}
//   prParseReestrFile (ELN)                                -> each ROW kept as eln/<LN_CODE>.xml; WSResult {REQUEST_ID, STATUS, MESS, INFO/ROWSET/ROW/LN_CODE of the rows taken}
//   getPrivateLNData(regNum, lnCode, snils) (ELN)          -> the ROW kept for lnCode (and snils); STATUS 0 and MESS when none or no SNILS
//   OKVED confirm / getResultById / getState               -> okved/<transportId>.xml; baseResponse, requestHistoryResponse
//   ELN, OKVED and SEDO replies are signed by the fund   -> see Signer.cs
//   POST .../uploadfile (Form-4 page)                      -> uploads/; an HTML page with "id=..." or <span id="error">
//   SEDO putMessage / getCntMessage / getMessage          -> see Sedo.cs
//   any other operation                             -> kept as soap/<id>.xml and answered with <id>; an operation that
//                                                             names a kept id gets that request back
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace StubServers.Gateway
{
	public class Gateway
	{
		private const string GatewayModel = "http://schemas.datacontract.org/2004/07/AS.FSS.Gateway.ExtService.Model";
		private const string Fss4Model = "http://schemas.datacontract.org/2004/07/ExtServices.Model";
		private const string ElnNs = "http://ru/ibs/fss/ln/ws/FileOperationsLn.wsdl";
		private const string OkvedNs = "http://ws.fss.ru/services/okvedconfirm";

		private static int counter;

		public string Root { get; private set; }

		private readonly Sedo sedo;
		private readonly Signer signer;

		public Gateway(string root)
		{
			Root = root;
			foreach (string d in new[] { "uploads", "eln", "okved", "soap" })
				Directory.CreateDirectory(Path.Combine(root, d));
			sedo = new Sedo(root);
			signer = new Signer(root);
		}

		private static string newId()
		{
			return DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Interlocked.Increment(ref counter).ToString("D6");
		}

		private string stored(string folder, string id, string extension)
		{
			if (string.IsNullOrEmpty(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return null;
			string file = Path.Combine(Root, folder, id + extension);
			return File.Exists(file) ? file : null;
		}

		public void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			lock (this)
			{
				if (request.HttpMethod == "POST" && request.Url.AbsolutePath.TrimEnd('/').EndsWith("/uploadfile", StringComparison.OrdinalIgnoreCase))
				{
					uploadPage(request, body, context.Response);
					return;
				}
				if (request.HttpMethod != "POST")
				{
					page(context.Response, 200, "<p>Заглушка шлюза СФР: SOAP-запросы принимаются методом POST по любому адресу этого сервера.</p>");
					return;
				}

				Soap soap;
				try
				{
					soap = new Soap(request, body);
				}
				catch (Exception ex)
				{
					page(context.Response, 400, "<p>Неверный SOAP-запрос: " + SecurityElement.Escape(ex.Message) + "</p>");
					return;
				}
				Console.WriteLine("  " + soap.Operation.LocalName + " (" + soap.Action + ")");
				string op = soap.Operation.LocalName;
				if (op == "prParseReestrFile" || op == "getPrivateLNData" || Sedo.IsSedo(soap.Operation)
					|| soap.Operation.NamespaceURI.Contains("okved") || op.ToLowerInvariant().Contains("okved") || op == "getResultByIdRequest")
					soap.Signer = signer;
				try
				{
					soap.Send(context.Response, answer(soap));
				}
				catch (SoapFault fault)
				{
					Console.WriteLine("  fault: " + fault.Message);
					soap.SendFault(context.Response, fault);
				}
			}
		}

		private XmlElement answer(Soap soap)
		{
			XmlElement op = soap.Operation;
			string name = op.LocalName;
			string lower = name.ToLowerInvariant();
			if (name == "SendFile" || name == "SendFilePa")
				return sendFile(soap);
			if (name == "UploadGetByExtID")
				return uploads(soap, new[] { Soap.text(op, "id") }, false);
			if (name == "UploadsGet")
			{
				string regNum = Soap.text(op, "regNum");
				string[] ids = Directory.GetFiles(Path.Combine(Root, "uploads"), "*.xml")
					.Where(f => regNum.Length == 0 || load(f).DocumentElement.GetAttribute("RegNum") == regNum)
					.Select(Path.GetFileNameWithoutExtension).OrderBy(f => f).ToArray();
				return uploads(soap, ids, true);
			}
			if (name == "prParseReestrFile")
				return elnReestr(soap);
			if (name == "getPrivateLNData")
				return elnData(soap);
			if (op.NamespaceURI.Contains("okved") || lower.Contains("okved"))
			{
				if (lower.Contains("confirm"))
					return okvedConfirm(soap);
				if (lower.StartsWith("getresult") || lower.StartsWith("getstate"))
					return okvedResult(soap, lower.StartsWith("getresult"));
			}
			if (Sedo.IsSedo(op))
				return sedo.Answer(soap);
			return generic(soap);
		}

		private static XmlDocument load(string file)
		{
			XmlDocument d = new XmlDocument();
			d.Load(file);
			return d;
		}

		private string modelNs(Soap soap)
		{
			return soap.Action.Contains("/IExtService/") ? Fss4Model : GatewayModel;
		}

		private XmlElement response(Soap soap, string resultName)
		{
			XmlElement op = soap.Operation;
			XmlElement r = soap.Reply.CreateElement(op.LocalName + "Response", op.NamespaceURI);
			return resultName == null ? r : soap.Element(r, op.NamespaceURI, resultName);
		}

		private XmlElement fault(Soap soap, string message)
		{
			XmlDocument d = soap.Reply;
			string ns = modelNs(soap);
			bool fss4 = ns == Fss4Model;
			XmlElement detail = d.CreateElement(fss4 ? "ExtServiceException" : "GeneralFault", ns);
			XmlElement text = d.CreateElement(fss4 ? "InnerException" : "ErrorMessage", ns);
			text.InnerText = message;
			detail.AppendChild(text);
			throw new SoapFault(message, detail);
		}

		private XmlElement sendFile(Soap soap)
		{
			XmlElement op = soap.Operation;
			string fileName = Soap.text(op, "fileName");
			byte[] data;
			try
			{
				data = Convert.FromBase64String(Soap.text(op, "data"));
			}
			catch (FormatException)
			{
				data = new byte[0];
			}
			if (data.Length == 0)
				return fault(soap, "Пустой файл " + fileName);
			string extId = Guid.NewGuid().ToString();
			string regNum = fileName.Split('_')[0];
			storeUpload(extId, regNum, fileName, data, Soap.text(op, "paUuid"));

			string ns = modelNs(soap);
			XmlElement result = response(soap, op.LocalName + "Result");
			soap.Element(result, ns, "ExtID", extId);
			soap.Element(result, ns, "RegNum", regNum);
			return (XmlElement)result.ParentNode;
		}

		private void storeUpload(string extId, string regNum, string fileName, byte[] data, string paUuid)
		{
			File.WriteAllBytes(Path.Combine(Root, "uploads", extId + ".bin"), data);
			XmlDocument meta = new XmlDocument();
			XmlElement m = meta.CreateElement("Upload");
			meta.AppendChild(m);
			m.SetAttribute("ExtID", extId);
			m.SetAttribute("RegNum", regNum);
			m.SetAttribute("FileName", fileName);
			m.SetAttribute("PaUuid", paUuid ?? "");
			m.SetAttribute("UploadDate", DateTime.Now.ToString("s"));
			m.SetAttribute("Size", data.Length.ToString());
			meta.Save(Path.Combine(Root, "uploads", extId + ".xml"));
			Console.WriteLine("  stored upload " + fileName + " (" + data.Length + " bytes) as " + extId);
		}

		private XmlElement uploads(Soap soap, string[] ids, bool list)
		{
			string ns = modelNs(soap);
			XmlElement result = response(soap, soap.Operation.LocalName + "Result");
			foreach (string id in ids)
			{
				string file = stored("uploads", id, ".xml");
				if (file == null)
					return fault(soap, "Не найден файл с идентификатором " + id);
				XmlElement m = load(file).DocumentElement;
				XmlElement u = list ? soap.Element(result, ns, "UPLOADS") : result;
				soap.Element(u, ns, "ExtID", m.GetAttribute("ExtID"));
				soap.Element(u, ns, "FileName", m.GetAttribute("FileName"));
				soap.Element(u, ns, "RegNum", m.GetAttribute("RegNum"));
				soap.Element(u, ns, "Status", "Принят");
				soap.Element(u, ns, "UploadDate", m.GetAttribute("UploadDate"));
			}
			return (XmlElement)result.ParentNode;
		}

		private XmlElement elnResult(Soap soap, string outName, string requestId, string status, string message)
		{
			XmlElement result = response(soap, outName);
			soap.Element(result, ElnNs, "REQUEST_ID", requestId);
			soap.Element(result, ElnNs, "STATUS", status);
			soap.Element(result, ElnNs, "MESS", message);
			return result;
		}

		private XmlElement elnReestr(Soap soap)
		{
			string requestId = newId();
			List<string> codes = new List<string>();
			foreach (XmlElement row in soap.Operation.GetElementsByTagName("*").OfType<XmlElement>().Where(e => e.LocalName == "ROW").ToList())
			{
				string code = Soap.text(row, "LN_CODE");
				if (code.Length == 0 || code.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
					continue;
				File.WriteAllText(Path.Combine(Root, "eln", code + ".xml"), row.OuterXml, Encoding.UTF8);
				codes.Add(code);
			}
			File.WriteAllText(Path.Combine(Root, "eln", "request-" + requestId + ".xml"), soap.Request.OuterXml, Encoding.UTF8);
			XmlElement result = codes.Count == 0
				? elnResult(soap, "WSResult", requestId, "0", "В реестре нет строк ЭЛН (ROW с LN_CODE)")
				: elnResult(soap, "WSResult", requestId, "1", "Принято строк реестра: " + codes.Count);
			XmlElement rowset = soap.Element(soap.Element(result, ElnNs, "INFO"), ElnNs, "ROWSET");
			foreach (string code in codes)
				soap.Element(soap.Element(rowset, ElnNs, "ROW"), ElnNs, "LN_CODE", code);
			return (XmlElement)result.ParentNode;
		}

		private XmlElement elnData(Soap soap)
		{
			const string outName = "FileOperationsLnUserGetPrivateLNDataOut";
			string requestId = newId();
			string lnCode = Soap.text(soap.Operation, "lnCode");
			string snils = Soap.text(soap.Operation, "snils");
			XmlElement result;
			string file = stored("eln", lnCode, ".xml");
			XmlDocument row = file == null ? null : load(file);
			if (snils.Length == 0)
				result = elnResult(soap, outName, requestId, "0", "Не указан СНИЛС застрахованного лица");
			else if (row == null || (Soap.text(row.DocumentElement, "SNILS").Length > 0 && Soap.text(row.DocumentElement, "SNILS") != snils))
				result = elnResult(soap, outName, requestId, "0", "ЭЛН № " + lnCode + " со СНИЛС " + snils + " не найден");
			else
			{
				result = elnResult(soap, outName, requestId, "1", "");
				XmlElement rowset = soap.Element(soap.Element(result, ElnNs, "DATA"), ElnNs, "OUT_ROWSET");
				rowset.AppendChild(soap.Reply.ImportNode(row.DocumentElement, true));
			}
			return (XmlElement)result.ParentNode;
		}

		private void baseResponse(Soap soap, XmlElement parent, string transportId, string status, string error)
		{
			soap.Element(parent, OkvedNs, "transportId", transportId);
			soap.Element(parent, OkvedNs, "requestStatus", status);
			soap.Element(parent, OkvedNs, "crDate", DateTime.Now.ToString("s"));
			if (error != null)
				soap.Element(parent, OkvedNs, "errorMessage", error);
		}

		private XmlElement okvedConfirm(Soap soap)
		{
			string transportId = Guid.NewGuid().ToString();
			File.WriteAllText(Path.Combine(Root, "okved", transportId + ".xml"), soap.Operation.OuterXml, Encoding.UTF8);
			Console.WriteLine("  stored OKVED request as " + transportId);
			XmlElement r = response(soap, null);
			baseResponse(soap, r, transportId, "REGISTERED", null);
			return r;
		}

		private XmlElement okvedResult(Soap soap, bool withHistory)
		{
			string id = Soap.text(soap.Operation, "transportId");
			if (id.Length == 0)
				id = Soap.text(soap.Operation, "requestId");
			if (id.Length == 0)
				id = soap.Operation.InnerText.Trim();
			if (stored("okved", id, ".xml") == null)
				throw new SoapFault("Запрос подтверждения ОВЭД " + id + " не найден");
			XmlElement r = response(soap, null);
			// Any request that okvedConfirm has kept gets the fixed status PROCESSED at once, and
			// the history reply always says CONFIRMED with an empty reason. The fund's service,
			// unlike this stub, takes these from its own handling of the request, and the outcome
			// can be a refusal.
			baseResponse(soap, r, id, "PROCESSED", null);
			if (withHistory)
			{
				soap.Element(r, OkvedNs, "requestId", id);
				XmlElement processing = soap.Element(r, OkvedNs, "processingResult");
				XmlElement state = soap.Element(processing, OkvedNs, "claimStatusInfo");
				soap.Element(state, OkvedNs, "status", "CONFIRMED");
				soap.Element(state, OkvedNs, "reason", "");
				soap.Element(soap.Element(processing, OkvedNs, "results"), OkvedNs, "message", "Основной вид экономической деятельности подтвержден");
			}
			return r;
		}

		private XmlElement generic(Soap soap)
		{
			XmlElement op = soap.Operation;
			foreach (XmlElement e in op.GetElementsByTagName("*").OfType<XmlElement>())
			{
				if (!e.LocalName.EndsWith("id", StringComparison.OrdinalIgnoreCase) || e.HasChildNodes && !(e.FirstChild is XmlText))
					continue;
				string file = stored("soap", e.InnerText.Trim(), ".xml");
				if (file != null)
				{
					XmlElement found = response(soap, null);
					found.AppendChild(soap.Reply.ImportNode(load(file).DocumentElement, true));
					return found;
				}
			}
			string id = newId();
			File.WriteAllText(Path.Combine(Root, "soap", id + ".xml"), op.OuterXml, Encoding.UTF8);
			Console.WriteLine("  stored " + op.LocalName + " as " + id);
			XmlElement r = response(soap, null);
			soap.Element(r, op.NamespaceURI, "id", id);
			return r;
		}

		private void uploadPage(HttpListenerRequest request, byte[] body, HttpListenerResponse response)
		{
			StubServers.Portal.Multipart form;
			try
			{
				form = new StubServers.Portal.Multipart(request.ContentType ?? "", body);
			}
			catch (FormatException ex)
			{
				page(response, 200, "<span id=\"error\">" + SecurityElement.Escape(ex.Message) + "</span>");
				return;
			}
			if (form.File == null || form.File.Length == 0)
			{
				page(response, 200, "<span id=\"error\">Файл не передан или пуст</span>");
				return;
			}
			Random rnd = new Random();
			string id = DateTime.Now.ToString("yyyyMMdd") + "-" + rnd.Next(100000, 999999) + "-" + rnd.Next(100000000, 999999999) + "-" + rnd.Next(100, 999);
			storeUpload(id, (form.FileName ?? "").Split('_')[0], form.FileName, form.File, "");
			page(response, 200, "<p>Файл " + SecurityElement.Escape(form.FileName) + " принят.</p><p><a href=\"/fss/statusreport?service=3&amp;id=" + id + "\">id=" + id + "</a></p>");
		}

		private static void page(HttpListenerResponse response, int status, string html)
		{
			byte[] bytes = Encoding.UTF8.GetBytes("<html><head><meta charset=\"utf-8\"></head><body>" + html + "</body></html>");
			response.StatusCode = status;
			response.ContentType = "text/html; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}
}
