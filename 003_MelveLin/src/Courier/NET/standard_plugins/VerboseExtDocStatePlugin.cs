using System.IO;
using MelveLin.engine;
using MelveLin.util;

namespace Courier.NET.standard_plugins
{
    /// <summary>
    /// Names of extended document states (answers, confirmations, reading marks); this column
    /// shows only the extended state. ref/extStates.txt may override or extend the names.
    /// </summary>
    public class VerboseExtDocStatePlugin : VerboseDocStatePlugin
    {
        protected static bool initializedExt = false;

        public override void init()
        {
            base.init();
            if (initializedExt)
                return;
            initializedExt = true;
            states["ACCEPTED"] = "Принят";
            states["CONFIRMED"] = "Подтверждение отправки";
            states["DELIVERED"] = "Подтверждение доставки";
            states["ANSWER"] = "Имеется ответ";
            states["ERROR"] = "Критическая ошибка";
            states["REJECTED"] = "Отвергнут";
            states["UNREAD"] = "Не прочитан";
            states["WITHDRAW"] = "Отозван";
            states["FINISHED"] = "Обработка завершена";
            states["CANCELLED"] = "Отменен";

            if (File.Exists("ref/extStates.txt"))
                states = SimplePropertiesReader.readProperties("ref/extStates.txt", states);
        }

        public static string verboseExtState(IGenericArmDocument doc)
        {
            return lookup(doc, doc.extState);
        }

        public override string formatLine(object val, IGenericArmDocument doc)
        {
            return verboseExtState(doc);
        }
    }
}
