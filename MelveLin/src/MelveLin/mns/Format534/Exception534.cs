using System;

namespace MelveLin.mns.Format534
{
    /// <summary>
    /// Ошибка обработки сообщения 534-го формата с кодом ошибки, который уходит отправителю в
    /// сообщении об ошибке (кодОшибки).
    /// Собирается проектом CourierPluginNalogPFR вместе с моделями Format534.
    /// </summary>
    public class Exception534 : Exception
    {
        /// <summary>
        /// Код ошибки, если исключение не несет своего
        /// </summary>
        public const string DEFAULT_ERROR_CODE = "0000000002";

        public string ErrorCode { get; private set; }

        public string ErrorMessage { get { return Message; } }

        public Exception534(string message, string errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public static string getErrorCode(Exception ex)
        {
            Exception534 e = ex as Exception534;
            return e != null && !String.IsNullOrEmpty(e.ErrorCode) ? e.ErrorCode : DEFAULT_ERROR_CODE;
        }
    }
}
