using System;
using System.Collections.Generic;

namespace Courier.NET.engine
{
    /// <summary>
    /// Права подписи сертификатов (биты CERT_SIGN_RIGHTS), как их проверяют плагины подписи и обмена
    /// </summary>
    public class CourierSignRights
    {
        private readonly List<CourierSignRight> rights = new List<CourierSignRight>
        {
            new CourierSignRight(1, "Руководитель", "руководитель"),
            new CourierSignRight(2, "Главный бухгалтер", "главныйБухгалтер", "бухгалтер"),
            new CourierSignRight(4, "Уполномоченный представитель", "представитель", "предствительАбонента", "представительАбонента"),
            new CourierSignRight(128, "Респондент (Росстат)", "респондент"),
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
            if (String.IsNullOrEmpty(name))
                return null;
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
