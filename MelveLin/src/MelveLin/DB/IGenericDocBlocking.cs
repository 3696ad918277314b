using System;

namespace MelveLin.DB
{
    /// <summary>
    /// Класс - хранилище информации о взятой в обработку записи - документа. 
    /// </summary>
    public interface IGenericDocBlocking
    {
        /// <summary>
        /// ИД записи в таблице блокировок
        /// </summary>
        int Id { get; set; }
        /// <summary>
        /// ИД документа, для которого заблокированы действия со стороны обработки
        /// </summary>
        int docId { get; set; }
        /// <summary>
        /// ИД пользователя (как вариант контроля кто чем может управлять)
        /// </summary>
        int userId { get; set; }
        /// <summary>
        /// Связка ипользователь-машина (с какого компьютера получен доступ до записи)
        /// </summary>
        string userLogin { get; set; }
        /// <summary>
        /// ФИО пользователя, который взял документ в обработку
        /// </summary>
        string userName { get; set; }
        /// <summary>
        /// Время, когда документ был взят в обработку
        /// </summary>
        DateTime time { get; set; }
        /// <summary>
        /// Название обработки, для которой создается блокировка
        /// </summary>
        string operation { get; set; }
    }
}
