namespace MelveLin.UI
{
	/// <summary>
	/// Источники записей истории документа (DH_TYPE)
	/// </summary>
	public static class DocHistoryEventSource
	{
		public const string MAIL = "MAIL";
		public const string USER = "USER";
	}
}
