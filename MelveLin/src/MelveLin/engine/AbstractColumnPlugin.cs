/*
 * Default implementation of a list column plugin, where subclasses supply only formatLine.
 * getCellData combines the formatted text, an optional icon name, the raw database value and a
 * sort key into one cell.
 */
using System;
using Courier.NET.engine;

namespace MelveLin.engine
{
    /// <summary>
    /// Основа плагина-колонки: текст значения без иконки, сортировка по значению
    /// </summary>
    public abstract class AbstractColumnPlugin : IColumnPlugin
    {
        public virtual void init()
        {
        }

        public abstract string formatLine(object val, IGenericArmDocument doc);

        public virtual bool isWithIcon()
        {
            return false;
        }

        public virtual string getIconName(object val, IGenericArmDocument doc)
        {
            return null;
        }

        public virtual object getSortTagValue(object val, IGenericArmDocument doc)
        {
            // DBNull becomes null, so a missing database value sorts as null rather than as a
            // DBNull object.
            return val == DBNull.Value ? null : val;
        }

        public virtual CourierDocListColumn.CourierDocListCell getCellData(object val, IGenericArmDocument doc)
        {
            CourierDocListColumn.CourierDocListCell cell = new CourierDocListColumn.CourierDocListCell(formatLine(val, doc),
                isWithIcon() ? getIconName(val, doc) : null);
            cell.dbValue = val;
            cell.sortTag = getSortTagValue(val, doc);
            return cell;
        }

        public virtual bool isVisibleInCurrentMode()
        {
            return true;
        }
    }
}
