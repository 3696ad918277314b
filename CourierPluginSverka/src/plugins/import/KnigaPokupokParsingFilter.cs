/*
 * File filter for the purchase book import dialog. parse streams the XML and collects the
 * correction number from Документ, marks the file as a book when the book element appears, and
 * takes the first invoice date from the first line element, then stops. isContentSuitable reports
 * only whether the book element was found. The tag names and title are fields, so the same parse
 * works with any values a derived class assigns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Courier.NET.engine;
using CourierPluginSverka.util;

namespace CourierPluginSverka.plugins.import
{
    /// <summary>
    /// Фильтр файлов диалога импорта книги покупок: читает только шапку книги (до первой строки)
    /// и показывает номер корректировки, квартал и дату первого счета-фактуры. Файл другого вида
    /// (нет элемента книги) в список не попадает; ошибки в строках книги выявляет сам импорт.
    /// </summary>
    public class KnigaPokupokParsingFilter : DefaultFileParsingFilter
    {
        protected string bookTagName = "КнигаПокуп";
        protected string lineTagName = "КнПокСтр";
        protected string title = "Выберите файл книги покупок (NO_NDS.8):";
        protected bool isBook;

        public override bool parse(string fullpath)
        {
            // Resets state from a previously parsed file so that headers and isBook never carry
            // over.
            headers.Clear();
            fullPath = fullpath;
            isBook = false;
            // A non-XML name is accepted without reading, but isBook stays false, so
            // isContentSuitable rejects it.
            if (!Path.GetFileName(fullPath).ToUpper().EndsWith(".XML"))
                return true;
            // Malformed XML throws from Read, and the exception is not caught here.
            using (XmlReader reader = XmlReader.Create(fullpath))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element) continue;
                    if (reader.Name == "Документ")
                        headers["НомКорр"] = reader.GetAttribute("НомКорр") ?? "";
                    else if (reader.Name == bookTagName)
                        isBook = true;
                    else if (reader.Name == lineTagName)
                    {
                        string date = reader.GetAttribute("ДатаСчФПрод");
                        headers["Первый СФ"] = date ?? "";
                        DateTime dt;
                        // For "15.05.2024", getQuater fills Квартал. An unparsable or missing date
                        // leaves Квартал unset while "Первый СФ" keeps the raw text.
                        if (DateTime.TryParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                            headers["Квартал"] = VypiskaComparer.getQuater(dt);
                        // Reading stops at the first line element, so elements after it (including
                        // a later book element) are never seen.
                        break;
                    }
                }
            }
            return true;
        }

        public override bool isContentSuitable()
        {
            return isBook;
        }

        public override string getFileDialogTitle()
        {
            return title;
        }

        public override string[] getExtraColumnNames()
        {
            return new string[] { "НомКорр", "Квартал", "Первый СФ" };
        }
    }
}
