using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents
{
	/// <summary>
	/// Сведения об абоненте для документов 534-го формата: abn.getAbonentInfo() - наименование,
	/// ИНН (код абонента), КПП (свойство КПП), адрес эл. почты.
	/// </summary>
	public static class CourierAbonentInfoExtension
	{
		public static AbonentInfo getAbonentInfo(this CourierAbonent abn)
		{
			AbonentInfo info = new AbonentInfo(abn.Name, abn.code, abn.getExtProperty("КПП") ?? "");
			info.email = abn.email;
			return info;
		}
	}
}
