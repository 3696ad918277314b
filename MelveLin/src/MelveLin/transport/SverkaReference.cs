/*
 * Maps the exchange, transaction and document codes in a file name to a subject and a readable
 * description, both read lazily from a semicolon-separated reference file. getSubject and
 * getDescription each call loadReference while the shared static subjects dictionary is still
 * null; loadReference fills both dictionaries under a lock and then publishes them. An unknown key
 * only logs a warning, leaving the bare "SVERKA-" prefix or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// Справочник типов документов и сабжектов для сверок по контрагенту
    /// </summary>
    public class SverkaReference
    {
        protected static Dictionary<String, String> subjects;
        protected static Dictionary<String, String> descriptions;
        private static readonly Object referenceLock = new Object();
/// <summary>
/// Получить сабжект
/// </summary>
/// <param name="filename">полный путь к файлу</param>
/// <returns>сабжект для файла, соответствующий типам exchangeCode, transactionCode, documentCode</returns>
        public static String getSubject(String filename)
        {

            String result = "SVERKA-";
            // Underscore-separated fields 4, 5 and 6 hold the codes, so a name like
            // "a_b_c_d_51_01_02.xml" gives the key "51_01_02"; a name with fewer than seven fields
            // throws here.
            String[] parts = Path.GetFileNameWithoutExtension(filename).Split("_".ToCharArray());
            String exchangeCode = parts[4];
            String transactionCode = parts[5];
            String documentCode = parts[6];

            if (subjects == null)
            {
                loadReference();
            }

            String key = exchangeCode + "_" + transactionCode + "_" + documentCode;
            if (subjects.ContainsKey(key))
            {
                result += subjects[key];
            }
            else
            {
                RennefenLogger.warn("Не удалось подобрать сабжект для " + key);

            }
            return result;

        }

        /// <summary>
        /// Получить человекочитаемое описание документа
        /// </summary>
        /// <param name="exchangeCode">Код обмена</param>
        /// <param name="transCode">код транзакции</param>
        /// <param name="docCode">код документа</param>
        /// <returns>человекочитаемое описание документа</returns>
        public static String getDescription(String exchangeCode, String transCode, String docCode)
        {
            // Testing subjects rather than descriptions works because loadReference assigns
            // descriptions first.
            if (subjects == null)
            {
                loadReference();
            }
            String result = "";
            String key = exchangeCode + "_" + transCode + "_" + docCode;
            if (descriptions.ContainsKey(key))
            {
                result += descriptions[key];
            }
            else
            {
                RennefenLogger.warn("Не удалось подобрать описание для " + key);

            }
            return result;
        }

        private static void loadReference()
        {
            lock (referenceLock)
            {
                // Another thread may have finished loading while this one waited for the lock.
                if (subjects != null)
                {
                    return;
                }
                Dictionary<String, String> loadedSubjects = new Dictionary<String, String>();
                Dictionary<String, String> loadedDescriptions = new Dictionary<String, String>();
                // The relative path resolves against the process working directory; the file is
                // read as Windows-1251.
                String[] data = File.ReadAllLines("ref/SverkaCodesAndTypes.txt", Encoding.GetEncoding(1251));

                foreach (String line in data)
                {
                    if (line != "")
                    {
                        String[] parts = line.Split(";".ToCharArray());
                        // Columns 0, 2 and 4 form the same key shape getSubject builds, and the
                        // subject is column 5, a hyphen, then column 3. A line with fewer than
                        // seven fields throws before the try.
                        String key = parts [0] + "_" + parts [2] + "_" + parts [4];
                        String val =   parts [5] +   "-" + parts [3];
                        String description = parts[6];
                        try
                        {
                            // A duplicate key makes the first Add throw, so the second is skipped
                            // and both dictionaries keep the earlier entry.
                            loadedSubjects.Add(key, val);
                            loadedDescriptions.Add(key, description);
                        }
                        catch (Exception e)
                        {
                            RennefenLogger.warn("Ошибка добавления ключа в справочник " + key + ": " + e.Message);
                        }

                    }
                }
                // Publishing subjects last means a thread that sees it non-null also finds
                // descriptions set.
                descriptions = loadedDescriptions;
                subjects = loadedSubjects;
            }
        }

    }
}
