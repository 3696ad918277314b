/*
 * Dialog for the book report parameters. The period list is built from QuaterStartDate: all
 * periods, from the start to the quarter end, the quarter itself, and its three months. The
 * constructor uses the current quarter; setPeriods then moves it to the book's quarter and
 * rebuilds the list. Callers read the selected indices of the public combo boxes and the checkbox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.DB;

namespace CourierPluginSverka
{
    /// <summary>
    /// Параметры отчета по книге: вид отчета (ReportTypeBox), период относительно квартала книги
    /// (periodComboBox, QuaterStartDate), сортировка (sortBox) и только последние приглашения
    /// (OnlyLastCheckbox). Порядок пунктов списков задает KnigaReportCreator.
    /// </summary>
    public class KnigaReportParamsForm : Form
    {
        public ComboBox ReportTypeBox;
        public ComboBox periodComboBox;
        public ComboBox sortBox;
        public CheckBox OnlyLastCheckbox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Первый день квартала книги
        /// </summary>
        public DateTime QuaterStartDate { get; private set; }

        public KnigaReportParamsForm()
        {
            InitializeComponent();
            // First day of the current quarter: for August, (8-1)/3*3+1 = 7, giving 1 July of the
            // current year.
            QuaterStartDate = new DateTime(DateTime.Now.Year, (DateTime.Now.Month - 1) / 3 * 3 + 1, 1);
            ReportTypeBox.Items.AddRange(new object[] {
                "Все приглашения",
                "Сверено без расхождений",
                "Сверено с расхождениями",
                "Сверка не завершена",
                "Контрагенты без приглашений (участники сверки)",
                "Все контрагенты без приглашений" });
            sortBox.Items.AddRange(new object[] { "ИНН", "Наименование", "Дата приглашения", "Количество сделок", "Сумма", "НДС" });
            ReportTypeBox.SelectedIndex = 0;
            sortBox.SelectedIndex = 0;
            fillPeriods();
        }

        /// <summary>
        /// Квартал берется из заголовка книги "Квартал" (например, "2-2024")
        /// </summary>
        public void setPeriods(CourierDocument book)
        {
            // "2-2024" gives (2-1)*3+1 = 4, so 1 April 2024. A missing or malformed header keeps
            // the previous QuaterStartDate, but the list is still rebuilt.
            string q = book.getXmlDocHeader(book.getDocumentXmlNode(), "Квартал");
            string[] parts = (q ?? "").Split('-');
            int quater, year;
            if (parts.Length == 2 && int.TryParse(parts[0], out quater) && int.TryParse(parts[1], out year) && quater >= 1 && quater <= 4)
                QuaterStartDate = new DateTime(year, (quater - 1) * 3 + 1, 1);
            fillPeriods();
        }

        private void fillPeriods()
        {
            DateTime qs = QuaterStartDate;
            // Last day of the quarter: 1 April → 1 July minus one day = 30 June.
            DateTime qe = qs.AddMonths(3).AddDays(-1);
            // The list is cleared so that repeated calls from setPeriods do not duplicate items.
            // Item indices are fixed: 0 all, 1 from the start, 2 quarter, 3–5 the months.
            periodComboBox.Items.Clear();
            periodComboBox.Items.Add("Все периоды");
            periodComboBox.Items.Add("С начала по " + qe.ToString("dd.MM.yyyy"));
            periodComboBox.Items.Add("Квартал (" + qs.ToString("dd.MM.yyyy") + " - " + qe.ToString("dd.MM.yyyy") + ")");
            for (int i = 0; i < 3; i++)
            {
                DateTime ms = qs.AddMonths(i);
                // Takes the TextUtils.Months entry by zero-based month; each month's range runs
                // from its first day to the day before the next month.
                periodComboBox.Items.Add(MelveLin.util.TextUtils.Months[ms.Month - 1] + " (" + ms.ToString("dd.MM.yyyy") + " - " + ms.AddMonths(1).AddDays(-1).ToString("dd.MM.yyyy") + ")");
            }
            // The quarter item is the default selection.
            periodComboBox.SelectedIndex = 2;
        }

        private void InitializeComponent()
        {
            ReportTypeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 120, Top = 12, Width = 300 };
            periodComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 120, Top = 42, Width = 300 };
            sortBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 120, Top = 72, Width = 300 };
            OnlyLastCheckbox = new CheckBox { Text = "Только последние приглашения по контрагенту и периоду", Left = 12, Top = 102, Width = 408, Checked = true };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 264, Top = 136, Width = 75 };
            cancelButton = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 345, Top = 136, Width = 75 };
            Controls.AddRange(new Control[] {
                new Label { Text = "Вид отчета:", Left = 12, Top = 15, Width = 105 }, ReportTypeBox,
                new Label { Text = "Период:", Left = 12, Top = 45, Width = 105 }, periodComboBox,
                new Label { Text = "Сортировка:", Left = 12, Top = 75, Width = 105 }, sortBox,
                OnlyLastCheckbox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = "Отчет по книге";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(432, 170);
        }
    }
}
