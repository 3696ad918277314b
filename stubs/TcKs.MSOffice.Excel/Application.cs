// Stand-in for TcKs.MSOffice.Excel.Application: instead of starting Excel it keeps the workbooks
// made through it in memory (ClosedXML); Quit lets them go.
namespace TcKs.MSOffice.Excel
{
	public class Application
	{
		private readonly Workbooks workbooks = new Workbooks();

		private Application()
		{
		}

		public static Application CreateApplication()
		{
			return new Application();
		}

		public Workbooks Workbooks
		{
			get { return workbooks; }
		}

		public void Quit()
		{
			workbooks.Close();
		}
	}
}
