/*
 * Modal import dialog that the import plugin fills before showing and reads after OK. The file
 * name box is read-only until "Изменить" unlocks it. Recipient changes are forwarded to the plugin
 * as they happen. The print form link calls back into the plugin, with errors shown in a message
 * box. OK closes the dialog only after the recipient and file name checks pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Courier.NET.engine
{
	/// <summary>
	/// Диалог импорта файла: имя файла в хранилище, получатель, описание документа, начало содержимого
	/// и результат форматного контроля. Плагин импорта заполняет поля до показа и читает их после OK.
	/// </summary>
	public class DefaultImportDocForm : Form
	{
		public DefaultImportDocPlugin plugin;
		public GroupBox FileInfoPanel;
		public TextBox FileNameBox;
		public Button EditFileNameBtn;
		public ComboBox RcptBox;
		public Label AutoRcptInfoLabel;
		public TextBox SubjectBox;
		public TextBox MsgTextBox;
		public Label flkResultLabel;
		public LinkLabel previewDocLabel;
		public LinkLabel checkWithTesterLink;
		public CheckBox CheckComplectBox;
		private LinkLabel viewFormLink;

		public DefaultImportDocForm()
		{
			Text = "Импорт файла";
			Size = new Size(640, 560);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;

			FileInfoPanel = new GroupBox() { Text = "Файл", Dock = DockStyle.Top, Width = ClientSize.Width, Height = 150 };
			Label l1 = new Label() { Text = "Имя в хранилище:", Location = new Point(10, 24), AutoSize = true };
			FileNameBox = new TextBox() { Location = new Point(130, 21), Width = 380, ReadOnly = true, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			EditFileNameBtn = new Button() { Text = "Изменить", Location = new Point(520, 19), Width = 90, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			// The plugin's file name can only be edited after this button is pressed.
			EditFileNameBtn.Click += (s, e) => { FileNameBox.ReadOnly = false; FileNameBox.Focus(); };
			Label l2 = new Label() { Text = "Получатель:", Location = new Point(10, 54), AutoSize = true };
			// DropDownList allows choosing only from the items the plugin put in.
			RcptBox = new ComboBox() { Location = new Point(130, 51), Width = 480, DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			// The plugin may still be null while the form is being filled, so the event is ignored
			// then.
			RcptBox.SelectedIndexChanged += (s, e) => { if (plugin != null) plugin.onSelectedRecipientChanged(RcptBox.SelectedIndex); };
			AutoRcptInfoLabel = new Label() { Text = "Получатель определен по содержимому файла", Location = new Point(130, 75), AutoSize = true, ForeColor = Color.Gray, Visible = false };
			Label l3 = new Label() { Text = "Описание:", Location = new Point(10, 98), AutoSize = true };
			SubjectBox = new TextBox() { Location = new Point(130, 95), Width = 480, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			CheckComplectBox = new CheckBox() { Text = "Проверять комплектность пачек", Location = new Point(130, 122), AutoSize = true, Visible = false };
			FileInfoPanel.Controls.AddRange(new Control[] { l1, FileNameBox, EditFileNameBtn, l2, RcptBox, AutoRcptInfoLabel, l3, SubjectBox, CheckComplectBox });

			MsgTextBox = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

			Panel bottom = new Panel() { Dock = DockStyle.Bottom, Width = ClientSize.Width, Height = 66 };
			flkResultLabel = new Label() { Location = new Point(10, 6), AutoSize = true, Visible = false };
			previewDocLabel = new LinkLabel() { Text = "Печатная форма", Location = new Point(10, 40), AutoSize = true };
			previewDocLabel.LinkClicked += (s, e) => showPrintForm();
			// A second reference to the same link, used by SetEnableViewFormLink to show or hide
			// it.
			viewFormLink = previewDocLabel;
			checkWithTesterLink = new LinkLabel() { Text = "Проверить программой-тестером", Location = new Point(140, 40), AutoSize = true, Visible = false };
			Button ok = new Button() { Text = "Импорт", Width = 90, Location = new Point(420, 36), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			ok.Click += ok_Click;
			// With CancelButton set below, both this button and Esc close the dialog with Cancel
			// and no checks.
			Button cancel = new Button() { Text = "Отмена", Width = 90, Location = new Point(520, 36), Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
			bottom.Controls.AddRange(new Control[] { flkResultLabel, previewDocLabel, checkWithTesterLink, ok, cancel });

			// The Fill control is added before the docked panels; WinForms docks the later-added
			// controls first, so the text box takes only the space left between the top and bottom
			// panels.
			Controls.Add(MsgTextBox);
			Controls.Add(FileInfoPanel);
			Controls.Add(bottom);
			CancelButton = cancel;
		}

		/// <summary>
		/// Доступна ли ссылка на печатную форму документа
		/// </summary>
		public bool SetEnableViewFormLink {
			set { viewFormLink.Visible = value; }
		}

		private void showPrintForm()
		{
			if (plugin == null) return;
			try {
				// Passes the name as currently typed, which may differ from the plugin's own after
				// editing.
				plugin.showPrintForm(FileNameBox.Text, plugin.getFileContent());
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ok_Click(object sender, EventArgs e)
		{
			// A recipient is required only when the plugin offered any; with an empty list the
			// check is skipped.
			if (RcptBox.Items.Count > 0 && RcptBox.SelectedIndex < 0) {
				MessageBox.Show(this, "Выберите получателя документа", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A name of only spaces counts as empty.
			if (FileNameBox.Text.Trim().Length == 0) {
				MessageBox.Show(this, "Не указано имя файла", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Setting DialogResult closes the modal dialog; the early returns above leave it open.
			DialogResult = DialogResult.OK;
		}
	}
}
