using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelveLin.DB;

namespace MelveLin.GUI
{
    /// <summary>
    /// Модуль панели фильтров
    /// </summary>
    public interface IDocFilterPlugin
    {
        /// <summary>
        /// Движек
        /// </summary>
        IGenericDBEngine engine { get; set; }

        /// <summary>
        /// Инициализация
        /// </summary>
        void init();

        /// <summary>
        /// Установить временной периуд
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        void setPeriod(DateTime? date1, DateTime? date2);

        /// <summary>
        /// SQL-выражение, соответствующее условиям фильтра
        /// </summary>
        /// <returns></returns>
        string getSQLFilterExpression();

        /// <summary>
        /// Параметры запроса, соответствующие данным в фильтре
        /// </summary>
        /// <returns></returns>
        Dictionary<string, object> getSQLFilterParams();
    }
}
