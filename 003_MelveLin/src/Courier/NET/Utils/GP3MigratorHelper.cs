using System;
using Courier.NET.DB;
using MelveLin.engine;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Учетные записи, перенесенные на сервер ГП-3 ("новые участники ГП-3"): в карточке абонента
    /// расширенное свойство IsGP3 = true
    /// </summary>
    public class GP3MigratorHelper
    {
        private GenericArmEngine engine;

        public GP3MigratorHelper(GenericArmEngine engine)
        {
            this.engine = engine;
        }

        public static bool isNewGP3Account(CourierAbonent abn)
        {
            return abn != null && abn.getExtProperty("IsGP3").Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Учетная запись (своя организация) с этим адресом
        /// </summary>
        public bool isNewGP3Account(string email)
        {
            if (String.IsNullOrEmpty(email)) return false;
            return isNewGP3Account(AGenericDBRecord.get<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_LOCAL=1 AND ABN_DELETED=0", email));
        }
    }
}
