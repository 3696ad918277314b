using System;

namespace Courier.NET.DB
{
	/// <summary>
	/// Регистрационные номера страхователя в СФР/ФСС из расширенных свойств абонента
	/// </summary>
	public static class CourierAbonentFSSClient
	{
		/// <summary>Рег. номер СФР, как его сохраняет карточка клиента ФСС</summary>
		public const string REG_NUM_SFR = "РегНомерСФР";
		public const string REG_NUM_FSS = "FSSRegNum";

		public static string getRegNumSFR(CourierAbonent abn)
		{
			return abn == null ? "" : abn.getExtProperty(REG_NUM_SFR);
		}

		/// <summary>
		/// Записать регистрационный номер СФР в абонента (и в БД)
		/// </summary>
		public static void setRegNumSFR(CourierAbonent abn, string regNum)
		{
			abn.setExtInfoProperty(REG_NUM_SFR, regNum, true);
		}

		/// <summary>
		/// Регистрационный номер СФР, а если его нет - прежний номер ФСС
		/// </summary>
		public static string getRegNumSFRorOldRegNumFSS(CourierAbonent abn)
		{
			string n = getRegNumSFR(abn);
			return String.IsNullOrEmpty(n) && abn != null ? abn.getExtProperty(REG_NUM_FSS) : n;
		}

		public static bool isAccRepresantative(CourierAbonent abn)
		{
			return CourierAbonentNP.isAccRepresantative(abn);
		}
	}
}
