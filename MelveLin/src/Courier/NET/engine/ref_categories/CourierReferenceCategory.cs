using System;

namespace Courier.NET.engine.ref_categories
{
    /// <summary>
    /// Категория справочника (REF_CATEGORY таблицы REFERENCE) и её заголовок для пользователя
    /// </summary>
    public class CourierReferenceCategory
    {
        public CourierReferenceCategory(string name, string title)
        {
            Name = name;
            Title = String.IsNullOrEmpty(title) ? name : title;
        }

        public string Name { get; private set; }

        public string Title { get; private set; }
    }
}
