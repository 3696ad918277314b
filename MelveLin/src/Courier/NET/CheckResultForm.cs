/*
 * Dialog showing the checked file's text above a list of format errors, with Continue/Cancel
 * buttons at the bottom. Each list item keeps its error in Tag. A double-click selects the error's
 * line in the text box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.rennefen.mns.formatchecker.intf;

namespace Courier.NET
{
	/// <summary>
	/// Результат проверки файла: текст файла и список ошибок (двойной щелчок по ошибке - к ее строке);
	/// ОК - продолжить, несмотря на ошибки, Отмена - отказаться
	/// </summary>
	public class CheckResultForm : Form
	{
		protected TextBox fileTextBox;
		protected ListView errorsListView;

		public CheckResultForm(string fileContent, List<IMNSFormatError> errors)
		{
			Text = "Результат проверки";
			Size = new Size(700, 560);
			StartPosition = FormStartPosition.CenterParent;
			fileTextBox = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = fileContent ?? "" };
			errorsListView = new ListView() { Dock = DockStyle.Bottom, Height = 180, View = View.Details, FullRowSelect = true };
			errorsListView.Columns.Add("Стр.", 50);
			errorsListView.Columns.Add("Поз.", 50);
			errorsListView.Columns.Add("Ошибка", 560);
			if (errors != null)
				foreach (IMNSFormatError e in errors)
				{
					// The line and position numbers are shown as the checker returns them; the
					// double-click handler treats the line as 1-based.
					ListViewItem it = new ListViewItem(new string[] { e.getErrorLine().ToString(), e.getErrorCol().ToString(), e.getErrorDesc() });
					it.Tag = e;
					errorsListView.Items.Add(it);
				}
			errorsListView.DoubleClick += errorsListView_DoubleClick;
			Panel buttons = new Panel() { Dock = DockStyle.Bottom, Height = 40 };
			// The positions come from ClientSize after Size is set; the right anchor keeps both
			// buttons at the right edge on resize.
			Button okBtn = new Button() { Text = "Продолжить", Width = 100, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(ClientSize.Width - 220, 8) };
			Button cancelBtn = new Button() { Text = "Отмена", Width = 100, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(ClientSize.Width - 110, 8) };
			buttons.Controls.Add(okBtn);
			buttons.Controls.Add(cancelBtn);
			// The add order matters for docking: the last added control docks first. The button
			// panel therefore takes the very bottom, the error list sits above it, and the text
			// fills the rest.
			Controls.Add(fileTextBox);
			Controls.Add(errorsListView);
			Controls.Add(buttons);
			AcceptButton = okBtn;
			CancelButton = cancelBtn;
		}

		private void errorsListView_DoubleClick(object sender, EventArgs e)
		{
			if (errorsListView.SelectedItems.Count == 0) return;
			int line = (errorsListView.SelectedItems[0].Tag as IMNSFormatError).getErrorLine() - 1;
			if (line < 0 || line >= fileTextBox.Lines.Length) return;
			fileTextBox.Focus();
			// Selects the whole line; the error position is not used.
			fileTextBox.Select(fileTextBox.GetFirstCharIndexFromLine(line), fileTextBox.Lines[line].Length);
			fileTextBox.ScrollToCaret();
		}
	}
}
