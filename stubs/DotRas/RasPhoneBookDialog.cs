// Stand-in for DotRas.RasPhoneBookDialog, the Windows dial-up settings dialog. There is none on this
// system: it says so and returns without changes.
using System.Windows.Forms;

namespace DotRas
{
	public class RasPhoneBookDialog
	{
		public string EntryName { get; set; }

		public bool ShowDialog()
		{
			MessageBox.Show(Form.ActiveForm, "Настройка удаленных соединений (RAS) в этой системе недоступна.", "RAS");
			return false;
		}
	}
}
