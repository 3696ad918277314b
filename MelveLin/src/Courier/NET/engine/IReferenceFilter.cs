using System.Collections.Generic;
using Courier.NET.DB;

namespace Courier.NET.engine
{
    /// <summary>
    /// Панель-фильтр записей справочника, встраиваемая в форму справочника
    /// </summary>
    public interface IReferenceFilter
    {
        /// <summary>
        /// Привязка к форме справочника
        /// </summary>
        void init(Courier.NET.ReferenceForm form);

        /// <summary>
        /// Отбор записей, удовлетворяющих фильтру
        /// </summary>
        List<CourierRefEntry> filterItems(List<CourierRefEntry> items);
    }
}
