namespace CourierPluginNalogPFR.standard_plugins.egrul
{
	/// <summary>
	/// Запрос сведений из ЕГРИП: предприниматель ищется по ОГРНИП, ИНН или ФИО.
	/// </summary>
	public class EGRIPQueryForm : EGRULQueryForm
	{
		public EGRIPQueryForm() : base("Запрос сведений из ЕГРИП", new string[,] {
			{ "OGRN", "ОГРНИП", "^(\\d{15})?$" }, { "INNPERSON", "ИНН", "^(\\d{12})?$" }, { "LASTNAME", "Фамилия", "" },
			{ "FIRSTNAME", "Имя", "" }, { "PATRONYMIC", "Отчество", "" } })
		{
		}
	}
}
