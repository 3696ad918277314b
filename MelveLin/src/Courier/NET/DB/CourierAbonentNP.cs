using System;

namespace Courier.NET.DB
{
	/// <summary>
	/// Сведения организации-налогоплательщика из расширенных свойств абонента
	/// </summary>
	public static class CourierAbonentNP
	{
		/// <summary>
		/// ФИО руководителя: свойство ФИОРук, иначе фамилия, имя, отчество из ExtInfo
		/// </summary>
		public static string getDirectorFIO(CourierAbonent abn)
		{
			if (abn == null) return "";
			string fio = abn.getExtProperty("ФИОРук");
			if (!String.IsNullOrEmpty(fio)) return fio.Trim();
			return (abn.getExtProperty("ExtInfo/LastName1") + " " + abn.getExtProperty("ExtInfo/FirstName1") + " " + abn.getExtProperty("ExtInfo/MiddleName1")).Trim();
		}

		/// <summary>
		/// Работает ли учетная запись в режиме уполномоченного представителя (свойство РежимУП)
		/// </summary>
		public static bool isAccRepresantative(CourierAbonent abn)
		{
			if (abn == null) return false;
			string v = abn.getExtProperty("РежимУП");
			return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		public static bool isAddOwnWarrantNeeded(CourierAbonent abn, string signerFIO)
		{
			return isAddOwnWarrantNeeded(abn, signerFIO, "1");
		}

		/// <summary>
		/// Нужна ли собственная доверенность подписанта: подписывает представитель (признак 2)
		/// или не руководитель организации
		/// </summary>
		public static bool isAddOwnWarrantNeeded(CourierAbonent abn, string signerFIO, string signerType)
		{
			if (abn == null) return false;
			if (signerType == "2") return true;
			if (String.IsNullOrEmpty(signerFIO)) return false;
			string director = getDirectorFIO(abn);
			return !String.IsNullOrEmpty(director) && !String.Equals(normalize(director), normalize(signerFIO), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// То же для подписанта из справочника физлиц (Фамилия, Имя, Отчество в Value, Val2, Val3)
		/// </summary>
		public static bool isAddOwnWarrantNeeded(CourierAbonent abn, CourierRefEntry signer)
		{
			return signer != null && isAddOwnWarrantNeeded(abn, (signer.Value + " " + signer.Val2 + " " + signer.Val3).Trim(), "1");
		}

		private static string normalize(string fio)
		{
			return String.Join(" ", fio.Replace('ё', 'е').Replace('Ё', 'Е').Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// Адрес портала обмена учетной записи (свойства host и port)
		/// </summary>
		public static string getPortalUrl(CourierAbonent abn)
		{
			if (abn == null) return "";
			string host = abn.getExtProperty("host");
			string port = abn.getExtProperty("port");
			return String.IsNullOrEmpty(port) ? host : host + ":" + port;
		}
	}
}
