using System;

namespace Courier.NET.engine
{
    /// <summary>
    /// Документный плагин без собственных действий (например, фильтр содержимого XML документа)
    /// </summary>
    public class GenericDocPlugin : CourierDocPlugin
    {
        /// <summary>
        /// Дополнительные данные результата работы плагина
        /// </summary>
        public object ExtraData { get; set; }
    }
}
