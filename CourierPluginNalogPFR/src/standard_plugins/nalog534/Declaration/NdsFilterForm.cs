/*
 * A filter dialog for viewing the purchase and sales book rows of a VAT return. Only elements
 * whose tag ends in "Стр" are filtered. When the period option is on and a quarter code and a
 * numeric year are given, a row is kept only if its invoice date falls in that quarter. When an
 * INN is given, the row's XML must also contain that INN as a legal-entity or individual INN.
 * showFilterForm(quarter, year) fills in the period before the dialog opens.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    /// <summary>
    /// Условия просмотра строк книг покупок и продаж декларации по НДС (разделы 8-12): налоговый
    /// период (код квартала 21-24 и год) и ИНН контрагента. Строка книги (тег, оканчивающийся на "Стр")
    /// нужна, если дата счета-фактуры попадает в квартал и среди ИНН строки есть заданный.
    /// </summary>
    public class NdsFilterForm : DefaultViewXMLFilterForm
    {
        private ComboBox quarterCombo;
        private TextBox yearBox;
        private TextBox innBox;
        private CheckBox periodCheck;

        public NdsFilterForm()
        {
            Text = "Параметры просмотра книги";
            ClientSize = new Size(380, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            periodCheck = new CheckBox() { Text = "Только счета-фактуры периода", Location = new Point(12, 12), Width = 350, Checked = true };
            quarterCombo = new ComboBox() { Location = new Point(110, 40), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            quarterCombo.Items.AddRange(new object[] { "21 - I квартал", "22 - II квартал", "23 - III квартал", "24 - IV квартал" });
            yearBox = new TextBox() { Location = new Point(250, 40), Width = 60 };
            innBox = new TextBox() { Location = new Point(110, 72), Width = 200 };
            panel3.Controls.AddRange(new Control[] { periodCheck,
                new Label() { Text = "Период, год", Location = new Point(12, 43), AutoSize = true }, quarterCombo, yearBox,
                new Label() { Text = "ИНН контрагента", Location = new Point(12, 75), AutoSize = true }, innBox });
        }

        /// <summary>Код периода (21-24)</summary>
        public string Quarter
        {
            // The code is the first two characters of the item, so "23 - III квартал" gives "23";
            // no selection gives "".
            get { return quarterCombo.SelectedIndex < 0 ? "" : ((string)quarterCombo.SelectedItem).Substring(0, 2); }
            // The "0" prefix makes an empty value parse as 0, which clamps to -1, no selection.
            // "23" gives index 2, codes above 24 clamp to index 3, and non-numeric text throws
            // FormatException.
            set { quarterCombo.SelectedIndex = Math.Max(-1, Math.Min(3, Int32.Parse("0" + value) - 21)); }
        }

        public string Year
        {
            get { return yearBox.Text.Trim(); }
            set { yearBox.Text = value; }
        }

        public string INN
        {
            get { return innBox.Text.Trim(); }
            set { innBox.Text = value; }
        }

        public bool OnlyPeriod
        {
            get { return periodCheck.Checked; }
            set { periodCheck.Checked = value; }
        }

        public bool showFilterForm(string quarter, string year)
        {
            Quarter = quarter;
            Year = year;
            return showFilterForm();
        }

        public override bool isTagFilterable(XmlNode node)
        {
            // Only tags ending in "Стр" are passed to isTagNeeded.
            return node.Name.EndsWith("Стр");
        }

        public override bool isTagNeeded(XmlNode node)
        {
            int year;
            // The period test applies only when the box is ticked, a quarter is chosen and the
            // year parses; otherwise only the INN test decides.
            if (OnlyPeriod && Quarter != "" && Int32.TryParse(Year, out year))
            {
                DateTime date;
                XmlAttribute attr = node.Attributes["ДатаСчФПрод"];
                // While the period test is active, a row with no ДатаСчФПрод or with a date not in
                // dd.MM.yyyy form is dropped.
                if (attr == null || !DateTime.TryParseExact(attr.Value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return false;
                // (month - 1) / 3 gives the quarter index: an August date gives (8 - 1) / 3 = 2,
                // which matches code "23" because 23 - 21 = 2.
                if (date.Year != year || (date.Month - 1) / 3 != Int32.Parse(Quarter) - 21)
                    return false;
            }
            // The search runs over the row's whole OuterXml, so an INN on a nested element also
            // matches. The quotes around the value rule out a partial INN.
            return INN == "" || (node.OuterXml.Contains("ИННЮЛ=\"" + INN + "\"") || node.OuterXml.Contains("ИННФЛ=\"" + INN + "\""));
        }
    }
}
