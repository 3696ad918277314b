using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.network;
using MelveLin.util;

namespace Courier.NET.DB
{
	/// <summary>
	/// Регистрационные сведения контрагентов с портала обмена (GetContragentNames: Абонент ИНН, КПП, Наим, Идентификатор)
	/// </summary>
	public partial class CourierAbonent
	{
		/// <summary>
		/// Записи портала о контрагенте заданного типа портала с кодом (ИНН) code; kpp == null - с любым КПП.
		/// Ошибка портала - null и её текст в message.
		/// </summary>
		private static List<XmlNode> findOnPortal(SOEDHttpPortalClient client, string portalType, string code, string kpp, out string message)
		{
			message = "";
			XmlDocument xml = client.getContragentNames(portalType, code);
			if (xml.DocumentElement.Name == "ERROR")
			{
				message = xml.DocumentElement.InnerText;
				return null;
			}
			List<XmlNode> result = new List<XmlNode>();
			foreach (XmlNode node in xml.GetElementsByTagName("Абонент"))
				if ((node.getAttrValue("ИНН") == code || node.getAttrValue("Идентификатор") == code) && (kpp == null || node.getAttrValue("КПП") == kpp))
					result.Add(node);
			return result;
		}

		/// <summary>
		/// Переносит сведения записи портала в абонента; true - что-то изменилось
		/// </summary>
		private bool applyPortalInfo(XmlNode node)
		{
			bool changed = false;
			string name = node.getAttrValue("Наим");
			string kpp = node.getAttrValue("КПП");
			string identifier = node.getAttrValue("Идентификатор", String.IsNullOrEmpty(subjectIdentifier) ? code : subjectIdentifier);
			if (name.Length > 0 && name != Name) { Name = name; changed = true; }
			if (identifier != subjectIdentifier) { subjectIdentifier = identifier; changed = true; }
			if (kpp.Length > 0 && kpp != getExtProperty("КПП")) { setExtInfoProperty("КПП", kpp, false); changed = true; }
			if (isBlocked) { isBlocked = false; changed = true; }
			return changed;
		}

		/// <summary>
		/// Находит абонента на портале по коду (ИНН, код НО...) и заводит его в базе с типом abnType или обновляет
		/// имеющегося; kpp == null - с любым КПП. Не найден на портале - null.
		/// </summary>
		public static CourierAbonent addOrUpdateAbonent(SOEDHttpPortalClient client, string code, string portalType, string abnType, string kpp)
		{
			bool stored;
			return addOrUpdateContragent(client, code, kpp, portalType, abnType, out stored, kpp != null);
		}

		/// <summary>
		/// То же для контрагента по ИНН и КПП (КПП учитывается при useKpp); stored - запись в базе добавлена или изменена
		/// </summary>
		public static CourierAbonent addOrUpdateContragent(SOEDHttpPortalClient client, string inn, string kpp, string portalType, string abnType, out bool stored, bool useKpp)
		{
			stored = false;
			string message;
			List<XmlNode> nodes = findOnPortal(client, portalType, inn, useKpp ? (kpp ?? "") : null, out message);
			if (nodes == null)
				throw new Exception("Ошибка получения данных с сервера: " + message);
			if (nodes.Count == 0)
				return null;

			XmlNode node = nodes[0];
			CourierAbonent abn = null;
			foreach (CourierAbonent a in getAll<CourierAbonent>("ABN_CODE=@param1 AND ABN_TYPE=@param2 AND ABN_DELETED=0", "ABN_ID", inn, abnType))
				if (a.getExtProperty("КПП") == node.getAttrValue("КПП"))
				{
					abn = a;
					break;
				}

			if (abn == null)
			{
				abn = new CourierAbonent();
				abn.code = node.getAttrValue("ИНН", inn);
				abn.type = abnType;
				abn.applyPortalInfo(node);
				abn.insert();
				stored = true;
			}
			else if (abn.applyPortalInfo(node))
			{
				abn.update();
				stored = true;
			}
			UpToDateRegInfoContragents.Add(abnType + "_" + abn.code + "_" + abn.getExtProperty("КПП"));
			return abn;
		}

		/// <summary>
		/// Обновляет сведения контрагента с портала, если в этом сеансе они ещё не обновлялись
		/// </summary>
		public static CourierAbonent updateContragentInfoIfNecessary(SOEDHttpPortalClient client, CourierAbonent abn, string portalType, out bool stored)
		{
			string message, messageDetails;
			return updateContragentInfoIfNecessary(client, abn, portalType, out stored, out message, out messageDetails);
		}

		/// <summary>
		/// Обновляет сведения контрагента с портала, если в этом сеансе они ещё не обновлялись; stored - запись изменена.
		/// Контрагент не найден на портале или ошибка - null, описание в message, код (ABN_NOT_FOUND, PORTAL_ERROR) в messageDetails.
		/// </summary>
		public static CourierAbonent updateContragentInfoIfNecessary(SOEDHttpPortalClient client, CourierAbonent abn, string portalType, out bool stored, out string message, out string messageDetails)
		{
			stored = false;
			message = "";
			messageDetails = "";
			string key = abn.type + "_" + abn.code + "_" + abn.getExtProperty("КПП");
			if (UpToDateRegInfoContragents.Contains(key) && !String.IsNullOrEmpty(abn.Name))
				return abn;

			List<XmlNode> nodes;
			try
			{
				string kpp = abn.getExtProperty("КПП");
				nodes = findOnPortal(client, portalType, abn.code, kpp.Length > 0 ? kpp : null, out message);
			}
			catch (Exception e)
			{
				message = e.Message;
				nodes = null;
			}
			if (nodes == null)
			{
				messageDetails = "PORTAL_ERROR";
				return null;
			}
			if (nodes.Count == 0)
			{
				message = "Контрагент " + abn.code + " не найден на портале";
				messageDetails = "ABN_NOT_FOUND";
				return null;
			}
			if (abn.applyPortalInfo(nodes[0]))
			{
				abn.update();
				stored = true;
			}
			UpToDateRegInfoContragents.Add(key);
			return abn;
		}

		/// <summary>
		/// Обновляет с портала сведения контрагента-отправителя; если портал его не знает, он остаётся как есть
		/// </summary>
		public CourierAbonent updateContragentInfo(SOEDHttpPortalClient client, CourierAbonent sender)
		{
			bool stored;
			string message, messageDetails;
			CourierAbonent abn = updateContragentInfoIfNecessary(client, sender, sender.type, out stored, out message, out messageDetails);
			if (abn == null)
			{
				RennefenLogger.warn("Сведения контрагента " + sender.Name + " не обновлены: " + message);
				return sender;
			}
			return abn;
		}
	}
}
