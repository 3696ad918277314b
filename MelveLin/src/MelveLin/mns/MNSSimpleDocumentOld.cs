/*
 * Reads a report in the old text format. The bytes are decoded as code page 866, and each line is
 * split at its first colon into a name and a value, keeping only the first occurrence of each
 * name. Properties look up one name, or several alternative names in order, and give "" when none
 * is present. Static tables turn period codes and КНД codes into readable Russian names, with a
 * fallback text for unknown codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MelveLin.mns
{
    /// <summary>
    /// Отчет ФНС старого (текстового, 3.x) формата: строки "Реквизит:Значение" в кодировке 866,
    /// блоки разделены строками ###, @@@ и ===. Дает реквизиты заголовка и читаемые названия
    /// формы (по КНД) и периода (по коду).
    /// </summary>
    public class MNSSimpleDocumentOld
    {
        /// <summary>
        /// Maps each requisite name to the value of its first occurrence in the text. It is filled
        /// only by the constructor.
        /// </summary>
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public MNSSimpleDocumentOld(byte[] content)
        {
            string text = Encoding.GetEncoding(866).GetString(content);
            using (StringReader reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int pos = line.IndexOf(':');
                    // Lines without a colon, such as the ###, @@@ and === separators, are skipped.
                    // So is a line that starts with a colon, because its name would be empty.
                    if (pos <= 0)
                        continue;
                    // Only the first colon splits the line, so the value may itself contain
                    // colons: "Реквизит:a:b" stores "a:b" under "Реквизит".
                    string name = line.Substring(0, pos).Trim();
                    // Реквизит заголовка берется по первому вхождению
                    if (!values.ContainsKey(name))
                        values[name] = line.Substring(pos + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Значение реквизита по имени, "" если его нет
        /// </summary>
        public string getHeaderValue(string name)
        {
            string val;
            return values.TryGetValue(name, out val) ? val : "";
        }

        /// <summary>
        /// Returns the first non-empty value in the order given. A requisite that is present but
        /// empty counts as absent, so the next name is tried.
        /// </summary>
        private string firstOf(params string[] names)
        {
            foreach (string n in names)
            {
                string v = getHeaderValue(n);
                if (v != "")
                    return v;
            }
            return "";
        }

        public string KND { get { return getHeaderValue("КНД"); } }
        public string FormatVersion { get { return firstOf("ВерФОтч", "ВерсФорм"); } }
        /// <summary>
        /// For example, when both ИННЮЛ and ИННФЛ are present, the ИННЮЛ value wins.
        /// </summary>
        public string INN { get { return firstOf("ИННЮЛ", "ИННФЛ", "ИНН"); } }
        public string KPP { get { return getHeaderValue("КПП"); } }
        public string TargetAgencyTaxcode { get { return firstOf("КодНО", "НО"); } }
        public string IdFile { get { return getHeaderValue("ИдФайл"); } }
        public string IdDoc { get { return getHeaderValue("ИдДок"); } }
        public string PayerName { get { return firstOf("НаимОрг", "ФИО"); } }
        public string ManagerFIO { get { return firstOf("ФИОРук", "ФИОПодп"); } }
        public string CorrNum { get { return firstOf("НомКорр", "НомерКорр"); } }

        public string getPeriodCode()
        {
            return getHeaderValue("ПериодОтч");
        }

        public string getPeriodYear()
        {
            return getHeaderValue("ГодПериодОтч");
        }

        /// <summary>
        /// The keys are two-digit strings. getReadablePeriodForCode pads one-digit codes to match
        /// them.
        /// </summary>
        private static readonly Dictionary<string, string> periodNames = new Dictionary<string, string>()
        {
            {"01", "январь"}, {"02", "февраль"}, {"03", "март"}, {"04", "апрель"}, {"05", "май"}, {"06", "июнь"},
            {"07", "июль"}, {"08", "август"}, {"09", "сентябрь"}, {"10", "октябрь"}, {"11", "ноябрь"}, {"12", "декабрь"},
            {"21", "I квартал"}, {"22", "II квартал"}, {"23", "III квартал"}, {"24", "IV квартал"},
            {"31", "полугодие"}, {"33", "9 месяцев"}, {"34", "год"},
            {"51", "I квартал при реорганизации (ликвидации) организации"},
            {"54", "II квартал при реорганизации (ликвидации) организации"},
            {"55", "III квартал при реорганизации (ликвидации) организации"},
            {"56", "IV квартал при реорганизации (ликвидации) организации"},
            {"52", "полугодие при реорганизации (ликвидации) организации"},
            {"53", "9 месяцев при реорганизации (ликвидации) организации"},
            {"90", "год при реорганизации (ликвидации) организации"},
            {"50", "последний налоговый период при реорганизации (ликвидации) организации"}
        };

        public static string getReadablePeriodForCode(string code)
        {
            // Same as the three-argument form with empty knd and version.
            return getReadablePeriodForCode(code, "", "");
        }

        /// <summary>
        /// Название периода по коду; knd и version оставлены для форм со своими кодами
        /// </summary>
        public static string getReadablePeriodForCode(string code, string knd, string version)
        {
            // A null code is treated as "". A one-digit code gets a leading zero: "3" becomes
            // "03", which gives "март".
            string c = (code ?? "").Trim();
            if (c.Length == 1)
                c = "0" + c;
            string name;
            // The fallback uses the original, untrimmed code: "99" gives "период 99", and null
            // gives "период " with nothing after it. knd and version do not affect the result.
            return periodNames.TryGetValue(c, out name) ? name : "период " + code;
        }

        /// <summary>
        /// The keys are seven-character strings, so a code with a leading zero such as "0710099"
        /// keeps its zero.
        /// </summary>
        private static readonly Dictionary<string, string> kndNames = new Dictionary<string, string>()
        {
            {"1151001", "Налоговая декларация по налогу на добавленную стоимость"},
            {"1151006", "Налоговая декларация по налогу на прибыль организаций"},
            {"1151020", "Налоговая декларация по налогу на имущество организаций"},
            {"1151085", "Единая (упрощенная) налоговая декларация"},
            {"1151111", "Расчет по страховым взносам"},
            {"1152017", "Налоговая декларация по налогу, уплачиваемому в связи с применением упрощенной системы налогообложения"},
            {"0710099", "Бухгалтерская (финансовая) отчетность"}
        };

        public static string getReadableNameForKND(string knd)
        {
            string name;
            // knd is trimmed before the lookup. An unknown or null knd gives "Документ КНД "
            // followed by the raw value, which is empty for null.
            return knd != null && kndNames.TryGetValue(knd.Trim(), out name) ? name : "Документ КНД " + knd;
        }
    }
}
