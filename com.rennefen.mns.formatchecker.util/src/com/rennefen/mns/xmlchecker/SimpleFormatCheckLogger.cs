namespace com.rennefen.mns.xmlchecker
{
	/// <summary>
	/// Collects diagnostic lines of the last check (schema chosen, header read, counts).
	/// </summary>
	public class SimpleFormatCheckLogger
	{
		private java.util.ArrayList diagInfo = new java.util.ArrayList();

		public void clear()
		{
			diagInfo = new java.util.ArrayList();
		}

		public void diag(string message)
		{
			diagInfo.add(message);
		}

		public java.util.Collection getDiagInfo()
		{
			return diagInfo;
		}
	}
}
