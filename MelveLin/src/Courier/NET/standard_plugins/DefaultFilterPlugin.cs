/*
 * Filter panel for the document list: a file name fragment, a description substring and a
 * creation-date period, chosen from presets or two date pickers. getSQLFilterExpression builds a
 * string of " AND ..." conditions over DOC_FILENAME, DOC_DESCRIPTION and DOC_CREATE_DATE and
 * rebuilds parameters with it. getSQLFilterParams therefore matches only the last expression
 * built. The Найти and Сброс buttons raise ReloadBtn for its subscribers, and Сброс clears the
 * fields first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.VisualControls;

namespace Courier.NET.standard_plugins
{
    /// <summary>
    /// Панель фильтра списка документов: имя файла (фрагментом), описание и период даты создания.
    /// Результат - SQL-условие с параметрами.
    /// </summary>
    [FilterPlugin]
    public class DefaultFilterPlugin : UserControl, IFilterPlugin
    {
        /// <summary>
        /// Values for the @-placeholders of the last built expression; the keys have no "@".
        /// </summary>
        protected Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// Bounds given to setCustomPeriod; the expression itself reads the pickers.
        /// </summary>
        protected DateTime? customDateFrom;
        protected DateTime? customDateTo;

        protected FragmentTextBox FileNameEdit;
        protected TextBox DescBox;
        protected Label label1;
        protected Label label2;
        protected Label label4;
        protected Label filenamelabel;
        protected Button MenuBtn;
        protected Button searchButton;
        protected DateTimePicker dateFromPicker;
        protected DateTimePicker dateToPicker;
        protected ComboBox predefinedPeriodsCB;

        public GenericArmEngine engine { get; set; }
        public event ReloadBtnEventHandler ReloadBtn;

        public DefaultFilterPlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls get fixed bounds in a 240x136 panel. The order of the predefinedPeriodsCB items
        /// sets the indices used by getDateFrom and getDateTo.
        /// </summary>
        private void InitializeComponent()
        {
            this.FileNameEdit = new FragmentTextBox();
            this.DescBox = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label4 = new Label();
            this.filenamelabel = new Label();
            this.MenuBtn = new Button();
            this.searchButton = new Button();
            this.dateFromPicker = new DateTimePicker();
            this.dateToPicker = new DateTimePicker();
            this.predefinedPeriodsCB = new ComboBox();
            this.SuspendLayout();
            this.filenamelabel.Text = "Имя файла:";
            this.filenamelabel.SetBounds(3, 6, 70, 16);
            this.FileNameEdit.SetBounds(76, 3, 160, 22);
            this.label1.Text = "Описание:";
            this.label1.SetBounds(3, 32, 70, 16);
            this.DescBox.SetBounds(76, 29, 160, 22);
            this.DescBox.TextChanged += new EventHandler(this.DescBox_TextChanged);
            this.label4.Text = "Период:";
            this.label4.SetBounds(3, 58, 70, 16);
            this.predefinedPeriodsCB.DropDownStyle = ComboBoxStyle.DropDownList;
            this.predefinedPeriodsCB.Items.AddRange(new object[] { "Все", "Сегодня", "Неделя", "Месяц", "Год", "Произвольный" });
            this.predefinedPeriodsCB.SelectedIndex = 0;
            this.predefinedPeriodsCB.SetBounds(76, 55, 160, 22);
            this.label2.Text = "с - по:";
            this.label2.SetBounds(3, 84, 70, 16);
            this.dateFromPicker.Format = DateTimePickerFormat.Short;
            this.dateFromPicker.SetBounds(76, 81, 78, 22);
            this.dateToPicker.Format = DateTimePickerFormat.Short;
            this.dateToPicker.SetBounds(158, 81, 78, 22);
            this.searchButton.Text = "Найти";
            this.searchButton.SetBounds(76, 108, 78, 24);
            this.searchButton.Click += new EventHandler(this.searchButton_Click);
            this.MenuBtn.Text = "Сброс";
            this.MenuBtn.SetBounds(158, 108, 78, 24);
            this.MenuBtn.Click += delegate { resetFilter(); reloadDocsList(); };
            this.Controls.AddRange(new Control[] { filenamelabel, FileNameEdit, label1, DescBox, label4, predefinedPeriodsCB,
                label2, dateFromPicker, dateToPicker, searchButton, MenuBtn });
            this.Name = "DefaultFilterPlugin";
            this.Size = new System.Drawing.Size(240, 136);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public virtual void init()
        {
            resetFilter();
        }

        public void setCustomPeriod(DateTime? date1, DateTime? date2)
        {
            customDateFrom = date1;
            customDateTo = date2;
            if (date1.HasValue) dateFromPicker.Value = date1.Value;
            if (date2.HasValue) dateToPicker.Value = date2.Value;
            // The last item, Произвольный at index 5, makes the pickers' dates take effect.
            predefinedPeriodsCB.SelectedIndex = predefinedPeriodsCB.Items.Count - 1;
        }

        /// <summary>
        /// Начало периода по выбранному варианту (null - без ограничения)
        /// </summary>
        protected DateTime? getDateFrom()
        {
            // Presets count back from midnight today: Неделя gives seven days before it, and
            // Сегодня gives midnight itself. Все and any unknown index give no lower bound.
            switch (predefinedPeriodsCB.SelectedIndex)
            {
                case 1: return DateTime.Today;
                case 2: return DateTime.Today.AddDays(-7);
                case 3: return DateTime.Today.AddMonths(-1);
                case 4: return DateTime.Today.AddYears(-1);
                case 5: return dateFromPicker.Value.Date;
            }
            return null;
        }

        protected DateTime? getDateTo()
        {
            // Upper bound only for the custom period. One day is added and the condition uses "<",
            // so the whole end day is included.
            return predefinedPeriodsCB.SelectedIndex == 5 ? (DateTime?)dateToPicker.Value.Date.AddDays(1) : null;
        }

        /// <summary>
        /// Условие отбора (AND ...) по имени файла, описанию и периоду; значения - в parameters
        /// </summary>
        public virtual string getSQLFilterExpression()
        {
            // Rebuilt on every call, so values from an earlier call never remain.
            parameters = new Dictionary<string, object>();
            string expr = "";
            string val, desc;
            // FragmentTextBox builds the condition on DOC_FILENAME with @filename; it is used only
            // when both the condition and the value are non-empty.
            string cond = FileNameEdit.getSQLCondition("DOC_FILENAME", "@filename", out val, out desc);
            if (!String.IsNullOrEmpty(cond) && !String.IsNullOrEmpty(val))
            {
                expr += " AND " + cond;
                parameters["filename"] = val;
            }
            if (!String.IsNullOrEmpty(DescBox.Text.Trim()))
            {
                expr += " AND DOC_DESCRIPTION LIKE @descr";
                // Substring match: the trimmed text is wrapped in "%".
                parameters["descr"] = "%" + DescBox.Text.Trim() + "%";
            }
            DateTime? from = getDateFrom();
            if (from.HasValue)
            {
                expr += " AND DOC_CREATE_DATE >= @datefrom";
                parameters["datefrom"] = from.Value;
            }
            DateTime? to = getDateTo();
            if (to.HasValue)
            {
                expr += " AND DOC_CREATE_DATE < @dateto";
                parameters["dateto"] = to.Value;
            }
            // Empty when nothing applies. Otherwise every part starts with " AND ", so the string
            // can follow another condition.
            return expr;
        }

        public Dictionary<string, object> getSQLFilterParams()
        {
            return parameters;
        }

        public virtual string getListViewSuffix()
        {
            return "";
        }

        public virtual string verboseCurrentFilter()
        {
            List<string> parts = new List<string>();
            if (!String.IsNullOrEmpty(FileNameEdit.Text)) parts.Add("имя файла: " + FileNameEdit.Text);
            if (!String.IsNullOrEmpty(DescBox.Text)) parts.Add("описание: " + DescBox.Text);
            // Index 0 (Все) is not mentioned in the summary.
            if (predefinedPeriodsCB.SelectedIndex > 0) parts.Add("период: " + predefinedPeriodsCB.Text);
            return String.Join(", ", parts.ToArray());
        }

        public virtual void loadCommonFilterConditions()
        {
        }

        public virtual void saveCommonFilterConditions()
        {
        }

        public void setGUIEnabled(bool isEnabled)
        {
            this.Enabled = isEnabled;
        }

        protected virtual void resetFilter()
        {
            // Clears the text fields, selects Все and sets both pickers to today; it does not
            // reload by itself.
            FileNameEdit.Text = "";
            DescBox.Text = "";
            predefinedPeriodsCB.SelectedIndex = 0;
            dateFromPicker.Value = DateTime.Today;
            dateToPicker.Value = DateTime.Today;
        }

        /// <summary>
        /// Заполнение условий по выбранному документу
        /// </summary>
        protected virtual void setFilterFromDoc()
        {
            List<IGenericArmDocument> docs = GenericArmGUI.getInstance().getSelectedDocs();
            // No selection leaves the filter unchanged; with several selected, only the first is
            // used.
            if (docs.Count == 0) return;
            FileNameEdit.Text = docs[0].filename;
            reloadDocsList();
        }

        protected void reloadDocsList()
        {
            // Raised only when there is a subscriber.
            if (ReloadBtn != null)
                ReloadBtn();
        }

        protected void DescBox_TextChanged(object sender, EventArgs e)
        {
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            reloadDocsList();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
