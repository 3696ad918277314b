// Stand-in for Microsoft.Office.Interop.Word.ApplicationClass: Word is not installed here, so
// creating it fails with REGDB_E_CLASSNOTREG, as COM activation does without Office.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
	public class ApplicationClass : Application
	{
		public ApplicationClass()
		{
			throw new COMException("Microsoft Word не установлен (класс Word.Application не зарегистрирован)", unchecked((int)0x80040154));
		}

		public bool Visible { get; set; }

		public Documents Documents { get { return null; } }

		public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument)
		{
		}
	}
}
