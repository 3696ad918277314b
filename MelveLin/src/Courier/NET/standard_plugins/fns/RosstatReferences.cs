using System.IO;

namespace Courier.NET.standard_plugins.fns
{
    /// <summary>
    /// Темы сообщений обмена с Росстатом по имени файла.
    /// </summary>
    public static class RosstatReferences
    {
        /// <summary>
        /// "Сообщение Росстата: имя" for an incoming file; for an outgoing one "Отчет в Росстат: имя" when
        /// the exchange type of the name (STAT_отправитель_получатель_GUID_тип_транзакция) is 4, the
        /// reports, else "Сообщение в Росстат: имя" (letters, confirmations).
        /// </summary>
        public static string getSubjectRS(string filename, bool incoming)
        {
            string name = Path.GetFileName(filename ?? "");
            string[] parts = name.Split('_');
            bool report = parts.Length > 4 && parts[4] == "4";
            return (incoming ? "Сообщение Росстата: " : report ? "Отчет в Росстат: " : "Сообщение в Росстат: ") + name;
        }
    }
}
