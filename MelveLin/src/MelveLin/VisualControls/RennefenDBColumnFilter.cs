/*
 * Filters documents by a database column: the column named by the entry picked in DBFieldList is
 * looked up in each document's dbFields, and its value becomes the text the inherited filter
 * checks.
 */
using System;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.util;

namespace MelveLin.VisualControls
{
    public partial class RennefenDBColumnFilter : RennefenColumnFilter
    {
        public RennefenDBColumnFilter()
        {
            InitializeComponent();
        }

        public static string formatLine(object o)
        {
            // A null and a database null both become an empty string, so they are matched alike.
            if (o == null || o is DBNull)
                return "";
            if (o is DateTime) return ((DateTime)o).ToString("dd.MM.yyyy");
            return o.ToString();
        }

        protected override string getCellValue(IGenericArmDocument doc)
        {
            object value = null;
            doc.dbFields.TryGetValue(DBFieldList.Text, out value);
            return formatLine(value);
        }
    }
}
