using System;
using System.Net;

namespace MelveLin.network
{
    /// <summary>
    /// Класс исключений http-портала.
    /// </summary>
    public class HttpPortalException : Exception
    {
        #region Properties
        /// <summary>
        /// Ответ от сервера
        /// </summary>
        public string PortalResponse { get; set; }

        /// <summary>
        /// Полученные http-заголовки
        /// </summary>
        public WebHeaderCollection Headers { get; set; } 
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="portalResponse">Ответ от портала</param>
        /// <param name="headers">Заголовки ответа</param>
        public HttpPortalException(string message, string portalResponse, WebHeaderCollection headers)
            : base(message)
        {
            // The portal response and headers are stored unchanged and may be null, so handlers
            // must check before reading them.
            PortalResponse = portalResponse;
            // The header collection is held by reference, so later changes to it show through this
            // property.
            Headers = headers;
        }
    }
}
