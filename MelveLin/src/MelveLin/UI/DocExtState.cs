namespace MelveLin.UI
{
	/// <summary>
	/// Расширенные состояния документа (DOC_EXT_STATE)
	/// </summary>
	public static class DocExtState
	{
		public const string UNREAD = "UNREAD";
		public const string ACCEPTED = "ACCEPTED";
		public const string ERROR = "ERROR";
		public const string EOD_OK = "EOD_OK";
	}
}
