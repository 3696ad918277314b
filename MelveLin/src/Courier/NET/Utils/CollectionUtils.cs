using System;
using System.Collections.Generic;

namespace Courier.NET.Utils
{
    public static class CollectionUtils
    {
        /// <summary>
        /// The first item that matches, or default (null) when none does.
        /// </summary>
        public static T find<T>(IEnumerable<T> items, Func<T, bool> match)
        {
            if (items == null) return default(T);
            foreach (T item in items)
                if (match(item)) return item;
            return default(T);
        }
    }
}
