using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET
{
	/// <summary>
	/// Окно справочника: просмотр записей категории CategoryName, выбор одной или нескольких
	/// </summary>
	public class ReferenceForm : Form
	{
		private CourierEngine engine;
		private ListView list;
		private Button okButton;
		private Button cancelButton;
		private TextBox searchBox;
		private List<CourierRefEntry> entries = new List<CourierRefEntry>();

		public string CategoryName { get; set; }
		/// <summary>SQL-условие отбора записей</summary>
		public string Filter { get; set; }
		/// <summary>Отбор записей на стороне клиента</summary>
		public Func<CourierRefEntry, bool> clientFilter { get; set; }
		public string NoRecordsWarningMsg { get; set; }

		public CourierEngine Engine {
			get { return engine ?? CourierEngine.Instance; }
			set { engine = value; }
		}

		public ReferenceForm()
		{
			Text = "Справочник";
			Size = new Size(640, 480);
			StartPosition = FormStartPosition.CenterParent;
			searchBox = new TextBox();
			searchBox.Dock = DockStyle.Top;
			searchBox.TextChanged += (s, e) => fillList(null);
			list = new ListView();
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.HideSelection = false;
			list.Columns.Add("Код", 120);
			list.Columns.Add("Значение", 480);
			list.DoubleClick += (s, e) => { if (!list.CheckBoxes && list.SelectedItems.Count > 0) { DialogResult = DialogResult.OK; } };
			Panel bottom = new Panel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 40;
			bottom.Width = ClientSize.Width; // кнопки привязаны к правому краю панели
			okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(440, 8);
			okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cancelButton = new Button();
			cancelButton.Text = "Отмена";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(530, 8);
			cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bottom.Controls.Add(okButton);
			bottom.Controls.Add(cancelButton);
			Controls.Add(list);
			Controls.Add(searchBox);
			Controls.Add(bottom);
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		private bool loadEntries()
		{
			entries = Engine == null || Engine.Reference == null ? new List<CourierRefEntry>()
				: (Engine.Reference.getAllEntries(CategoryName, Filter ?? "", "REF_KEY") ?? new List<CourierRefEntry>());
			if (clientFilter != null) entries = entries.FindAll(e => clientFilter(e));
			if (entries.Count == 0 && !String.IsNullOrEmpty(NoRecordsWarningMsg)) {
				MessageBox.Show(NoRecordsWarningMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			if (Text == "Справочник") Text = "Справочник: " + CategoryName;
			return true;
		}

		private void fillList(HashSet<string> selected)
		{
			HashSet<string> marked = selected ?? new HashSet<string>();
			if (selected == null)
				foreach (ListViewItem it in list.CheckedItems) marked.Add(((CourierRefEntry)it.Tag).Key);
			string s = searchBox.Text.Trim();
			list.BeginUpdate();
			list.Items.Clear();
			foreach (CourierRefEntry e in entries) {
				if (s != "" && (e.Key + " " + e.Value).IndexOf(s, StringComparison.OrdinalIgnoreCase) < 0) continue;
				ListViewItem item = new ListViewItem(e.Key);
				item.SubItems.Add((e.Value + " " + e.Val2 + " " + e.Val3).Trim());
				item.Tag = e;
				item.Checked = marked.Contains(e.Key);
				if (Plugin != null) Plugin.highlightItem(item, e);
				list.Items.Add(item);
			}
			list.EndUpdate();
		}

		/// <summary>
		/// Выбор одной записи; null, если окно закрыто без выбора
		/// </summary>
		public CourierRefEntry showSelectSingleDialog()
		{
			if (!loadEntries()) return null;
			list.CheckBoxes = false;
			list.MultiSelect = false;
			fillList(null);
			if (ShowDialog() != DialogResult.OK || list.SelectedItems.Count == 0) return null;
			return (CourierRefEntry)list.SelectedItems[0].Tag;
		}

		public List<CourierRefEntry> showSelectMiltipleDialog()
		{
			return showSelectMiltipleDialog(null);
		}

		/// <summary>
		/// Выбор нескольких записей (отмечаются флажками); preselected — ключи, отмеченные сразу.
		/// null, если окно закрыто без выбора.
		/// </summary>
		public List<CourierRefEntry> showSelectMiltipleDialog(HashSet<string> preselected)
		{
			if (!loadEntries()) return null;
			list.CheckBoxes = true;
			fillList(preselected ?? new HashSet<string>());
			if (ShowDialog() != DialogResult.OK) return null;
			List<CourierRefEntry> res = new List<CourierRefEntry>();
			foreach (ListViewItem it in list.Items)
				if (it.Checked) res.Add((CourierRefEntry)it.Tag);
			if (res.Count == 0)
				foreach (ListViewItem it in list.SelectedItems) res.Add((CourierRefEntry)it.Tag);
			return res;
		}

		public void showViewDialog()
		{
			if (!loadEntries()) return;
			list.CheckBoxes = false;
			cancelButton.Text = "Закрыть";
			okButton.Visible = false;
			fillList(null);
			ShowDialog();
		}

		/// <summary>
		/// Запись, добавленная в справочник при открытом окне: в конец списка
		/// </summary>
		public ListViewItem addEntryItem(CourierRefEntry e)
		{
			entries.Add(e);
			ListViewItem item = new ListViewItem(e.Key);
			item.SubItems.Add((e.Value + " " + e.Val2 + " " + e.Val3).Trim());
			item.Tag = e;
			if (Plugin != null) Plugin.highlightItem(item, e);
			list.Items.Add(item);
			return item;
		}

		/// <summary>
		/// Плагин справочника категории (подсветка записей, свои кнопки панели)
		/// </summary>
		public MelveLin.engine.ReferencePluginBase Plugin { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			if (Plugin != null && Plugin.CustomButtons.Count > 0)
			{
				ToolStrip bar = new ToolStrip();
				foreach (MelveLin.engine.ReferenceToolbarButton b in Plugin.CustomButtons)
				{
					ToolStripButton btn = new ToolStripButton(b.Title);
					try { btn.Image = MelveLin.GUI.GenericArmGUI.iconsCache.getIcon(b.iconName, 16); } catch { }
					Action act = b.ButtonAction;
					btn.Click += (s, a) => act();
					bar.Items.Add(btn);
				}
				Controls.Add(bar);
			}
			base.OnLoad(e);
		}
	}
}
