/*
 * Compares two books of the same kind and returns readable discrepancy messages, the current book
 * first. compareHeaders checks the totals stored as document attributes. compare walks the union
 * of contragent keys from two parsed books: a key present on one side only is reported with its
 * summary and skipped. Keys present on both sides are checked for count, amounts, date range and
 * operation codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using MelveLin.util;

namespace CourierPluginSverka.util
{
/// <summary>
/// Сравнение двух книг одного вида: по итоговым заголовкам импортированных документов
/// (compareHeaders) и по контрагентам, собранным разбором книг (compare). Результат - список
/// расхождений в читаемом виде; первая книга - текущая, вторая - сравниваемая.
/// </summary>
public class KnigaComparer
{
    /// <summary>
    /// en-US makes '.' the decimal point for both parsing and formatting.
    /// </summary>
    static CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");

    /// <summary>
    /// Итоговые величины, которые импорт книги пишет в заголовки документа.
    /// </summary>
    static readonly string[][] headerFields = new string[][] {
        new string[] { "ВсегоСделок", "Количество сделок" },
        new string[] { "ВсегоКонтрагентов", "Количество контрагентов" },
        new string[] { "ВсегоСумма", "Общая сумма" },
        new string[] { "ВсегоНДС", "Общая сумма НДС" }
    };

    public List<string> compareHeaders(XmlNode book1, XmlNode book2)
    {
        List<string> errs = new List<string>();
        foreach (string[] f in headerFields)
        {
            string v1 = XmlUtil.getAttrValue(book1, f[0], "");
            string v2 = XmlUtil.getAttrValue(book2, f[0], "");
            decimal d1, d2;
            // When both values parse, they are compared with a half-kopeck tolerance: "100.004" vs
            // "100" match, "100.01" vs "100" differ. Otherwise the trimmed texts are compared, so
            // "" vs "" match and "1,000.00" vs "1000" differ.
            bool same = decimal.TryParse(v1, NumberStyles.Float, nfi, out d1) && decimal.TryParse(v2, NumberStyles.Float, nfi, out d2)
                ? Math.Abs(d1 - d2) <= 0.005m
                : v1.Trim() == v2.Trim();
            if (!same)
                errs.Add("Расхождение значения '" + f[1] + "': " + v1 + " против " + v2);
        }
        return errs;
    }

    public List<string> compare(KnigaSaxParser book1, KnigaSaxParser book2)
    {
        List<string> errs = new List<string>();
        // The key union is sorted so the messages come out in a stable key order.
        List<string> keys = book1.contragentData.Keys.Union(book2.contragentData.Keys).ToList();
        keys.Sort();
        foreach (string key in keys)
        {
            KnigaDigestEntry e1, e2;
            bool in1 = book1.contragentData.TryGetValue(key, out e1);
            bool in2 = book2.contragentData.TryGetValue(key, out e2);
            // Underscores in the key are shown as spaces.
            string name = "Контрагент " + key.Replace("_", " ");
            if (!in2)
            {
                errs.Add(name + " отсутствует в сравниваемой книге (" + verbose(e1) + ")");
                continue;
            }
            if (!in1)
            {
                errs.Add(name + " отсутствует в текущей книге (" + verbose(e2) + ")");
                continue;
            }
            if (e1.Count != e2.Count)
                errs.Add(name + ": расхождение количества сделок " + e1.Count + " против " + e2.Count);
            // The same 0.005 tolerance is used: sums of 10.00 and 10.004 match, while 10.00 and
            // 10.01 are reported.
            if (Math.Abs(e1.Sum - e2.Sum) > 0.005m)
                errs.Add(name + ": расхождение суммы " + e1.Sum.ToString("0.00", nfi) + " против " + e2.Sum.ToString("0.00", nfi));
            if (Math.Abs(e1.NDS - e2.NDS) > 0.005m)
                errs.Add(name + ": расхождение НДС " + e1.NDS.ToString("0.00", nfi) + " против " + e2.NDS.ToString("0.00", nfi));
            // Only calendar days are compared; time of day is ignored.
            if (e1.MinDate.Date != e2.MinDate.Date || e1.MaxDate.Date != e2.MaxDate.Date)
                errs.Add(name + ": расхождение периода сделок " + period(e1) + " против " + period(e2));
            string c1 = codes(e1), c2 = codes(e2);
            if (c1 != c2)
                errs.Add(name + ": расхождение кодов операций " + c1 + " против " + c2);
        }
        return errs;
    }

    private static string period(KnigaDigestEntry e)
    {
        return e.MinDate.ToString("dd.MM.yyyy", nfi) + "-" + e.MaxDate.ToString("dd.MM.yyyy", nfi);
    }

    private static string codes(KnigaDigestEntry e)
    {
        if (e.OperationCodes == null) return "";
        // Duplicates and order do not matter: {"01","02","01"} and {"02","01"} both give "01,02".
        // A null list gives "".
        List<string> c = e.OperationCodes.Distinct().ToList();
        c.Sort();
        return TextUtils.getCommaSeparatedList(c, false, ",");
    }

    private static string verbose(KnigaDigestEntry e)
    {
        return "сделок " + e.Count + ", сумма=" + e.Sum.ToString("0.00", nfi) + "р, НДС=" + e.NDS.ToString("0.00", nfi) + "р, " + period(e);
    }
}
}
