// Stand-in for TcKs.MSOffice.Excel.Worksheet over a ClosedXML sheet: ranges by A1-style cell names.
using ClosedXML.Excel;

namespace TcKs.MSOffice.Excel
{
	public class Worksheet
	{
		private readonly IXLWorksheet sheet;

		internal Worksheet(IXLWorksheet sheet)
		{
			this.sheet = sheet;
		}

		public Range GetRange(string cell)
		{
			return new Range(sheet.Range(cell));
		}

		public Range GetRange(string fromCell, string toCell)
		{
			return new Range(sheet.Range(fromCell + ":" + toCell));
		}
	}
}
