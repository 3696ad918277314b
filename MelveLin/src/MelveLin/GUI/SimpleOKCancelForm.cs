/*
 * Base dialog that docks a 40-pixel button strip at the bottom with OK and Cancel, bound to Enter
 * and Escape. Subclasses add their own controls to the rest of the form and may change the
 * protected buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelveLin.GUI
{
	/// <summary>
	/// Диалог с кнопками OK/Отмена внизу; содержимое добавляют наследники
	/// </summary>
	public class SimpleOKCancelForm : Form
	{
		protected Panel buttonsPanel;
		protected Button OKBtn;
		protected Button CancelBtn;

		public SimpleOKCancelForm()
		{
			buttonsPanel = new Panel() { Dock = DockStyle.Bottom, Height = 40, Name = "buttonsPanel" };
			OKBtn = new Button() { Name = "OKBtn", Text = "OK", Size = new Size(86, 23), DialogResult = DialogResult.OK };
			CancelBtn = new Button() { Name = "CancelBtn", Text = "Отмена", Size = new Size(86, 23), DialogResult = DialogResult.Cancel };
			OKBtn.Anchor = CancelBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			// Positions are computed from the panel's width before docking. The top-right anchor
			// then keeps the buttons at the same distance from the right edge once the panel
			// stretches to the form's width.
			OKBtn.Location = new Point(buttonsPanel.Width - 190, 9);
			CancelBtn.Location = new Point(buttonsPanel.Width - 96, 9);
			buttonsPanel.Controls.Add(OKBtn);
			buttonsPanel.Controls.Add(CancelBtn);
			Controls.Add(buttonsPanel);
			AcceptButton = OKBtn;
			CancelButton = CancelBtn;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
		}
	}
}
