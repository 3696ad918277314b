namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.incoming
{
	/// <summary>
	/// Общие значения для плагинов входящих документов ЭДО ПФР: уровни и вид записи истории
	/// документа и имена свойств организации.
	/// </summary>
	public static class GenericPlugInDocuments
	{
		public const string LVL_INFO = "INFO";
		public const string LVL_WARN = "WARN";
		public const string LVL_ERROR = "ERROR";

		/// <summary>Запись истории, сделанная при обработке почты</summary>
		public const string W_MAIL = "MAIL";

		/// <summary>Организация зарегистрирована для ЭДО с ПФР (получен положительный ответ на ЗПЭД)</summary>
		public const string EXTINFO_ORG_IS_REGISTERED_ON_EDPFR = "ЗарегистрированаЭДОПФР";
	}
}
