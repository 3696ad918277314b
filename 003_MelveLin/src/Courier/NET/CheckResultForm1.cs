using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.rennefen.mns.formatchecker.intf;

namespace Courier.NET
{
	/// <summary>
	/// Результат форматно-логического контроля файла: текст файла и список ошибок (двойной щелчок
	/// по ошибке переводит к ее строке). "Продолжить" (OK) - продолжить, несмотря на ошибки.
	/// </summary>
	public class CheckResultForm1 : Form
	{
		private TextBox fileTextBox;
		private ListView errorsListView;

		public CheckResultForm1(string fileContent, List<IMNSFormatError> errors)
		{
			Text = "Результаты проверки";
			Size = new Size(700, 560);
			StartPosition = FormStartPosition.CenterParent;
			fileTextBox = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = fileContent };
			errorsListView = new ListView() { Dock = DockStyle.Bottom, Height = 180, View = View.Details, FullRowSelect = true };
			errorsListView.Columns.Add("Стр.", 50);
			errorsListView.Columns.Add("Поз.", 50);
			errorsListView.Columns.Add("Ошибка", 560);
			if (errors != null)
				foreach (IMNSFormatError err in errors)
				{
					ListViewItem it = new ListViewItem(err.getErrorLine().ToString());
					it.SubItems.Add(err.getErrorCol().ToString());
					it.SubItems.Add(err.getErrorDesc());
					it.Tag = err;
					errorsListView.Items.Add(it);
				}
			errorsListView.DoubleClick += delegate
			{
				if (errorsListView.SelectedItems.Count == 0) return;
				int line = ((IMNSFormatError)errorsListView.SelectedItems[0].Tag).getErrorLine() - 1;
				if (line < 0 || line >= fileTextBox.Lines.Length) return;
				fileTextBox.Select(fileTextBox.GetFirstCharIndexFromLine(line), 0);
				fileTextBox.ScrollToCaret();
			};
			Panel buttons = new Panel() { Dock = DockStyle.Bottom, Height = 40 };
			Button okBtn = new Button() { Text = "Продолжить", Width = 100, Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.OK };
			okBtn.Location = new Point(buttons.Width - 210, 8);
			Button cancelBtn = new Button() { Text = "Отмена", Width = 100, Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
			cancelBtn.Location = new Point(buttons.Width - 105, 8);
			buttons.Controls.AddRange(new Control[] { okBtn, cancelBtn });
			Controls.Add(fileTextBox);
			Controls.Add(errorsListView);
			Controls.Add(buttons);
			AcceptButton = okBtn;
			CancelButton = cancelBtn;
		}
	}
}
