/*
 * setGrid must run before the form is shown. It records the row, builds one label and one
 * CourierTextBox per column from top to bottom, and sizes the window to fit. okBtn_Click checks
 * every field and lists all messages at once. Only when no message remains does it write each
 * field's text into the cell with the same index and close with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.VisualComponents;

namespace Courier.NET.standard_plugins.pfr.sed
{
	/// <summary>
	/// Форма правки строки таблицы формы: по полю CourierTextBox на каждый столбец. По OK поля
	/// проверяются (CheckPattern таблицы по строке на столбец и CustomCheck полей), значения
	/// пишутся в ячейки строки.
	/// </summary>
	public class GridEditForm : Form
	{
		/// <summary>Поля ввода по столбцам таблицы (CourierTextBox)</summary>
		public List<Control> columnsTextBoxList = new List<Control>();

		private DataGridViewRow row;
		private Panel fieldsPanel;
		private Button okBtn;
		private Button cancelBtn;

		public GridEditForm()
		{
			fieldsPanel = new Panel();
			fieldsPanel.Dock = DockStyle.Fill;
			fieldsPanel.AutoScroll = true;
			Panel bottom = new Panel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 38;
			okBtn = new Button();
			okBtn.Text = "OK";
			okBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			okBtn.Click += okBtn_Click;
			cancelBtn = new Button();
			cancelBtn.Text = "Отмена";
			cancelBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cancelBtn.DialogResult = DialogResult.Cancel;
			bottom.Controls.Add(okBtn);
			bottom.Controls.Add(cancelBtn);
			Controls.Add(fieldsPanel);
			Controls.Add(bottom);
			ClientSize = new Size(420, 120);
			// The buttons sit 162 and 81 pixels left of the right edge, at x 258 and 339 for the
			// 420-pixel width; their right anchors keep that distance when setGrid resizes the
			// form.
			okBtn.Location = new Point(ClientSize.Width - 162, 8);
			cancelBtn.Location = new Point(ClientSize.Width - 81, 8);
			CancelButton = cancelBtn;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Строка таблицы";
		}

		/// <summary>
		/// Построить поля по столбцам таблицы и заполнить их значениями строки
		/// </summary>
		public void setGrid(CourierGridView grid, DataGridViewRow row)
		{
			this.row = row;
			fieldsPanel.Controls.Clear();
			columnsTextBoxList.Clear();
			// Patterns are taken one per line of CheckPattern, matched by column index. For
			// "A\r\n\r\nB", column 0 gets A, column 1 none (empty line), column 2 gets B, and any
			// further columns get none.
			string[] patterns = String.IsNullOrEmpty(grid.CheckPattern) ? new string[0]
				: grid.CheckPattern.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			int y = 8;
			for (int i = 0; i < grid.Columns.Count; i++)
			{
				Label l = new Label();
				l.Text = grid.Columns[i].HeaderText;
				l.Location = new Point(8, y + 3);
				l.Size = new Size(140, 13);
				CourierTextBox tb = new CourierTextBox();
				tb.Description = grid.Columns[i].HeaderText;
				tb.CheckPattern = i < patterns.Length && patterns[i] != "" ? patterns[i] : null;
				tb.Location = new Point(150, y);
				tb.Size = new Size(255, 20);
				object v = row.Cells[i].Value;
				tb.Text = v == null ? "" : v.ToString();
				fieldsPanel.Controls.Add(l);
				fieldsPanel.Controls.Add(tb);
				columnsTextBoxList.Add(tb);
				y += 26;
			}
			// Each column takes 26 pixels starting at y = 8, so y ends at 8 + 26n. Three columns
			// give y = 86 and a client height of 86 + 8 margin + 38 for the bottom panel = 132.
			ClientSize = new Size(420, y + 8 + 38);
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
			List<string> errors = new List<string>();
			foreach (Control c in columnsTextBoxList)
			{
				ICourierVisualComponent vc = c as ICourierVisualComponent;
				string err;
				// A failed check with an empty message adds nothing, so it does not stop the save.
				if (vc != null && !vc.check(out err) && !String.IsNullOrEmpty(err))
					errors.Add(err);
			}
			if (errors.Count > 0)
			{
				MessageBox.Show(this, String.Join("\r\n", errors.ToArray()), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			for (int i = 0; i < columnsTextBoxList.Count; i++)
				row.Cells[i].Value = columnsTextBoxList[i].Text;
			DialogResult = DialogResult.OK;
		}
	}
}
