namespace MelveLin.DBUtil
{
	/// <summary>
	/// Уровни (DH_ALERT_LEVEL) и источники (DH_TYPE) записей истории документа
	/// </summary>
	public static class DocHistory
	{
		public const string TYPE_INFO = "INFO";
		public const string TYPE_WARN = "WARN";
		public const string TYPE_ERROR = "ERROR";

		public const string SOURCE_MAIL = "MAIL";
		public const string SOURCE_USER = "USER";
	}
}
