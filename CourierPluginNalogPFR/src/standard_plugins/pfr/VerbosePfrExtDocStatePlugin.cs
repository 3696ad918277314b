/*
 * Adds extended-state labels to the dictionary inherited from VerbosePfrDocStatePlugin and shows a
 * document's extState in its own column. init fills the base states first and then the extended
 * ones, each guarded by its own static flag so no key is added twice. Extended lookups fall back
 * from docType_Code_extState to docType_extState to extState, and finally to the raw code.
 */
using System;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [ColumnPlugin]
    public class VerbosePfrExtDocStatePlugin : VerbosePfrDocStatePlugin
    {
        public override void init()
        {
            if (!initialized)
                base.init();
            if (initializedExt)
                return;
            initExtStates();
        }

        /// <summary>
        /// Kept separate from the base flag so the two groups of labels load independently, though
        /// both go into the same dictionary.
        /// </summary>
        static bool initializedExt;
        public static void initExtStates()
        {
            if (initializedExt)
                return;
            initializedExt = true;

            states.Add("ACCEPTED", "Принят СФР");
            states.Add("CONFIRMED", "Доставлен до ТС");
            states.Add("DELIVERED", "Доставлен в СФР");
            states.Add("ERROR", "Отвергнут системой ЭДО");
            states.Add("REJECTED", "Отвергнут СФР");
            states.Add("EOD_UU", "Требование об уточнении от ЭДО");
            states.Add("EOD_ERROR", "Отвергнут Получателем (ошибка)");
            states.Add("UNREAD", "Не прочитан");
            states.Add("NOFLK", "Без ФЛК");
        }

        /// <summary>
        /// Because the dictionary is shared, a base code such as "SENT" also resolves here once the
        /// base table has been filled.
        /// </summary>
        public static string verboseExtState(string val)
        {
            if (!initializedExt)
                initExtStates();
            initializedExt = true;

            try
            {
                string res;
                if (states.TryGetValue(val, out res))
                    return res;
                return val;
            }
            catch (Exception)
            {
                return val;
            }
        }

        public static string verboseExtState(IGenericArmDocument doc)
        {
            if (!initializedExt)
                initExtStates();
            initializedExt = true;

            try
            {
                string key = doc.docType + "_" + doc.Code + "_" + doc.extState;
                string res = "";
                if (states.TryGetValue(key, out res))
                    return res;
                key = doc.docType + "_" + doc.extState;
                if (states.TryGetValue(key, out res))
                    return res;
                key = doc.extState;
                if (states.TryGetValue(key, out res))
                    return res;
                return doc.extState;
            }
            catch (Exception)
            {
                return doc.extState;
            }
        }

        public override string formatLine(object val, IGenericArmDocument doc)
        {
            // Uses only extState, ignoring val and the document-specific key chain of
            // verboseExtState(doc).
            return VerbosePfrExtDocStatePlugin.verboseExtState(doc.extState);
        }
    }
}
