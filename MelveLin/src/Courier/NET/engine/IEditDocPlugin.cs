using System;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин просмотра и редактирования документа
    /// </summary>
    public interface IEditDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Редактировать документ
        /// </summary>
        /// <returns>true, если документ изменен</returns>
        bool edit();

        /// <summary>
        /// Просмотр документа
        /// </summary>
        void view();

        /// <summary>
        /// Просмотр вложения
        /// </summary>
        void viewAttachment(CourierAttachment attachment, string parameter);
    }
}
