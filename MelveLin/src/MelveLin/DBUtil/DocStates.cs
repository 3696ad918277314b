/*
 * Text codes for a document's main state. Every constant's value is identical to its name, so the
 * code identifier and the stored string are the same text.
 */
namespace MelveLin.DBUtil
{
	/// <summary>
	/// Состояния документа (DOC_STATE)
	/// </summary>
	public static class DocStates
	{
		public const string DRAFT = "DRAFT";
		public const string CHECKED = "CHECKED";
		public const string SIGNED = "SIGNED";
		public const string CRYPTED = "CRYPTED";
		public const string SENT = "SENT";
		public const string RECEIVED = "RECEIVED";
		public const string PROCESSED = "PROCESSED";
		public const string PROCESSING_ERROR = "PROCESSING_ERROR";
		public const string DELETED = "DELETED";
	}
}
