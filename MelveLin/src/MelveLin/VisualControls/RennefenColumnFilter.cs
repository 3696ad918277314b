/*
 * Filters one document column against a condition picked in conditionBox, whose twelve designer
 * items map to indices 0 to 11, with index 0 meaning no filter. Text typed into paramBox1 and
 * paramBox2 is parsed at once into raw, integer and dd.MM.yyyy date forms held in shared fields,
 * and isValueMatched and Compare read only those fields. Both drop-downs list distinct cell values
 * of all documents from GenericArmGUI, and each context menu copies the first selected document's
 * value into its box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelveLin.VisualControls
{
    /// <summary>
    /// Класс с визуальными элементами для фильтрации колонки документов
    /// </summary>
    public partial class RennefenColumnFilter : UserControl
    {
        /// <summary>
        /// Заголовок для элемента
        /// </summary>
        public override string Text
        {
            get
            {
                return this.groupBox1.Text;
            }
            set
            {
                this.groupBox1.Text = value;
            }
        }

        /// <summary>
        /// Поле дистрибутива соответствующее данной колонке
        /// </summary>
        public String DBFieldName { get; set; }

        /// <summary>
        /// Колонка, ассоциируемая с данным фильтром
        /// </summary>
        public Courier.NET.engine.CourierDocListColumn column { get; set; }

        /// <summary>
        /// Применяется ли данный фильтр
        /// </summary>
        /// <returns></returns>
        public bool isFilterActive() {
            // A SelectedIndex of -1 also counts as inactive.
            return this.conditionBox.SelectedIndex > 0;
        }

        /// <summary>
        /// Отчистка элемента формы для указанной колонки
        /// </summary>
        public void clearFilter()
        {
            // Text changes fire the TextChanged handlers, which reset the raw values to empty and
            // the parsed values to null.
            this.conditionBox.SelectedIndex = 0;
            this.paramBox1.Text = "";
            this.paramBox2.Text = "";
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RennefenColumnFilter()
        {
            InitializeComponent();
            // The designer leaves nothing selected, so changing from -1 to 0 fires
            // conditionBox_SelectedIndexChanged, which hides paramBox1 and sizes it.
            this.conditionBox.SelectedIndex = 0;
        }

        /// <summary>
        /// При изменении условия
        /// </summary>
        private void conditionBox_SelectedIndexChanged(object sender, EventArgs e)
        {
           // Every condition shows paramBox1 and hides paramBox2. Index 0 then hides paramBox1,
           // and index 11, the two-bound range, shows paramBox2.
           this.paramBox1.Visible = true;
           this.paramBox2.Visible = false;
           this.BackColor = System.Drawing.SystemColors.ButtonFace;
           switch (this.conditionBox.SelectedIndex)
           {
               case 0:
                   this.paramBox1.Visible = false;
                   break;
               case 11:
                   this.paramBox2.Visible = true;
                   break;
           }
           if (this.paramBox2.Visible)
           {
               // With the designer layout, 256 - 103 - 5 gives 148 pixels, leaving a 5-pixel gap
               // before paramBox2.
               this.paramBox1.Width = this.paramBox2.Left - this.paramBox1.Left - 5;
           }
           else
           {
               // With the designer width of 394, 394 - 103 - 5 gives 286 pixels, filling the group
               // box.
               this.paramBox1.Width = this.groupBox1.Width - this.paramBox1.Left - 5;
           }

        }

        /// <summary>
        /// Разделитель для списка параметров
        /// </summary>
        public static string ParamListSeparator = ",";

        /// <summary>
        /// These fields are written only by the TextChanged handlers. numVal1 and dateVal1 are
        /// non-null only when the whole text parses, and split holds upper-cased, trimmed list
        /// items for condition 10.
        /// </summary>
        protected string val1 = "";
        protected Nullable<int> numVal1 = null;
        protected Nullable<DateTime> dateVal1 = null;
        protected System.Collections.Generic.List<string> split = new List<string>();

        protected string val2 = "";
        protected Nullable<int> numVal2 = null;
        protected Nullable<DateTime> dateVal2 = null;

        System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.CurrentCulture;

        /// <summary>
        /// Сравнение двух значений: как дат, как чисел или как строк
        /// </summary>
        protected int Compare(string itemValS, object itemVal, string val, Nullable<DateTime> dateVal, Nullable<int> numVal)
        {


            // Dates are tried first, and only when the cell's raw value is a DateTime. Its time
            // part is dropped, so a value from any time of day equals a filter date on the same
            // day.
            if (dateVal != null)
            {
                if (itemVal != null && itemVal is DateTime)
                {
                    DateTime d = (DateTime)itemVal;
                    d = d.Date;
                    return d.CompareTo(dateVal.Value);
                }
            }
            // Numeric comparison needs both the filter and the cell text to parse as int. For
            // example, 9 is less than 10, whereas as strings "9" sorts after "10".
            if (numVal != null)
            {
                int vv = 0;
                if (int.TryParse(itemValS, out vv))
                {
                    return vv.CompareTo(numVal.Value);
                }
            }
            // Otherwise the texts are compared case-insensitively by upper-casing both. A null
            // itemValS throws here, and isValueMatched counts that as no match.
            return itemValS.ToUpper().CompareTo(val.ToUpper());

        }

        /// <summary>
        /// Проверка на соответсвие значение фильтру
        /// </summary>
        /// <param name="val">проверяемое значение</param>
        /// <returns></returns>
        public bool isValueMatched(string valS, object val)
        {
            bool matched = false;
            try
            {
                // Cases 1 to 6 map the sign of Compare. Cases 7 to 9 test substrings on
                // upper-cased text, and case 10 tests list membership.
                switch (conditionBox.SelectedIndex)
                {
                    case 0:
                        matched = true;
                        break;
                    case 1:
                        matched = (this.Compare(valS, val, this.val1, this.dateVal1, this.numVal1) == 0);
                        break;
                    case 2:
                        matched = (this.Compare(valS, val, this.val1, this.dateVal1, this.numVal1) != 0);
                        break;
                    case 3:
                        matched = (this.Compare(valS, val, this.val1, this.dateVal1, this.numVal1) > 0);
                        break;
                    case 4:
                        matched = (this.Compare(valS, val, this.val1, this.dateVal1, this.numVal1) < 0);
                        break;
                    case 5:
                        matched = (this.Compare(valS, val, this.val1, this.dateVal1, this.numVal1) >= 0);
                        break;
                    case 6:
                        matched = (this.Compare(valS, val, this.val1, this.dateVal1, this.numVal1) <= 0);
                        break;
                    case 7:
                        // An empty val1 matches every value, because every string contains the
                        // empty string.
                        matched = valS.ToUpper().Contains(this.val1.ToUpper());
                        break;
                    case 8:
                        matched = valS.ToUpper().StartsWith(this.val1.ToUpper());
                        break;
                    case 9:
                        matched = valS.ToUpper().EndsWith(this.val1.ToUpper());
                        break;
                    case 10:
                        // Filter text "ab, Cd" gives the items AB and CD, so the cell "cd"
                        // matches. The cell " cd" does not match, because cell text is not
                        // trimmed.
                        matched = this.split.Contains(valS.ToUpper());
                        break;
                    case 11:
                        // Both bounds are inclusive and parsed independently. With bounds 5 and
                        // 10, the cell "10" matches and "11" does not.
                        matched = (Compare(valS, val, this.val1, this.dateVal1, this.numVal1) >= 0 && Compare(valS, val, this.val2, this.dateVal2, this.numVal2) <= 0) ;
                        break;
                }
            }
            catch
            {
                // пока считаю, что генерация исключения при сравнении равносильно непопаданию в условие
            }
            // Any exception leaves matched false.
            return matched;
        }

        /// <summary>
        /// Событие при изменении первого параметра
        /// </summary>
        private void paramBox1_TextChanged(object sender, EventArgs e)
        {
            // The colour shows how the text parsed: yellow for any text, light green for an int,
            // light blue for a date. A text cannot parse both ways, so at most one of numVal1 and
            // dateVal1 is set.
            this.val1 = this.paramBox1.Text;
            if (this.val1 != "")
            {
                this.paramBox1.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.paramBox1.BackColor = System.Drawing.Color.White;
            }
            try
            {
                // int.Parse throws on empty or non-numeric text, which clears numVal1.
                this.numVal1 = int.Parse(val1);
                this.paramBox1.BackColor = System.Drawing.Color.LightGreen;
            }
            catch
            {
                this.numVal1 = null;
            }
            try
            {
                this.dateVal1 = DateTime.ParseExact(this.val1, "dd.MM.yyyy", provider);
                this.paramBox1.BackColor = System.Drawing.Color.LightBlue;
            }
            catch
            {
                this.dateVal1 = null;
            }

            // The list is rebuilt on every edit whatever the condition. RemoveEmptyEntries drops
            // gaps such as ",,". An item of spaces survives the split and trims to "", so "a, ,b"
            // yields A, an empty item and B.
            this.split = new List<string>(this.val1.ToUpper().Split(ParamListSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            for (int si = 0; si < this.split.Count; si++)
            {
                this.split[si] = this.split[si].Trim();
            }


        }

        private void paramBox2_TextChanged(object sender, EventArgs e) 
        {
            // This mirrors paramBox1_TextChanged but builds no list, because only condition 11
            // reads val2.
            this.val2 = this.paramBox2.Text;
            if (this.val2 != "")
            {
                this.paramBox2.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.paramBox2.BackColor = System.Drawing.Color.White;
            }

            try
            {
                this.numVal2 = int.Parse(this.val2);
                this.paramBox2.BackColor = System.Drawing.Color.LightGreen;
            }
            catch
            {
                this.numVal2 = null;
            }
            try
            {
                this.dateVal2 = DateTime.ParseExact(this.val2, "dd.MM.yyyy", provider);
                this.paramBox2.BackColor = System.Drawing.Color.LightBlue;
            }
            catch
            {
                this.dateVal2 = null;
            }


        }

        /// <summary>
        /// The designer wires both parameter boxes to this handler, so sender decides which box is
        /// refilled. Items are rebuilt on each opening and sorted only after filling. An exception
        /// stops filling and keeps the items added so far unsorted.
        /// </summary>
        protected virtual void paramBox1_DropDown(object sender, EventArgs e)
        {
            try
            {
                ComboBox comboBox = (sender as ComboBox);

                comboBox.Items.Clear();
                comboBox.Sorted = false;
                Dictionary<string, string> itemList = new Dictionary<string, string>();
                foreach (var doc in GUI.GenericArmGUI.getInstance().getAllDocs())
                {
                    string cellValS = getCellValue(doc);
                    // The dictionary removes duplicate texts. A null text makes ContainsKey throw,
                    // which ends filling.
                    if (!itemList.ContainsKey(cellValS))
                    {
                        itemList.Add(cellValS, cellValS);
                        comboBox.Items.Add(cellValS);
                        // The combo count equals the number of distinct values, so the list stops
                        // at 100 distinct values.
                        if (comboBox.Items.Count >= 100)
                        {
                            break;
                        }
                    }
                }
                comboBox.Sorted = true;
            }
            catch { }
        }

        protected virtual string getCellValue(MelveLin.engine.IGenericArmDocument doc)
        {
            // Uses the display text, except DateTime database values. Those are reformatted as
            // dd.MM.yyyy so that a copied value parses back as a date in the TextChanged handlers.
            var cv = this.column.getColumnValue(doc);
            string cellValS = cv.val;
            if (cv.dbValue != null)
            {
                if (cv.dbValue is DateTime)
                {
                    DateTime dbDate = (DateTime)cv.dbValue;
                    cellValS = dbDate.ToString("dd.MM.yyyy");
                }
            }
            return cellValS;

        }

        private void paramBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void заполнитьПоВыбранномуДокументуToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var selectedDocs = GUI.GenericArmGUI.getInstance().getSelectedDocs();
            // Nothing changes when no document is selected. Otherwise only the first selected
            // document is used.
            if (selectedDocs.Count == 0) return;
            // Setting Text fires paramBox1_TextChanged, which parses the copied value.
            this.paramBox1.Text = getCellValue(selectedDocs[0]);
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            var selectedDocs = GUI.GenericArmGUI.getInstance().getSelectedDocs();
            if (selectedDocs.Count == 0) return;
            // Setting Text fires paramBox2_TextChanged, so the upper bound is parsed immediately.
            this.paramBox2.Text = getCellValue(selectedDocs[0]);
        }
    }
}
