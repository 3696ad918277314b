using System;

namespace MelveLin.util
{
    // Обычные исключения, которые требуется показывать как окно предупреждения, но при этом продолжать выполнение дальше. 
    // Обёрнуты в отдельный класс, т.к. нужны дополнительные поля для определения опасности выброшенного исключения.
    public class RegularExceptionWithMessage : Exception
    {
        public const string ALERT_ERROR = "ERROR";
        public const string ALERT_WARNING = "WARN";
        public const string ALERT_INFO = "INFO";
        /// <summary>
        /// Level used when wrapping another exception. The message constructor defaults to "WARN"
        /// instead.
        /// </summary>
        public string AlertLevel = ALERT_ERROR; 

        /// <summary>
        /// Keeps the inner exception's message and the exception itself as InnerException.
        /// </summary>
        public RegularExceptionWithMessage(Exception ex) : base(ex.Message, ex) { }
        public RegularExceptionWithMessage(string message, string alertLevel = "WARN") : base(message) 
        {
            AlertLevel = alertLevel;
        }
    }
}
