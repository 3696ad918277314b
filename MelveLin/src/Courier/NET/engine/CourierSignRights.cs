/*
 * Keeps a fixed table of certificate signing rights and finds one by its title or by any of its
 * alternative names, ignoring case. Each right is a bit value with a display title and optional
 * extra names. The table is built once per instance. Rights returns that same list rather than a
 * copy, so changes made through it are seen by getRightForString.
 */
using System;
using System.Collections.Generic;

namespace Courier.NET.engine
{
    /// <summary>
    /// Права подписи сертификатов (биты CERT_SIGN_RIGHTS), как их проверяют плагины подписи и обмена
    /// </summary>
    public class CourierSignRights
    {
        /// <summary>
        /// Each value is a single bit, so rights can be combined in one mask. The last entry is the
        /// OR of 4096, 8192 and 16384, which is 28672. The entries from 2048 onward have only a
        /// title and no extra names, so only their titles match in a lookup.
        /// </summary>
        private readonly List<CourierSignRight> rights = new List<CourierSignRight>
        {
            new CourierSignRight(1, "Руководитель", "руководитель"),
            new CourierSignRight(2, "Главный бухгалтер", "главныйБухгалтер", "бухгалтер"),
            new CourierSignRight(4, "Уполномоченный представитель", "представитель", "предствительАбонента", "представительАбонента"),
            // подписи получателей, которые проверяют обмены (checkSignFlags, отбор сертификатов шифрования)
            new CourierSignRight(8, "Представитель ПФР", "представительПФР"),
            new CourierSignRight(16, "УДЦ ПФР", "УДЦ"),
            new CourierSignRight(128, "Респондент (Росстат)", "респондент"),
            new CourierSignRight(256, "Оператор (Росстат)", "оператор", "провайдер"),
            new CourierSignRight(512, "ОСГС (Росстат)", "ОСГС"),
            new CourierSignRight(2048, "ПФР (письма, макеты)"),
            new CourierSignRight(4096, "СФР: ЭЛН"),
            new CourierSignRight(8192, "СФР: ОКВЭД"),
            new CourierSignRight(16384, "СФР: СЭДО"),
            new CourierSignRight(4096 | 8192 | 16384, "СФР: ЭЛН, ОКВЭД и СЭДО"),
        };

        public List<CourierSignRight> Rights
        {
            get { return rights; }
        }

        /// <summary>
        /// Право по имени (или заголовку), без учета регистра; null - неизвестное имя
        /// </summary>
        public CourierSignRight getRightForString(string name)
        {
            // A null or empty name returns null before the scan, so it never matches anything.
            if (String.IsNullOrEmpty(name))
                return null;
            // Entries are tried in list order, the title first and then each name, and the first
            // match wins. For example, "БУХГАЛТЕР" matches the name "бухгалтер" and returns the
            // entry with value 2.
            foreach (CourierSignRight r in rights)
            {
                if (String.Equals(r.Title, name, StringComparison.OrdinalIgnoreCase))
                    return r;
                foreach (string n in r.Names)
                    if (String.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                        return r;
            }
            return null;
        }
    }
}
