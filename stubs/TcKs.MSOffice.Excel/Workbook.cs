// Stand-in for TcKs.MSOffice.Excel.Workbook over a ClosedXML workbook; SaveAs writes the .xlsx file.
using ClosedXML.Excel;

namespace TcKs.MSOffice.Excel
{
	public class Workbook
	{
		private readonly XLWorkbook book = new XLWorkbook();
		private readonly Worksheets worksheets;

		internal Workbook()
		{
			book.Worksheets.Add("Лист1");
			worksheets = new Worksheets(book);
		}

		public Worksheets Worksheets
		{
			get { return worksheets; }
		}

		public void SaveAs(string filename)
		{
			book.SaveAs(filename);
		}

		internal void Close()
		{
			book.Dispose();
		}
	}
}
