using MelveLin.util;
using Courier.NET.GUI;
using Courier.NET.engine;
using Courier.NET.DB;
using CourierNETLib.MCHD;
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using MelveLin.GUI;

namespace CourierNETLib.Utils
{
    /// <summary>
    /// Вспомогательный класс для импорта и проверки машиночитаемых доверенностей формата МЧД003 для отправки в ФНС
    /// </summary>
    public static class MCHDUtil
    {
        /// <summary>
        /// Тип обрабатываемой МЧД "МЧД003"
        /// </summary>
        public const string MCHD_TYPE_MCHD003 = "МЧД003";

        /// <summary>
        /// Тип обрабатываемой МЧД "ФНС"
        /// </summary>
        public const string MCHD_TYPE_FNS5X = "ФНС5";

        /// <summary>
        /// Тип обрабатываемой МЧД "ФСС"
        /// </summary>
        public const string MCHD_TYPE_FSS = "ФСС";

        /// <summary>
        /// Имя подкаталога с машиночитаемыми доверенностями, располагается в каталоге запуска программы CourierNET. Это имя можно переопределить с помощью настройки MCHDDir в секции Global
        /// </summary>
        private const string MCHSubDir = "MCHD";

        /// <summary>
        /// Получить каталог для импортированных МЧД из настроек курьера
        /// </summary>
        /// <returns>Имя каталога</returns>
        private static string getMCHDDir()
        {
            // An administrator setting MCHDDir overrides the default; that directory is returned
            // as it stands and is not created here.
            string mchdDirAdmin = CourierEngine.Instance.getSetting(MCHDUtil.MCHSubDir, "MCHDDir");
            if (string.IsNullOrEmpty(mchdDirAdmin))
            {
                // The default is the MCHD folder next to the program, created on demand;
                // CreateDirectory does nothing if it already exists.
                string result = Path.Combine(Application.StartupPath, MCHDUtil.MCHSubDir);
                Directory.CreateDirectory(result);
                return result;
            } 
            else
            {
                return mchdDirAdmin;
            }
        }

        /// <summary>
        /// Выполняет обработку файла с МЧД: разбор, проверку, добавление исходного текста в каталог Программы
        /// </summary>
        /// <param name="filename">полное имя обрабатываемого файла</param>
        public static void importMCHDFile(string filename)
        {
            byte[] mchd = File.ReadAllBytes(filename);
            // The format is picked by file name only: names starting with ON_EMCHD_ in any case go
            // to the 003 parser, every other file to the ФСС parser.
            bool is003 = Path.GetFileName(filename).ToUpper().StartsWith("ON_EMCHD_");
            AMCHDDocument doc = is003 ? (AMCHDDocument)new MCHD003Document(mchd) : new FSSWarrantDocument(mchd);
            int added = 0;
            // Single quotes are removed from the number before it goes into the filter, so a quote
            // cannot break the condition.
            List<CourierRefEntry> existing = CourierEngine.Instance.Reference.getAllEntries("МЧД", "REF_VALUE='" + doc.MCHDNumber.Replace("'", "") + "'");
            if (existing.Count > 0)
            {
                // Entries with the same number are deleted after the user agrees, and before
                // anything new is inserted; if the user refuses, nothing is changed.
                if (!CourierGUI.Instance.showWarningDlg("В справочнике уже есть МЧД с таким же номером (GUID).\r\nОни будут удалены перед импортом данной МЧД. Продолжить?"))
                {
                    return;               
                }
                foreach (CourierRefEntry entry in existing)
                {
                    entry.delete();
                    RennefenLogger.info("Удалили запись из справочника МЧД " + entry.Key + " " + entry.Value);
                }
            }

            // One reference row is made for each principal and representative pair, so 2
            // principals and 3 representatives give 6 rows.
            foreach (AMCHDDocument.ASvedOrgOrPerson doverItel in doc.Doveritels)
                foreach (AMCHDDocument.ASvedOrgOrPerson predstavItel in doc.Predstavitels)
            {
                CourierRefEntry entry = new CourierRefEntry(CourierEngine.Instance.Reference)
                {
                    category = "МЧД",
                    Key = TextUtils.getGUIDNoDashes(),
                    Value = doc.MCHDNumber,
                    Val2 = predstavItel.Name,
                    Val3 = predstavItel.INN
                };
                // The rights list is cut to 300 characters with an ellipsis, leaving room for the
                // other fields in Val4.
                string rights = TextUtils.truncateWithEllipsis(TextUtils.getCommaSeparatedList(doc.Rights), 300);
                string type = is003
                    ? MCHD_TYPE_MCHD003
                    : MCHD_TYPE_FSS;
                // Val4 fields are tab separated in this order: SNILS, start, end, principal name,
                // INN, KPP, type, rights, notary number; a missing date gives an empty field.
                entry.Val4 = predstavItel.SNILS + "\t" + doc.StartDate?.ToString("dd.MM.yyyy") + "\t" + doc.EndDate?.ToString("dd.MM.yyyy") + "\t";
                // Everything after the dates is cut to 1024 characters, so the notary number at
                // the end is dropped first when the rights text is long.
                entry.Val4 += TextUtils.truncate(
                           TextUtils.truncateWithEllipsis(doverItel.Name, 64) + "\t" + doverItel.INN + "\t" + doverItel.KPP + "\t"
                           + type + "\t" + rights + "\t" + doc.NotaryDoverNumber, 1024); 
                entry.insert();
                added++;      
            }
            CourierGUI.Instance.showMessage($"Добавлено строк в справочник МЧД: {added}\r\nКоличество найденных доверителей: {doc.Doveritels.Count}, количество представителей: {doc.Predstavitels.Count}");

            // The source file is copied into the MCHD directory only after the rows are inserted,
            // keeping its own name, and it overwrites a file with the same name.
            File.WriteAllBytes(Path.Combine(MCHDUtil.getMCHDDir(), Path.GetFileName(filename)), mchd);
        }

        /// <summary>
        /// Выполняет разбор информации о МЧД003 по ее конкретному номеру
        /// </summary>
        /// <param name="mchdGuid">Номер нужной МЧД</param>
        /// <returns>Разобранная информация или null, если не найдена</returns>
        public static MCHD003Document getMCHD003Info(string mchdGuid)
        {
            DirectoryInfo dir = new DirectoryInfo(getMCHDDir());
            // The file is looked up by the name pattern ON_EMCHD_*_<number>.xml; if several match,
            // the first one returned is used.
            FileInfo[] fs = dir.GetFiles("ON_EMCHD_*_" + mchdGuid + ".xml");
            if (fs.Length == 0)
                return null;
            byte[] mchd = File.ReadAllBytes(fs[0].FullName);
            return new MCHD003Document(mchd);
        }

        /// <summary>
        /// Выполняет формирование текстового представление информации о МЧД. Обнаруженные данные можно затем показать или залогировать
        /// </summary>
        /// <param name="mchd">Разобранная информация о МЧД</param>
        /// <returns>Удобочитаемую версию результата</returns>
        public static string verboseMCHDInfo(MCHD003Document mchd)
        {
            // A null input gives a "not found" text instead of an error, so the result of
            // getMCHD003Info can be passed straight in.
            if (mchd == null)
            {
                return "МЧД не найдена!";
            }
            StringBuilder doveritelInfo = new StringBuilder();
            foreach (AMCHDDocument.ASvedOrgOrPerson dovInfo in mchd.Doveritels)
            {
                doveritelInfo.AppendLine("ИНН " + dovInfo.INN + (string.IsNullOrEmpty(dovInfo.KPP) ? "" : " КПП " + dovInfo.KPP) + " " + dovInfo.Name);
            }
            StringBuilder predstavitelInfo = new StringBuilder();
            foreach (AMCHDDocument.ASvedOrgOrPerson dovInfo in mchd.Predstavitels)
            {
                predstavitelInfo.AppendLine(dovInfo.Name + " ИНН " + dovInfo.INN + " СНИЛС " + dovInfo.SNILS);
            }
            // A missing validity date shows as "..."; a missing issue date shows as empty.
            return 
                $"Доверенность {mchd.MCHDNumber}\r\nот {mchd.IssueDate?.ToString("dd.MM.yyyy")}\r\nсрок действия с {mchd.StartDate?.ToString("dd.MM.yyyy") ?? "..."} по {mchd.EndDate?.ToString("dd.MM.yyyy") ?? "..."}" +
                "\r\nДоверитель:\r\n" + doveritelInfo.ToString() + "\r\nПредставитель:\r\n" + predstavitelInfo.ToString() + "\r\nПолномочия:\r\n" + TextUtils.getCommaSeparatedList(mchd.Rights);
        }
    }
}
