using System;
using System.Collections.Generic;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин обмена: подготовка исходящего документа к отправке и обработка входящего
    /// </summary>
    public interface IExchangeDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Обработка входящего транспортного контейнера
        /// </summary>
        bool processIncoming(byte[] content);

        /// <summary>
        /// Сообщение об ошибке последней обработки входящего
        /// </summary>
        string getErrorMessageForIncoming();

        /// <summary>
        /// Тема письма для отправки документа
        /// </summary>
        string generateMsgSubject();

        /// <summary>
        /// Имя вложения (транспортного файла) для отправки документа
        /// </summary>
        string generateAttachmentName(CourierDocument doc);

        /// <summary>
        /// Дополнительные заголовки письма ("Имя: значение")
        /// </summary>
        List<string> generateHeaders();

        /// <summary>
        /// Сообщение пользователю после обмена (или пустая строка)
        /// </summary>
        string getNoticeAfterExchange();
    }
}
