/*
 * Dialog for choosing a book and a quarter to create invitations. It loads stored, unpurged buy
 * and sell books sent by the local organization, newest first, and skips those in FINISHED state.
 * Choosing a book copies its Квартал header into the quarter and year controls. The dialog closes
 * with OK only when a book is chosen and the year parses as an integer; callers then read
 * SelectedBook, QuaterComboBox and YearTextBox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginSverka
{
    /// <summary>
    /// Выбор книги и квартала для создания приглашений: список незавершенных импортированных
    /// книг текущей организации; квартал и год по умолчанию - из заголовка книги "Квартал".
    /// </summary>
    public class CreateSverkaInvForm : Form
    {
        public ComboBox QuaterComboBox;
        public TextBox YearTextBox;
        private ListView booksList;
        private Button okButton;
        private Button cancelButton;
        /// <summary>
        /// A fixed culture keeps the ':' time separator in the import date column independent of
        /// the user's locale.
        /// </summary>
        private CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");

        public CourierDocument SelectedBook
        {
            // Returns null when nothing is selected; otherwise the CourierDocument stored in Tag
            // by fillBooks.
            get { return booksList.SelectedItems.Count > 0 ? booksList.SelectedItems[0].Tag as CourierDocument : null; }
        }

        public CreateSverkaInvForm()
        {
            InitializeComponent();
            QuaterComboBox.Items.AddRange(new object[] { "I квартал", "II квартал", "III квартал", "IV квартал" });
            // Defaults to the current quarter: for May, (5-1)/3 = 1, which selects "II квартал".
            QuaterComboBox.SelectedIndex = (DateTime.Now.Month - 1) / 3;
            YearTextBox.Text = DateTime.Now.Year.ToString();
            // Without an engine or a local organization the list stays empty, so OK always warns.
            if (CourierEngine.Instance != null && CourierEngine.Instance.LocalOrganization != null)
                fillBooks();
        }

        private void fillBooks()
        {
            // @param1 is bound to LocalOrganization.Id in the select call below.
            string sql = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='Сверка' AND DT_CODE IN ('КнигаПокупок','КнигаПродаж') AND DOC_STATE='STORED' AND DOC_PURGED=0";
            sql = GenericArmFolders.resolveVariables(sql);
            // Joins the Квартал document header as a column, which getDBField("Квартал") reads
            // later.
            sql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(sql, new string[] { "Квартал" });
            // The outer query orders the joined result, so the newest book (largest DOC_ID) comes
            // first.
            sql = "SELECT * FROM(" + sql + ") TT ORDER BY DOC_ID DESC";
            List<CourierDocument> books = AGenericDBRecord.select<CourierDocument>(sql, CourierEngine.Instance.LocalOrganization.Id);
            foreach (CourierDocument book in books)
            {
                // Finished books are filtered in memory because the query does not test extState.
                if (book.extState == "FINISHED") continue;
                ListViewItem it = new ListViewItem(book.filename);
                it.SubItems.Add(book.Code == "КнигаПокупок" ? "Книга покупок" : "Книга продаж");
                it.SubItems.Add(book.getDBField("Квартал"));
                it.SubItems.Add(book.createDate.HasValue ? book.createDate.Value.ToString("dd.MM.yyyy HH:mm", nfi) : "");
                it.Tag = book;
                booksList.Items.Add(it);
            }
            // Selecting the first item raises SelectedIndexChanged, so the quarter and year follow
            // that book at once.
            if (booksList.Items.Count > 0)
                booksList.Items[0].Selected = true;
        }

        private void booksList_SelectedIndexChanged(object sender, EventArgs e)
        {
            CourierDocument book = SelectedBook;
            if (book == null) return;
            // For "2-2024", the quarter is 2, so index 1 is selected and the year becomes "2024".
            // A malformed value leaves the controls as they are. The year text is not validated
            // here.
            string[] q = (book.getDBField("Квартал") ?? "").Split('-');
            int quater;
            if (q.Length == 2 && int.TryParse(q[0], out quater) && quater >= 1 && quater <= 4)
            {
                QuaterComboBox.SelectedIndex = quater - 1;
                YearTextBox.Text = q[1];
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            int year;
            // The year is only checked to be an integer, not a range. OK sets DialogResult by hand
            // so the warning can keep the dialog open; Cancel closes through its own DialogResult.
            if (SelectedBook == null || !int.TryParse(YearTextBox.Text.Trim(), out year))
            {
                MessageBox.Show(this, "Выберите книгу и укажите год", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            booksList = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Left = 12, Top = 12, Width = 520, Height = 200 };
            booksList.Columns.Add("Имя файла", 240);
            booksList.Columns.Add("Вид", 100);
            booksList.Columns.Add("Квартал", 60);
            booksList.Columns.Add("Импорт", 110);
            booksList.SelectedIndexChanged += booksList_SelectedIndexChanged;
            QuaterComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 70, Top = 222, Width = 120 };
            YearTextBox = new TextBox { Left = 240, Top = 222, Width = 60 };
            okButton = new Button { Text = "OK", Left = 376, Top = 252, Width = 75 };
            okButton.Click += okButton_Click;
            cancelButton = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 457, Top = 252, Width = 75 };
            Controls.AddRange(new Control[] { booksList,
                new Label { Text = "Квартал:", Left = 12, Top = 225, Width = 56 }, QuaterComboBox,
                new Label { Text = "Год:", Left = 200, Top = 225, Width = 36 }, YearTextBox,
                okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = "Создание приглашений к сверке";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(544, 286);
        }
    }
}
