/*
 * A small modal text-input dialog with an explanatory label above the box. Callers set the label
 * with setComment, can switch to multi-line input with setMultiline, show the dialog and read
 * textBox1.Text after an OK result. The OK button closes the dialog only when the empty-input rule
 * allows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelveLin.GUI
{
	/// <summary>
	/// Ввод текста с пояснением (setComment); setMultiline - многострочный ввод. Пустой ввод
	/// принимается, только если AllowEmptyInput. Введенный текст - textBox1.Text.
	/// </summary>
	public class SimpleEnterTextForm : Form
	{
		public TextBox textBox1;
		private Label commentLabel;
		private Button okButton;
		private Button cancelButton;

		public bool AllowEmptyInput { get; set; }

		public SimpleEnterTextForm()
		{
			commentLabel = new Label { Left = 10, Top = 8, Height = 30, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			textBox1 = new TextBox { Left = 10, Top = 40, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			okButton = new Button { Text = "OK", Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			// Cancel closes through its DialogResult. OK has no DialogResult of its own and sets
			// the result in its click handler, so it can refuse empty text.
			cancelButton = new Button { Text = "Отмена", Width = 75, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			okButton.Click += okButton_Click;
			ClientSize = new Size(380, 110);
			// Both widths leave a 10-pixel margin on each side: 380 - 20 = 360 pixels.
			commentLabel.Width = textBox1.Width = ClientSize.Width - 20;
			// For the 380-pixel width, OK sits at x=210 and Cancel at x=295, both 32 pixels above
			// the bottom. Their bottom-right anchor keeps that offset when the window is resized.
			okButton.Location = new Point(ClientSize.Width - 170, ClientSize.Height - 32);
			cancelButton.Location = new Point(ClientSize.Width - 85, ClientSize.Height - 32);
			Controls.AddRange(new Control[] { commentLabel, textBox1, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
		}

		public void setComment(string comment)
		{
			commentLabel.Text = comment;
		}

		public void setMultiline()
		{
			textBox1.Multiline = true;
			textBox1.AcceptsReturn = true;
			textBox1.ScrollBars = ScrollBars.Vertical;
			// Enter must insert a new line in the multi-line box, so OK stops being the accept
			// button and has to be clicked.
			AcceptButton = null;
			Height += 100;
			// The box grows into the added height and leaves 40 pixels below it for the buttons.
			textBox1.Height = ClientSize.Height - textBox1.Top - 40;
			textBox1.Anchor |= AnchorStyles.Bottom;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Whitespace-only text counts as empty; the dialog then stays open without any
			// message.
			if (!AllowEmptyInput && textBox1.Text.Trim().Length == 0)
				return;
			DialogResult = DialogResult.OK;
		}
	}
}
