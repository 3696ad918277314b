using System;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин подписи документа
    /// </summary>
    public interface ISignDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Подписать документ сертификатом
        /// </summary>
        bool sign(CourierCert courierCert);
    }
}
