/*
 * Maps FSS SEDO codes to readable text with three lookup tables, each read from a key=value file
 * under the application's ref folder in Windows-1251 encoding. Each getter loads its table on
 * first use and looks the code up. If the key is absent or loading throws, it logs a warning and
 * returns a generic text built from the code. All three loaders share one lock object and parse
 * lines the same way: blank lines and lines without '=' are skipped, and a later duplicate key
 * overwrites an earlier one.
 */
using System;
using System.Text;
using MelveLin.util;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
    public static class FSSEDOReference
    {

        /// <summary>
        /// Shared by all three loaders, so only one reference file is parsed at a time.
        /// </summary>
        private static readonly object fssLock = new object();

        /// <summary>
        /// Null until the first lookup or an explicit load; each load replaces the table with a
        /// new, empty one before filling it.
        /// </summary>
        static Dictionary<string, string> subjectsFSS = null;
        static Dictionary<string, string> elnStateCodes = null;
        static Dictionary<string, string> noticeTypeCodes = null;

        public static string getSubjectFSS(string msgType)
        {
            // Fallback text, e.g. msgType "7" gives "СЭДО: Сообщение тип 7" when the file lacks
            // key 7 or cannot be read.
            string result = "СЭДО: Сообщение тип " + msgType;
            try
            {
                // If the load throws, the table stays empty but non-null, so later calls do not
                // retry and return the fallback.
                if (subjectsFSS == null)
                {
                    loadFSSSubjects();
                }

                // A found subject gets the "СЭДО: " prefix, matching the prefix the fallback text
                // already carries.
                if (subjectsFSS.ContainsKey(msgType))
                    result = "СЭДО: " + subjectsFSS[msgType];
                else
                    RennefenLogger.warn("Не удалось подобрать сабжект для " + msgType);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка получения сабжекта: " + ex.Message);
            }

            return result;
        }

        public static string getElnState(string code)
        {
            // Unlike subjects, a found state text is returned without any prefix.
            string result = "Код статуса " + code;
            try
            {
                if (elnStateCodes == null)
                {
                    loadElnStateCodes();
                }

                if (elnStateCodes.ContainsKey(code))
                    result = elnStateCodes[code];
                else
                    RennefenLogger.warn("Не удалось подобрать статус ЭЛН для " + code);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка получения статуса ЭЛН: " + ex.Message);
            }

            return result;
        }

        public static string getNoticeState(string code)
        {
            // Same lazy load and fallback pattern as the other getters, here over the notice type
            // table.
            string result = "Тип сообщения " + code;
            try
            {
                if (noticeTypeCodes == null)
                {
                    loadNoticeTypeCodes();
                }

                if (noticeTypeCodes.ContainsKey(code))
                    result = noticeTypeCodes[code];
                else
                    RennefenLogger.warn("Не удалось подобрать тип сообщения для " + code);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка получения типа сообщения: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Прочитать справочник сабжектов
        /// </summary>
        public static void loadFSSSubjects()
        {
            subjectsFSS = new Dictionary<string, string>();
            lock (fssLock)
            {
                string[] strArr1 = File.ReadAllLines(Application.StartupPath + "/ref/SubjectsFSS.txt", Encoding.GetEncoding(1251));
                foreach (var line in strArr1)
                {
                    // Only truly empty lines are skipped here; a whitespace-only line has no '='
                    // and is dropped by the length check below.
                    if (line == "") continue;
                    // The split is at the first '=' only, so values may contain '=', e.g. "7=a=b"
                    // gives key "7" and value "a=b"; keys and values are not trimmed.
                    string[] arr1 = line.Split("=".ToCharArray(), 2);
                    if (arr1.Length < 2) continue;
                    string datakey = arr1[0];
                    string value = arr1[1];
                    subjectsFSS[datakey] = value;
                }
            }
        }

        /// <summary>
        /// Прочитать справочник типов сообщений по ЭЛН
        /// </summary>
        public static void loadNoticeTypeCodes()
        {
            noticeTypeCodes = new Dictionary<string, string>();
            lock (fssLock)
            {
                string[] strArr1 = File.ReadAllLines(Application.StartupPath + "/ref/NoticeTypeCodes.txt", Encoding.GetEncoding(1251));
                foreach (var line in strArr1)
                {
                    if (line == "") continue;
                    string[] arr1 = line.Split("=".ToCharArray(), 2);
                    if (arr1.Length < 2) continue;
                    string datakey = arr1[0];
                    string value = arr1[1];
                    noticeTypeCodes[datakey] = value;
                }
            }
        }

        /// <summary>
        /// Прочитать справочник статусов ЭЛН
        /// </summary>
        public static void loadElnStateCodes()
        {
            elnStateCodes = new Dictionary<string, string>();
            lock (fssLock)
            {
                string[] strArr1 = File.ReadAllLines(Application.StartupPath + "/ref/ElnStateCodes.txt", Encoding.GetEncoding(1251));
                foreach (var line in strArr1)
                {
                    if (line == "") continue;
                    string[] arr1 = line.Split("=".ToCharArray(), 2);
                    if (arr1.Length < 2) continue;
                    string datakey = arr1[0];
                    string value = arr1[1];
                    elnStateCodes[datakey] = value;
                }
            }
        }
    }
}
