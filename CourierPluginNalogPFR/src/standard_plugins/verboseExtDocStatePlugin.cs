/*
 * Extends the state-text column with codes for the extended document state. These are added to the
 * map shared with VerboseDocStatePlugin, and ref/extStates.txt is merged when it exists. init runs
 * the base initialisation once and then the extended one. The static lookup methods start the
 * extended initialisation themselves but not the base one. formatLine shows only the extended
 * state, resolved through the same chain of keys, from most specific to least, that the base class
 * uses for the plain state.
 */
using System;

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
    public class VerboseExtDocStatePlugin : VerboseDocStatePlugin
    {
            /// <summary>
            /// Kept apart from the base flag so that base entries and extended entries are each
            /// added once, whichever entry point runs first.
            /// </summary>
            protected static bool initializedExt = false;
            public override void init()
            {
                if (!VerboseDocStatePlugin.initialized)
                    base.init();

                if (initializedExt)
                    return;
                initExtStates();
            }

            public static void initExtStates()
            {
                if (initializedExt)
                    return;
                // Set before the adds, so repeated calls return early instead of hitting
                // duplicate-key exceptions from Dictionary.Add.
                initializedExt = true;
                states.Add("ACCEPTED", "Приглашение принято");
                states.Add("CONFIRMED", "Подтверждение отправки");
                states.Add("DELIVERED", "Подтверждение доставки");
                states.Add("ANSWER", "Имеется ответ");
                states.Add("EOD_ERROR", "Отвергнут контрагентом (ошибка)");
                states.Add("EOD_OK", "СВЕРКА ПРОЙДЕНА УСПЕШНО");
                states.Add("EOD_UU", "ОБНАРУЖЕНЫ РАСХОЖДЕНИЯ");
                states.Add("VYPISKA_RCVD", "Получена выписка");
                states.Add("ERROR", "Критическая ошибка");
                states.Add("REJECTED", "ПРИГЛАШЕНИЕ ОТВЕРГНУТО");
                states.Add("UNREAD", "Не прочитан");
                states.Add("WITHDRAW", "Отозван");
                states.Add("FINISHED", "Обработка завершена");
                states.Add("CANCELLED", "Отменен");
                // Keys may contain a space, so a combined code like this one only matches the
                // whole string as stored.
                states.Add("UNREAD REJECTED", "Не прочитан (отвергнут автоматически)");
                states.Add("UNREAD CONFIRMED", "Не прочитан (подтвержден автоматически)");
                
                if (File.Exists("ref/extStates.txt"))
                {
                    states = SimplePropertiesReader.readProperties("ref/extStates.txt", states);
                }
            }
        public static string verboseExtState(IGenericArmDocument doc)
        {
            if (!initializedExt) initExtStates();
            initializedExt = true;
            try
            {
                // Keyed on extState: docType "A", Code "B" and extState "EOD_OK" try "A_B_EOD_OK",
                // then "A_EOD_OK", then "EOD_OK", and then return "EOD_OK" itself; a null extState
                // ends in the catch and returns null.
                string k = doc.docType + "_" + doc.Code + "_" + doc.extState;
                string v = "";
                if (states.TryGetValue(k, out v))
                    return v;
                k = doc.docType + "_" + doc.extState;
                if (states.TryGetValue(k, out v))
                    return v;
                if (states.TryGetValue(doc.extState, out v))
                    return v;
                return doc.extState;
            }
            catch (Exception) { return doc.extState; }
            
        }

        /// <summary>
        /// Looks up a bare code without any docType prefix, first adding the extended entries if
        /// they are absent; unknown codes come back unchanged.
        /// </summary>
        public static string simpleVerboseExtState(string s)
        {
            if (!initializedExt) initExtStates();
            initializedExt = true;
            try
            {
                string v;
                if (states.TryGetValue(s, out v))
                    return v;
                return s;
            }
            catch (Exception) { return s; }
        }

        public override string formatLine(Object val, IGenericArmDocument doc)
        {
            return verboseExtState(doc);
        }
    }
}
