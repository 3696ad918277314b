using System;
using System.Drawing;
using MelveLin.engine;

namespace Courier.NET.engine
{
    /// <summary>
    /// Колонка списка документов: поле БД документа и, при наличии, плагин-колонка, форматирующий значение
    /// </summary>
    public class CourierDocListColumn
    {
        /// <summary>
        /// Ячейка списка: текст, значение из БД, иконка, значение для сортировки и цвета
        /// </summary>
        public class CourierDocListCell
        {
            public string val;
            public object dbValue;
            public string iconName;
            public object sortTag;
            public Color ForeColor = Color.Empty;
            public Color BackColor = Color.Empty;

            public CourierDocListCell(string val)
            {
                this.val = val;
            }

            public CourierDocListCell(string val, string iconName) : this(val)
            {
                this.iconName = iconName;
            }
        }

        /// <summary>
        /// Поле БД документа (ключ IGenericArmDocument.dbFields)
        /// </summary>
        public string Name { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// Плагин-колонка или null
        /// </summary>
        public IColumnPlugin Plugin { get; set; }

        public CourierDocListColumn(string name, string title, int width, IColumnPlugin plugin)
        {
            Name = name;
            Title = title;
            Width = width;
            Plugin = plugin;
            if (plugin != null)
                plugin.init();
        }

        /// <summary>
        /// Значение ячейки этой колонки для документа
        /// </summary>
        public CourierDocListCell getColumnValue(IGenericArmDocument doc)
        {
            object val = null;
            if (doc.dbFields != null && Name != null)
                doc.dbFields.TryGetValue(Name, out val);
            if (val == DBNull.Value)
                val = null;
            if (Plugin != null)
            {
                CourierDocListCell cell = Plugin.getCellData(val, doc);
                if (cell.dbValue == null)
                    cell.dbValue = val;
                return cell;
            }
            CourierDocListCell res = new CourierDocListCell(val is DateTime ? ((DateTime)val).ToString("dd.MM.yyyy HH:mm") : (val == null ? "" : val.ToString()));
            res.dbValue = val;
            res.sortTag = val;
            return res;
        }
    }
}
