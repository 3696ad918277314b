/*
 * Dialog that lists stored, unpurged books of the local organization for the quarter invquater. It
 * shows purchase books when isContragentVendor is set and sales books otherwise, newest first.
 * Books can be narrowed further by selectCondition. The chosen book is kept in each item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginSverka
{
    /// <summary>
    /// Выбор импортированной книги за квартал invquater: книги покупок, если контрагент - продавец
    /// (isContragentVendor), иначе книги продаж; selectCondition дополнительно отбирает книги.
    /// </summary>
    public class SelectBookForm : SelectListItemForm
    {
        /// <summary>
        /// Compared as text with the joined Квартал header, so it must be in the same form as that
        /// header.
        /// </summary>
        public string invquater;
        public bool isContragentVendor;
        public Func<CourierDocument, bool> selectCondition;
        private CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");

        public SelectBookForm()
        {
            Text = "Выберите книгу";
            Width = 640;
        }

        /// <summary>
        /// CourierEngine.Instance.LocalOrganization must be set before calling, since its Id is
        /// used directly.
        /// </summary>
        public void refreshBooksList()
        {
            list.Items.Clear();
            string code = isContragentVendor ? "КнигаПокупок" : "КнигаПродаж";
            string sql = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE=@param2 AND DOC_STATE='STORED' AND DOC_PURGED=0";
            sql = GenericArmFolders.resolveVariables(sql);
            sql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(sql, "Квартал,ВсегоСделок,ВсегоСумма,ВсегоНДС".Split(','));
            // The Квартал filter sits in the outer query because that column exists only after the
            // header join.
            sql = "SELECT * FROM(" + sql + ") TT WHERE [Квартал]=@param3 ORDER BY DOC_ID DESC";
            // Parameters in order: organization Id → @param1, book code → @param2, invquater →
            // @param3.
            List<CourierDocument> books = AGenericDBRecord.select<CourierDocument>(sql, CourierEngine.Instance.LocalOrganization.Id, code, invquater);

            fillColumns(new string[] { "Дата импорта", "Имя файла", "Квартал", "Сделок", "Сумма", "НДС", "Завершена" });
            list.Columns[1].Width = 220;
            // BeginUpdate/EndUpdate suppress redrawing while items are added.
            list.BeginUpdate();
            foreach (CourierDocument book in books)
            {
                // With a null selectCondition every book from the query is listed.
                if (selectCondition != null && !selectCondition(book))
                    continue;
                ListViewItem it = new ListViewItem(book.createDate.HasValue ? book.createDate.Value.ToString("dd.MM.yyyy HH:mm", nfi) : "");
                it.SubItems.AddRange(new string[] { book.filename, book.getDBField("Квартал"), book.getDBField("ВсегоСделок"),
                    book.getDBField("ВсегоСумма"), book.getDBField("ВсегоНДС"), book.extState == "FINISHED" ? "да" : "" });
                it.Tag = book;
                list.Items.Add(it);
            }
            list.EndUpdate();
            if (list.Items.Count > 0)
                list.Items[0].Selected = true;
        }
    }
}
