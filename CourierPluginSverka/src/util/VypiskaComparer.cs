/*
 * Compares two statements. Each is first rebuilt from its own XML. Then header totals, period
 * bounds and operation-code lists are checked, and deals are matched by the keys of their sdelki
 * dictionaries: first those missing on either side, then field by field for keys present in both.
 * Every cmp overload appends to the errs list that compare recreates at its start, so cmp must run
 * only after compare has set errs. The static quarter helpers are shared with KnigaSaxParser,
 * which counts ledger lines per quarter.
 */
using System;
using MelveLin.util;
using CourierPluginSverka.documents;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace CourierPluginSverka.util
{
/// <summary>
/// Lists differences between two partners' statements as readable messages; errs is replaced on
/// each compare call.
/// </summary>
public class VypiskaComparer
{

    /// <summary>
    /// en-US fixes the dot as decimal separator in printed sums and the culture used for parsing
    /// dates in getQuater.
    /// </summary>
    static CultureInfo nfi = CultureInfo.GetCultureInfo("en-US");
    List<string> errs;
    public List<string> compare(VypiskaXmlDocument vyp1, VypiskaXmlDocument vyp2)
    {
        // Both documents are reparsed from their XML first, so the comparison uses the XML content
        // rather than in-memory fields.
        vyp1.parse(vyp1.getXmlContent());
        vyp2.parse(vyp2.getXmlContent());
        errs = new List<string>();

        // Role decides which side a missing deal is reported against.
        bool isPok = vyp1.Role == "Покупатель";

        // параметры выписок
        cmp(vyp1.Sum, vyp2.Sum, "Общая сумма СФ", default(KnigaDigestEntry));
        // Header checks pass a default entry, whose SFNum is empty, so their messages carry no
        // invoice suffix.
        cmp(vyp1.SumNDS, vyp2.SumNDS, "Общая сумма НДС", default(KnigaDigestEntry));
        cmp(vyp1.periodStart, vyp2.periodStart, "Начало периода", default(KnigaDigestEntry));
        cmp(vyp1.periodEnd, vyp2.periodEnd, "Конец периода", default(KnigaDigestEntry));
        cmp(
             TextUtils.getCommaSeparatedList(vyp1.OperationCodes, false, ","),
             TextUtils.getCommaSeparatedList(vyp2.OperationCodes, false, ","),
            "Список кодов операций", default(KnigaDigestEntry));

        // сделки
        ICollection<string> firstSdelki = vyp1.sdelki.Keys;
        ICollection<string> secondSdelki = vyp2.sdelki.Keys;

        // разница, когда мы не нашли сделку
        foreach (string key in firstSdelki)
        {
            // A key only in the first statement is described with its own entry; isPok picks the
            // party name, e.g. a buyer-side first statement reports the deal as missing from the
            // seller's.
            if (!vyp2.sdelki.ContainsKey(key))
            {
                errs.Add("В выписке " + (isPok ? "Продавца" : "Покупателя") +
                                    " не обнаружен " + verboseKnigaEntry(vyp1.sdelki[key]));
            }
        }
        foreach (string key in secondSdelki)
        {
            if (!vyp1.sdelki.ContainsKey(key))
            {
                errs.Add("В выписке " + (isPok ? "Покупателя" : "Продавца") +
                                    " не обнаружен " + verboseKnigaEntry(vyp2.sdelki[key]));
            }
        }

        // сравнение
        foreach (string key in firstSdelki)
        {
            // Only keys present in both statements are compared field by field, and every message
            // describes the first statement's entry.
            if (vyp2.sdelki.ContainsKey(key))
            {
                KnigaDigestEntry e1 = vyp1.sdelki[key];
                KnigaDigestEntry e2 = vyp2.sdelki[key];
                cmp(e1.Sum, e2.Sum, "Сумма", e1);
                cmp(e1.NDS, e2.NDS, "НДС", e1);
                cmp(e1.Count, e2.Count, "Количество", e1);
                cmp(e1.MinDate, e2.MinDate, "Первая сделка", e1);
                cmp(e1.MaxDate, e2.MaxDate, "Последняя сделка", e1);
                cmp(
                  TextUtils.getCommaSeparatedList(e1.OperationCodes, false, ","),
                  TextUtils.getCommaSeparatedList(e2.OperationCodes, false, ","), 
                    "Коды операций", e1);
            }
        }

        return errs;
    }

    public string verboseKnigaEntry(KnigaDigestEntry entry)
    {
        // Sums are printed rounded to two places with a dot, e.g. "сумма=1200.50р".
        return "СФ " + entry.SFNum + " от " + entry.SFDate.ToString("dd.MM.yyyy", nfi) + " (коды операций " +
                          TextUtils.getCommaSeparatedList(entry.OperationCodes, false, ",") + 
                          ", сумма=" + entry.Sum.ToString("0.00", nfi) + "р, НДС=" +
                          entry.NDS.ToString("0.00", nfi) + "р)";
    }

    public void cmp(string n1, string n2, string fieldName, KnigaDigestEntry entry)
    {
        // Case and surrounding whitespace are ignored; a null argument throws.
        if (!n1.Trim().Equals(n2.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            errs.Add("Расхождение значения '" + fieldName + "': " + n1 + " против " + n2 +(string.IsNullOrEmpty(entry.SFNum) 
                                          ? "" : " в " + verboseKnigaEntry(entry)));
            
        }
    }

    public void cmp(decimal n1, decimal n2, string fieldName, KnigaDigestEntry entry)
    {
        // Differences up to half a kopeck are ignored, e.g. 10.004 against 10.000 passes.
        if (Math.Abs(n1 - n2) > 0.005m)
        {
            // Printed values are rounded, so 10.006 against 10.000 passes the check yet reads
            // "10.01 против 10.00".
            errs.Add("Расхождение значения '" + fieldName + "': " + n1.ToString("0.00", nfi) + " против " + n2.ToString("0.00", nfi) +
                 (string.IsNullOrEmpty(entry.SFNum) ? "" : " в " + verboseKnigaEntry(entry)));
        }
    }

    public void cmp(DateTime? n1, DateTime? n2, string fieldName, KnigaDigestEntry entry)
    {
        if (n1 == null && n2 == null) return;
        if (n1 == null && n2 != null)
        {
            errs.Add("Расхождение значения '" + fieldName + "': пустое против " + n2.Value.ToString("dd.MM.yyyy", nfi)
                 + (string.IsNullOrEmpty(entry.SFNum) ? "" : " в " + verboseKnigaEntry(entry)));
            return;
        }
        // Both one-sided cases produce the same "пустое против" wording, so the message shows the
        // present date but not which side was empty.
        if (n1 != null && n2 == null)
        {
            errs.Add("Расхождение значения '" + fieldName + "': пустое против " + n1.Value.ToString("dd.MM.yyyy", nfi)
                 + (string.IsNullOrEmpty(entry.SFNum) ? "" : " в " + verboseKnigaEntry(entry)));
            return;
        }
        // Any difference in time of day also counts.
        if (n1.Value.Subtract(n2.Value).TotalDays != 0) 
        {
            // Dates print without time, so a time-of-day mismatch yields two identical dates in
            // the message.
            errs.Add("Расхождение значения '" + fieldName + "': " + n1.Value.ToString("dd.MM.yyyy", nfi) + " против " + n2.Value.ToString("dd.MM.yyyy", nfi) 
                 + (string.IsNullOrEmpty(entry.SFNum) ? "" : " в " + verboseKnigaEntry(entry)));
        }
    }

    public static string getQuater(string dateS)
    {
        // ParseExact throws unless the text is exactly in dd.MM.yyyy form.
        DateTime date = DateTime.ParseExact(dateS, "dd.MM.yyyy", nfi);
        return getQuater(date);
    }

    public static string getQuater(DateTime date)
    {
        // Quarter key as "Q-YYYY", e.g. 15 May 2023 gives (5-1)/3+1 = 2, so "2-2023".
        return ((date.Month -1)/3+1).ToString() + "-" + date.Year.ToString();
    }

}
}
