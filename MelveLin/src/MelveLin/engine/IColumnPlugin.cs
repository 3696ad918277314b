using System;
using MelveLin.DB;
using Courier.NET.engine;

namespace MelveLin.engine
{
    /// <summary>
    /// Плагин-колонка
    /// </summary>
    public interface IColumnPlugin
    {
        /// <summary>
        /// метод для инициализации плагина, вызывается только один раз
        /// именно здесь, используя ценности DBHelper, следует загружать словари и проч.
        /// </summary>
        void init();

        /// <summary>
        /// Форматирует значение полученное из БД в строку, которая будет выведена в колонку
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        string formatLine(object val, IGenericArmDocument doc);

        /// <summary>
        /// Рисуется ли колонка в виде иконки
        /// </summary>
        /// <returns></returns>
        bool isWithIcon();

        /// <summary>
        /// Возвращает имя иконки (без пути) из папки extimages, по переданному значению
        /// </summary>
        /// <param name="val"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        string getIconName(object val, IGenericArmDocument doc);

        /// <summary>
        /// Возвращает объект, который будет использоваться в качестве дополнительных данных для сортировки по колонке 
        /// </summary>
        /// <param name="val"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        Object getSortTagValue(object val, IGenericArmDocument doc);

        /// <summary>
        /// Получение данных о ячейке.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        CourierDocListColumn.CourierDocListCell getCellData(object val, IGenericArmDocument doc);

        /// <summary>
        /// Видимость в текущем режиме АРМа(Статическая доставка, Статическаяприем и т.п.)
        /// </summary>
        /// <returns></returns>
        bool isVisibleInCurrentMode(); 
    }
}
