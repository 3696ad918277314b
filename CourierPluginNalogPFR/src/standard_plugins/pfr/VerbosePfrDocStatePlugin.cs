/*
 * Turns a PFR document's state code into a display label for a grid column, using one static
 * dictionary that is shared with the subclass adding extended-state labels. The table is filled by
 * init or by the first call to verboseState(string), and the shared initialized flag keeps the
 * codes from being added twice. Lookups return the raw code when no label exists, and formatLine
 * tries a combined state_extState key before the plain state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [ColumnPlugin]
    public class VerbosePfrDocStatePlugin : AbstractColumnPlugin
    {
        public override void init()
        {
            if (initialized)
                return;
            initialized = true;


            initStates();
        }

        /// <summary>
        /// Static and shared by every instance and by VerbosePfrExtDocStatePlugin, which adds its
        /// keys to this same table; keys match exactly and case-sensitively.
        /// </summary>
        protected static Dictionary<string, string> states = new Dictionary<string, string>();

        protected static void initStates()
        {
            // Если обновляете, то сделайте то же и в VerbosePfrExtDocStatePlugin.initExtStates()

            states.Add("ANSWERED", "Доставлен");
            states.Add("CHECKED", "Прошел ФЛК");
            states.Add("CHECKED_NOFLK", "Импортирован, ФЛК не проводился");
            states.Add("CRYPTED", "Подготовлен к отправке");
            states.Add("DELETED", "Удален");
            states.Add("DRAFT", "ФЛК отключен");
            states.Add("PROCESSED", "Обработан");
            states.Add("RECEIVED", "Получен");
            states.Add("SENT", "Отправлен");
            states.Add("SIGNED", "Подписан");
            states.Add("SIGNING", "Зафиксирован (частично подписан)");

            states.Add("PROCESSING_ERROR", "Ошибка обработки");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this flag is what lets init and verboseState
        /// both trigger filling safely.
        /// </summary>
        protected static bool initialized = false;

        public static string verboseState(string val)
        {
            if (!initialized)
                initStates();
            initialized = true;

            try
            {
                string res;
                // Unknown codes come back unchanged; a null code makes TryGetValue throw, and the
                // catch then returns null.
                if (states.TryGetValue(val, out res))
                    return res;
                return val;
            }
            catch (Exception)
            {
                return val;
            }
        }

        public static string verboseState(IGenericArmDocument doc)
        {
            try
            {
                // Keys go from most to least specific: docType_Code_state, docType_state,
                // state_extState, then state. This overload never calls initStates, so the table
                // must already be filled.
                string key = doc.docType + "_" + doc.Code + "_" + doc.state;
                string res = "";
                if (states.TryGetValue(key, out res))
                    return res;
                key = doc.docType + "_" + doc.state;
                if (states.TryGetValue(key, out res))
                    return res;
                // (state)_(extState) имеет приоритет над просто (state)!
                key = doc.state + "_" + doc.extState;
                if (states.TryGetValue(key, out res))
                    return res;
                if (states.TryGetValue(doc.state, out res))
                    return res;
                return doc.state;
            }
            catch (Exception)
            {
                return doc.state;
            }
        }

        public override string formatLine(object val, IGenericArmDocument doc)
        {
            // For state "SENT" with extState "ERROR", key "SENT_ERROR" wins if present; otherwise
            // the plain state label is used.
            if (!string.IsNullOrWhiteSpace(doc.extState))
            {
                string key = doc.state + "_" + doc.extState;
                if (states.ContainsKey(key))
                    return states[key];
            }

            return VerbosePfrDocStatePlugin.verboseState(doc.state);
        }
    }
}
