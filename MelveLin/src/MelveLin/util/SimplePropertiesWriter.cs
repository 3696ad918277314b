/*
 * Writes key=value lines in code page 1251, either rewriting the whole file or updating an
 * existing one line by line. updateProperties falls back to writeProperties when the file is
 * absent, and otherwise keeps all untouched lines, including comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace MelveLin.util
{
    public class SimplePropertiesWriter
    {
        public static void writeProperties(string filename, Dictionary<string, string> props)
        {
            // Если сами не указываем конец строки, то записанный файл будет отличаться выравнивание строк, непонятно почему
            StringBuilder b = new StringBuilder();
            foreach (string key in props.Keys)
            {
                b.AppendLine(key + "=" + props[key]);
            }

            File.WriteAllText(filename, b.ToString(), System.Text.Encoding.GetEncoding(1251));
        }
        /// <summary>
        /// For each key, the first line starting exactly with "key=" (case-sensitive, no spaces) is
        /// replaced, otherwise a new line is appended: "a=1", "b=2" updated with b=3 and c=4 gives
        /// "a=1", "b=3", "c=4". A line written as "b = 2" is not matched, so a second b line is
        /// added.
        /// </summary>
        public static void updateProperties(string filename, Dictionary<string, string> props)
        {
            if (!File.Exists(filename))
            {
                writeProperties(filename, props);
                return;
            }
            string[] inLines = File.ReadAllLines(filename, System.Text.Encoding.GetEncoding(1251));
            foreach (string key in props.Keys)
            {
                bool fnd = false;
                string a = key + "=";
                string b = a + props[key];
                for (int i = 0; i < inLines.Length; i++)
                {
                    if (inLines[i].StartsWith(a))
                    {
                        inLines[i] = b;
                        fnd = true;
                        break;
                    }
                }
                if (!fnd)
                {
                    List<string> lnsLst = new List<string>(inLines);
                    lnsLst.Add(b);
                    inLines = lnsLst.ToArray();
                }
            }
            File.WriteAllLines(filename, inLines, System.Text.Encoding.GetEncoding(1251));
        }
    }
}
