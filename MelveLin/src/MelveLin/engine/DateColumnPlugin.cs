/*
 * Column for date values that shows them as day.month.year text and sorts by the DateTime itself.
 */
using System;

namespace MelveLin.engine
{
    /// <summary>
    /// Колонка даты: дд.мм.гггг, сортировка по дате
    /// </summary>
    [ColumnPlugin]
    public class DateColumnPlugin : AbstractColumnPlugin
    {
        public override string formatLine(object val, IGenericArmDocument doc)
        {
            return val is DateTime ? ((DateTime)val).ToString("dd.MM.yyyy") : "";
        }

        public override object getSortTagValue(object val, IGenericArmDocument doc)
        {
            // Non-date values, DBNull included, sort as DateTime.MinValue, so they come before
            // every real date in ascending order.
            return val is DateTime ? (object)(DateTime)val : DateTime.MinValue;
        }
    }
}
