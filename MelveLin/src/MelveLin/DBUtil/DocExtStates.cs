/*
 * Text codes for a document's extended state. Each constant's value equals its own name, so the
 * identifier and the stored text match.
 */
namespace MelveLin.DBUtil
{
	/// <summary>
	/// Расширенные состояния документа (DOC_EXT_STATE)
	/// </summary>
	public static class DocExtStates
	{
		public const string UNREAD = "UNREAD";
		public const string DELIVERED = "DELIVERED";
		public const string CONFIRMED = "CONFIRMED";
		public const string ACCEPTED = "ACCEPTED";
		public const string REJECTED = "REJECTED";
		public const string ERROR = "ERROR";
	}
}
