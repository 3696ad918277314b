/*
 * Turns document state codes into display text for a grid column. init fills the static states map
 * once with built-in entries and then merges ref/states.txt when that file exists. The static
 * lookup methods read the same map, so they return raw codes until init has run. formatLine first
 * tries a key built from the state and the extended state, and otherwise falls back to
 * verboseState's chain of keys, from most specific to least.
 */
using System;
using System.Collections.Generic;

using MelveLin.engine;
using Courier.NET.DB;
using MelveLin.util;
using System.IO;

namespace CourierPluginNalogPFR.standard_plugins
{
    /// <summary>
    /// локализует состояния документов
    /// </summary>
    [ColumnPlugin]
    public class VerboseDocStatePlugin : AbstractColumnPlugin
    {
        /// <summary>
        /// Shared by this class and its subclasses, which add their own entries to this same map.
        /// </summary>
        protected static Dictionary<string, string> states = new Dictionary<string, string>();
        protected static bool initialized = false;

        public override void init()
        {
            if (initialized)
                return;
            // The flag is set before the entries are added, so a later call returns early and
            // never hits Dictionary.Add's exception on a duplicate key.
            initialized = true;
            states.Add("ANSWERED", "Получен ответ");
            states.Add("CHECKED", "Прошел ФЛК");
            states.Add("CHECKED_NOFLK", "Импортирован (без ФЛК)");
            states.Add("CRYPTED", "Подготовлен к отправке");
            states.Add("DELETED", "Удален");
            states.Add("DRAFT", "Черновик (не прошел ФЛК)");
            states.Add("PROCESSED", "Обработан");
            states.Add("RECEIVED", "Получен");
            states.Add("SENT", "Отправлен");
            states.Add("SIGNED", "Подписан");
            states.Add("SIGNING", "Зафиксирован (частично подписан)");
            states.Add("PROCESSING_ERROR", "ОШИБКА ОБРАБОТКИ");
            states.Add("HISTORY", "Предыдущая версия");

            if (File.Exists("ref/states.txt"))
            {
                states = SimplePropertiesReader.readProperties("ref/states.txt", states);
            }
        }

        public static string simpleVerboseState(string s)
        {
            try
            {
                string v;
                if (states.TryGetValue(s, out v))
                    return v;
                // An unknown code is shown as it is; a null code makes TryGetValue throw, and the
                // catch then returns null.
                return s;
            }
            catch (Exception) { return s; }
        }

        public static string verboseState(IGenericArmDocument doc)
        {
            try
            {
                // Most specific key first: docType "A", Code "B" and state "SENT" try "A_B_SENT",
                // then "A_SENT", then "SENT", and finally return "SENT" unchanged.
                string k = doc.docType + "_" + doc.Code + "_" + doc.state;
                string v = "";
                if (states.TryGetValue(k, out v))
                    return v;
                k = doc.docType + "_" + doc.state;
                if (states.TryGetValue(k, out v))
                    return v;
                if (states.TryGetValue(doc.state, out v))
                    return v;
                return doc.state;
            }
            catch (Exception) { return doc.state; }
        }

        public override string formatLine(Object val, IGenericArmDocument doc)
        {
            if (!string.IsNullOrWhiteSpace(doc.extState))
            {
                // For state "SENT" and extState "EOD_OK" the key is "SENT_EOD_OK"; a blank
                // extState or a missing key falls through to verboseState.
                string key = doc.state + "_" + doc.extState;
                if (states.ContainsKey(key))
                    return states[key];
            }
            return verboseState(doc);
        }
    }
}
