using System;
using System.Collections.Generic;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Переход учетных записей на ГП-3: новая учетная запись ГП-3 - та, у которой в карточке
    /// установлено свойство IsGP3 (или включен режим ГП-3 сервера: MailServer/GP3Mode)
    /// </summary>
    public class GP3MigratorHelper
    {
        private MelveLin.engine.GenericArmEngine engine;

        public GP3MigratorHelper(MelveLin.engine.GenericArmEngine engine)
        {
            this.engine = engine;
        }

        public static bool isNewGP3Account(CourierAbonent abn)
        {
            if (abn == null) return false;
            CourierEngine engine = CourierEngine.Instance;
            if (engine != null && engine.getBoolSetting("MailServer", "GP3Mode", false)) return true;
            return abn.getExtProperty("IsGP3").Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Учетная запись (своя организация) с адресом email - новая учетная запись ГП-3
        /// </summary>
        public static bool isNewGP3Account(string email)
        {
            if (String.IsNullOrEmpty(email)) return false;
            List<CourierAbonent> l = AGenericDBRecord.getAll<CourierAbonent>("ABN_EMAIL=@param1 AND ABN_LOCAL=@param2", "ABN_ID", email, true);
            return l.Count > 0 && isNewGP3Account(l[0]);
        }
    }
}
