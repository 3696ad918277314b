/*
 * Fills the combo box with the rows of an SQL query. Each row becomes a TextAndValueItem whose
 * text comes from ItemTextFormat and whose value is the KeyField column. Each assignment to
 * SQLQuery reloads the items. Designer items stay in front, because only the rows loaded earlier
 * are removed.
 */
using System;
using System.Collections.Generic;
using MelveLin.util;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Выпадающий список, заполняемый результатом SQL-запроса SQLQuery: текст элемента по
	/// ItemTextFormat (например "${ABN_CODE} ${ABN_NAME}"), значение — столбец KeyField.
	/// Элементы, добавленные в дизайнере, стоят первыми и остаются.
	/// </summary>
	public class CourierDBListComboBox : CourierComboBox
	{
		private string sqlQuery;

		public string KeyField { get; set; }

		public string SQLQuery {
			get { return sqlQuery; }
			set { sqlQuery = value; reload(); }
		}

		public void reload()
		{
			if (String.IsNullOrEmpty(sqlQuery) || MelveLin.engine.GenericPluginsManager.pluginsLoadingInProgress) return;
			List<Dictionary<string, object>> rows;
			try {
				rows = DBHelper.executeQuery(sqlQuery);
			} catch {
				return;
			}
			// A failed query or a null result leaves the current items unchanged.
			if (rows == null) return;
			// The index is restored, not the value, so the same position is selected again even if
			// the rows there changed.
			int sel = SelectedIndex;
			removeLoadedItems();
			// Without a template, the text is just the key column.
			string fmt = String.IsNullOrEmpty(ItemTextFormat) ? "${" + KeyField + "}" : ItemTextFormat;
			foreach (Dictionary<string, object> row in rows) {
				Dictionary<string, object> r = row;
				string key = "";
				object k;
				// A missing or null key gives an empty value, and template fields missing from the
				// row are rendered as empty.
				if (!String.IsNullOrEmpty(KeyField) && r.TryGetValue(KeyField, out k) && k != null) key = k.ToString();
				addLoadedItem(new TextAndValueItem(VisualComponentUtils.formatTemplate(fmt, n => {
					object v;
					return r.TryGetValue(n, out v) && v != null ? v.ToString() : "";
				}), key));
			}
			if (sel >= 0 && sel < Items.Count) SelectedIndex = sel;
		}
	}
}
