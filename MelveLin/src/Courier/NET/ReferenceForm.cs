/*
 * Displays the entries of one reference category for single selection, multiple selection, or
 * viewing and editing. Each show method first calls loadEntries, which reads the column layout
 * from references.xml and fetches the entries (the SQL Filter is applied by the reference store,
 * then clientFilter in memory). It then sets the list mode and calls fillList, which rebuilds the
 * rows from the cached entries using the search text and check marks. makeItem builds each row
 * from the configured columns, or from the key and value, and keeps the entry in Tag. In view
 * mode, the Add and Change buttons call editEntry, which saves through the entry and fetches the
 * entries again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET
{
	/// <summary>
	/// Окно справочника: просмотр записей категории CategoryName (с добавлением и изменением записей), выбор одной или нескольких
	/// </summary>
	public class ReferenceForm : Form
	{
		private CourierEngine engine;
		private ListView list;
		private Button okButton;
		private Button cancelButton;
		private TextBox searchBox;
		/// <summary>
		/// Cache of the fetched entries. The search box filters this list in memory, so typing
		/// never queries the store again.
		/// </summary>
		private List<CourierRefEntry> entries = new List<CourierRefEntry>();
		private Panel bottom;
		/// <summary>Колонки записей категории (config/references.xml); null - категория не описана: ключ (Код) и значение</summary>
		private List<XmlElement> columns;

		public string CategoryName { get; set; }
		/// <summary>SQL-условие отбора записей</summary>
		public string Filter { get; set; }
		/// <summary>Отбор записей на стороне клиента</summary>
		public Func<CourierRefEntry, bool> clientFilter { get; set; }
		public string NoRecordsWarningMsg { get; set; }

		public CourierEngine Engine {
			// Without an explicitly set engine, the shared CourierEngine.Instance is used.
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
			// Null tells fillList to keep the rows that are currently checked.
			searchBox.TextChanged += (s, e) => fillList(null);
			list = new ListView();
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.HideSelection = false;
			list.Columns.Add("Код", 120);
			list.Columns.Add("Значение", 480);
			list.DoubleClick += (s, e) => {
				// The OK button is hidden only in showViewDialog, so there a double-click edits
				// the entry. In single-select mode it accepts the dialog, and in checkbox mode it
				// does nothing here.
				if (!okButton.Visible && list.SelectedItems.Count > 0) editEntry((CourierRefEntry)list.SelectedItems[0].Tag);
				else if (!list.CheckBoxes && list.SelectedItems.Count > 0) { DialogResult = DialogResult.OK; }
			};
			bottom = new Panel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 40;
			// The panel gets the form's width before the buttons are positioned, so their right
			// anchors measure from the form's right edge.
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

		private void fetchEntries()
		{
			// A missing engine, a missing reference store or a null result each produce an empty
			// list instead of an exception. A null Filter is passed as an empty string.
			entries = Engine == null || Engine.Reference == null ? new List<CourierRefEntry>()
				: (Engine.Reference.getAllEntries(CategoryName, Filter ?? "", "REF_KEY") ?? new List<CourierRefEntry>());
			// The client filter only narrows what the store returned.
			if (clientFilter != null) entries = entries.FindAll(e => clientFilter(e));
		}

		private bool loadEntries()
		{
			loadColumns();
			fetchEntries();
			// An empty category stops the dialog only when a warning message is set; otherwise an
			// empty list is shown.
			if (entries.Count == 0 && !String.IsNullOrEmpty(NoRecordsWarningMsg)) {
				MessageBox.Show(NoRecordsWarningMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			// The title is replaced only while it is still the default. This keeps a Title taken
			// from references.xml by loadColumns, or a title set by the caller.
			if (Text == "Справочник") Text = "Справочник: " + CategoryName;
			return true;
		}

		private void fillList(HashSet<string> selected)
		{
			// An explicit set replaces the current check marks. With null, the checked keys are
			// collected first, because Items.Clear discards the check state.
			HashSet<string> marked = selected ?? new HashSet<string>();
			if (selected == null)
				foreach (ListViewItem it in list.CheckedItems) marked.Add(((CourierRefEntry)it.Tag).Key);
			string s = searchBox.Text.Trim();
			list.BeginUpdate();
			list.Items.Clear();
			foreach (CourierRefEntry e in entries) {
				ListViewItem item = makeItem(e);
				// The search text matches key, value and every cell text joined with spaces, as a
				// case-insensitive substring. Searching "abc" keeps an entry whose second column
				// reads "XABCY".
				string text = e.Key + " " + e.Value;
				foreach (ListViewItem.ListViewSubItem si in item.SubItems) text += " " + si.Text;
				if (s != "" && text.IndexOf(s, StringComparison.OrdinalIgnoreCase) < 0) continue;
				item.Checked = marked.Contains(e.Key);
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
			// Pressing OK with no row selected also returns null.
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
			// Only the keys in preselected start checked, because an empty set is passed instead
			// of null.
			fillList(preselected ?? new HashSet<string>());
			if (ShowDialog() != DialogResult.OK) return null;
			List<CourierRefEntry> res = new List<CourierRefEntry>();
			foreach (ListViewItem it in list.Items)
				if (it.Checked) res.Add((CourierRefEntry)it.Tag);
			// When nothing is checked, the highlighted rows are returned, so picking a row and
			// pressing OK without checking it still gives a result.
			if (res.Count == 0)
				foreach (ListViewItem it in list.SelectedItems) res.Add((CourierRefEntry)it.Tag);
			return res;
		}

		public void showViewDialog()
		{
			if (!loadEntries()) return;
			list.CheckBoxes = false;
			cancelButton.Text = "Закрыть";
			// Hiding OK switches the list's double-click to editing, and Cancel becomes the only
			// way to close.
			okButton.Visible = false;
			// The Add and Change buttons sit on the left of the bottom panel, and are not
			// anchored.
			Button add = new Button { Text = "Добавить...", Location = new Point(8, 8), Width = 100 };
			add.Click += (s, e) => editEntry(null);
			Button change = new Button { Text = "Изменить...", Location = new Point(114, 8), Width = 100 };
			change.Click += (s, e) => { if (list.SelectedItems.Count > 0) editEntry((CourierRefEntry)list.SelectedItems[0].Tag); };
			bottom.Controls.Add(add);
			bottom.Controls.Add(change);
			fillList(null);
			ShowDialog();
		}

		/// <summary>
		/// Колонки категории из config/references.xml: Category Name="категория", в ней Column Name="колонка" (Key="True" - колонка
		/// ключа записи, Value="True" - ее значения); значения колонок записи - в ее дополнительных данных
		/// </summary>
		private void loadColumns()
		{
			// Reset first so a previous category's layout never carries over. A missing file or
			// category leaves the default Key/Value columns.
			columns = null;
			string file = Path.Combine(Program.ConfigDir, "references.xml");
			if (!File.Exists(file)) return;
			XmlDocument x = new XmlDocument();
			x.Load(file);
			foreach (XmlElement cat in x.DocumentElement.SelectNodes("Category")) {
				// If several Category elements carry this name, the last one wins, because columns
				// is recreated for each.
				if (cat.GetAttribute("Name") != CategoryName) continue;
				columns = new List<XmlElement>();
				foreach (XmlElement c in cat.SelectNodes("Column")) columns.Add(c);
				if (Text == "Справочник" && cat.GetAttribute("Title") != "") Text = "Справочник: " + cat.GetAttribute("Title");
			}
			if (columns == null) return;
			list.Columns.Clear();
			// The 600 px are split evenly: three columns get 200 px each.
			foreach (XmlElement c in columns) list.Columns.Add(c.GetAttribute("Name"), 600 / columns.Count);
		}

		private ListViewItem makeItem(CourierRefEntry e)
		{
			// The first configured column becomes the row text and the others become subitems.
			// Without a configuration, the row shows the key, and the value is Value, Val2 and
			// Val3 joined and trimmed.
			ListViewItem item = new ListViewItem(columns == null ? e.Key : e.getColumnValue(columns[0].GetAttribute("Name")));
			if (columns == null) item.SubItems.Add((e.Value + " " + e.Val2 + " " + e.Val3).Trim());
			else for (int i = 1; i < columns.Count; i++) item.SubItems.Add(e.getColumnValue(columns[i].GetAttribute("Name")));
			item.Tag = e;
			// The plugin can change the row's look after it is built.
			if (Plugin != null) Plugin.highlightItem(item, e);
			return item;
		}

		/// <summary>
		/// Добавление (entry = null) или изменение записи в окне с полем на колонку; запись проверяет плагин справочника
		/// (customCheckEntry), затем она сохраняется и список перечитывается
		/// </summary>
		private void editEntry(CourierRefEntry entry)
		{
			bool isNew = entry == null;
			// A new entry is bound to the engine's reference store and to this category, so insert
			// writes it to the right place.
			if (isNew) entry = new CourierRefEntry(Engine == null ? null : Engine.Reference) { category = CategoryName };
			List<string> names = new List<string>();
			if (columns == null) names.AddRange(new[] { "Код", "Значение" });
			else foreach (XmlElement c in columns) names.Add(c.GetAttribute("Name"));
			using (Form f = new Form()) {
				f.Text = (isNew ? "Новая запись: " : "Изменение записи: ") + Text;
				f.StartPosition = FormStartPosition.CenterParent;
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.MinimizeBox = f.MaximizeBox = false;
				// Each field takes 28 px, plus 56 px for the buttons. Two fields give a client
				// height of 112 px.
				f.ClientSize = new Size(420, names.Count * 28 + 56);
				List<TextBox> boxes = new List<TextBox>();
				for (int i = 0; i < names.Count; i++) {
					f.Controls.Add(new Label { Text = names[i] + ":", Left = 10, Top = 13 + i * 28, Width = 120 });
					TextBox tb = new TextBox { Name = names[i], Left = 135, Top = 10 + i * 28, Width = 275 };
					// Without a configuration, the first box edits the key and the second edits
					// the value.
					tb.Text = columns == null ? (i == 0 ? entry.Key : entry.Value) : entry.getColumnValue(names[i]);
					boxes.Add(tb);
					f.Controls.Add(tb);
				}
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 250, Top = f.ClientSize.Height - 34, Width = 75 };
				Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 335, Top = f.ClientSize.Height - 34, Width = 75 };
				f.Controls.Add(ok);
				f.Controls.Add(cancel);
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				// The loop reopens the same dialog after the plugin rejects an entry, and the
				// typed values stay in the boxes. Cancel leaves the loop without saving.
				while (f.ShowDialog(this) == DialogResult.OK) {
					if (columns == null) {
						entry.Key = boxes[0].Text.Trim();
						entry.Value = boxes[1].Text.Trim();
					} else {
						// With configured columns, every field is stored in ExtData as a Column
						// child named after its column. Only the children are stored, not the R
						// wrapper. Key and Value come from the columns flagged "True"; when no
						// column is flagged, they keep their earlier values.
						XmlDocument x = new XmlDocument();
						XmlElement ext = x.CreateElement("R");
						for (int i = 0; i < columns.Count; i++) {
							XmlElement c = x.CreateElement("Column");
							c.SetAttribute("Name", names[i]);
							c.InnerText = boxes[i].Text.Trim();
							ext.AppendChild(c);
							if (columns[i].GetAttribute("Key") == "True") entry.Key = c.InnerText;
							if (columns[i].GetAttribute("Value") == "True") entry.Value = c.InnerText;
						}
						entry.ExtData = ext.InnerXml;
					}
					string error;
					// The check runs after the new values are written into the entry object, so a
					// rejected entry is already modified in memory.
					if (Plugin != null && !Plugin.customCheckEntry(entry, out error)) {
						MessageBox.Show(error, f.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						continue;
					}
					if (isNew) entry.insert();
					else entry.update();
					break;
				}
			}
			// и после отказа: запись в списке - такой, как в справочнике
			fetchEntries();
			fillList(null);
		}

		/// <summary>
		/// Запись, добавленная в справочник при открытом окне: в конец списка
		/// </summary>
		public ListViewItem addEntryItem(CourierRefEntry e)
		{
			// The row is appended without applying the search text or restoring check marks.
			// Because the entry is also added to the cache, the next fillList rebuilds it like any
			// other.
			entries.Add(e);
			ListViewItem item = makeItem(e);
			list.Items.Add(item);
			return item;
		}

		/// <summary>
		/// Плагин справочника категории (подсветка записей, свои кнопки панели)
		/// </summary>
		public MelveLin.engine.ReferencePluginBase Plugin { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			// The toolbar is created only when the plugin defines buttons.
			if (Plugin != null && Plugin.CustomButtons.Count > 0)
			{
				ToolStrip bar = new ToolStrip();
				foreach (MelveLin.engine.ReferenceToolbarButton b in Plugin.CustomButtons)
				{
					ToolStripButton btn = new ToolStripButton(b.Title);
					// If the icon fails to load, the button keeps its text and no image.
					try { btn.Image = MelveLin.GUI.GenericArmGUI.iconsCache.getIcon(b.iconName, 16); } catch { }
					// Each handler captures its own action from the button description.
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
