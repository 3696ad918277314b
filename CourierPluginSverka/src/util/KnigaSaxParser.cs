/*
 * Reads a book XML forward-only with XmlReader and turns each row element into a KnigaDigestEntry.
 * Rows that pass the period and operation-code filters go either into a per-counterpart extract or
 * into the contragentData digest. parse keeps the current row in locals across Element, Text and
 * EndElement events: the row's start tag fills sums and the date, the counterpart section sets the
 * INN_KPP key, КодВидОпер text adds codes, and the row's end tag decides where the entry goes.
 * Subclasses supply the row and attribute tag names and the buyer and vendor roles, and may read
 * more attributes through extractMoreData. getDigest is a separate, bounded pass that collects
 * header attributes and the latest invoice date.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.GUI;
using Courier.NET.engine;
using MelveLin.util;
using System.IO;
using System.Globalization;
using MelveLin.engine;
using CourierPluginSverka.documents;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using System.Linq;

namespace CourierPluginSverka.util
{
public abstract class KnigaSaxParser
{

    /// <summary>
    /// Fixed en-US culture, so decimals parse with '.' as the separator whatever the user's locale
    /// is; getDigest also uses it for dates.
    /// </summary>
    CultureInfo nfi = CultureInfo.CreateSpecificCulture("en-US");

    // данные о контрагентах: ИНН+КПП - количество, сумма, дата первой сделки, дата последней
    public Dictionary<string, KnigaDigestEntry> contragentData;
    /// <summary>
    /// One extract per requested counterpart key (INN_KPP or a bare INN), created before reading
    /// starts; rows for these keys go here and not into contragentData.
    /// </summary>
    public Dictionary<string, VypiskaXmlDocument> vypiski;
    /// <summary>
    /// Number of rows per quarter key from VypiskaComparer.getQuater. Every row with a readable
    /// date is counted, including rows outside the period.
    /// </summary>
    public Dictionary<string, int> Quaters;
    private DateTime startDate, endDate;
    private List<string> OperationCodes;

    /// <summary>
    /// Subclasses assign the empty names. With an empty KnigaStrTagName no element ever matches, so
    /// no row is read.
    /// </summary>
    protected string KnigaStrTagName = "";
    protected string NdsTagName = "";
    protected string SumTagName = "";
    protected string SFProdDateTagName = "ДатаСчФПрод";
    protected string SFProdNumTagName = "НомСчФПрод";
    protected string InnerSvedTagName = "";
    protected string InnerSvedINNULAttrName = "ИННЮЛ";
    protected string InnerSvedINNFLAttrName = "ИННФЛ";
    protected string ContragentOrgTagName = "СведЮЛ";
    protected string ContragentFLTagName = "СведИП";
    protected string DigestHeaderTagName = "";

    public CourierAbonent LocalParticipant = CourierEngine.Instance.LocalOrganization;

    public HashSet<string> FoundOperationCodes = new HashSet<string>();

    /// <summary>
    /// Statistics over every row in the book. They are updated before the period and code filters,
    /// so they describe the whole file and not only the kept rows.
    /// </summary>
    public DateTime MaxFoundDate, MinFoundDate;
    public decimal TotalSum, TotalNDS, TotalDeals;

    public void parse(Stream stream,
                      HashSet<string> INNs = null,
                      HashSet<string> operCodes = null,
                      DateTime? periodStart = null,
                      DateTime? periodEnd = null)
    {
        // Length -1 with a cancel button; the finally block hides the form on both normal exit and
        // cancellation.
        GenericArmGUI.showProgressFormWithCancel("Просмотр книги...", -1);
        try
        {
            // Copied to a list before InitExtract runs, because each extract takes this list as
            // its OperationCodes.
            this.OperationCodes = operCodes == null ? null : operCodes.ToList();

            // Missing bounds become 2000-01-01 and 3000-01-01, so the date check below lets every
            // realistic date through.
            startDate = periodStart == null ? new DateTime(2000, 1, 1) : periodStart.Value;
            endDate = periodEnd == null ? new DateTime(3000, 1, 1) : periodEnd.Value;

            // Starting min at the end bound and max at the start bound lets the first parsed date
            // replace both, as long as it lies within them.
            MinFoundDate = endDate;
            MaxFoundDate = startDate;
            TotalDeals = 0;
            TotalSum = 0;
            TotalNDS = 0;
            FoundOperationCodes = new HashSet<string>();

            RennefenLogger.info("Выбран период с " + startDate.ToString() + " по " + endDate.ToString());

            contragentData = new Dictionary<string, KnigaDigestEntry>();
            vypiski = new Dictionary<string, VypiskaXmlDocument>();

            Quaters = new Dictionary<string, int>();

            // The extracts must be built after startDate, endDate and OperationCodes are set,
            // because InitExtract copies them.
            if (INNs != null)
                foreach (string innkpp in INNs)
                {
                    VypiskaXmlDocument vypiska = InitExtract(innkpp);
                    vypiski.Add(innkpp, vypiska);
                }

            XmlReader reader = XmlReader.Create(stream);
            KnigaDigestEntry entry = new KnigaDigestEntry();
            bool inKontragentSvedTag = false;
            bool cntrOperationsFound = false;
            string CurrContragent = "";
            string INNulKPP_Sbit = "";
            string CurrTag = "";
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        CurrTag = reader.Name;
                        if (reader.Name == KnigaStrTagName)
                        {
                            // A fresh entry per row; the Text and EndElement branches keep writing
                            // to it until the row's closing tag.
                            entry = new KnigaDigestEntry();
                            entry.Count++;
                            string tmpval = reader.GetAttribute(NdsTagName);

                            entry.Sum = parseDecimalValueSafe((reader.GetAttribute(SumTagName)));
                            entry.NDS = parseDecimalValueSafe(reader.GetAttribute(NdsTagName));
                            entry.SFNum = reader.GetAttribute(SFProdNumTagName);

                            // The subclass hook runs while the reader is still on the row element,
                            // so it can read that row's attributes.
                            extractMoreData(reader, ref entry);

                            // статистика по сделкам
                            TotalDeals++;
                            TotalSum += entry.Sum;
                            TotalNDS += entry.NDS;

                            // Every 100 rows the progress text is refreshed and cancellation is
                            // checked. The exception leaves parse through the finally block.
                            if (TotalDeals % 100 == 0)
                            {
                                bool canceled = GenericArmGUI.showProgressFormWithCancel(
                                        "Просмотр книги (найдено сделок: " + TotalDeals.ToString() +")", -1);
                                if (canceled)
                                    throw new RegularExceptionWithMessage("Обработка прервана пользователем!", "WARN");
                            }

                            // Reset for each row: true at once when there is no code filter;
                            // otherwise it becomes true only when a КодВидОпер value in this row
                            // is in operCodes.
                            cntrOperationsFound = operCodes == null || operCodes.Count == 0;

                            tmpval = reader.GetAttribute(SFProdDateTagName);
                            if (!string.IsNullOrWhiteSpace(tmpval))
                            {
                                DateTime dt;
                                // Expects day.month.year, e.g. "15.03.2021". A row whose date
                                // fails to parse keeps whatever SFDate the new entry had and gets
                                // only a warning.
                                if (DateTime.TryParseExact(tmpval, "dd.MM.yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                                {
                                    entry.MaxDate = dt;
                                    entry.MinDate = dt;
                                    entry.SFDate = dt;
                                    MinFoundDate = MinFoundDate > entry.SFDate ? entry.SFDate : MinFoundDate;
                                    MaxFoundDate = MaxFoundDate < entry.SFDate ? entry.SFDate : MaxFoundDate;

                                    string quater = VypiskaComparer.getQuater(dt);
                                    if (Quaters.ContainsKey(quater))
                                    {
                                        Quaters[quater] = Quaters[quater] + 1;
                                    } else
                                        Quaters.Add(quater, 1);
                                } else
                                    RennefenLogger.warn("Не смогли разобрать дату " + tmpval + " - пропускаем!");
                            }

                            // Cleared per row, so a row without СведЮЛ or СведИП keeps an empty
                            // key and is dropped at its end tag.
                            CurrContragent = "";
                            INNulKPP_Sbit = "";
                        }
                        else if (reader.Name == InnerSvedTagName)
                        {
                            inKontragentSvedTag = true;
                        }
                        else if (inKontragentSvedTag && reader.Name == ContragentOrgTagName)
                        {
                            // Organisation key is INN_KPP, e.g. "7701234567_770101001". The second
                            // key swaps the KPP for nine zeros, so a requested key with a zero KPP
                            // also matches.
                            CurrContragent = reader.GetAttribute(InnerSvedINNULAttrName) + "_"
                                           + reader.GetAttribute("КПП");
                            INNulKPP_Sbit = reader.GetAttribute(InnerSvedINNULAttrName) + "_000000000";
                        }
                        else if (inKontragentSvedTag && reader.Name == ContragentFLTagName)
                        {
                            // An individual has no KPP, so both keys are the bare INN.
                            CurrContragent = reader.GetAttribute(InnerSvedINNFLAttrName);
                            INNulKPP_Sbit = reader.GetAttribute(InnerSvedINNFLAttrName);
                        }
                        else if (reader.Name == "СвПос")
                        {
                            // Once СвПос starts, later СведЮЛ or СведИП elements in the row are no
                            // longer taken as the counterpart.
                            inKontragentSvedTag = false;
                        }
                        break;
                    case XmlNodeType.Text:
                        // CurrTag holds the name of the last opened element, so this catches the
                        // text inside КодВидОпер. A row may have several codes.
                        if (CurrTag == "КодВидОпер")
                        {
                            if (entry.OperationCodes == null) entry.OperationCodes = new List<string>();
                            string cOper = reader.Value;
                            entry.OperationCodes.Add(cOper);

                            if (!FoundOperationCodes.Contains(cOper))
                                FoundOperationCodes.Add(cOper);

                            if (!cntrOperationsFound)
                                cntrOperationsFound = operCodes.Contains(cOper);
                        }
                        break;

                    case XmlNodeType.EndElement:

                        if (reader.Name == KnigaStrTagName)
                        {
                            // Both bounds are inclusive. Rows failing the date or code test are
                            // only logged, and only in dev mode.
                            if (entry.SFDate >= startDate && entry.SFDate <= endDate && cntrOperationsFound)
                            {
                                if (!string.IsNullOrWhiteSpace(CurrContragent))
                                {
                                        entry.INN = CurrContragent;
                                        entry.KPP = "";

                                        // Splits at the first "_". A bare individual INN has no
                                        // separator, so KPP stays empty.
                                        int sepIdx = CurrContragent.IndexOf("_");
                                        if (sepIdx > 0)
                                        {
                                            entry.INN = CurrContragent.Substring(0, sepIdx);
                                            entry.KPP = CurrContragent.Substring(sepIdx + 1);
                                        }

                                    // заносим только те записи, по которым у нас есть выписка с конкретным ИННКПП
                                    if (INNs != null && (INNs.Contains(CurrContragent) || INNs.Contains(INNulKPP_Sbit)))
                                    {
                                        // The exact INN_KPP key takes precedence over the zero-KPP
                                        // key when both were requested.
                                        string idx = INNs.Contains(CurrContragent) ? CurrContragent : INNulKPP_Sbit;
                                        VypiskaXmlDocument vyp = vypiski[idx];
                                        RennefenLogger.info("добавляем строчку по " + idx);
                                        addLineToVypiska(vyp, entry);
                                    }
                                    else
                                    {

                                        // Merging into an existing counterpart: count +1, the date
                                        // range widened to cover the row, sums added, and codes
                                        // unioned only when both lists exist.
                                        if (contragentData.ContainsKey(CurrContragent))
                                        {
                                            KnigaDigestEntry val = contragentData[CurrContragent];
                                            val.Count++;
                                            val.MaxDate = val.MaxDate.CompareTo(entry.MaxDate) > 0 ? val.MaxDate : entry.MaxDate;
                                            val.MinDate = val.MinDate.CompareTo(entry.MinDate) < 0 ? val.MinDate : entry.MinDate;
                                            val.NDS += entry.NDS;
                                            val.Sum += entry.Sum;
                                            if (val.OperationCodes != null && entry.OperationCodes != null)
                                            {
                                                foreach (string operIn in entry.OperationCodes)
                                                {
                                                    if (!val.OperationCodes.Contains(operIn))
                                                    {
                                                        val.OperationCodes.Add(operIn);
                                                    }
                                                }
                                            }
                                            contragentData[CurrContragent] = val;
                                        }
                                        else
                                        {
                                            // The first row for a counterpart becomes its digest
                                            // entry, with an operation-code list created even if
                                            // the row had no codes.
                                            KnigaDigestEntry val = entry;
                                            if (entry.OperationCodes == null) entry.OperationCodes = new List<string>();
                                            val.OperationCodes = new List<string>(entry.OperationCodes);
                                            contragentData.Add(CurrContragent, entry);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (GenericArmEngine.devMode) RennefenLogger.info("ДатаСФ " + entry.SFDate.ToString() + " (" + entry.SFNum + ") не входит в диапазон " +
                                                   startDate.ToString() + " - " + endDate.ToString());
                            }
                        }
                        else if (reader.Name == InnerSvedTagName)
                        {
                            inKontragentSvedTag = false;
                        }
                        break;
                }
            }
        }
        finally
        {
            GenericArmGUI.hideProgressForm();
        }
    }

    /// <summary>
    /// Builds an empty extract for one requested key, splitting "INN_KPP" the same way as in parse.
    /// </summary>
    private VypiskaXmlDocument InitExtract(string innkppContragent)
    {
        // ИНН по умолчанию
        string INN = innkppContragent;
        
        string KPP = "";
        int sepIdx = innkppContragent.IndexOf("_");
        if (sepIdx > 0)
        {
            INN = innkppContragent.Substring(0, sepIdx);
            KPP = innkppContragent.Substring(sepIdx + 1);
        }

        VypiskaXmlDocument vyp = new VypiskaXmlDocument();
        // A start in the year 2000 or earlier, including the default 2000-01-01, is written as no
        // start date.
        vyp.periodStart = startDate.Year > 2000 ? startDate : (DateTime?)null;
        vyp.periodEnd = endDate;
        vyp.Sender = CourierEngine.Instance.LocalOrganization.getAbonentInfo();

        AbonentInfo rec = new AbonentInfo("", INN, KPP);
        vyp.Recipient = rec;

        // The abstract hook decides which side is buyer and which is vendor; the recipient is the
        // counterpart.
        setBuyerAndVendor(vyp, rec);

        vyp.OperationCodes = OperationCodes;

        vyp.softwareVersion = GenericArmEngine.ProductName + " " + GenericArmEngine.ProductVersion;

        return vyp;
    }

    /// <summary>
    /// Implemented by each subclass to fill the extract's buyer and vendor from the local
    /// organisation and the counterpart.
    /// </summary>
    protected abstract void setBuyerAndVendor(VypiskaXmlDocument doc, AbonentInfo contragent);

    /// <summary>
    /// добавление строки книги в выписку
    /// </summary>
    protected virtual void addLineToVypiska(VypiskaXmlDocument vyp, KnigaDigestEntry entry)
    {
        // Called by parse only for rows that pass the date and code filters and belong to a
        // requested counterpart.
        vyp.appendSF(entry);
    }

    /// <summary>
    /// Empty by default. The entry is passed by ref so an override can fill or replace it before
    /// statistics and dates are taken.
    /// </summary>
    protected virtual void extractMoreData(XmlReader reader, ref KnigaDigestEntry entry)
    {

    }

    /// <summary>
    /// Blank input gives 0 without a warning. Unparsable input such as "1,234.56" (no thousands
    /// separators allowed under Float) is logged and also gives 0. "1234.56" gives 1234.56 and
    /// "1e3" gives 1000.
    /// </summary>
    protected decimal parseDecimalValueSafe(string val)
    {
        decimal res = new decimal();
        if (string.IsNullOrWhiteSpace(val)) return res;
        if (!decimal.TryParse(val, NumberStyles.Float, nfi, out res))
        {
            if (!string.IsNullOrEmpty(val)) RennefenLogger.warn("Не смогли разобрать значение " + val);
            return decimal.Zero;
        }

        return res;
    }
    private void GenerateXmlHeader(XmlDocument xml)
    {
        XmlUtil.AppendNode(xml, "Выписка", null);
    }

    public virtual Dictionary<string, string> getDigest(Stream stream)
    {
        // Row limit from the SverkaParams/MaxDealLookup setting, 1000 by default.
        int maxDeals = CourierEngine.Instance.getIntSetting("SverkaParams", "MaxDealLookup", 1000);
        Dictionary<string, string> res = new Dictionary<string, string>();

        DateTime Mxdt = new DateTime(1900, 1, 1);

        using (XmlReader reader = XmlReader.Create(stream))
        {
            int elemCounter = 0;
            int sfCount = 0;
            bool FirstDoneFlag = false;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Attributes of the first four elements are gathered as header data; on a
                        // duplicate attribute name the first value wins.
                        if (elemCounter < 4)
                        { // первые 4 тэга содержат шапку книги
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (!res.ContainsKey(reader.Name)) res.Add(reader.Name, reader.Value);
                            }
                        }
                        else
                        { // определяем максимальную дату и общее кол-во сделок
                            if (reader.Name == KnigaStrTagName)
                            {
                                string attvalue = reader.GetAttribute(SFProdDateTagName);
                                try
                                {
                                    // Unparsable or missing dates are swallowed silently. Only a
                                    // strictly later date replaces the stored raw string under the
                                    // SFProdDateTagName key.
                                    DateTime dtTMP = DateTime.ParseExact(attvalue, "dd.MM.yyyy", nfi);
                                    if (dtTMP > Mxdt)
                                    {
                                        Mxdt = dtTMP;
                                        res[SFProdDateTagName] = attvalue;
                                    }
                                }
                                catch
                                { }
                                sfCount++;
                                // With the default of 1000, the loop stops right after the 1001st
                                // row, so the latest date is found only among those rows.
                                if (sfCount > maxDeals) FirstDoneFlag = true;
                            }
                        }
                        elemCounter++;
                        break;
                }

                if (FirstDoneFlag)
                {
                    break;
                }
            }

        }
        return res;
    }

}

}
