/*
 * Shows a modal picker for import files: it lists the files of a folder that match the dialog
 * filter's masks, keeps only those the plugin's parsing filter can parse and accepts, and adds the
 * filter's extra columns and a preview of the selected file. execute sets up the parsing filter,
 * masks and columns, lists the last used folder and shows the form. It then returns the full paths
 * of the selected rows. fillList rebuilds the list whenever the folder changes, through Enter, the
 * browse button or OK. One parsing filter instance is shared by listing and preview, so its state
 * always describes the file it parsed last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.GUI
{
	/// <summary>
	/// Расширенный диалог выбора файлов для импорта: показывает файлы каталога по маске фильтра,
	/// каждый файл разбирается фильтром разбора плагина (DefaultFileParsingFilter); в список попадают
	/// только подходящие плагину файлы, с дополнительными колонками фильтра и просмотром начала файла.
	/// </summary>
	public class ExtChooseFileDlg : Form
	{
		/// <summary>
		/// Налогоплательщик и КПП, от имени которого готовятся документы
		/// </summary>
		public struct NPInfo
		{
			/// <summary>
			/// Filled by GetNPList: kpp and taxcode are copied from the abonent's КПП and КодНО
			/// extended properties when the list is built.
			/// </summary>
			public CourierAbonent np;
			public string kpp;
			public string taxcode;
		}

		/// <summary>
		/// Static, so it is shared by every dialog in the process; it is stored only after an OK
		/// close, and the next execute opens there instead of the user's Personal folder.
		/// </summary>
		private static string lastDir;

		private TextBox dirBox;
		private Button browseBtn;
		private ListView fileList;
		private TextBox previewBox;
		private Button okBtn;
		private Button cancelBtn;
		/// <summary>
		/// Reused for every listed file and for the preview, so its Headers and preview reflect
		/// only the most recently parsed file.
		/// </summary>
		private DefaultFileParsingFilter parsingFilter;
		/// <summary>
		/// Wildcard masks from parseMasks; a file is listed if its name matches any of them.
		/// </summary>
		private string[] masks;

		public bool IsMultiSelect { get; set; }
		public List<string> FileNames { get; private set; }

		public ExtChooseFileDlg()
		{
			FileNames = new List<string>();
			Text = "Выберите файлы";
			Size = new Size(760, 520);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;

			// the panels get the form's width before their anchored controls are added (anchors keep the distances they are added with)
			Panel top = new Panel() { Dock = DockStyle.Top, Width = ClientSize.Width, Height = 34 };
			Label dirLabel = new Label() { Text = "Каталог:", Location = new Point(8, 10), AutoSize = true };
			dirBox = new TextBox() { Location = new Point(70, 7), Width = 560, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
			dirBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { fillList(); e.SuppressKeyPress = true; } };
			browseBtn = new Button() { Text = "Обзор...", Location = new Point(640, 5), Width = 96, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			browseBtn.Click += browseBtn_Click;
			top.Controls.AddRange(new Control[] { dirLabel, dirBox, browseBtn });

			fileList = new ListView() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
			fileList.SelectedIndexChanged += fileList_SelectedIndexChanged;
			fileList.DoubleClick += (s, e) => okBtn_Click(s, e);

			previewBox = new TextBox() { Dock = DockStyle.Bottom, Height = 120, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

			Panel bottom = new Panel() { Dock = DockStyle.Bottom, Width = ClientSize.Width, Height = 40 };
			okBtn = new Button() { Text = "Выбрать", Width = 90, Location = new Point(548, 8), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			okBtn.Click += okBtn_Click;
			cancelBtn = new Button() { Text = "Отмена", Width = 90, Location = new Point(646, 8), Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
			bottom.Controls.AddRange(new Control[] { okBtn, cancelBtn });

			// WinForms docks controls in reverse order of addition, so the Fill list added first
			// is laid out last and takes only the space left by the top panel, the preview and the
			// bottom panel.
			Controls.Add(fileList);
			Controls.Add(previewBox);
			Controls.Add(bottom);
			Controls.Add(top);
			AcceptButton = okBtn;
			CancelButton = cancelBtn;
		}

		/// <summary>
		/// Показать диалог; filter - фильтр в форме OpenFileDialog ("Описание|*.xml;*.txt")
		/// </summary>
		/// <returns>true, если файлы выбраны (FileNames)</returns>
		public bool execute(string filter, Type parsingFilterType)
		{
			// A non-null type must derive from DefaultFileParsingFilter and have a parameterless
			// constructor; null falls back to the default filter.
			return execute(filter, parsingFilterType == null ? new DefaultFileParsingFilter() : (DefaultFileParsingFilter)Activator.CreateInstance(parsingFilterType));
		}

		public bool execute(string filter, DefaultFileParsingFilter parsingFilter)
		{
			this.parsingFilter = parsingFilter ?? new DefaultFileParsingFilter();
			// The font prototype is handed over before fillList runs, so it is in place before any
			// item font is requested.
			this.parsingFilter.setItemFontPrototype(fileList.Font);
			masks = parseMasks(filter);
			// Only the default title is replaced, so a title the caller set before execute is
			// kept.
			if (Text == "Выберите файлы")
				Text = this.parsingFilter.getFileDialogTitle();
			fileList.MultiSelect = IsMultiSelect;
			fileList.Columns.Clear();
			fileList.Columns.Add("Имя файла", 240);
			fileList.Columns.Add("Изменен", 120);
			foreach (string col in this.parsingFilter.getExtraColumnNames())
				fileList.Columns.Add(col, 120);
			dirBox.Text = lastDir ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			fillList();
			// Cleared before showing, so a cancelled call leaves FileNames empty rather than
			// holding an earlier result.
			FileNames.Clear();
			if (ShowDialog() != DialogResult.OK)
				return false;
			foreach (ListViewItem it in fileList.SelectedItems)
				FileNames.Add((string)it.Tag);
			lastDir = dirBox.Text;
			// On OK, okBtn_Click has already required at least one selected row, so false normally
			// means Cancel.
			return FileNames.Count > 0;
		}

		/// <summary>
		/// Маски файлов из фильтра диалога (вторые части пар "Описание|маски")
		/// </summary>
		public static string[] parseMasks(string filter)
		{
			// Example: "Описание|*.xml;*.txt" splits into two parts, and the odd-indexed part
			// gives "*.xml" and "*.txt"; blank masks are dropped.
			List<string> res = new List<string>();
			if (!String.IsNullOrEmpty(filter)) {
				string[] parts = filter.Split('|');
				for (int i = 1; i < parts.Length; i += 2)
					foreach (string m in parts[i].Split(';'))
						if (m.Trim().Length > 0) res.Add(m.Trim());
				// A filter with no '|' is taken as a bare mask list, so "*.xml; *.txt" also yields
				// both masks.
				if (parts.Length == 1)
					res.AddRange(parts[0].Split(';').Where(m => m.Trim().Length > 0).Select(m => m.Trim()));
			}
			// An empty or all-blank filter lists every file.
			if (res.Count == 0) res.Add("*.*");
			return res.Distinct().ToArray();
		}

		/// <summary>
		/// The folder text the list was last built from; okBtn_Click compares it with the box to
		/// tell whether the list is stale.
		/// </summary>
		private string listedDir;

		private void fillList()
		{
			fileList.BeginUpdate();
			try {
				fileList.Items.Clear();
				previewBox.Text = "";
				string dir = dirBox.Text.Trim();
				// Recorded before the existence check, so a missing folder also counts as listed
				// and a second OK does not just re-list it again.
				listedDir = dir;
				if (!Directory.Exists(dir)) return;
				// Case-insensitive set, so a file that matches several masks is listed only once.
				HashSet<string> files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				// маски - без учета регистра, как в Windows (Mono сравнивает имена с учетом регистра)
				foreach (string f in Directory.GetFiles(dir))
					if (masks.Any(m => System.Text.RegularExpressions.Regex.IsMatch(Path.GetFileName(f), MelveLin.GUI.RegExHelper.WildcardToRegex(m), System.Text.RegularExpressions.RegexOptions.IgnoreCase)))
						files.Add(f);
				foreach (string f in files.OrderBy(x => x)) {
					try {
						// Files the filter cannot parse or finds unsuitable are skipped.
						// Exceptions are logged per file, so one broken file does not stop the
						// listing.
						if (!parsingFilter.parse(f) || !parsingFilter.isContentSuitable()) continue;
						ListViewItem it = new ListViewItem(Path.GetFileName(f));
						it.SubItems.Add(File.GetLastWriteTime(f).ToString("dd.MM.yyyy HH:mm"));
						foreach (string col in parsingFilter.getExtraColumnNames()) {
							string val;
							// Extra cells are looked up by column name in the filter's Headers; a
							// missing header gives an empty cell so the columns stay aligned.
							it.SubItems.Add(parsingFilter.Headers.TryGetValue(col, out val) ? val : "");
						}
						Font font = parsingFilter.getItemFont();
						if (font != null) it.Font = font;
						// The full path in Tag is what execute returns and what the preview
						// re-parses.
						it.Tag = f;
						fileList.Items.Add(it);
					} catch (Exception ex) {
						MelveLin.util.RennefenLogger.warn("Файл " + f + " не разобран: " + ex.Message);
					}
				}
			} finally {
				// In finally, so updates resume even after the early return for a missing folder.
				fileList.EndUpdate();
			}
		}

		private void browseBtn_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog()) {
				dlg.SelectedPath = dirBox.Text;
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				dirBox.Text = dlg.SelectedPath;
				fillList();
			}
		}

		private void fileList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The preview is shown only for a single selection; none or several clears it.
			if (fileList.SelectedItems.Count != 1) {
				previewBox.Text = "";
				return;
			}
			try {
				// Parsed again because the shared filter's state belongs to the last listed file,
				// not to the selected one; a parse error is shown in the preview box instead.
				parsingFilter.parse((string)fileList.SelectedItems[0].Tag);
				previewBox.Text = parsingFilter.getFilePreview();
			} catch (Exception ex) {
				previewBox.Text = ex.Message;
			}
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
			// Enter in the folder box comes here (the accept button takes it before the box's KeyDown):
			// a folder typed there is listed first
			if (dirBox.Text.Trim() != listedDir) {
				fillList();
				return;
			}
			// Without a selection a warning is shown and the dialog stays open.
			if (fileList.SelectedItems.Count == 0) {
				MessageBox.Show(this, "Выберите файл в списке", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Setting DialogResult closes the modal dialog, and execute then collects the selected
			// paths.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Налогоплательщики, от имени которых можно готовить документы: текущая организация,
		/// а если withPrincipals и организация - представитель, то и ее доверители
		/// </summary>
		public static List<NPInfo> GetNPList(bool withPrincipals)
		{
			List<NPInfo> list = new List<NPInfo>();
			// The local organization is always the first entry, whether or not principals are
			// added.
			CourierAbonent me = CourierEngine.Instance.LocalOrganization;
			list.Add(new NPInfo() { np = me, kpp = me.getExtProperty("КПП"), taxcode = me.getExtProperty("КодНО") });
			if (withPrincipals && CourierAbonentNP.isAccRepresantative(me)) {
				// Principals are abonents of the given type that are neither deleted nor blocked,
				// ordered by ABN_NAME.
				foreach (CourierAbonent dov in CourierAbonent.getAll<CourierAbonent>("ABN_TYPE=@param1 AND ABN_DELETED=0 AND ABN_BLOCKED=0", "ABN_NAME", "Доверитель"))
					list.Add(new NPInfo() { np = dov, kpp = dov.getExtProperty("КПП"), taxcode = dov.getExtProperty("КодНО") });
			}
			return list;
		}
	}
}
