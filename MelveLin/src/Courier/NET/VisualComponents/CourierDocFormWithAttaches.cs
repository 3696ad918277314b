/*
 * Adds an attachments group, docked at the bottom, to the document form. Add lets the user pick
 * several files and skips any whose name is already listed. Delete removes the selected rows. Rows
 * added here keep the full file path in Tag and show it in the location column.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Форма документа ФНС с приложениями: список файлов AttListView (имя, путь или "[В Хранилище]",
	/// тип вложения); Tag строки - путь к новому файлу или Id уже сохраненного вложения.
	/// </summary>
	public class CourierDocFormWithAttaches : CourierExtDocForm
	{
		public ListView AttListView;
		protected GroupBox attGroupBox;

		public CourierDocFormWithAttaches()
		{
			// Nothing is built while plugins are loading, so AttListView and attGroupBox stay null
			// in that case.
			if (MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) return;
			attGroupBox = new GroupBox() { Text = "Приложения", Dock = DockStyle.Bottom, Height = 140 };
			AttListView = new ListView() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
			AttListView.Columns.Add("Файл", 220);
			AttListView.Columns.Add("Расположение", 300);
			AttListView.Columns.Add("Тип", 100);
			FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Right, Width = 110, FlowDirection = FlowDirection.TopDown };
			Button addBtn = new Button() { Text = "Добавить...", Width = 100 };
			addBtn.Click += addBtn_Click;
			Button delBtn = new Button() { Text = "Удалить", Width = 100 };
			delBtn.Click += (s, e) => {
				foreach (ListViewItem it in AttListView.SelectedItems) it.Remove();
			};
			buttons.Controls.Add(addBtn);
			buttons.Controls.Add(delBtn);
			attGroupBox.Controls.Add(AttListView);
			attGroupBox.Controls.Add(buttons);
			Controls.Add(attGroupBox);
			// Bringing the group to the front docks it after the form's other bottom-docked
			// controls, so it sits above them.
			attGroupBox.BringToFront();
		}

		private void addBtn_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog() { Multiselect = true, Title = "Выберите файлы приложений" }) {
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				foreach (string fn in dlg.FileNames) {
					string name = Path.GetFileName(fn);
					bool exists = false;
					// Names are compared case-insensitively, without the folder. Two files with
					// the same name from different folders are rejected.
					foreach (ListViewItem it in AttListView.Items)
						if (String.Equals(it.Text, name, StringComparison.OrdinalIgnoreCase)) exists = true;
					if (exists) {
						MessageBox.Show(this, "Файл с именем " + name + " уже приложен", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						continue;
					}
					ListViewItem lvi = AttListView.Items.Add(name);
					lvi.SubItems.Add(fn);
					lvi.SubItems.Add("приложение");
					// New files keep their full path as Tag.
					lvi.Tag = fn;
				}
			}
		}
	}
}
