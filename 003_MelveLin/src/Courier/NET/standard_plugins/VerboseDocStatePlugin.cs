using System;
using System.Collections.Generic;
using System.IO;
using MelveLin.engine;
using MelveLin.util;

namespace Courier.NET.standard_plugins
{
    /// <summary>
    /// Names of document states as the user reads them (journal, diary, archive report). The
    /// names are shared by every instance; ref/states.txt may override or extend them.
    /// </summary>
    public class VerboseDocStatePlugin : AbstractColumnPlugin
    {
        protected static Dictionary<string, string> states = new Dictionary<string, string>();
        protected static bool initialized = false;

        public override void init()
        {
            if (initialized)
                return;
            initialized = true;
            states["ANSWERED"] = "Получен ответ";
            states["CHECKED"] = "Прошел ФЛК";
            states["CHECKED_NOFLK"] = "Импортирован (без ФЛК)";
            states["CRYPTED"] = "Подготовлен к отправке";
            states["DELETED"] = "Удален";
            states["DRAFT"] = "Черновик (не прошел ФЛК)";
            states["PROCESSED"] = "Обработан";
            states["RECEIVED"] = "Получен";
            states["SENT"] = "Отправлен";
            states["SIGNED"] = "Подписан";
            states["SIGNING"] = "Зафиксирован (частично подписан)";
            states["PROCESSING_ERROR"] = "ОШИБКА ОБРАБОТКИ";
            states["HISTORY"] = "Предыдущая версия";

            if (File.Exists("ref/states.txt"))
                states = SimplePropertiesReader.readProperties("ref/states.txt", states);
        }

        /// <summary>
        /// type_code_state, then type_state, then the bare state; the raw state when none is named.
        /// </summary>
        public static string verboseState(IGenericArmDocument doc)
        {
            return lookup(doc, doc.state);
        }

        protected static string lookup(IGenericArmDocument doc, string s)
        {
            if (s == null) return "";
            string v;
            if (states.TryGetValue(doc.docType + "_" + doc.Code + "_" + s, out v)) return v;
            if (states.TryGetValue(doc.docType + "_" + s, out v)) return v;
            if (states.TryGetValue(s, out v)) return v;
            return s;
        }

        public override string formatLine(object val, IGenericArmDocument doc)
        {
            if (!string.IsNullOrWhiteSpace(doc.extState))
            {
                string v;
                if (states.TryGetValue(doc.state + "_" + doc.extState, out v))
                    return v;
            }
            return verboseState(doc);
        }
    }
}
