/*
 * Lists the reference categories known to engine.Reference, built anew on every read, with each
 * category's name used for both constructor arguments. It also gives the default category from the
 * References/DefaultCategory setting.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;

namespace Courier.NET.engine.ref_categories
{
    /// <summary>
    /// Категории справочников базы (по записям REFERENCE) и категория, открываемая по умолчанию
    /// (настройка References/DefaultCategory)
    /// </summary>
    public class CourierReferenceCategories
    {
        private readonly CourierEngine engine;

        public CourierReferenceCategories(CourierEngine engine)
        {
            this.engine = engine;
        }

        public List<CourierReferenceCategory> Categories
        {
            get
            {
                // A fresh list on every get, so changing it does not affect later reads.
                List<CourierReferenceCategory> res = new List<CourierReferenceCategory>();
                foreach (string name in engine.Reference.getCategories())
                    res.Add(new CourierReferenceCategory(name, name));
                return res;
            }
        }

        public string DefaultRefCategory
        {
            // Empty string when the setting is absent.
            get { return engine.getSetting("References", "DefaultCategory", ""); }
        }
    }
}
