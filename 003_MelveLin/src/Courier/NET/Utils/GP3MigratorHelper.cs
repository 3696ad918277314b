using System;
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Учетные записи, перенесенные на новый шлюз ГП-3: их адреса перечислены в настройке
    /// GP3/Accounts через ";" или ",".
    /// </summary>
    public class GP3MigratorHelper
    {
        private CourierEngine engine;

        public GP3MigratorHelper(CourierEngine engine)
        {
            this.engine = engine;
        }

        public bool isNewGP3Account(string email)
        {
            return isNewGP3Account(email, engine);
        }

        public static bool isNewGP3Account(string email, GenericArmEngine engine = null)
        {
            if (String.IsNullOrEmpty(email)) return false;
            if (engine == null) engine = CourierEngine.Instance;
            string accounts = engine == null ? "" : engine.getSetting("GP3", "Accounts", "");
            foreach (string a in accounts.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                if (a.Trim().Equals(email.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
    }
}
