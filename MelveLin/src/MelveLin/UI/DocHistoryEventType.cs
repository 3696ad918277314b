namespace MelveLin.UI
{
	/// <summary>
	/// Уровни записей истории документа (DH_ALERT_LEVEL)
	/// </summary>
	public static class DocHistoryEventType
	{
		public const string INFO = "INFO";
		public const string WARN = "WARN";
		public const string ERROR = "ERROR";
	}
}
