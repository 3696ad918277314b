using System;
using System.Collections.Generic;

namespace MelveLin.engine
{
    /// <summary>
    /// Плагин-фильтр (результатом его работы является SQL-условие)
    /// </summary>
    public interface IFilterPlugin
    {
        /// <summary>
        /// Движек
        /// </summary>
        GenericArmEngine engine { get; set; }

        /// <summary>
        /// Инициализация
        /// </summary>
        void init();

        /// <summary>
        /// Установка произвольного периода дат
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        void setCustomPeriod(DateTime? date1, DateTime? date2);
        
        /// <summary>
        /// Получить SQL-выражение для фильтрации данных (о документе), удовлетворяющих условиям фильтра
        /// </summary>
        /// <returns></returns>
        string getSQLFilterExpression();

        /// <summary>
        /// Получить параметры SQL-выражения
        /// </summary>
        /// <returns></returns>
        Dictionary<string, object> getSQLFilterParams();

        /// <summary>
        /// Возвращает суффикс для поиска соответствующего ListView
        /// </summary>
        /// <returns></returns>
        string getListViewSuffix();

        /// <summary>
        /// Выводит, читаемым языком, текущую установку фильтра
        /// </summary>
        /// <returns></returns>
        string verboseCurrentFilter();

        /// <summary>
        /// Загружает параметры фильтрации для последующего восстановления
        /// </summary>
        void loadCommonFilterConditions();

        /// <summary>
        /// Сохраняет параметры фильтрации для последующего восстановления
        /// </summary>
        void saveCommonFilterConditions();

        /// <summary>
        /// Управляет доступностью интерфейса фильтра
        /// </summary>
        /// <param name="isEnabled"></param>
        void setGUIEnabled(bool isEnabled);

        /// <summary>
        /// Событие, обрабатывающееся при нажатии на кнопку "Обновить"
        /// </summary>
        event ReloadBtnEventHandler ReloadBtn;
    }
}
