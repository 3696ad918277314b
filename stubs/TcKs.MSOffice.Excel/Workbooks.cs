// Stand-in for TcKs.MSOffice.Excel.Workbooks: the workbooks of one Application.
using System.Collections.Generic;

namespace TcKs.MSOffice.Excel
{
	public class Workbooks
	{
		private readonly List<Workbook> items = new List<Workbook>();

		/// <summary>A new workbook with one empty sheet, as Excel makes it.</summary>
		public Workbook Add()
		{
			Workbook workbook = new Workbook();
			items.Add(workbook);
			return workbook;
		}

		internal void Close()
		{
			foreach (Workbook workbook in items)
				workbook.Close();
			items.Clear();
		}
	}
}
