using System.Drawing;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
	/// <summary>
	/// Выбор при просмотре большого расчета: показать только основные сведения (без сведений о
	/// застрахованных лицах) или документ полностью.
	/// </summary>
	public class FilterRsvForm : Form
	{
		private RadioButton mainOnlyRB;

		public FilterRsvForm() : this("Просмотр расчета по страховым взносам", "Только расчет (без персонифицированных сведений)", "Расчет полностью") { }

		protected FilterRsvForm(string title, string mainOnly, string all)
		{
			Text = title;
			ClientSize = new Size(380, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = false;
			mainOnlyRB = new RadioButton() { Text = mainOnly, Checked = true, Location = new Point(12, 12), AutoSize = true };
			RadioButton allRB = new RadioButton() { Text = all, Location = new Point(12, 38), AutoSize = true };
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(214, 74), Size = new Size(75, 25) };
			Button cancel = new Button() { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(295, 74), Size = new Size(75, 25) };
			Controls.AddRange(new Control[] { mainOnlyRB, allRB, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Показать только основные сведения.
		/// </summary>
		public bool IsOnlyMain
		{
			get { return mainOnlyRB.Checked; }
		}

		/// <summary>
		/// false, если пользователь отказался от просмотра.
		/// </summary>
		public bool showFilterForm()
		{
			return ShowDialog() == DialogResult.OK;
		}
	}
}
