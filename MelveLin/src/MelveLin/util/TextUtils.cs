using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MelveLin.util
{
    /// <summary>
    /// Строковые помощники: GUID, усечение, списки через запятую, числительные с согласованием.
    /// </summary>
    public static class TextUtils
    {
        public static readonly string[] Months = new string[] {
            "Январь", "Февраль", "Март", "Апрель", "Май", "Июнь",
            "Июль", "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь" };

        /// <summary>
        /// New GUID as 32 hex digits without dashes.
        /// </summary>
        public static string getGUIDNoDashes()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Puts the dashes back into a 32-digit GUID (8-4-4-4-12); other text is returned as is.
        /// </summary>
        public static string getGUIDWithDases(string guid)
        {
            Guid g;
            if (guid != null && guid.Length == 32 && Guid.TryParseExact(guid, "N", out g)) return g.ToString("D");
            return guid;
        }

        public static string nullIfEmpty(string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }

        public static string getValue(IDictionary<string, string> dict, string key, string defValue)
        {
            string v;
            return dict != null && key != null && dict.TryGetValue(key, out v) ? v : defValue;
        }

        /// <summary>
        /// The first maxLen characters of s.
        /// </summary>
        public static string truncate(string s, int maxLen)
        {
            if (s == null || s.Length <= maxLen) return s;
            return s.Substring(0, maxLen);
        }

        /// <summary>
        /// s cut to maxLen characters, the last three of them "...", when it is longer.
        /// </summary>
        public static string truncateWithEllipsis(string s, int maxLen)
        {
            if (s == null || s.Length <= maxLen) return s;
            if (maxLen <= 3) return s.Substring(0, maxLen);
            return s.Substring(0, maxLen - 3) + "...";
        }

        public static string truncateFileName(string fileName)
        {
            return truncateFileName(fileName, 32);
        }

        /// <summary>
        /// A file name shortened to maxLen characters by cutting the middle of its base name, so its
        /// start and extension stay readable.
        /// </summary>
        public static string truncateFileName(string fileName, int maxLen)
        {
            if (fileName == null || fileName.Length <= maxLen) return fileName;
            string ext = Path.GetExtension(fileName);
            if (ext.Length > maxLen / 2) ext = "";
            int keep = maxLen - ext.Length - 3;
            if (keep <= 0) return truncateWithEllipsis(fileName, maxLen);
            string name = fileName.Substring(0, fileName.Length - ext.Length);
            int tail = keep / 3;
            return name.Substring(0, keep - tail) + "..." + name.Substring(name.Length - tail) + ext;
        }

        public static string getCommaSeparatedList(IEnumerable list)
        {
            return getCommaSeparatedList(list, false, ",");
        }

        public static string getCommaSeparatedList(IEnumerable list, bool quoted)
        {
            return getCommaSeparatedList(list, quoted, ",");
        }

        /// <summary>
        /// The items joined by separator; quoted puts each one in single quotes (as SQL lists want).
        /// </summary>
        public static string getCommaSeparatedList(IEnumerable list, bool quoted, string separator)
        {
            if (list == null) return "";
            StringBuilder sb = new StringBuilder();
            foreach (object o in list)
            {
                if (sb.Length > 0) sb.Append(separator);
                string s = o == null ? "" : o.ToString();
                sb.Append(quoted ? "'" + s.Replace("'", "''") + "'" : s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Word for a count in Russian: stem + ending for 1 (21, 31...), for 2-4 (22-24...) or for
        /// the rest (5-20, 11-14, 25...). getWordFlexyForNumber(5, "сдел", "ка", "ки", "ок") is "сделок".
        /// </summary>
        public static string getWordFlexyForNumber(long n, string stem, string one, string few, string many)
        {
            long a = Math.Abs(n);
            long d100 = a % 100, d10 = a % 10;
            if (d100 >= 11 && d100 <= 14) return stem + many;
            if (d10 == 1) return stem + one;
            if (d10 >= 2 && d10 <= 4) return stem + few;
            return stem + many;
        }

        public static string verboseDocNum(long n)
        {
            return n + " " + getWordFlexyForNumber(n, "документ", "", "а", "ов");
        }

        public static string verboseFileNum(long n)
        {
            return n + " " + getWordFlexyForNumber(n, "файл", "", "а", "ов");
        }

        public static string verboseMsgNum(long n)
        {
            return n + " " + getWordFlexyForNumber(n, "сообщени", "е", "я", "й");
        }

        /// <summary>
        /// Size in байт, КБ, МБ or ГБ, one decimal above bytes: 1536 gives "1,5 КБ".
        /// </summary>
        public static string verboseFileSize(long size)
        {
            CultureInfo ru = CultureInfo.GetCultureInfo("ru-RU");
            string[] units = { "КБ", "МБ", "ГБ", "ТБ" };
            if (Math.Abs(size) < 1024) return size + " " + getWordFlexyForNumber(size, "байт", "", "а", "");
            double v = size;
            int u = -1;
            while (Math.Abs(v) >= 1024 && u < units.Length - 1)
            {
                v /= 1024;
                u++;
            }
            return v.ToString("0.#", ru) + " " + units[u];
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            StringBuilder sb = new StringBuilder(hex.Length);
            foreach (char c in hex)
                if (!char.IsWhiteSpace(c)) sb.Append(c);
            string s = sb.ToString();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) s = s.Substring(2);
            byte[] res = new byte[s.Length / 2];
            for (int i = 0; i < res.Length; i++)
                res[i] = byte.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber);
            return res;
        }

        /// <summary>
        /// Random password of latin letters and digits without look-alikes (0/O, 1/l/I).
        /// </summary>
        public static string generatePassword(int length)
        {
            const string chars = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            byte[] rnd = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(rnd);
            StringBuilder sb = new StringBuilder(length);
            foreach (byte b in rnd)
                sb.Append(chars[b % chars.Length]);
            return sb.ToString();
        }
    }
}
