/*
 * Reads power-of-attorney records kept as XML in an abonent's powerOfAttorneyList extended
 * property, lets the user pick one that is valid now, and turns the chosen uuid into a history
 * entry or a SOAP Object element. getDoverList parses the records into FSSDoverInfo objects.
 * selectDoverGuid filters and lists them and returns the chosen uuid. addDocHistoryItemAboutDover
 * and generateDoverObjectXml take that uuid, and both do nothing with an empty value.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.GUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	public static class FSSEDODoverUtil
	{
		public class FSSDoverInfo
		{
			public string Uuid { get; private set; }
			public string State { get; private set; }
			public string DoveritelName { get; private set; }
			public string UPName { get; private set; }
			public DateTime StartDate { get; private set; }
			public DateTime EndDate { get; private set; }

			public FSSDoverInfo(XmlNode node)
			{
				State = XmlUtil.getFirstSubnodeByTagLocalName(node, "paStatus")?.InnerText ?? "";
				var x = XmlUtil.getFirstSubnodeByTagLocalName(node, "endDate")?.InnerText ?? "";
				// Only the yyyy-MM-dd part is parsed, so endDate and startDate must exist with at
				// least ten characters.
				EndDate = DateTime.ParseExact(x.Substring(0, 10), "yyyy-MM-dd", nfi);
				var y = XmlUtil.getFirstSubnodeByTagLocalName(node, "startDate")?.InnerText ?? "";
				StartDate = DateTime.ParseExact(y.Substring(0, 10), "yyyy-MM-dd", nfi);
				DoveritelName = XmlUtil.getFirstSubnodeByTagLocalName(node, "principal")?.InnerText ?? "";
				UPName = XmlUtil.getFirstSubnodeByTagLocalName(node, "representative")?.InnerText ?? "";
				Uuid = XmlUtil.getFirstSubnodeByTagLocalName(node, "uuid")?.InnerText ?? "";
			}
		}

		public static List<FSSDoverInfo> getDoverList(CourierAbonent upAbn)
		{
			List<FSSDoverInfo> signerInfo = new List<FSSDoverInfo>();

			string dovers = upAbn.getExtPropertyXml("powerOfAttorneyList", false);
			if (!string.IsNullOrEmpty(dovers))
			{
				XmlDocument doc = new XmlDocument();
				// The stored value is a run of sibling elements, so it is wrapped in one root
				// element before loading.
				doc.LoadXml("<powerOfAttorneyList>" + dovers + "</powerOfAttorneyList>");
				XmlNodeList nlist = doc.GetElementsByTagName("powerOfAttorney", "*");
				foreach (XmlNode node in nlist)
				{
					signerInfo.Add(new FSSDoverInfo(node));
				}
			}
			return signerInfo;
		}

		/// <summary>
		/// Returns the chosen uuid, or an empty string when the abonent is not a representative,
		/// has no records, or picks none.
		/// </summary>
		public static string selectDoverGuid(CourierAbonent upAbn, string formTitle = "Выберите доверенность:")
		{
			string rv = "";
			if (CourierAbonentFSSClient.isAccRepresantative(upAbn))
			{
				List<FSSDoverInfo> doverInfo = FSSEDODoverUtil.getDoverList(upAbn);
				if (doverInfo.Count > 0)
				{
					using (SelectListItemForm form = new SelectListItemForm()
					{
						Text = formTitle
					})
					{
						form.fillColumns(new string[] { "Доверитель", "Уполн. Предст.", "Начало", "Конец" });
						foreach (var di in doverInfo)
						{
							if (di.State != "REGISTERED") continue;
							// A day is added so that the whole end day stays valid: with an end
							// date of day D, the record stays listed until the midnight that
							// starts D+1.
							var ND = di.EndDate.AddDays(1);
							if (ND.CompareTo(DateTime.Now) < 0) continue;
							ND = di.StartDate;
							// Records that have not started yet are skipped.
							if (ND.CompareTo(DateTime.Now) > 0) continue;
							var li = new ListViewItem(di.DoveritelName);
							li.SubItems.Add(di.UPName);
							li.SubItems.Add(di.StartDate.ToString("dd.MM.yyyy")).Tag = di.StartDate;
							li.SubItems.Add(di.EndDate.ToString("dd.MM.yyyy")).Tag = di.EndDate;
							li.Tag = di.Uuid;
							form.list.Items.Add(li);
						}

						var obj = form.selectItem();
						// A string result is the chosen row's uuid, taken from its Tag; any other
						// result warns that no power of attorney will be attached.
						if (obj is string) rv = (string)obj;
						else CourierGUI.Instance.showWarningMessage("Вы не указали доверенность, и сведения о ней не будут приложены при отправке!");
					}
				}
			}
			return rv;
		}

		public static void addDocHistoryItemAboutDover(CourierDocument document, string doverGuid)
		{
			if (!string.IsNullOrEmpty(doverGuid))
			{
				// Looks the uuid up among the local organisation's records; if it is absent, a
				// not-found caption stands in for the principal's name.
				var dover_infos = getDoverList(CourierEngine.Instance.LocalOrganization);
				var dover_info = dover_infos?.Where(p => p.Uuid == doverGuid).FirstOrDefault();
				var dovCaption = dover_info?.DoveritelName ?? "[Не найден]";
				document.addDocHistoryItem("INFO", "WARRANT", "Добавили ссылку на МЧД " + doverGuid + " Доверитель " + dovCaption);
			}
		}

		/// <summary>
		/// Returns null for an empty uuid. Otherwise it returns one Object element wrapping
		/// authorities, authority, powerOfAttorneyLink and uuid, with the first two in the
		/// signature namespace and the last two in the mchd namespace.
		/// </summary>
		public static List<XmlNode> generateDoverObjectXml(string doverGuid)
		{
			List<XmlNode> rv = null;
			if (!string.IsNullOrEmpty(doverGuid))
			{
				rv = new List<XmlNode>();
				var doc = new XmlDocument();
				var objectNode = XmlUtil.AppendNode(doc, "Object", null);
				XmlUtil.setAttrValue(objectNode, "xmlns:urn", "urn:ru:fss:integration:types:signature:v01");
				XmlUtil.setAttrValue(objectNode, "xmlns:urn1", "urn:ru:fss:integration:types:mchd:v01");
				var authoritiesNode = XmlUtil.AppendNodeWithNamespace(objectNode, "authorities", "urn:ru:fss:integration:types:signature:v01", null);
				var authorityNode = XmlUtil.AppendNodeWithNamespace(authoritiesNode, "authority", "urn:ru:fss:integration:types:signature:v01", null);
				var powerOfAttorneyLinkNode = XmlUtil.AppendNodeWithNamespace(authorityNode, "powerOfAttorneyLink", "urn:ru:fss:integration:types:mchd:v01", null);
				XmlUtil.AppendNodeWithNamespace(powerOfAttorneyLinkNode, "uuid", "urn:ru:fss:integration:types:mchd:v01", doverGuid);
				rv.Add(objectNode);
			}

			return rv;
		}

		private static readonly CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");

	}
}
