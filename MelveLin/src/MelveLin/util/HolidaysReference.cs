/*
 * Decides whether a date is a working day and counts working days from a date. Special dates are
 * read lazily, once, from ref/holidays.txt next to the program. File dates marked "+" are working,
 * other file dates are non-working, and otherwise Saturdays, Sundays and the fixed holidays are
 * non-working.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;

namespace MelveLin.util
{
    /// <summary>
    /// Рабочие и нерабочие дни. Праздники и переносы берутся из ref/holidays.txt (строки
    /// "дд.мм.гггг" - нерабочий день, "дд.мм.гггг;+" - рабочий выходной); без файла нерабочими
    /// считаются суббота, воскресенье и праздники 1-8 января, 23 февраля, 8 марта, 1 и 9 мая,
    /// 12 июня, 4 ноября.
    /// </summary>
    public static class HolidaysReference
    {
        private static HashSet<DateTime> holidays;
        private static HashSet<DateTime> workingWeekends;

        private static void load()
        {
            // holidays doubles as the loaded flag; it is assigned last, after workingWeekends, so
            // that seeing it non-null means both sets exist.
            if (holidays != null) return;
            HashSet<DateTime> h = new HashSet<DateTime>();
            HashSet<DateTime> w = new HashSet<DateTime>();
            try
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ref/holidays.txt");
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file, Encoding.GetEncoding(1251)))
                    {
                        // Lines whose first field is not dd.MM.yyyy, blank lines among them, are
                        // skipped.
                        string[] parts = line.Trim().Split(';');
                        DateTime d;
                        if (!DateTime.TryParseExact(parts[0].Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) continue;
                        if (parts.Length > 1 && parts[1].Trim() == "+") w.Add(d); else h.Add(d);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure the sets keep whatever was added before it, and no later call
                // tries loading again.
                RennefenLogger.warn("Не удалось загрузить справочник праздников: " + ex.Message);
            }
            workingWeekends = w;
            holidays = h;
        }

        private static bool isFixedHoliday(DateTime d)
        {
            switch (d.Month)
            {
                case 1: return d.Day <= 8;
                case 2: return d.Day == 23;
                case 3: return d.Day == 8;
                case 5: return d.Day == 1 || d.Day == 9;
                case 6: return d.Day == 12;
                case 11: return d.Day == 4;
            }
            return false;
        }

        public static bool isWorkingDay(DateTime date)
        {
            load();
            DateTime d = date.Date;
            // Order matters: a "+" date is working even on a weekend or fixed holiday, and a file
            // holiday overrides a weekday.
            if (workingWeekends.Contains(d)) return true;
            if (holidays.Contains(d)) return false;
            if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) return false;
            // Fixed holidays apply even when the file exists, unless the file marks that date "+".
            return !isFixedHoliday(d);
        }

        /// <summary>
        /// The date that many working days after date (before it, for a negative count).
        /// </summary>
        public static DateTime addWorkingDays(DateTime date, int days)
        {
            DateTime d = date;
            // The start date itself is never counted, and zero days returns it unchanged even if
            // it is not a working day. Time of day is kept. From a Friday, +1 gives the next
            // Monday when Saturday, Sunday and Monday are not in the file.
            int step = days < 0 ? -1 : 1;
            int left = Math.Abs(days);
            while (left > 0)
            {
                d = d.AddDays(step);
                if (isWorkingDay(d)) left--;
            }
            return d;
        }
    }
}
