/*
 * Shows a document's bytes as editable text in a modal dialog and returns the edited text
 * re-encoded as bytes. edit decodes the content and opens the dialog. The Check and Save buttons
 * both encode the current text and pass it to the virtual checkDocument, which always passes in
 * this class. Subclasses can report errors through fillErrorsList, which shows the errors panel
 * only when it has rows; double-clicking a row moves the caret to that error. Save stores the
 * bytes in result before closing with OK, and edit returns them only for that outcome.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.rennefen.mns.formatchecker.intf;
using Courier.NET.DB;

namespace Courier.NET.JK
{
	/// <summary>
	/// Редактор текста документа: текст в MsgTextBox, под ним список ошибок проверки
	/// (нижняя панель splitContainer1 скрыта, пока ошибок нет). Сохранение идет только после
	/// checkDocument (наследники проверяют содержимое плагином проверки документа).
	/// </summary>
	public class EditTextForm : Form
	{
		protected CourierDocument doc;
		/// <summary>
		/// The same encoding decodes the content in edit and encodes the text in Check and Save, so
		/// the bytes round-trip through one code page.
		/// </summary>
		protected Encoding encoding = Encoding.GetEncoding(1251);
		protected SplitContainer splitContainer1;
		public TextBox MsgTextBox;
		protected ListView errorsListView;
		/// <summary>
		/// Set only by okBtn_Click, and cleared in edit so bytes from an earlier run of the dialog
		/// are never returned.
		/// </summary>
		private byte[] result;

		public EditTextForm()
		{
			Size = new Size(660, 560);
			StartPosition = FormStartPosition.CenterParent;
			// The errors panel starts collapsed; only fillErrorsList opens it.
			splitContainer1 = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, Panel2Collapsed = true };
			MsgTextBox = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true };
			errorsListView = new ListView() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
			errorsListView.Columns.Add("Стр.", 50);
			errorsListView.Columns.Add("Поз.", 50);
			errorsListView.Columns.Add("Ошибка", 520);
			errorsListView.DoubleClick += errorsListView_DoubleClick;
			splitContainer1.Panel1.Controls.Add(MsgTextBox);
			splitContainer1.Panel2.Controls.Add(errorsListView);
			Panel buttons = new Panel() { Dock = DockStyle.Bottom, Height = 40 };
			Button checkBtn = new Button() { Text = "Проверить", Width = 90, Location = new Point(10, 8) };
			checkBtn.Click += (s, e) => {
				// Checking never saves or closes the form. A message appears only on success; any
				// display of failures is left to checkDocument.
				if (checkDocument(encoding.GetBytes(MsgTextBox.Text)))
					MessageBox.Show(this, "Ошибок не обнаружено", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			};
			Button okBtn = new Button() { Text = "Сохранить", Width = 90, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			okBtn.Location = new Point(buttons.Width - 190, 8);
			okBtn.Click += okBtn_Click;
			// Closes the dialog with Cancel, so edit returns null.
			Button cancelBtn = new Button() { Text = "Отмена", Width = 90, Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
			cancelBtn.Location = new Point(buttons.Width - 96, 8);
			buttons.Controls.AddRange(new Control[] { checkBtn, okBtn, cancelBtn });
			Controls.Add(splitContainer1);
			Controls.Add(buttons);
			CancelButton = cancelBtn;
		}

		/// <summary>
		/// Редактировать содержимое документа
		/// </summary>
		/// <returns>новое содержимое или null при отказе</returns>
		public virtual byte[] edit(CourierDocument document, byte[] content)
		{
			// Kept for subclasses' checkDocument; the base class only stores it.
			doc = document;
			MsgTextBox.Text = encoding.GetString(content);
			result = null;
			// Any outcome other than OK, including closing the window, returns null even if result
			// was set.
			return ShowDialog() == DialogResult.OK ? result : null;
		}

		/// <summary>
		/// Проверка содержимого перед сохранением; наследники показывают ошибки (fillErrorsList)
		/// </summary>
		public virtual bool checkDocument(byte[] content)
		{
			// Always passing means Save in the base form never asks the user to confirm.
			return true;
		}

		protected void fillErrorsList(List<IMNSFormatError> errors)
		{
			errorsListView.BeginUpdate();
			errorsListView.Items.Clear();
			// A null list is treated like an empty one: the rows are cleared and the panel
			// collapses.
			if (errors != null)
				foreach (IMNSFormatError err in errors) {
					ListViewItem it = new ListViewItem(err.getErrorLine().ToString());
					it.SubItems.Add(err.getErrorCol().ToString());
					it.SubItems.Add(err.getErrorDesc());
					// The error object is kept in Tag so that a double-click can read its position
					// again.
					it.Tag = err;
					errorsListView.Items.Add(it);
				}
			errorsListView.EndUpdate();
			splitContainer1.Panel2Collapsed = errorsListView.Items.Count == 0;
		}

		private void errorsListView_DoubleClick(object sender, EventArgs e)
		{
			if (errorsListView.SelectedItems.Count == 0) return;
			IMNSFormatError err = (IMNSFormatError)errorsListView.SelectedItems[0].Tag;
			int line = err.getErrorLine() - 1;
			// Errors that point outside the current text are ignored, for example after the user
			// has deleted lines.
			if (line < 0 || line >= MsgTextBox.Lines.Length) return;
			int pos = MsgTextBox.GetFirstCharIndexFromLine(line) + Math.Max(0, err.getErrorCol() - 1);
			// Clamping to TextLength keeps Select in range when the column runs past the end of
			// the text.
			MsgTextBox.Select(Math.Min(pos, MsgTextBox.TextLength), 0);
			MsgTextBox.ScrollToCaret();
			MsgTextBox.Focus();
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
			byte[] content = encoding.GetBytes(MsgTextBox.Text);
			// checkDocument always runs first, and the question appears only when it fails.
			// Answering No leaves the form open so the errors can be fixed.
			if (!checkDocument(content) &&
			    MessageBox.Show(this, "Документ содержит ошибки. Сохранить его?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				return;
			result = content;
			// Setting DialogResult closes the modal dialog, and edit then returns result.
			DialogResult = DialogResult.OK;
		}
	}
}
