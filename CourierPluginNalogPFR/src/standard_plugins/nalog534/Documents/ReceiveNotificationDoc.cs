/*
 * Writes and reads a receipt for received documents, KND 1166008, format 5.03. Generation writes
 * the confirmer, then the receive time with each received file and its signatures, then the sender
 * and the recipient. All three abonent fields must therefore be set before generation. Parsing
 * joins the receive date and time back together and reads the three abonents, but not the file
 * list.
 */
using System;
using System.Xml;
using MelveLin.util;
using System.Collections.Generic;
using Courier;
using System.Security.Cryptography;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents {
	/* Расписка о приеме документа. КНД 1166008 */
	public class ReceiveNotificationDoc : Document534Base {
		public class RecvFileInfo {
			public string filename;
			public List<string> signatures = new List<string>();
		}
		/// <summary>
		/// время приема
		/// </summary>
		public DateTime recvDate;
		/// <summary>
		/// подтверждающий контрагент
		/// </summary>
		public AbonentInfo docConfirmer;
		/// <summary>
		/// отправитель квитанции
		/// </summary>
		public AbonentInfo docSender;
		/// <summary>
		/// получатель -> отправитель документа
		/// </summary>
		public AbonentInfo docReceiver;
		/// <summary>
		/// принятые файлы
		/// </summary>
		public List<RecvFileInfo> recvFiles = new List<RecvFileInfo>();

		public ReceiveNotificationDoc() {
			knd = "1166008";
			formatVersion = "5.03";
		}

		protected override void fillDocumentNode(XmlElement docNode) {
			XmlElement confEl = xml.CreateElement("ПодтвДок");
			XmlUtil.setAttrValue(confEl, "E-mail", docConfirmer.email);
			docConfirmer.appendAbonentInfoXML(confEl, "ЮЛ", "ФЛ", true, false);
			docNode.AppendChild(confEl);
			
			XmlElement recvEl = xml.CreateElement("СвИзвещП");
			XmlUtil.setAttrValue(recvEl, "ДатаПол", recvDate.ToString("dd.MM.yyyy"));
			XmlUtil.setAttrValue(recvEl, "ВремяПол", recvDate.ToString("HH.mm.ss"));
			docNode.AppendChild(recvEl);
			foreach (RecvFileInfo rfile in recvFiles) {
				XmlElement fileEl = XmlUtil.AppendNode(recvEl, "СведПолФайл");
				// Only the file name without directory or extension is written, so
				// "dir/report.xml" gives "report".
				XmlUtil.setAttrValue(fileEl, "ИмяПостФайла", Path.GetFileNameWithoutExtension(rfile.filename));
				foreach (string sig in rfile.signatures) {
					XmlUtil.AppendNode(fileEl, "ЭЦППолФайл", sig);
				}
			}

			XmlElement senderEl = xml.CreateElement("ОтпрДок");
			XmlUtil.setAttrValue(senderEl, "E-mail", docSender.email);
			docSender.appendAbonentInfoXML(senderEl, "ЮЛ", "ФЛ", true, false);
			docNode.AppendChild(senderEl);

			XmlElement closerEl = xml.CreateElement("ПолДок");
			XmlUtil.setAttrValue(closerEl, "E-mail", docReceiver.email);
			docReceiver.appendAbonentInfoXML(closerEl, "ЮЛ", "ФЛ", true, false);
			docNode.AppendChild(closerEl);
		}

		protected override void parseDocNode(XmlNode docNode) {
			XmlNode notificationNode = docNode.SelectSingleNode("СвИзвещП");
			recvDate = DateTime.ParseExact(XmlUtil.getAttrValue(notificationNode, "ДатаПол"), "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
			// The time is parsed with NoCurrentDateDefault, so its date part is the minimum date
			// and its Ticks equal only the time of day. Adding them to the parsed date gives back
			// the full moment. A malformed date or time throws here, unlike the abonent parsing
			// below.
			recvDate = recvDate.AddTicks(DateTime.ParseExact(XmlUtil.getAttrValue(notificationNode, "ВремяПол"), "HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.NoCurrentDateDefault).Ticks);
			
			parseAbnInfo(docNode, "ПодтвДок", ref docConfirmer);
			parseAbnInfo(docNode, "ОтпрДок", ref docSender);
			parseAbnInfo(docNode, "ПолДок", ref docReceiver);
		}

		/// <summary>
		/// info is replaced by a new object before anything is read. A missing tag or failed parse
		/// therefore leaves a fresh, partly filled object instead of the old one, and the exception
		/// is swallowed. The abonent details are read from the tag's first child node.
		/// </summary>
		private void parseAbnInfo(XmlNode docNode, string tagName, ref AbonentInfo info) {
			try {
				XmlNode confirmerNode = docNode.SelectSingleNode(tagName);
				info = new AbonentInfo();
				info.email = XmlUtil.getAttrValue(confirmerNode, "E-mail");
				info.parse(confirmerNode.ChildNodes[0]);
			}
			catch { }
		}
	}
}
