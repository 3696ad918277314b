using System;
using System.Collections.Generic;
using com.rennefen.mns.formatchecker.intf;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин проверки (форматно-логического контроля) документа
    /// </summary>
    public interface ICheckDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Проверить документ
        /// </summary>
        /// <returns>true, если ошибок нет</returns>
        bool check();

        /// <summary>
        /// Проверить содержимое файла документа
        /// </summary>
        bool check(byte[] content);

        /// <summary>
        /// Ошибки последней проверки
        /// </summary>
        List<IMNSFormatError> getErrorList();
    }
}
