/*
 * Parses a list of incoming mail messages, from an XML result node or a saved file, into
 * FSSMailInfo values, and can write each message back out. Both constructors lead into
 * loadMsgList, which rebuilds msgList from the messageList subnodes and logs every message. The
 * node constructor also logs the declared messageCount against the real count. FSSMailInfo reads
 * dates with fallbacks, and FSSMailOrg carries the optional organisation. Both writeToXml methods
 * use the same tag names and date formats as the readers, so written messages can be parsed again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	public class FSSMailListInfo
	{
		public List<FSSMailInfo> msgList { get; set; } = new List<FSSMailInfo>();
		/// <summary>
		/// True gives info-level logging for each message; the file constructor clears it before
		/// loading, so file reads log in dev mode only.
		/// </summary>
		private bool isInfoLoggingNeeded = true;

		public FSSMailListInfo() { }

		public FSSMailListInfo(string filename)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(filename);
			isInfoLoggingNeeded = false;
			loadMsgList(doc.DocumentElement);
		}

		public FSSMailListInfo(XmlNode root)
		{
			var nl = XmlUtil.getFirstSubnodeByTagLocalName(root, "messageCount");
			// The messageCount node must be present and its text numeric.
			var MsgCount = int.Parse(nl.InnerText);
			RennefenLogger.infoDevMode("Декларированное количество сообщений: " + MsgCount.ToString());
			loadMsgList(root);
			RennefenLogger.infoDevMode("Реальное количество сообщений в списке: " + msgList.Count.ToString());
		}

		void loadMsgList(XmlNode root)
		{
			// Replaces any previous list rather than appending to it.
			msgList = new List<FSSMailInfo>();
			var l = XmlUtil.getSubnodesByLocalName(root, "messageList");
			foreach (var node in l)
			{
				FSSMailInfo mi = new FSSMailInfo(node);
				var msg = string.Format("Сообщение: {0}, получатель: {1}, тип: {2}, срок актуальности: {3}, требует подтверждения: {4}",
					mi.uuid, mi.recipientId, mi.messageType, mi.ExpireDate, mi.isConfirmNeeded);
				if (this.isInfoLoggingNeeded) RennefenLogger.info(msg); else RennefenLogger.infoDevMode(msg);
				msgList.Add(mi);
			}
		}

		private static readonly CultureInfo nfi = CultureInfo.GetCultureInfo("En-US");

		public class FSSMailOrg
		{
			public FSSMailOrg(XmlNode orgNode)
			{
				Ogrn = XmlUtil.getFirstSubnodeByTagLocalName(orgNode, "ogrn")?.InnerText ?? "";
				Inn = XmlUtil.getFirstSubnodeByTagLocalName(orgNode, "inn")?.InnerText ?? "";
				// Kpp is read as kpp, the tag written back below, or with a capital K.
				Kpp = (XmlUtil.getFirstSubnodeByTagLocalName(orgNode, "kpp") ?? XmlUtil.getFirstSubnodeByTagLocalName(orgNode, "Kpp"))?.InnerText ?? "";
			}

			public string Ogrn { get; set; }
			public string Inn { get; set; }
			public string Kpp { get; set; }

			/// <summary>
			/// Writes all three tags, with empty text for absent values and kpp in lowercase.
			/// </summary>
			internal XmlNode writeToXml(XmlNode parent)
			{
				var node = XmlUtil.AppendNode(parent, "org", null);
				XmlUtil.AppendNode(node, "ogrn", Ogrn);
				XmlUtil.AppendNode(node, "inn", Inn);
				XmlUtil.AppendNode(node, "kpp", Kpp);
				return node;
			}
		}
		public struct FSSMailInfo
		{
			public string uuid { get; set; }
			public string recipientId { get; set; }// получатель
			public string regNumSfr { get; set; }

			public string subAbonentId { get; set; }
			public DateTime messageDate { get; set; } // обязательно парсим

			public DateTime ExpireDate { get; set; } // обязательно парсим
			public string messageType { get; set; }
			public string interactionType { get; set; }

			public bool isConfirmNeeded { get; set; }

			public FSSMailListInfo.FSSMailOrg Organization { get; set; }

			public FSSMailInfo(XmlNode node)
			{
				string sExpDate = XmlUtil.getFirstSubnodeByTagLocalName(node, "expiryDate")?.InnerText;

				// A missing or unparseable expiry date becomes now plus 100 years; a parse failure
				// is only logged.
				DateTime expDate = DateTime.Now.AddYears(100);
				try
				{
					// The format expects a date followed by an offset such as +03:00, and the
					// parsed value is converted to local time.
					expDate = string.IsNullOrEmpty(sExpDate) ? DateTime.Now.AddYears(100) : DateTime.ParseExact(sExpDate, "yyyy-MM-ddzzz", nfi);
				}
				catch (Exception ex)
				{
					RennefenLogger.info($"Не смогли распарсить дату в формате {sExpDate}: {ex.Message}");
				}

				ExpireDate = expDate;

				sExpDate = XmlUtil.getFirstSubnodeByTagLocalName(node, "messageDate")?.InnerText;

				// A missing or unparseable messageDate falls back to the current time.
				messageDate = DateTime.Now;
				try
				{
					if (!string.IsNullOrEmpty(sExpDate))
					{
						messageDate = DateTime.ParseExact(sExpDate, "yyyy-MM-dd'T'HH:mm:ss.fffzzz", nfi);
					}
				}
				catch (Exception ex)
				{
					RennefenLogger.info($"Не смогли распарсить дату в формате {sExpDate}: {ex.Message}");
				}
				messageType = XmlUtil.getFirstSubnodeByTagLocalName(node, "messageType")?.InnerText ?? "";
				recipientId = XmlUtil.getFirstSubnodeByTagLocalName(node, "recipientId")?.InnerText ?? "";
				regNumSfr = XmlUtil.getFirstSubnodeByTagLocalName(node, "regNumSfr")?.InnerText ?? "";
				subAbonentId = XmlUtil.getFirstSubnodeByTagLocalName(node, "subAbonentId")?.InnerText ?? "";
				uuid = XmlUtil.getFirstSubnodeByTagLocalName(node, "uuid")?.InnerText ?? "";
				// Only the exact lowercase text true sets the flag.
				isConfirmNeeded = XmlUtil.getFirstSubnodeByTagLocalName(node, "needConfirm")?.InnerText == "true";
				Organization = null;
				var nl = XmlUtil.getFirstSubnodeByTagLocalName(node, "org");
				if (nl != null) Organization = new FSSMailListInfo.FSSMailOrg(nl);
				// Without an interactionType tag, the type is inferred: 2 when there is no org
				// node and 3 when there is one.
				interactionType = XmlUtil.getFirstSubnodeByTagLocalName(node, "interactionType")?.InnerText ?? (nl == null ? "2" : "3");
			}

			/// <summary>
			/// Writes every field, even empty ones; a default expiry of now plus 100 years is
			/// written out as a real date.
			/// </summary>
			public XmlNode writeToXml(XmlNode parent)
			{
				var node = XmlUtil.AppendNode(parent, "messageList", null);
				XmlUtil.AppendNode(node, "uuid", uuid);
				XmlUtil.AppendNode(node, "messageType", messageType);
				XmlUtil.AppendNode(node, "interactionType", interactionType);
				XmlUtil.AppendNode(node, "recipientId", recipientId);
				XmlUtil.AppendNode(node, "regNumSfr", regNumSfr);
				XmlUtil.AppendNode(node, "subAbonentId", subAbonentId);
				XmlUtil.AppendNode(node, "needConfirm", isConfirmNeeded ? "true" : "false");
				XmlUtil.AppendNode(node, "expiryDate", ExpireDate.ToString("yyyy-MM-ddzzz"));
				XmlUtil.AppendNode(node, "messageDate", messageDate.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
				if (Organization != null) Organization.writeToXml(node);
				return node;
			}

		}
	}
}
