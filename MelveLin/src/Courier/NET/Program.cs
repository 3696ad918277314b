using System;
using System.Windows.Forms;

namespace Courier.NET
{
	/// <summary>
	/// The program's start: splash, login to the database, choice of organisation and user,
	/// plug-ins and actions, then the main window (Program.Start.cs).
	/// </summary>
	public static partial class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			start(args);
		}

		static partial void start(string[] args);
	}
}
