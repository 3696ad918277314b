/*
 * Shows the progress of a server exchange session. The exchange code writes to the public label,
 * both progress bars and the log list, and polls the static isCancelPressed flag. The Cancel
 * button sets that flag only after the user confirms. While the static isExchangeRunning flag is
 * set, the form refuses to close when the user tries to close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.GUI;

namespace Courier.NET.standard_actions
{
	/// <summary>
	/// Окно сессии обмена с сервером: текущее действие, ход передачи сообщения и всей сессии, лог обмена, отмена.
	/// Отмену читает цикл обмена через isCancelPressed.
	/// </summary>
	public class MailExchangeForm : Form
	{
		/// <summary>Пользователь прервал обмен</summary>
		public static bool isCancelPressed = false;
		/// <summary>Сессия обмена идет</summary>
		public static bool isExchangeRunning = false;

		public Label StatusLabel;
		public ProgressBar CurrentProggressBar;
		public ProgressBar TotalProgressBar;
		public ListView LogList;
		private Button cancelButton;

		public MailExchangeForm()
		{
			InitializeComponent();
			// состояние обмена выводится через BeginInvoke и тогда, когда окно не показывается (проверка ящика)
			CreateHandle();
		}

		private void InitializeComponent()
		{
			StatusLabel = new Label();
			CurrentProggressBar = new ProgressBar();
			TotalProgressBar = new ProgressBar();
			LogList = new ListView();
			cancelButton = new Button();
			SuspendLayout();

			StatusLabel.Location = new Point(12, 9);
			StatusLabel.Size = new Size(496, 20);
			StatusLabel.Text = "Соединение...";

			CurrentProggressBar.Location = new Point(12, 32);
			CurrentProggressBar.Size = new Size(496, 16);

			TotalProgressBar.Location = new Point(12, 54);
			TotalProgressBar.Size = new Size(496, 16);

			LogList.Location = new Point(12, 78);
			LogList.Size = new Size(496, 190);
			LogList.View = View.Details;
			LogList.HeaderStyle = ColumnHeaderStyle.None;
			LogList.FullRowSelect = true;
			LogList.Columns.Add("Время", 60);
			LogList.Columns.Add("Событие", 420);

			cancelButton.Location = new Point(408, 276);
			cancelButton.Size = new Size(100, 25);
			cancelButton.Text = "Прервать";
			cancelButton.Click += new EventHandler(cancelButton_Click);

			ClientSize = new Size(520, 312);
			Controls.Add(StatusLabel);
			Controls.Add(CurrentProggressBar);
			Controls.Add(TotalProgressBar);
			Controls.Add(LogList);
			Controls.Add(cancelButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Обмен с сервером";
			FormClosing += new FormClosingEventHandler(MailExchangeForm_FormClosing);
			ResumeLayout(false);
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (GenericArmGUI.getInstance().showConfirmDlg("Прервать обмен с сервером?"))
			{
				// The flag is static, so the exchange loop sees it without holding a reference to
				// this form; disabling the button stops a second confirmation prompt.
				isCancelPressed = true;
				cancelButton.Enabled = false;
			}
		}

		private void MailExchangeForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// пока идет обмен, окно закрывает только сама сессия
			if (isExchangeRunning && e.CloseReason == CloseReason.UserClosing) e.Cancel = true;
		}
	}
}
