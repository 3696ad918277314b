// Stand-in for TcKs.MSOffice.Excel.Worksheets: the sheets of a workbook, numbered from 1 as in Excel.
using ClosedXML.Excel;

namespace TcKs.MSOffice.Excel
{
	public class Worksheets
	{
		private readonly XLWorkbook book;

		internal Worksheets(XLWorkbook book)
		{
			this.book = book;
		}

		public Worksheet this[int index]
		{
			get { return new Worksheet(book.Worksheet(index)); }
		}
	}
}
