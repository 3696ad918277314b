/*
 * Parses a tax authority information message that lists the documents it sends. parse requires
 * Файл and Документ, then reads the file id and document date. It locates the taxpayer, recipient
 * and sender nodes and turns them into AbonentInfo values. Last, it calls the overridable
 * parseDocsInfo, which fills InfoSoobDataList. Derived classes replace only parseDocsInfo and
 * reuse parseDate, so the node lookup stays shared. Each call reassigns all fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.FZ229
{
    /// <summary>
    /// Информационное сообщение (ON_INFSOOB) налогового органа, сопровождающее документы по 229-ФЗ:
    /// отправитель (НО), налогоплательщик, получатель и сведения о направленных документах
    /// (КНД, номер, дата, имена файлов).
    /// </summary>
    public class FZ229InfSoobDoc
    {
        /// <summary>
        /// Сведения об одном документе НО из сообщения
        /// </summary>
        public class InfSoobData
        {
            public string DocKND;
            public string DocNumber;
            /// <summary>
            /// This holds DateTime.MinValue until a date is parsed. parseDocsInfo treats MinValue
            /// as "not set yet".
            /// </summary>
            public DateTime DocDate;
            /// <summary>
            /// The list starts empty, so readers can add file names without a null check.
            /// </summary>
            public List<string> Filenames = new List<string>();
        }

        public string idFile;
        public DateTime DocDate;
        public XmlNode senderNode;
        public XmlNode payerNode;
        public XmlNode rcptNode;
        public AbonentInfo senderInfo = new AbonentInfo();
        public AbonentInfo payerInfo = new AbonentInfo();
        public AbonentInfo rcptInfo = new AbonentInfo();
        public List<InfSoobData> InfoSoobDataList = new List<InfSoobData>();

        public void parse(byte[] content)
        {
            parse(XmlUtil.loadFromBytes(content));
        }

        public virtual void parse(XmlDocument xml)
        {
            XmlNode fileNode = xml.SelectSingleNode("/Файл");
            XmlNode docNode = xml.SelectSingleNode("/Файл/Документ");
            if (fileNode == null || docNode == null)
                throw new Exception("Файл не является документом формата 5.xx (нет узлов Файл/Документ)");
            idFile = XmlUtil.getAttrValue(fileNode, "ИдФайл");
            DocDate = parseDate(XmlUtil.getAttrValue(docNode, "ДатаДок"));

            payerNode = docNode.SelectSingleNode("СвНП");
            // The recipient is the first child whose name starts with СвПол. Without one, the
            // taxpayer node is reused, so rcptInfo then equals payerInfo.
            rcptNode = docNode.SelectSingleNode("*[starts-with(local-name(), 'СвПол')]") ?? payerNode;
            XmlNode sender = docNode.SelectSingleNode("*[starts-with(local-name(), 'СвОтпр')]");
            // Within the first СвОтпр* child, the first element (itself or a descendant) that has
            // КодНО is used. If none has it, the СвОтпр element itself is used. With no sender
            // element, senderNode is null.
            senderNode = sender == null ? null : (sender.SelectSingleNode("descendant-or-self::*[@КодНО]") ?? sender);

            payerInfo = readAbonent(payerNode);
            rcptInfo = readAbonent(rcptNode);
            senderInfo = new AbonentInfo();
            // The authority code КодНО is stored in the inn field of senderInfo.
            senderInfo.inn = XmlUtil.getAttrValue(senderNode, "КодНО");
            senderInfo.name = XmlUtil.getAttrValue(senderNode, "НаимНО");

            parseDocsInfo(docNode);
        }

        /// <summary>
        /// Сведения о документах - узлы с атрибутом КНД (или КНДДок) внутри документа; имена файлов -
        /// во вложенных узлах/атрибутах ИмяФайл*.
        /// </summary>
        protected virtual void parseDocsInfo(XmlNode docNode)
        {
            InfoSoobDataList.Clear();
            // Every element at any depth with КНД or КНДДок becomes its own entry. An element
            // nested inside another such element therefore adds a second entry.
            foreach (XmlNode n in docNode.SelectNodes(".//*[@КНД or @КНДДок]"))
            {
                InfSoobData d = new InfSoobData();
                d.DocKND = XmlUtil.getAttrValue(n, "КНД");
                if (String.IsNullOrEmpty(d.DocKND)) d.DocKND = XmlUtil.getAttrValue(n, "КНДДок");
                // Attributes are scanned in order. The first Ном* attribute sets the number. A
                // Дата* attribute is used only while the date is still MinValue, so an unparseable
                // first date lets a later Дата* fill it. Every ИмяФайл* attribute is added as a
                // file name.
                foreach (XmlAttribute a in n.Attributes)
                {
                    if (a.Name.StartsWith("Ном") && String.IsNullOrEmpty(d.DocNumber)) d.DocNumber = a.Value;
                    else if (a.Name.StartsWith("Дата") && d.DocDate == DateTime.MinValue) d.DocDate = parseDate(a.Value);
                    else if (a.Name.StartsWith("ИмяФайл")) d.Filenames.Add(a.Value);
                }
                // Descendant elements named ИмяФайл* also add their trimmed text. Empty elements
                // are skipped. These names come after the ones taken from attributes.
                foreach (XmlNode f in n.SelectNodes(".//*[starts-with(local-name(), 'ИмяФайл')]"))
                    if (!String.IsNullOrEmpty(f.InnerText)) d.Filenames.Add(f.InnerText.Trim());
                InfoSoobDataList.Add(d);
            }
        }

        private static AbonentInfo readAbonent(XmlNode node)
        {
            AbonentInfo info = new AbonentInfo();
            // Attributes are read from the node that XmlUtil.getFirstSubnode returns for the given
            // node. A null node, or one with no such subnode, gives an empty AbonentInfo.
            XmlNode n = node == null ? null : XmlUtil.getFirstSubnode(node);
            if (n == null) return info;
            info.inn = XmlUtil.getAttrValue(n, "ИННЮЛ");
            if (String.IsNullOrEmpty(info.inn)) info.inn = XmlUtil.getAttrValue(n, "ИННФЛ");
            info.kpp = XmlUtil.getAttrValue(n, "КПП");
            info.name = XmlUtil.getAttrValue(n, "НаимОрг");
            return info;
        }

        protected static DateTime parseDate(string s)
        {
            DateTime d;
            // A failed parse, including null or "", leaves d at DateTime.MinValue, and that value
            // is returned.
            DateTime.TryParseExact(s, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
            return d;
        }
    }
}
