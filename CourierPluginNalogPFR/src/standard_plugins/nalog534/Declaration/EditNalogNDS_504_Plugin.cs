using System;
using System.IO;
using System.Text;
using System.Xml;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    /// <summary>
    /// Редактор декларации по НДС (КНД 1151001) формата 5.04; наследники отличаются версией формата.
    /// Статические методы просмотра строк книг (разделы 8-12) по фильтру используют и просмотр книг Сверки.
    /// </summary>
    [CourierDocPlugin]
    public class EditNalogNDS_504_Plugin : EditFNSDocPlugin
    {
        /// <summary>
        /// Наибольший размер страницы просмотра, байт
        /// </summary>
        public const long MaxHtmlSize = 100L * 1024 * 1024;

        protected override void init()
        {
            base.init();
            code = "1151001";
            version = "5.04";
        }

        /// <summary>
        /// Форма условий просмотра книг (период и контрагент); onlyPeriod - отмечено ли "только за период"
        /// </summary>
        public static NdsFilterForm getFilter11(bool onlyPeriod)
        {
            return new NdsFilterForm() { OnlyPeriod = onlyPeriod };
        }

        /// <summary>
        /// Пишет во временный файл (его имя возвращается) XML книги, в котором из строк книги остались
        /// нужные фильтру, не больше tagNumber (отрицательное - без ограничения).
        /// recordsCount - число оставленных строк, contragentsExists - есть ли в них сведения о контрагентах.
        /// </summary>
        public static string filterize(Stream stream, NdsFilterForm filter, string filename, out int recordsCount, out bool contragentsExists, int tagNumber)
        {
            recordsCount = 0;
            contragentsExists = false;
            XmlDocument xml = new XmlDocument();
            xml.Load(stream);
            foreach (XmlNode book in xml.SelectNodes("/Файл/Документ/*"))
                foreach (XmlNode line in book.SelectNodes("*"))
                {
                    if (!filter.isTagFilterable(line))
                        continue;
                    if (!filter.isTagNeeded(line) || (tagNumber >= 0 && recordsCount >= tagNumber))
                    {
                        book.RemoveChild(line);
                        continue;
                    }
                    recordsCount++;
                    contragentsExists |= line.SelectSingleNode(".//СведЮЛ|.//СведИП") != null;
                }
            string tmp = Path.Combine(Path.GetTempPath(), TextUtils.getGUIDNoDashes() + "_" + Path.GetFileName(filename));
            xml.Save(tmp);
            return tmp;
        }

        /// <summary>
        /// Индекс раздела декларации по имени файла: NO_NDS.8 - 0000080, NO_NDS.81 - 0000081,
        /// NO_NDS.10 - 0000100; у файла без номера раздела - пустой.
        /// </summary>
        public static string getIndexByFilename(string filename)
        {
            string name = Path.GetFileName(filename).ToUpper();
            if (!name.StartsWith("NO_NDS.") || name.IndexOf('_', 7) < 0)
                return "";
            string part = name.Substring(7, name.IndexOf('_', 7) - 7);
            if (part.StartsWith("1"))
                return "0000" + part + "0";
            return part.Length == 1 ? "00000" + part + "0" : "00000" + part;
        }

        /// <summary>
        /// Отказ в просмотре страницы больше MaxHtmlSize
        /// </summary>
        public static void checkHtmlMaxAvailableSize(long htmlFileLength)
        {
            if (htmlFileLength > MaxHtmlSize)
                throw new Exception("Слишком большой объем данных для просмотра (" + (htmlFileLength / 1024 / 1024) + " Мб): уточните параметры фильтрации");
        }

        /// <summary>
        /// Штрих-коды на странице и, если строки книги показаны не все (skipped > 0), строка об этом в конце страницы
        /// </summary>
        public static void barcodesAndLastInfo(string htmlFilePath, string xmlFileName, long skipped)
        {
            new BarcodeCreator(htmlFilePath).generate();
            if (skipped <= 0)
                return;
            Encoding enc = Encoding.GetEncoding(1251);
            string html = File.ReadAllText(htmlFilePath, enc);
            int pos = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            string info = "<p>Показаны не все строки файла " + Path.GetFileName(xmlFileName) + ": не показано " + skipped + "</p>";
            File.WriteAllText(htmlFilePath, pos < 0 ? html + info : html.Insert(pos, info), enc);
        }
    }
}
