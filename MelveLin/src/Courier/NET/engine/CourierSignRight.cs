using System;

namespace Courier.NET.engine
{
    /// <summary>
    /// Право подписи сертификата: бит маски CERT_SIGN_RIGHTS и его имена
    /// </summary>
    public class CourierSignRight
    {
        public CourierSignRight(int flag, string title, params string[] names)
        {
            Flag = flag;
            Title = title;
            Names = names;
        }

        public int Flag { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// Имена права в форматах обмена (например, типПодписанта ПФР)
        /// </summary>
        public string[] Names { get; private set; }
    }
}
