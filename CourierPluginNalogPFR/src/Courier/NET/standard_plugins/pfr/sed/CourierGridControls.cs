/*
 * Each button, and a double-click on a data cell, goes through addRow, editCurrentRow or
 * deleteSelectedRows into editRow, which shows the dialog for one row. Adding appends an empty row
 * before the dialog opens and removes it again unless the dialog returns OK, so RowAdded fires
 * only for accepted rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.VisualComponents;

namespace Courier.NET.standard_plugins.pfr.sed
{
	/// <summary>
	/// Панель кнопок таблицы формы: добавить, изменить и удалить строку. Строка правится в форме
	/// GridEditForm (или в SubEditForm, если она задана), обработчики EditFormExtraHandlers
	/// получают форму правки перед ее показом.
	/// </summary>
	public class CourierGridControls : UserControl
	{
		public delegate void RowAddedEventHandler(object sender, DataGridViewRow row);

		/// <summary>Вызывается с формой правки строки (sender) перед ее показом</summary>
		public event EventHandler EditFormExtraHandlers;
		public event RowAddedEventHandler RowAdded;

		private CourierGridView gridView;
		private Button addBtn;
		private Button editBtn;
		private Button deleteBtn;

		/// <summary>Своя форма правки строки; null - GridEditForm</summary>
		public GridEditForm SubEditForm { get; set; }

		public CourierGridView GridView
		{
			get { return gridView; }
			set
			{
				// Unsubscribing from the previous grid stops its double-clicks from opening this
				// control's editor after the grid is replaced.
				if (gridView != null)
					gridView.CellDoubleClick -= gridView_CellDoubleClick;
				gridView = value;
				if (gridView != null)
					gridView.CellDoubleClick += gridView_CellDoubleClick;
			}
		}

		public CourierGridControls()
		{
			addBtn = makeButton("Добавить", 3);
			editBtn = makeButton("Изменить", 89);
			deleteBtn = makeButton("Удалить", 175);
			addBtn.Click += (s, e) => addRow();
			editBtn.Click += (s, e) => editCurrentRow();
			deleteBtn.Click += (s, e) => deleteSelectedRows();
			Size = new Size(300, 37);
		}

		private Button makeButton(string text, int left)
		{
			Button b = new Button();
			b.Text = text;
			b.Location = new Point(left, 6);
			b.Size = new Size(80, 23);
			Controls.Add(b);
			return b;
		}

		private bool editRow(DataGridViewRow row)
		{
			// A SubEditForm is reused and stays alive across calls, while a GridEditForm created
			// here is disposed after each dialog; the result is true only when the dialog ends
			// with OK.
			GridEditForm form = SubEditForm ?? new GridEditForm();
			try
			{
				form.setGrid(gridView, row);
				if (EditFormExtraHandlers != null)
					EditFormExtraHandlers(form, EventArgs.Empty);
				return form.ShowDialog(FindForm()) == DialogResult.OK;
			}
			finally
			{
				if (form != SubEditForm)
					form.Dispose();
			}
		}

		public void addRow()
		{
			if (gridView == null)
				return;
			int idx = gridView.Rows.Add();
			DataGridViewRow row = gridView.Rows[idx];
			if (!editRow(row))
			{
				gridView.Rows.Remove(row);
				return;
			}
			if (RowAdded != null)
				RowAdded(this, row);
		}

		public void editCurrentRow()
		{
			// Nothing happens without a current row or on the new-row placeholder, which has no
			// data to edit.
			if (gridView == null || gridView.CurrentRow == null || gridView.CurrentRow.IsNewRow)
				return;
			editRow(gridView.CurrentRow);
		}

		public void deleteSelectedRows()
		{
			if (gridView == null)
				return;
			foreach (DataGridViewRow row in gridView.SelectedRows)
				if (!row.IsNewRow)
					gridView.Rows.Remove(row);
		}

		private void gridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex is -1 for a header double-click, which is ignored.
			if (e.RowIndex >= 0)
				editCurrentRow();
		}
	}
}
