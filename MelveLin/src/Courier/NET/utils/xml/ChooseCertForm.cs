using System.Windows.Forms;

namespace Courier.NET.utils.xml
{
	/// <summary>
	/// Окно выбора сертификата для подписи XML
	/// </summary>
	public class ChooseCertForm : Form
	{
		public ChooseCertForm()
		{
			Text = "Выбор сертификата";
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
