// Stand-in for TcKs.MSOffice.Excel.Range over a ClosedXML range. Value2 goes into the range's first
// cell (the one a merged range shows), NumberFormat to every cell; "@" keeps values as text.
using ClosedXML.Excel;

namespace TcKs.MSOffice.Excel
{
	public class Range
	{
		private readonly IXLRange range;

		internal Range(IXLRange range)
		{
			this.range = range;
		}

		/// <summary>Merges the cells of the range into one; the argument is accepted as Excel's is.</summary>
		public void Merge(object across)
		{
			range.Merge();
		}

		public object Value2
		{
			set { range.FirstCell().Value = value == null ? "" : value.ToString(); }
		}

		public string NumberFormat
		{
			set { range.Style.NumberFormat.Format = value; }
		}
	}
}
