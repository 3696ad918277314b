using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MelveLin.util
{
    /// <summary>
    /// Чтение и запись узлов и атрибутов XML, загрузка и сохранение документов в нужной кодировке,
    /// сериализация и проверка по схеме.
    /// </summary>
    public static class XmlUtil
    {
        #region Атрибуты

        /// <summary>
        /// Returns the attribute value, or "" when the node or the attribute is missing (callers call string methods on it).
        /// </summary>
        public static string getAttrValue(this XmlNode node, string attrName)
        {
            return getAttrValue(node, attrName, "");
        }

        /// <summary>
        /// Returns the attribute value, or defValue when the node or the attribute is missing.
        /// </summary>
        public static string getAttrValue(this XmlNode node, string attrName, string defValue)
        {
            if (node == null || node.Attributes == null) return defValue;
            XmlAttribute attr = node.Attributes[attrName];
            return attr == null ? defValue : attr.Value;
        }

        public static int getIntAttrValue(XmlNode node, string attrName, int defValue)
        {
            int res;
            string s = getAttrValue(node, attrName);
            return int.TryParse(s, out res) ? res : defValue;
        }

        /// <summary>
        /// Sets the attribute, creating it when needed; a null value is written as an empty one.
        /// </summary>
        public static void setAttrValue(this XmlNode node, string attrName, string value)
        {
            XmlElement el = node as XmlElement;
            if (el == null && node is XmlDocument) el = ((XmlDocument)node).DocumentElement;
            if (el == null) throw new ArgumentException("Узел не является элементом: " + (node == null ? "null" : node.Name));
            el.SetAttribute(attrName, value ?? "");
        }

        /// <summary>
        /// Sets the attribute only when the value is not empty, so optional attributes stay absent.
        /// </summary>
        public static void setAttrValueIfNull(XmlNode node, string attrName, string value)
        {
            if (!string.IsNullOrEmpty(value)) setAttrValue(node, attrName, value);
        }

        #endregion

        #region Узлы

        private static XmlDocument ownerOf(XmlNode node)
        {
            return node as XmlDocument ?? node.OwnerDocument;
        }

        /// <summary>
        /// Appends a child element. An unprefixed name takes the parent's default namespace, a
        /// prefixed one (p:name) the namespace declared for the prefix above the parent.
        /// </summary>
        public static XmlElement AppendNode(this XmlNode parent, string name)
        {
            return AppendNode(parent, name, null);
        }

        public static XmlElement AppendNode(this XmlNode parent, string name, string text)
        {
            string prefix = "";
            int i = name.IndexOf(':');
            if (i > 0) prefix = name.Substring(0, i);
            string ns = parent is XmlDocument ? "" : (parent.GetNamespaceOfPrefix(prefix) ?? "");
            XmlElement el = ownerOf(parent).CreateElement(name, ns);
            if (text != null) el.InnerText = text;
            parent.AppendChild(el);
            return el;
        }

        public static XmlElement AppendNodeWithNamespace(this XmlNode parent, string name, string ns)
        {
            return AppendNodeWithNamespace(parent, name, ns, null);
        }

        public static XmlElement AppendNodeWithNamespace(this XmlNode parent, string name, string ns, string text)
        {
            XmlElement el = ownerOf(parent).CreateElement(name, ns ?? "");
            if (text != null) el.InnerText = text;
            parent.AppendChild(el);
            return el;
        }

        /// <summary>
        /// Declares xmlns:prefix on the node.
        /// </summary>
        public static void addNameSpace(XmlNode node, string prefix, string ns)
        {
            XmlElement el = node as XmlElement ?? ((XmlDocument)node).DocumentElement;
            el.SetAttribute("xmlns:" + prefix, ns);
        }

        /// <summary>
        /// Gives every element with this local name the prefix.
        /// </summary>
        public static void addPrefixToTag(XmlDocument xml, string localName, string prefix)
        {
            foreach (XmlNode n in xml.GetElementsByTagName(localName, "*"))
            {
                n.Prefix = prefix;
            }
        }

        /// <summary>
        /// Copies the node with its attributes and content under destParent and returns the copy.
        /// </summary>
        public static XmlNode CopyNode(XmlNode source, XmlNode destParent)
        {
            XmlNode copy = ownerOf(destParent).ImportNode(source, true);
            destParent.AppendChild(copy);
            return copy;
        }

        /// <summary>
        /// Copies the node's attributes and content into a new element newName under destParent.
        /// </summary>
        public static XmlNode CopyNode(XmlNode source, string newName, XmlNode destParent)
        {
            XmlDocument doc = ownerOf(destParent);
            XmlElement el = doc.CreateElement(newName, destParent is XmlDocument ? "" : (destParent.GetNamespaceOfPrefix("") ?? ""));
            if (source.Attributes != null)
            {
                foreach (XmlAttribute a in source.Attributes)
                    el.Attributes.Append((XmlAttribute)doc.ImportNode(a, true));
            }
            foreach (XmlNode child in source.ChildNodes)
                el.AppendChild(doc.ImportNode(child, true));
            destParent.AppendChild(el);
            return el;
        }

        /// <summary>
        /// First child element, or null.
        /// </summary>
        public static XmlNode getFirstSubnode(XmlNode node)
        {
            if (node == null) return null;
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element) return n;
            return null;
        }

        /// <summary>
        /// First child element whose (qualified) name is tagName, or null.
        /// </summary>
        public static XmlNode getFirstSubnodeByTag(this XmlNode node, string tagName)
        {
            if (node == null) return null;
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element && n.Name == tagName) return n;
            return null;
        }

        /// <summary>
        /// First child element with this local name in any namespace, or null.
        /// </summary>
        public static XmlNode getFirstSubnodeByTagLocalName(this XmlNode node, string localName)
        {
            if (node == null) return null;
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element && n.LocalName == localName) return n;
            return null;
        }

        public static List<XmlNode> getSubnodesByTag(this XmlNode node, string tagName)
        {
            List<XmlNode> res = new List<XmlNode>();
            if (node == null) return res;
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element && n.Name == tagName) res.Add(n);
            return res;
        }

        public static List<XmlNode> getSubnodesByLocalName(this XmlNode node, string localName)
        {
            List<XmlNode> res = new List<XmlNode>();
            if (node == null) return res;
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element && n.LocalName == localName) res.Add(n);
            return res;
        }

        /// <summary>
        /// Text of the first child element with this local name, or "" when there is none.
        /// </summary>
        public static string getSubNodeText(XmlNode node, string localName)
        {
            XmlNode n = getFirstSubnodeByTagLocalName(node, localName);
            return n == null ? "" : n.InnerText;
        }

        private static XmlNodeList elementsByName(XmlNode node, string name, string ns)
        {
            if (node is XmlDocument) return ((XmlDocument)node).GetElementsByTagName(name, ns);
            if (node is XmlElement) return ((XmlElement)node).GetElementsByTagName(name, ns);
            return null;
        }

        /// <summary>
        /// True when the document has an element of this name anywhere.
        /// </summary>
        public static bool isNodeExist(XmlNode xml, string tagName)
        {
            if (xml == null) return false;
            XmlNodeList l = tagName.Contains(":") ? null : elementsByName(xml, tagName, "*");
            if (l != null && l.Count > 0) return true;
            l = xml is XmlDocument ? ((XmlDocument)xml).GetElementsByTagName(tagName) : (xml as XmlElement)?.GetElementsByTagName(tagName);
            return l != null && l.Count > 0;
        }

        /// <summary>
        /// Text of the first element with this local name in namespace ns ("*" for any), or ""
        /// when there is none.
        /// </summary>
        public static string getNodeInnerText(XmlNode xml, string localName, string ns)
        {
            XmlNodeList l = xml == null ? null : elementsByName(xml, localName, ns);
            return (l != null && l.Count > 0) ? l[0].InnerText : "";
        }

        public static int getNodeInnerInt(XmlNode xml, string localName, int defValue)
        {
            int res;
            return int.TryParse(getNodeInnerText(xml, localName, "*").Trim(), out res) ? res : defValue;
        }

        /// <summary>
        /// Text of the first node the XPath selects, or "" when it selects nothing.
        /// </summary>
        public static string getXpathNodeTextValue(this XmlNode xml, string xpath)
        {
            XmlNode n = xml == null ? null : xml.SelectSingleNode(xpath);
            return n == null ? "" : n.InnerText;
        }

        /// <summary>
        /// Path of element names from the root down to the node, joined by "/".
        /// </summary>
        public static string getFullPath(XmlNode node)
        {
            StringBuilder sb = new StringBuilder();
            for (XmlNode n = node; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
            {
                sb.Insert(0, sb.Length > 0 ? n.Name + "/" : n.Name);
            }
            return sb.ToString();
        }

        #endregion

        #region Загрузка и сохранение

        public static XmlDocument loadFromBytes(byte[] content)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(new MemoryStream(content));
            return doc;
        }

        /// <summary>
        /// Loads with namespaces off, so plain names and XPath work whatever the file declares.
        /// </summary>
        public static XmlDocument loadNoNamespace(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
                return loadNoNamespace(fs);
        }

        public static XmlDocument loadNoNamespace(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            reader.Namespaces = false;
            reader.XmlResolver = null;
            reader.DtdProcessing = DtdProcessing.Ignore;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(reader);
            return doc;
        }

        /// <summary>
        /// Bytes of the document in the given encoding (null: the one the document declares, else
        /// UTF-8), with a declaration naming it and no byte order mark.
        /// </summary>
        public static byte[] getXmlByteArray(this XmlNode doc, Encoding enc)
        {
            return getXmlByteArray(doc, enc, false, "  ");
        }

        public static byte[] getXmlByteArray(this XmlNode doc, Encoding enc, bool indent)
        {
            return getXmlByteArray(doc, enc, indent, "  ");
        }

        public static byte[] getXmlByteArray(this XmlNode doc, Encoding enc, bool indent, string indentChars)
        {
            enc = noBom(enc ?? declaredEncoding(doc));
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Encoding = enc;
            ws.Indent = indent;
            ws.IndentChars = indentChars ?? "  ";
            using (XmlWriter w = XmlWriter.Create(ms, ws))
            {
                writeNode(doc, w);
            }
            return ms.ToArray();
        }

        private static void writeNode(XmlNode doc, XmlWriter w)
        {
            if (doc is XmlDocument)
            {
                w.WriteStartDocument();
                foreach (XmlNode n in doc.ChildNodes)
                {
                    if (n.NodeType != XmlNodeType.XmlDeclaration) n.WriteTo(w);
                }
            }
            else
            {
                doc.WriteTo(w);
            }
        }

        private static Encoding declaredEncoding(XmlNode doc)
        {
            XmlDocument d = doc as XmlDocument;
            XmlDeclaration decl = d != null ? d.FirstChild as XmlDeclaration : null;
            if (decl != null && !string.IsNullOrEmpty(decl.Encoding))
            {
                try { return Encoding.GetEncoding(decl.Encoding); } catch (ArgumentException) { }
            }
            return Encoding.UTF8;
        }

        private static Encoding noBom(Encoding enc)
        {
            return enc is UTF8Encoding ? new UTF8Encoding(false) : enc;
        }

        /// <summary>
        /// Bytes of the document in windows-1251.
        /// </summary>
        public static byte[] saveIn1251(this XmlDocument doc)
        {
            return getXmlByteArray(doc, Encoding.GetEncoding(1251), false, "  ");
        }

        private class EncodedStringWriter : StringWriter
        {
            private readonly Encoding enc;
            public EncodedStringWriter(Encoding enc) { this.enc = enc; }
            public override Encoding Encoding { get { return enc; } }
        }

        /// <summary>
        /// Text of the document with a declaration naming the given encoding.
        /// </summary>
        public static string getXmlString(this XmlNode doc, Encoding enc)
        {
            return getXmlString(doc, enc, false);
        }

        public static string getXmlString(this XmlNode doc, Encoding enc, bool indent)
        {
            EncodedStringWriter sw = new EncodedStringWriter(enc ?? declaredEncoding(doc));
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = indent;
            using (XmlWriter w = XmlWriter.Create(sw, ws))
            {
                writeNode(doc, w);
            }
            return sw.ToString();
        }

        /// <summary>
        /// Encoding named in the XML declaration at the start of the bytes (a byte order mark wins);
        /// UTF-8 when none is named.
        /// </summary>
        public static Encoding getXmlEncodingFast(byte[] content)
        {
            if (content == null || content.Length == 0) return Encoding.UTF8;
            if (content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF) return Encoding.UTF8;
            if (content.Length >= 2 && content[0] == 0xFF && content[1] == 0xFE) return Encoding.Unicode;
            if (content.Length >= 2 && content[0] == 0xFE && content[1] == 0xFF) return Encoding.BigEndianUnicode;
            string head = Encoding.ASCII.GetString(content, 0, Math.Min(content.Length, 256));
            int end = head.IndexOf("?>");
            if (head.StartsWith("<?xml") && end > 0)
            {
                Match m = Regex.Match(head.Substring(0, end), "encoding\\s*=\\s*[\"']([^\"']+)[\"']");
                if (m.Success)
                {
                    try { return Encoding.GetEncoding(m.Groups[1].Value); } catch (ArgumentException) { }
                }
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// Text of XML bytes, decoded by the encoding they declare.
        /// </summary>
        public static string getXmlAsString(byte[] content)
        {
            Encoding enc = getXmlEncodingFast(content);
            int skip = enc.GetPreamble().Length;
            if (skip > 0 && content.Length >= skip)
            {
                byte[] pre = enc.GetPreamble();
                for (int i = 0; i < skip; i++) if (content[i] != pre[i]) { skip = 0; break; }
            }
            else skip = 0;
            return enc.GetString(content, skip, content.Length - skip);
        }

        /// <summary>
        /// True when the bytes, after a byte order mark and white space, begin with '&lt;'.
        /// </summary>
        public static bool isXml(byte[] content)
        {
            if (content == null) return false;
            int i = 0;
            if (content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF) i = 3;
            while (i < content.Length && (content[i] == ' ' || content[i] == '\t' || content[i] == '\r' || content[i] == '\n')) i++;
            return i < content.Length && content[i] == '<';
        }

        /// <summary>
        /// Drops the namespace declarations (xmlns and xmlns:p) from XML bytes, keeping their encoding.
        /// </summary>
        public static byte[] removeXmlNamespace(byte[] content)
        {
            Encoding enc = getXmlEncodingFast(content);
            string s = getXmlAsString(content);
            s = Regex.Replace(s, "\\s+xmlns(:[\\w\\.\\-]+)?\\s*=\\s*(\"[^\"]*\"|'[^']*')", "");
            return enc.GetBytes(s);
        }

        #endregion

        #region Текст

        public static string escapeXml(string s)
        {
            if (s == null) return "";
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// Replaces the characters XML 1.0 forbids with replacement.
        /// </summary>
        public static string cleanFromForbiddenXmlChars(string s, string replacement)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                {
                    sb.Append(c).Append(s[++i]);
                }
                else if (c == 0x9 || c == 0xA || c == 0xD || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append(replacement);
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Сериализация

        private static XmlSerializerNamespaces emptyNamespaces()
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            return ns;
        }

        /// <summary>
        /// Serialises the object to windows-1251 XML bytes; an XmlDocument is saved as it is.
        /// </summary>
        public static byte[] serialize(object obj)
        {
            if (obj is XmlNode) return getXmlByteArray((XmlNode)obj, Encoding.GetEncoding(1251), false, "  ");
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Encoding = Encoding.GetEncoding(1251);
            ws.Indent = true;
            using (XmlWriter w = XmlWriter.Create(ms, ws))
            {
                new XmlSerializer(obj.GetType()).Serialize(w, obj, emptyNamespaces());
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Text of the serialised object, declared as windows-1251; an XmlDocument gives its text.
        /// </summary>
        public static string serializeToXmlString(object obj)
        {
            if (obj is XmlNode) return getXmlString((XmlNode)obj, Encoding.GetEncoding(1251), true);
            EncodedStringWriter sw = new EncodedStringWriter(Encoding.GetEncoding(1251));
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            using (XmlWriter w = XmlWriter.Create(sw, ws))
            {
                new XmlSerializer(obj.GetType()).Serialize(w, obj, emptyNamespaces());
            }
            return sw.ToString();
        }

        public static T deserialize<T>(byte[] content)
        {
            XmlReaderSettings rs = new XmlReaderSettings();
            rs.XmlResolver = null;
            rs.DtdProcessing = DtdProcessing.Ignore;
            using (XmlReader r = XmlReader.Create(new MemoryStream(content), rs))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(r);
            }
        }

        #endregion

        #region Проверка по схеме

        /// <summary>
        /// Validates the bytes against the schema file; returns the errors found (empty when valid).
        /// additionalSchemas are schema files for imported namespaces that the main schema does not
        /// load by itself.
        /// </summary>
        public static List<string> xsdCheck(byte[] content, string xsdPath, List<string> additionalSchemas)
        {
            List<string> errors = new List<string>();
            XmlReaderSettings rs = new XmlReaderSettings();
            rs.ValidationType = ValidationType.Schema;
            rs.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            rs.DtdProcessing = DtdProcessing.Ignore;
            rs.Schemas = loadSchemas(xsdPath, additionalSchemas);
            rs.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
            {
                if (e.Severity == XmlSeverityType.Error)
                    errors.Add(e.Message + (e.Exception != null && e.Exception.LineNumber > 0 ? " (строка " + e.Exception.LineNumber + ", позиция " + e.Exception.LinePosition + ")" : ""));
            };
            try
            {
                using (XmlReader r = XmlReader.Create(new MemoryStream(content), rs))
                {
                    while (r.Read()) { }
                }
            }
            catch (XmlException ex)
            {
                errors.Add(ex.Message);
            }
            return errors;
        }

        public static List<string> xsdCheck(XmlDocument doc, string xsdPath, List<string> additionalSchemas)
        {
            return xsdCheck(getXmlByteArray(doc, Encoding.UTF8, false, "  "), xsdPath, additionalSchemas);
        }

        private static XmlSchemaSet loadSchemas(string xsdPath, List<string> additionalSchemas)
        {
            XmlSchemaSet set = new XmlSchemaSet();
            set.XmlResolver = new XmlUrlResolver();
            XmlSchema main = set.Add(null, Path.GetFullPath(xsdPath));
            if (additionalSchemas != null)
            {
                foreach (string s in additionalSchemas)
                {
                    XmlSchema sch;
                    using (XmlReader r = XmlReader.Create(s))
                        sch = XmlSchema.Read(r, null);
                    string tns = sch.TargetNamespace ?? "";
                    if (tns != (main.TargetNamespace ?? "") && !set.Contains(tns))
                        set.Add(tns, Path.GetFullPath(s));
                }
            }
            set.Compile();
            return set;
        }

        #endregion
    }
}
