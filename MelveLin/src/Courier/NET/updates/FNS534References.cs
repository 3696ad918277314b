using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MelveLin.util;

namespace Courier.NET.updates
{
    /// <summary>
    /// Темы сообщений обмена с ФНС по имени транспортного файла FNS_отпр_получ_GUID_КодОбмена_КодТранз_КодДок.
    /// Справочник - ref/FNS534CodesAndTypes.txt (1251, поля через ';': код обмена; ...; код транзакции;
    /// тип; код документа; префикс; описание - как у справочника Сверки).
    /// </summary>
    public static class FNS534References
    {
        private static Dictionary<string, string> subjects;

        private static void load()
        {
            Dictionary<string, string> s = new Dictionary<string, string>();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ref/FNS534CodesAndTypes.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.GetEncoding(1251)))
                {
                    string[] f = line.Split(';');
                    if (f.Length < 7) continue;
                    string key = f[0] + "_" + f[2] + "_" + f[4];
                    if (!s.ContainsKey(key)) s.Add(key, f[5] + "-" + f[3]);
                }
            }
            subjects = s;
        }

        /// <summary>
        /// The subject for the file from the reference; without an entry "FNS-" and the three codes.
        /// </summary>
        public static string getSubject534(string filename)
        {
            if (subjects == null) load();
            string[] parts = Path.GetFileNameWithoutExtension(filename).Split('_');
            if (parts.Length < 7) return Path.GetFileName(filename);
            string key = parts[4] + "_" + parts[5] + "_" + parts[6];
            string res;
            if (subjects.TryGetValue(key, out res)) return res;
            RennefenLogger.warn("Не удалось подобрать тему сообщения для " + key);
            return "FNS-" + key;
        }
    }
}
