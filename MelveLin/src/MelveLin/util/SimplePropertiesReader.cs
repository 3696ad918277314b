/*
 * Parses key-value text, read in code page 1251, into a dictionary and looks values up by exact
 * key, by wildcard mask or by substring. The stream overload does the parsing. The file overloads
 * open the file and pass '=' as the delimiter, optionally merging into an existing dictionary
 * where a later line overwrites an earlier key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace MelveLin.util
{
    public class SimplePropertiesReader
    {
        /// <summary>
        /// Lines starting with ';' or '#' are skipped. The split is at the first delimiter with no
        /// trimming, so "a=b=c" gives key "a" and value "b=c". A line without the delimiter, or
        /// starting with it (index 0), is ignored. Disposing the reader also closes the stream.
        /// </summary>
        public static Dictionary<string, string> readProperties(Stream stream, char delimiter, Dictionary<string, string> props = null)
        {
            if (props == null)
            {
                props = new Dictionary<string, string>();
            }
            using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding(1251)))
            {
                String line = sr.ReadLine();
                while (line != null)
                {
                    if (line.StartsWith(";") || line.StartsWith("#"))
                    {
                        line = sr.ReadLine();
                        continue;
                    }
                    int ind = line.IndexOf(delimiter);
                    if (ind > 0)
                    {
                        try
                        {
                            string key = line.Substring(0, ind);
                            string val = line.Substring(ind + 1);
                            props[key] = val;
                        }
                        catch (Exception)
                        { }
                    }
                    line = sr.ReadLine();
                }
            }
            return props;
        }
        public static Dictionary<string, string> readProperties(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                return readProperties(fs, '=');
            }
        }
        /// <summary>
        /// Fills the caller's dictionary in place and returns that same instance.
        /// </summary>
        public static Dictionary<string, string> readProperties(string filename, Dictionary<string, string> props)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                return readProperties(fs, '=', props);
            }
        }
        /// <summary>
        /// Получение значения свойства с предусмоотренной обработкой ошибок (при отсутствии вернется пустая строка)
        /// </summary>
        /// <param name="props"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getValue(Dictionary<string, string> props, string key)
        {
            // A missing key, a null key or a null dictionary all end in the caught exception and
            // give "".
            string result = "";
            try
            {
                result = props[key];
            }
            catch (Exception)
            { }
            return result;
        }

        /// <summary>
        /// Получить значение по маске ключа (маски указанного в свойствах ключа), поиск самого длинного совпадения
        /// </summary>
        /// <param name="props"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getValueByKeyMask(Dictionary<string, string> props, string key)
        {
            // Each stored key is a mask split on '*'. Its trimmed segments must occur in the
            // lowercased search key in order, and the match is not anchored at either end. Empty
            // segments from leading or trailing '*' always match. For the key "invoice_main.pdf",
            // both "*.pdf" and "invoice*.pdf" match.
            key = key.ToLowerInvariant();
            int maxSize = 0;
            string result = "";
            foreach (string k in props.Keys)
            {
                string[] segments = k.ToLowerInvariant().Split('*');

                int ind = 0;
                bool good = true;
                foreach (string s in segments)
                {
                    string tr = s.Trim();
                    int newInd = key.IndexOf(tr, ind);
                    if (newInd < 0)
                    {
                        good = false;
                        break;
                    }
                    ind = newInd + tr.Length;
                }
                // The longest matching mask wins, measured on the raw key including '*' and
                // spaces; "invoice*.pdf" (12) beats "*.pdf" (5), and on a tie the key met first is
                // kept.
                if (good && maxSize < k.Length)
                {
                    result = props[k];
                    maxSize = k.Length;
                }
            }
            return result;
        }
        /// <summary>
        /// Поиск всех значений, ключи которых содержаться в строке поиска
        /// </summary>
        /// <param name="props"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static List<string> getValueByKeySubstring(Dictionary<string, string> props, string key)
        {
            List<string> values = new List<string>();
            key = key.ToLowerInvariant();
            foreach (string k in props.Keys)
            {
                // Collects every value whose key occurs in the search string, ignoring case: for
                // "main office", keys "main" and "office" match but "branch" does not. Order
                // follows dictionary enumeration.
                if (key.Contains(k.ToLowerInvariant()))
                    values.Add(props[k]);
            }
            return values;
        }
    }
}
