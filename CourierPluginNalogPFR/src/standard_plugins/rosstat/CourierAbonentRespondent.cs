using System;
using System.Collections.Generic;
using System.Xml;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.rosstat
{
	/// <summary>
	/// Учетная запись респондента Росстата. Код абонента - ОКПО, свойство РосстатКодОГС - код своего
	/// ТОГС ("45-12"), МаршрутыПредставления - таблица ТОГС/ОКПО для отчетов за другие ОКПО.
	/// Получатели - абоненты типа Росстат: ТОГС с кодом "рр-нн" и единые модули приема (ЕМП) региона
	/// с двузначным кодом "рр". Если у региона есть ЕМП, документы для его ТОГС идут в ЕМП.
	/// </summary>
	public class CourierAbonentRespondent : CourierAbonent
	{
		public const string ABN_TYPE = "Респондент";
		public const string RCPT_TYPE = "Росстат";
		public const string PROP_TOGS_CODE = "РосстатКодОГС";
		public const string PROP_ROUTES = "МаршрутыПредставления";

		/// <summary>
		/// Та же учетная запись как респондент (или сама, если уже им является)
		/// </summary>
		public static CourierAbonentRespondent fromAbonent(CourierAbonent abn)
		{
			if (abn == null || abn is CourierAbonentRespondent)
				return abn as CourierAbonentRespondent;
			return get<CourierAbonentRespondent>("ABN_ID=@param1", abn.Id);
		}

		/// <summary>
		/// Код своего ТОГС из настроек учетной записи
		/// </summary>
		public string GetTOGSCode()
		{
			return getExtProperty(PROP_TOGS_CODE).Trim();
		}

		/// <summary>
		/// ТОГС для отчета по ОКПО: свой ТОГС для своего ОКПО, иначе по маршрутам представления;
		/// пустая строка, если маршрута нет
		/// </summary>
		public string GetTOGSCodeByOKPO(string okpo)
		{
			if (String.IsNullOrEmpty(okpo))
				return "";
			okpo = okpo.Trim();
			if (okpo == (code ?? "").Trim())
				return GetTOGSCode();

			string routes = getExtPropertyXml(PROP_ROUTES, true);
			if (String.IsNullOrEmpty(routes))
				return "";
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(routes);
			foreach (XmlNode row in xml.DocumentElement.SelectNodes("Row"))
			{
				XmlNodeList cells = row.SelectNodes("*");
				if (cells.Count < 2)
					continue;
				if (cells[1].InnerText.Trim() == okpo)
					return cells[0].InnerText.Trim();
			}
			return "";
		}

		/// <summary>
		/// Получатели-ТОГС без единых модулей приема
		/// </summary>
		public List<CourierAbonent> getAvailableContragentsNoCEMP()
		{
			List<CourierAbonent> res = new List<CourierAbonent>();
			foreach (CourierAbonent abn in getAll<CourierAbonent>("ABN_TYPE=@param1 AND ABN_DELETED=@param2 AND ABN_BLOCKED=@param2",
				"ABN_CODE", RCPT_TYPE, false))
			{
				if (!isCEMPCode(abn.code))
					res.Add(abn);
			}
			return res;
		}

		private static bool isCEMPCode(string code)
		{
			return code != null && code.Trim().Length == 2;
		}

		/// <summary>
		/// Действующий ЕМП региона кода ТОГС или null
		/// </summary>
		private static CourierAbonent getCEMPForCode(string code)
		{
			if (String.IsNullOrEmpty(code) || code.Trim().Length < 2)
				return null;
			return get<CourierAbonent>("ABN_TYPE=@param1 AND ABN_CODE=@param2 AND ABN_DELETED=@param3 AND ABN_BLOCKED=@param3",
				RCPT_TYPE, code.Trim().Substring(0, 2), false);
		}

		/// <summary>
		/// Работает ли регион кода ТОГС через единый модуль приема
		/// </summary>
		public static bool isCEMPMode(string code)
		{
			return getCEMPForCode(code) != null;
		}

		/// <summary>
		/// Получатель для ТОГС: ЕМП его региона (converted = true), если регион работает через ЕМП,
		/// иначе сам ТОГС
		/// </summary>
		public static CourierAbonent fixCEMPContragent(CourierAbonent rcpt, out bool converted)
		{
			converted = false;
			if (rcpt == null)
				return null;
			if (isCEMPCode(rcpt.code))
				return rcpt;
			CourierAbonent cemp = getCEMPForCode(rcpt.code);
			if (cemp == null)
				return rcpt;
			converted = true;
			return cemp;
		}

		public static bool isAccRepresantative(CourierAbonent abn)
		{
			return CourierAbonentNP.isAccRepresantative(abn);
		}
	}
}
