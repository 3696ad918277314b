using System.IO;

namespace com.rennefen.mns.xmlchecker
{
	/// <summary>
	/// Reading state of one check: the stream being validated, so that progress can be shown.
	/// </summary>
	public class MNSXMLFileParser
	{
		private Stream stream;

		internal void attach(Stream s)
		{
			stream = s;
		}

		/// <summary>
		/// Bytes of the file read so far (0 before the check starts).
		/// </summary>
		public long getCurrentPosition()
		{
			Stream s = stream;
			try
			{
				return s == null ? 0 : s.Position;
			}
			catch (System.ObjectDisposedException)
			{
				return 0;
			}
		}
	}
}
