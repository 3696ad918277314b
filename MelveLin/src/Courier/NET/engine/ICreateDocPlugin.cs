using System;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин создания документа своего типа
    /// </summary>
    public interface ICreateDocPlugin : IGenericDocPlugin
    {
        /// <summary>
        /// Создать документ (по образцу docToClone, если указан)
        /// </summary>
        /// <returns>Id созданного документа, null - если создание отменено</returns>
        int? createDoc(string doctype, string code, string version, CourierDocument docToClone);

        int? createDoc(string doctype, string code, string version);

        /// <summary>
        /// Создать документ типа, кода и версии плагина
        /// </summary>
        int? createDoc();

        /// <summary>
        /// Может ли организация создавать документ этого типа
        /// </summary>
        bool isAvailableForAbonent(CourierAbonent abn);
    }
}
