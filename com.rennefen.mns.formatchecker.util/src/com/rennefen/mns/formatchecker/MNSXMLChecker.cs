namespace com.rennefen.mns.formatchecker
{
	/// <summary>
	/// Library-wide settings and version of the format checker.
	/// </summary>
	public static class MNSXMLChecker
	{
		/// <summary>
		/// Kept for callers that tune the script rules; the XSD checker runs no scripts.
		/// </summary>
		public static int jsOptimizationLevel = -1;

		public const string VERSION = "2.0";

		public static string getVersion()
		{
			return VERSION;
		}
	}
}
