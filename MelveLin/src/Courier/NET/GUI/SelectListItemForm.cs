using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.GUI;

namespace Courier.NET.GUI
{
	/// <summary>
	/// Выбор одного или нескольких элементов списка. Вызывающий задает колонки (fillColumns),
	/// добавляет строки в list с объектом в Tag и получает Tag выбранной строки (selectItem)
	/// или выбранных строк (selectItems). Поиск скрывает строки, в тексте которых нет искомого.
	/// </summary>
	public partial class SelectListItemForm : Form
	{
		/// <summary>Колонка сортировки (-1 - список еще не сортировался)</summary>
		protected int currSortByN = -1;
		protected bool currSortAsc = true;
		private List<ListViewItem> allItems;

		public SelectListItemForm()
		{
			InitializeComponent();
		}

		public void fillColumns(params string[] names)
		{
			list.Columns.Clear();
			foreach (string name in names)
				list.Columns.Add(name, name.Length == 0 ? 80 : Math.Max(60, TextRenderer.MeasureText(name, list.Font).Width + 20));
		}

		/// <summary>
		/// Показать список и вернуть Tag отмеченной (или выделенной) строки; null - отказ
		/// </summary>
		public object selectItem()
		{
			list.MultiSelect = false;
			if (list.Items.Count > 0 && list.SelectedItems.Count == 0 && !list.CheckBoxes)
				list.Items[0].Selected = true;
			if (ShowDialog() != DialogResult.OK)
				return null;
			if (list.CheckBoxes && list.CheckedItems.Count > 0)
				return list.CheckedItems[0].Tag;
			return list.SelectedItems.Count > 0 ? list.SelectedItems[0].Tag : null;
		}

		/// <summary>
		/// Показать список с выбором нескольких строк (отметками или выделением); null - отказ
		/// </summary>
		public List<T> selectItems<T>()
		{
			list.MultiSelect = true;
			list.CheckBoxes = true;
			if (ShowDialog() != DialogResult.OK)
				return null;
			List<T> res = new List<T>();
			if (list.CheckBoxes && list.CheckedItems.Count > 0) {
				foreach (ListViewItem it in list.CheckedItems)
					if (it.Tag is T) res.Add((T)it.Tag);
			} else {
				foreach (ListViewItem it in list.SelectedItems)
					if (it.Tag is T) res.Add((T)it.Tag);
			}
			return res;
		}

		protected virtual void onOkButtonClick()
		{
			if (list.SelectedItems.Count == 0 && list.CheckedItems.Count == 0) {
				GenericArmGUI.getInstance().showWarningMessage("Пожалуйста, выберите один из элементов списка!");
				return;
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Сортировка по колонке; повторный щелчок по той же колонке меняет направление
		/// </summary>
		protected void onDocListColumnClick(int column)
		{
			if (column == currSortByN)
				currSortAsc = !currSortAsc;
			else {
				currSortByN = column;
				currSortAsc = true;
			}
			list.ListViewItemSorter = new DefaultListItemComparer() { SortColumnIndex = column, SortAscending = currSortAsc };
			list.Sort();
		}

		private void filterList(string text)
		{
			if (allItems == null) {
				allItems = new List<ListViewItem>();
				foreach (ListViewItem it in list.Items)
					allItems.Add(it);
			}
			list.BeginUpdate();
			try {
				list.Items.Clear();
				foreach (ListViewItem it in allItems) {
					bool match = text.Length == 0;
					foreach (ListViewItem.ListViewSubItem si in it.SubItems)
						if (!match && si.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
							match = true;
					if (match) list.Items.Add(it);
				}
			} finally {
				list.EndUpdate();
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			onOkButtonClick();
		}

		private void list_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			onDocListColumnClick(e.Column);
		}

		private void list_DoubleClick(object sender, EventArgs e)
		{
			if (list.SelectedItems.Count > 0)
				onOkButtonClick();
		}

		private void searchTextBox_TextChanged(object sender, EventArgs e)
		{
			filterList(searchTextBox.Text.Trim());
		}

		private void checkAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			setAllChecked(true);
		}

		private void uncheckAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			setAllChecked(false);
		}

		private void setAllChecked(bool value)
		{
			list.BeginUpdate();
			foreach (ListViewItem it in list.Items) {
				if (list.CheckBoxes) it.Checked = value;
				else it.Selected = value;
			}
			list.EndUpdate();
		}

		private void SelectAllBtn_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem it in list.Items)
				it.Selected = true;
		}

		private void DeselectAllBtn_Click(object sender, EventArgs e)
		{
			list.SelectedIndices.Clear();
		}
	}
}
