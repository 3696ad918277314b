/*
 * Extract document listing SF rows with Sum and NDS. Rows are kept in order in sdelkiList and,
 * keyed by SF number and date, in sdelki. Parsing reads the total attributes and each Строка
 * child, merging rows with the same key into the first one's sums. Filling writes one Строка per
 * list entry and recomputes the totals from the list before writing them. appendSF builds the
 * extract row by row, and fixSdelkiHashmap rebuilds the keyed map after the list has been edited.
 */
using System;
using System.Collections.Generic;
using MelveLin.util;
using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using Courier.NET.DB;
using CourierPluginSverka.util;

namespace CourierPluginSverka.documents {
    public class VypiskaXmlDocument: SverkaXmlDocBase {
        public decimal Sum;
        public decimal SumNDS;
        public String Role;
        public String BookFileName;
        public DateTime BookFileDate = DateTime.Now;

        /// <summary>
        /// Keyed by getKey and holds at most one entry per key, while sdelkiList may hold several
        /// entries that share a key.
        /// </summary>
        public Dictionary<string, KnigaDigestEntry> sdelki = new Dictionary<string,KnigaDigestEntry>();
        public List<KnigaDigestEntry> sdelkiList = new List<KnigaDigestEntry>();

        public VypiskaXmlDocument()
            : base() {
            knd = "9000001";
            formatVersion = "1.00";
            sverkaNodeName = "Выписка";
            prefix = "SVERKA_EXTRACT";
        }

        #region implementation
        /// <summary>
        /// Concatenates SFNum, " от " and SFDate in the current culture's short date form; number
        /// "15" gives "15 от " followed by that date.
        /// </summary>
        public static string getKey(KnigaDigestEntry entry) {
            return entry.SFNum + " от " + entry.SFDate.ToShortDateString();
        }
        protected override void parseSverkaNode()
        {
            base.parseSverkaNode();
            // Totals are parsed with the en-US provider, so a missing or malformed СуммаВсего or
            // НДСВсего throws.
            Sum = decimal.Parse(XmlUtil.getAttrValue(sverkaNode, "СуммаВсего"), provider);
            SumNDS = decimal.Parse(XmlUtil.getAttrValue(sverkaNode, "НДСВсего"), provider);
            BookFileName = XmlUtil.getAttrValue(sverkaNode, "ИмяКниги");
            // A missing or malformed ДатаКниги leaves BookFileDate at its previous value.
            try {
                BookFileDate = DateTime.ParseExact(XmlUtil.getAttrValue(sverkaNode, "ДатаКниги"),
                    "dd.MM.yyyy", provider);
            }
            catch { }
            Role = XmlUtil.getAttrValue(sverkaNode, "Роль");

            sdelki = new Dictionary<string, KnigaDigestEntry>();
            sdelkiList = new List<KnigaDigestEntry>();

            foreach (XmlNode node in sverkaNode.ChildNodes) {
                // Only Строка children are rows; other children, such as КодыОпераций from the
                // base fill, are skipped.
                if (node.Name != "Строка") continue;
                KnigaDigestEntry entry = new KnigaDigestEntry();

                string s = XmlUtil.getAttrValue(node, "ДатаСФ");
                entry.SFDate = DateTime.ParseExact(s, "dd.MM.yyyy", provider);
                entry.SFNum = XmlUtil.getAttrValue(node, "НомерСФ");

                entry.Sum = decimal.Parse(XmlUtil.getAttrValue(node, "Сумма"), provider);
                entry.NDS = decimal.Parse(XmlUtil.getAttrValue(node, "НДС"), provider);

                string sOpCods = XmlUtil.getAttrValue(node, "КодыОпераций");
                if (sOpCods != null)
                {
                    // Splits on commas and spaces and drops empties, so "02, 01" becomes "01" and
                    // "02" after sorting.
                    entry.OperationCodes = new List<string>(sOpCods.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
                    entry.OperationCodes.Sort();
                }
                string k = getKey(entry);
                // A repeated key adds its Sum and NDS to the first entry and is not listed again;
                // two rows for one key with sums 100.00 and 50.00 become one entry of 150.00.
                if (sdelki.ContainsKey(k))
                {
                    KnigaDigestEntry e = sdelki[k];
                    e.Sum += entry.Sum;
                    e.NDS += entry.NDS;
                    // The write-back keeps the merge whether KnigaDigestEntry is a class or a
                    // struct.
                    sdelki[k] = e;
                }
                else
                {
                    sdelki.Add(k, entry);
                    sdelkiList.Add(entry);
                }
            }
        }
        protected override void fillSverkaNode()
        {
            base.fillSverkaNode();

            // Totals are recomputed from sdelkiList, replacing values set earlier by appendSF or
            // addTotalData(kniga).
            Sum = 0m;
            SumNDS = 0m;
            foreach (KnigaDigestEntry entry in sdelkiList) {
                XmlElement el = XmlUtil.AppendNode(sverkaNode, "Строка");
                XmlUtil.setAttrValue(el, "ДатаСФ", entry.SFDate.ToString("dd.MM.yyyy", provider));
                XmlUtil.setAttrValue(el, "НомерСФ", entry.SFNum);

                XmlUtil.setAttrValue(el, "Сумма", entry.Sum.ToString("0.00", provider));
                XmlUtil.setAttrValue(el, "НДС", entry.NDS.ToString("0.00", provider));

                List<string> ops = entry.OperationCodes;
                if (ops != null && ops.Count > 0) {
                    // Sorts the entry's own list in place before joining it with commas.
                    entry.OperationCodes.Sort();
                    XmlUtil.setAttrValue(el, "КодыОпераций", TextUtils.getCommaSeparatedList(ops));
                }

                XmlUtil.setAttrValue(sverkaNode, "Роль", Role);

                Sum += entry.Sum;
                SumNDS += entry.NDS;
            }
            // Totals are written after the rows; rows of 100.00/20.00 and 50.50/10.10 give
            // СуммаВсего 150.50, НДСВсего 30.10 and Сделок 2.
            addTotalData();
        }

        #endregion
        /// <summary>
        /// Writes the current totals, row count, book name and book date onto sverkaNode, so
        /// sverkaNode must already exist.
        /// </summary>
        public void addTotalData() {
            XmlUtil.setAttrValue(sverkaNode, "СуммаВсего", Sum.ToString("0.00", provider));
            XmlUtil.setAttrValue(sverkaNode, "НДСВсего", SumNDS.ToString("0.00", provider));
            XmlUtil.setAttrValue(sverkaNode, "Сделок", sdelkiList.Count.ToString() ?? "");
            XmlUtil.setAttrValue(sverkaNode, "ИмяКниги", BookFileName);
            XmlUtil.setAttrValue(sverkaNode, "ДатаКниги", BookFileDate.ToString("dd.MM.yyyy"));
        }
        /// <summary>
        /// Takes the totals from a digest entry instead of summing the rows, then writes them.
        /// </summary>
        public void addTotalData(KnigaDigestEntry kniga) {
            Sum = kniga.Sum;
            SumNDS = kniga.NDS;
            addTotalData();
        }
        /// <summary>
        /// Добавляет строку СФ в выписку.
        /// </summary>
        /// <param name="entry">СФ</param>
        public void appendSF(KnigaDigestEntry entry) {
            // The list always gains the row, but the map keeps only the first entry per key; the
            // totals grow with every appended row.
            sdelkiList.Add(entry);
            string k = getKey(entry);
            if (!sdelki.ContainsKey(k)) sdelki.Add(k, entry);
            Sum += entry.Sum;
            SumNDS += entry.NDS;
        }

        /// <summary>
        /// Поскольку содержимое выписки может быть подправлено приемщиком, 
        /// а команды на исправление исходной выписки не было, то нам необходимо
        /// заполнить Dictionary выписки правильными (проверенными и обработанными) данными.
        /// </summary>
        public void fixSdelkiHashmap() {
            // Rebuilds the map from the list in order, so the first entry for each key wins.
            sdelki.Clear();
            foreach (KnigaDigestEntry entry in sdelkiList) {
                string k = getKey(entry);
                if (!sdelki.ContainsKey(k)) sdelki.Add(k, entry);
            }
        }

        public override void addXmlHeaders(CourierDocument doc, XmlNode docnode)
        {
            base.addXmlHeaders(doc, docnode);
            // Header totals use Sum and SumNDS as they stand, so they match the XML only after
            // fillSverkaNode or a parse has set them.
            doc.addXmlDocHeader(docnode, "СуммаВсего", Sum.ToString("0.00", provider));
            doc.addXmlDocHeader(docnode, "НДСВсего", SumNDS.ToString("0.00", provider));
            doc.addXmlDocHeader(docnode, "СделокВсего", sdelkiList.Count.ToString());
        }
    }
}
