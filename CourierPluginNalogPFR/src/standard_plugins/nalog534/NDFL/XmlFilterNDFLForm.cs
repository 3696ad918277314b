/*
 * Small modal dialog that asks for one INN; the caller reads INNFLTextBox once the dialog returns
 * OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.NDFL
{
	/// <summary>
	/// Условие отбора сведений 2-НДФЛ при просмотре: ИНН физического лица (пусто - все сведения).
	/// </summary>
	public class XmlFilterNDFLForm : Form
	{
		/// <summary>
		/// Public so the caller can prefill it or read the entered value.
		/// </summary>
		public TextBox INNFLTextBox;

		public XmlFilterNDFLForm()
		{
			Text = "Отбор сведений о доходах";
			ClientSize = new Size(360, 90);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = false;
			// MaxLength 12 fits a 12-digit personal INN; the text is not checked any further here.
			INNFLTextBox = new TextBox() { Location = new Point(150, 14), Size = new Size(200, 20), MaxLength = 12 };
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(194, 54), Size = new Size(75, 25) };
			Button cancel = new Button() { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(275, 54), Size = new Size(75, 25) };
			Controls.AddRange(new Control[] { new Label() { Text = "ИНН физического лица:", Location = new Point(10, 17), AutoSize = true }, INNFLTextBox, ok, cancel });
			// Enter and Esc trigger OK and Cancel; each button's DialogResult closes the modal
			// form with that result.
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
