using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;

namespace MelveLin.util
{
    /// <summary>
    /// Hints are loaded lazily from config/ErrorHints.xml in the application folder. All reads and
    /// reloads of the list go through hintsLock.
    /// </summary>
    public static class ErrorHintsHelper
    {
        public struct ErrorHint
        {
            public string mask;
            public string Text;
            public string HelpUrl;
            public bool IsAlertsRefreshNeeeded;
        }

        private static List<ErrorHint> errorHints = null;
        private static object hintsLock = new object();        

        /// <summary>
        /// Returns null when no mask matches. It also returns null when loading or matching throws,
        /// for example on a missing file or a null error text.
        /// </summary>
        public static ErrorHint? getHint(string error)
        {
            try
            {
                lock (hintsLock)
                {
                    // If the file cannot be read, the list stays null, so the next call tries the
                    // load again.
                    if (errorHints == null)
                    {
                        loadHints();
                    }
                    return findBestHint(error);
                }
            }
            catch
            {
                //Ignore
                return null;
            }
        }

        /// <summary>
        /// Обновление списка подсказок для ошибок.
        /// Обновленный список сохраняется в файле и немедленно активируется для использования.
        /// </summary>
        /// <param name="hints">Ссылка XML-документ со списком подсказок</param>
        public static void updateHints(XmlDocument hints)
        {
            // The file is saved before the list is rebuilt. If saving throws, the previous list
            // stays active and only a warning is logged.
            try
            {
                lock (hintsLock)
                {
                    //Сохраняем переданный список подсказок
                    hints.Save(Application.StartupPath + "/config/ErrorHints.xml");
                    // и сразу-же используем его, "перезарядив" список подсказок.
                    loadHints(hints);
                }
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Ошибка обновления списка подсказок к ошибкам: " + ex.Message);
                //Если что-то пошло не так, используем старый файл/список
            }
        }

        private static void loadHints()
        {
            XmlDocument doc = new XmlDocument();

            doc.Load(Application.StartupPath + "/config/ErrorHints.xml");

            loadHints(doc);
        }

        /// <summary>
        /// Replaces the list outright, so no hint from an earlier load survives. Callers must hold
        /// hintsLock.
        /// </summary>
        private static void loadHints(XmlDocument xml)
        {
            // Грузим содержимое конфига подсказок/сообщений об ошибках
            errorHints = new List<ErrorHint>();

            foreach (XmlNode fileNode in xml.GetElementsByTagName("Hint"))
            {
                ErrorHint hintNode = new ErrorHint();

                // Only a case-insensitive "true" turns on the alert refresh; a missing attribute
                // reads as "false".
                string isRefreshAttr = XmlUtil.getAttrValue(fileNode, "RefreshAlerts", "false");
                hintNode.mask = XmlUtil.getAttrValue(fileNode, "Mask");
                hintNode.Text = fileNode.InnerText;
                hintNode.HelpUrl = XmlUtil.getAttrValue(fileNode, "HelpUrl");
                hintNode.IsAlertsRefreshNeeeded = isRefreshAttr.Equals("true", StringComparison.OrdinalIgnoreCase);

                errorHints.Add(hintNode);
            }
        }

        /// <summary>
        /// Функция поиска подходящей подсказки для ошибки. Ее задача - найти ТОЛЬКО ОДНУ, наиболее подходящую подсказку.
        /// Поиск происходит в списке подсказок, компилируемом из XML-файла.
        /// В файле указаны "маски" ошибок, для которых предназначены те или иные подсказки, по принципу генератора имен файлов
        /// в DOS: символы '*' заменяют собой любой произвольный набор символов.
        /// После того, как обнаружены все подходящие подсказки, среди них ищется та, у которой самая длинная маска,
        /// чтобы выбранная подсказка была максимально подходящей к ситуации.
        /// </summary>
        /// <param name="error">Текст ошибки</param>
        /// <returns>Подходящая подсказка или null, если таковые не найдены</returns>
        private static ErrorHint? findBestHint(string error)
        {
            // Both the error text and every mask are lowered, so matching ignores case.
            error = error.ToLowerInvariant();
            int maxLenSoFar = 0;
            ErrorHint? findend = null;

            foreach (ErrorHint hint in errorHints)
            {
                //Сперва бьем маску по звездочкам, предполагая, что в строке error мы должны идти по порядку следования фрагментов маски
                string[] parts = hint.mask.ToLowerInvariant().Split('*');
                int iStart = 0;
                bool isException = true;
                foreach (string part0 in parts)
                {
                    // Fragments are trimmed, so spaces around '*' are never required in the error.
                    // An empty fragment from a leading, trailing or doubled '*' matches at iStart.
                    // Masks are not anchored: "disk*full" matches "error: disk is full now".
                    string part = part0.Trim();
                    int res = error.IndexOf(part, iStart);
                    // Не получилось сравнить фрагмент маски с текстом ошибки
                    if (res < 0)
                    {
                        isException = false;
                        break;
                    }

                    //Проверяем следующий фрагмент маски, начиная со следующего места в ошибке
                    iStart = res + part.Length;                    
                }

                //Если порядок все-таки нарушен - переходим к следующей подсказке
                if (!isException)
                    continue;

                //Если все "строчки" из маски нашли свои соответствия, т.е. найдено "вхождение" -                 

                // Проверяем, не является ли это вхождение более длинным, чем предыдущее?
                if (maxLenSoFar < hint.mask.Length)
                {
                    // Reached only for a strictly longer mask, so among masks of equal length the
                    // first in file order wins. The length counts '*' and spaces too.
                    findend = hint;
                    maxLenSoFar = hint.mask.Length;
                }
            }

            return findend;
        }
    }
}
