/*
 * Holds an appeal to the fund as a title, text, the uuid of the appeal it answers and a list of
 * in-memory files, and converts it to and from XML in the NS namespace. It can be built from plain
 * values or parsed from a received XmlDocument, and generateXml writes it back out. Parsing finds
 * elements by local name only, so any namespace prefix is accepted. Null or missing values always
 * become an empty string or an empty list, so generateXml never meets a null property.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.LetterSFR
{
    /// <summary>
    /// Обращение в СФР (сообщение СЭДО 1000): заголовок, текст, uuid обращения СФР, на которое дан ответ,
    /// и файлы-приложения (base64)
    /// </summary>
    public class LetterSFRDocument
    {
        public const string NS = "http://www.fss.ru/integration/types/sedo/v01";

        public string Title { get; private set; }
        public string MessageText { get; private set; }
        public string OrigLetterUuid { get; private set; }
        public List<MemoryFile> Attachments { get; private set; }

        /// <summary>
        /// Null arguments are replaced here so that generateXml writes empty elements instead of
        /// failing on a null Title, MessageText or Attachments.
        /// </summary>
        public LetterSFRDocument(string title, string messageText, string origLetterUuid, List<MemoryFile> attachments)
        {
            Title = title ?? "";
            MessageText = messageText ?? "";
            OrigLetterUuid = origLetterUuid ?? "";
            Attachments = attachments ?? new List<MemoryFile>();
        }

        /// <summary>
        /// Разбор XML обращения; loadAttachments - читать ли и файлы-приложения
        /// </summary>
        public LetterSFRDocument(XmlDocument xml, bool loadAttachments)
        {
            // A missing element gives null from the lookup, and the ?. and ?? turn that into an
            // empty string instead of an exception.
            Title = XmlUtil.getFirstSubnodeByTagLocalName(xml.DocumentElement, "appealTitle")?.InnerText ?? "";
            MessageText = XmlUtil.getFirstSubnodeByTagLocalName(xml.DocumentElement, "appealText")?.InnerText ?? "";
            OrigLetterUuid = XmlUtil.getFirstSubnodeByTagLocalName(xml.DocumentElement, "uuid")?.InnerText ?? "";
            Attachments = new List<MemoryFile>();
            // When loadAttachments is false, Attachments stays empty, so calling generateXml on
            // such an instance writes no appealFile elements even if the source had them.
            if (loadAttachments)
                foreach (XmlNode file in XmlUtil.getSubnodesByLocalName(xml.DocumentElement, "appealFile"))
                    Attachments.Add(new MemoryFile(XmlUtil.getFirstSubnodeByTagLocalName(file, "fileName")?.InnerText ?? "",
                        Convert.FromBase64String(XmlUtil.getFirstSubnodeByTagLocalName(file, "content")?.InnerText ?? "")));
        }

        public XmlDocument generateXml()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("appealMessage", NS));
            // The uuid element is written only for a reply. Elements always go in the order uuid,
            // appealTitle, appealText, then one appealFile per attachment.
            if (!string.IsNullOrEmpty(OrigLetterUuid))
                root.AppendChild(doc.CreateElement("uuid", NS)).InnerText = OrigLetterUuid;
            root.AppendChild(doc.CreateElement("appealTitle", NS)).InnerText = Title;
            root.AppendChild(doc.CreateElement("appealText", NS)).InnerText = MessageText;
            foreach (MemoryFile att in Attachments)
            {
                XmlElement file = (XmlElement)root.AppendChild(doc.CreateElement("appealFile", NS));
                file.AppendChild(doc.CreateElement("fileName", NS)).InnerText = att.FileName;
                file.AppendChild(doc.CreateElement("content", NS)).InnerText = Convert.ToBase64String(att.Content);
            }
            return doc;
        }
    }
}
