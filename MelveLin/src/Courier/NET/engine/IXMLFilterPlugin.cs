using System.Xml;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин-фильтр содержимого XML документа (отбор элементов при просмотре/выгрузке)
    /// </summary>
    public interface IXMLFilterPlugin
    {
        /// <summary>
        /// Подлежит ли элемент фильтрации
        /// </summary>
        bool isTagFilterable(XmlNode node);

        /// <summary>
        /// Показать форму условий фильтра
        /// </summary>
        /// <returns>false, если пользователь отказался</returns>
        bool showFilterForm();

        /// <summary>
        /// Оставить ли элемент
        /// </summary>
        bool isTagNeeded(XmlNode node);
    }
}
