using System;

namespace MelveLin.GUI
{
    /// <summary>
    /// Состояние автоскриптера (пакетного выполнения действий): идет ли он, запрошена ли отмена,
    /// какая операция выполняется.
    /// </summary>
    public static class AutoScripterSettings
    {
        public static bool IsAutoScriptRunning { get; set; }

        public static bool IsAutoScripterCancelled { get; set; }

        public static string CurrentOperation { get; set; }

        /// <summary>
        /// Нужно ли прервать текущую операцию: отмена запрошена (пользователем или сбоем в пакете).
        /// </summary>
        public static bool isAutoScripterOperationShouldBreak()
        {
            return IsAutoScripterCancelled;
        }
    }
}
