using System.IO;

namespace Courier.NET.standard_plugins.fns
{
    /// <summary>
    /// Темы сообщений обмена с Росстатом по имени файла.
    /// </summary>
    public static class RosstatReferences
    {
        /// <summary>
        /// "Сообщение Росстата: имя" for an incoming file, "Отчет в Росстат: имя" for an outgoing one.
        /// </summary>
        public static string getSubjectRS(string filename, bool incoming)
        {
            string name = Path.GetFileName(filename ?? "");
            return (incoming ? "Сообщение Росстата: " : "Отчет в Росстат: ") + name;
        }
    }
}
