/*
 * Collects the file names that a document inventory refers to into six lists, split by kind
 * (formalised XML, scan, PDF) and by whether the file is a signature. After the base header parse,
 * every element under /Файл/Документ is scanned. A reference is either an attribute, or a
 * text-only element, whose name starts with ИмяФайл or ИдФайл. The kind comes from the names of
 * the enclosing elements and the signature flag from an ЭП suffix. The lists are cleared at the
 * start of each parse, so they always describe the last file parsed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using com.rennefen.mns.xmlchecker;
using MelveLin.util;

namespace MelveLin.mns
{
    /// <summary>
    /// Опись документов, представляемых налогоплательщиком (по требованию НО): кроме заголовка
    /// файла собирает имена файлов описи - формализованных (XML), сканов, PDF - и их подписей (ЭП).
    /// Вид файла определяется по имени узла, в котором он указан (…Скан…, …PDF…/…Пдф…, иначе XML),
    /// подпись - по имени атрибута/узла, оканчивающемуся на "ЭП".
    /// </summary>
    public class MNSSFOpisParser : MNSXmlFileHeaderInfo
    {
        public List<string> attXMLNames = new List<string>();
        public List<string> attSignNames = new List<string>();
        public List<string> attScanNames = new List<string>();
        public List<string> attScanSignNames = new List<string>();
        public List<string> attPDFNames = new List<string>();
        public List<string> attPDFSignNames = new List<string>();

        public MNSSFOpisParser(string xDescFolder) : base(xDescFolder)
        {
        }

        public override MNSXMLHeaderReader parse(string filename, byte[] content)
        {
            MNSXMLHeaderReader r = base.parse(filename, content);
            parseAttachments(XmlUtil.loadFromBytes(content));
            return r;
        }

        protected virtual void parseAttachments(XmlDocument xml)
        {
            // Without this clearing, a second parse on the same instance would add its names to
            // the previous file's names.
            foreach (List<string> l in new List<string>[] { attXMLNames, attSignNames, attScanNames, attScanSignNames, attPDFNames, attPDFSignNames })
                l.Clear();
            XmlNode docNode = xml.SelectSingleNode("/Файл/Документ");
            // With no Документ element, all six lists stay empty.
            if (docNode == null) return;
            foreach (XmlElement e in docNode.SelectNodes(".//*"))
            {
                foreach (XmlAttribute a in e.Attributes)
                    if (isFileRef(a.Name)) addName(e, a.Name, a.Value);
                // In the element form, the parent element is passed as the context. The kind is
                // therefore read from the container and not from the reference element itself.
                // Only an element whose single child is a text node counts.
                if (isFileRef(e.LocalName) && e.ChildNodes.Count == 1 && e.FirstChild is XmlText)
                    addName((XmlElement)e.ParentNode, e.LocalName, e.InnerText);
            }
        }

        private static bool isFileRef(string name)
        {
            return name.StartsWith("ИмяФайл") || name.StartsWith("ИдФайл");
        }

        private void addName(XmlElement context, string name, string value)
        {
            if (String.IsNullOrWhiteSpace(value)) return;
            value = value.Trim();
            bool sign = name.EndsWith("ЭП");
            string kind = "";
            // Builds a path of local names from the context up to the root element and stops at
            // the document node. For example, an attribute on a ФайлСкан element inside Документ
            // gives "ФайлСкан/Документ/Файл/", which contains "Скан".
            for (XmlNode n = context; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
                kind += n.LocalName + "/";
            List<string> target;
            // Скан is tested first, so a path that contains both Скан and PDF goes to the scan
            // lists.
            if (kind.Contains("Скан"))
                target = sign ? attScanSignNames : attScanNames;
            else if (kind.Contains("PDF") || kind.Contains("Пдф") || kind.Contains("ПДФ"))
                target = sign ? attPDFSignNames : attPDFNames;
            else
                target = sign ? attSignNames : attXMLNames;
            // A repeated name is kept once per list, but the same name can appear in more than one
            // list.
            if (!target.Contains(value)) target.Add(value);
        }
    }
}
