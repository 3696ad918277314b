/*
 * Each constant's text is identical to its own name, so a state read back from the database
 * compares equal to the field of the same name.
 */
namespace Courier.NET.DB
{
	/// <summary>
	/// Значения состояний документа (DOC_STATE) и расширенных состояний (DOC_EXT_STATE)
	/// </summary>
	public static class DocState
	{
		/// <summary>
		/// The ten values from DRAFT to STORED form one group, and the ten from DELIVERED to
		/// UNREAD, after the blank line, form the other.
		/// </summary>
		public const string DRAFT = "DRAFT";
		public const string CHECKED = "CHECKED";
		public const string SIGNED = "SIGNED";
		public const string CRYPTED = "CRYPTED";
		public const string SENT = "SENT";
		public const string RECEIVED = "RECEIVED";
		public const string PROCESSED = "PROCESSED";
		public const string PROCESSING_ERROR = "PROCESSING_ERROR";
		public const string DELETED = "DELETED";
		public const string STORED = "STORED";

		public const string DELIVERED = "DELIVERED";
		public const string CONFIRMED = "CONFIRMED";
		public const string ACCEPTED = "ACCEPTED";
		public const string REJECTED = "REJECTED";
		public const string CANCELLED = "CANCELLED";
		public const string ERROR = "ERROR";
		public const string EOD_ERROR = "EOD_ERROR";
		public const string EOD_UU = "EOD_UU";
		public const string EOD_OK = "EOD_OK";
		public const string UNREAD = "UNREAD";
	}
}
