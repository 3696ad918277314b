/*
 * Shows and edits a document's stored file. view() tries a generated HTML page first, then a
 * native preview, and finally writes the file to the temp folder and opens it with the system
 * shell. Text views convert the content to windows-1251 and wrap it in escaped HTML. edit() uses
 * the form for the document's type when PluginsManager has one, and otherwise a plain text editor.
 * It writes the file store, the XML content, the record and the history in a fixed order.
 * Signature details can be added to content either as an XML element or as appended text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.VisualComponents;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин просмотра и редактирования документа: просмотр файла документа (во временной папке,
    /// программой системы), предпросмотр XML-содержимого, правка через форму документа или как текст.
    /// </summary>
    public class DefaultEditDocPlugin : CourierDocPlugin, IEditDocPlugin
    {
        /// <summary>
        /// Временный файл редактирования/просмотра
        /// </summary>
        protected string tmpname;

        /// <summary>
        /// Добавлять ли к просмотру сведения о подписях
        /// </summary>
        public virtual bool IsAddingSignaturesToViewNeeded
        {
            // True only when the document has at least one signature.
            get { return document != null && document.getSignatures(false, false).Count > 0; }
        }

        protected virtual string getExtension()
        {
            return document == null ? ".txt" : getExtension(document.filename);
        }

        /// <summary>
        /// Расширение, с которым файл открывается программой системы
        /// </summary>
        protected virtual string getExtension(string filename)
        {
            string ext = Path.GetExtension(filename);
            // A file without an extension gets ".txt". For example, "report" gives ".txt" and
            // "a.xml" gives ".xml".
            return String.IsNullOrEmpty(ext) ? ".txt" : ext;
        }

        #region view
        /// <summary>
        /// Просмотр файла документа
        /// </summary>
        public virtual void view()
        {
            // Named after the document file's base name in the temp folder, so documents with the
            // same base name write to the same page.
            string html = Path.Combine(GenericArmEngine.TempPath, Path.GetFileNameWithoutExtension(document.filename) + ".htm");
            if (generateHtmlIfPossible(html))
            {
                GenericArmEngine.viewInShell(html);
                return;
            }
            string fname;
            // The file name from nativePreview is ignored; a true result alone ends the view.
            if (nativePreview(out fname))
                return;
            // The last fallback opens the file under the document's own extension.
            openFile(getExtension());
        }

        /// <summary>
        /// Открыть файл документа во временной папке программой системы
        /// </summary>
        protected virtual void openFile(string extension)
        {
            byte[] content = engine.getFileStore().readFile(document.Id, document.filename);
            tmpname = Path.Combine(GenericArmEngine.TempPath, Path.GetFileNameWithoutExtension(document.filename) + extension);
            // Overwrites any earlier temp file with the same name.
            File.WriteAllBytes(tmpname, content);
            GenericArmEngine.viewInShell(tmpname);
        }

        public virtual bool nativePreview(out string filename)
        {
            filename = null;
            return false;
        }

        /// <summary>
        /// Предпросмотр в окне программы: XML-содержимое документа
        /// </summary>
        public virtual void previewDocument()
        {
            // Nothing is shown when the document has no XML content.
            XmlDocument xml = getPreviewDocXMLContent();
            if (xml == null)
                return;
            addExtraFieldsToPreviewXml(xml);
            string fname = Path.Combine(GenericArmEngine.TempPath, "preview.htm");
            File.WriteAllText(fname, getContentAsHtml(Encoding.UTF8.GetBytes(xml.OuterXml)), Encoding.UTF8);
            engine.getGUI().openUrl(fname);
        }

        protected virtual XmlDocument getPreviewDocXMLContent()
        {
            string xml = document.getDocContentXML();
            if (String.IsNullOrEmpty(xml))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        protected virtual void addExtraFieldsToPreviewXml(XmlDocument doc)
        {
        }

        /// <summary>
        /// Сформировать html-представление документа, если для его типа оно есть
        /// </summary>
        public virtual bool generateHtmlIfPossible(string outHtmlFileName)
        {
            return false;
        }

        public virtual bool generateHtmlForAttachmentIfPossible(CourierAttachment att, string outHtmlFileName)
        {
            return false;
        }

        /// <summary>
        /// Текст в html (экранированный, моноширинный)
        /// </summary>
        public virtual string getContentAsHtml(byte[] content)
        {
            // Content is first brought to windows-1251 and decoded with it. It is then
            // HTML-encoded inside a pre element, so markup in the file shows as plain text. The
            // callers here write the page as UTF-8, matching its meta tag.
            string text = Encoding.GetEncoding(1251).GetString(getContentInWin1251(content));
            return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body><pre>" +
                System.Net.WebUtility.HtmlEncode(text) + "</pre></body></html>";
        }

        /// <summary>
        /// Содержимое в кодировке windows-1251 (UTF-8 перекодируется)
        /// </summary>
        public virtual byte[] getContentInWin1251(byte[] content)
        {
            // Null content gives an empty array, so the text view shows an empty page.
            if (content == null)
                return new byte[0];
            // UTF-8 is recognised by the BOM EF BB BF. Failing that, it is recognised by an
            // encoding="utf-8" declaration in the first 200 bytes, read as ASCII and lower-cased.
            // Anything else is assumed to be windows-1251 already and is returned unchanged.
            bool utf8 = content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF;
            if (!utf8)
            {
                string head = Encoding.ASCII.GetString(content, 0, Math.Min(content.Length, 200)).ToLower();
                utf8 = head.Contains("encoding=\"utf-8\"");
            }
            return utf8 ? Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding(1251), content) : content;
        }

        public virtual void viewAttachment(CourierAttachment attachment, string parameter)
        {
            string html = Path.Combine(GenericArmEngine.TempPath, Path.GetFileNameWithoutExtension(attachment.FileName) + ".htm");
            // Same order as view(): a generated HTML page first, otherwise the raw attachment file
            // goes to the shell.
            if (generateHtmlForAttachmentIfPossible(attachment, html))
            {
                GenericArmEngine.viewInShell(html);
                return;
            }
            GenericArmEngine.viewInShell(attachment.FileName, attachment.getFile());
        }

        public virtual void viewAttachmentAsText(CourierAttachment attachment)
        {
            viewFileAsText(attachment.FileName, attachment.getFile());
        }

        public virtual void viewDocAsText()
        {
            viewFileAsText(document.filename, engine.getFileStore().readFile(document.Id, document.filename));
        }

        public virtual void viewFileAsText(string filename, byte[] content)
        {
            // ".htm" is added after the full name, so "a.xml" becomes "a.xml.htm". The name
            // therefore differs from the page that view() generates.
            string fname = Path.Combine(GenericArmEngine.TempPath, Path.GetFileName(filename) + ".htm");
            File.WriteAllText(fname, getContentAsHtml(content), Encoding.UTF8);
            GenericArmEngine.viewInShell(fname);
        }

        protected void viewTextAsHtml()
        {
            viewDocAsText();
        }
        #endregion

        #region signatures in view
        public virtual bool isAddingSignaturesInfoToXmlAvailable(string attName = null)
        {
            return true;
        }

        /// <summary>
        /// Добавляет к содержимому сведения о подписях: в XML - элементом "Подписи" (его смотрят по XML), к тексту - текстом
        /// </summary>
        public byte[] addSignaturesInfo(byte[] content, List<CourierSignature> signatures)
        {
            // Without signatures the same array is returned unchanged.
            if (signatures == null || signatures.Count == 0)
                return content;
            try
            {
                XmlDocument xml = new XmlDocument();
                // The content is parsed as XML first. Only an XmlException falls through to the
                // text form; any other exception reaches the caller.
                xml.Load(new MemoryStream(content));
                addSignaturesInfoToXml(xml, signatures);
                MemoryStream ms = new MemoryStream();
                xml.Save(ms);
                return ms.ToArray();
            }
            catch (XmlException) { }
            // The text form appends a header and then one line per signature, "FIO (thumbprint)",
            // encoded in windows-1251 and placed after the original bytes.
            StringBuilder sb = new StringBuilder("\r\n\r\nПодписи:\r\n");
            foreach (CourierSignature s in signatures)
                sb.Append(s.FIO).Append(" (").Append(s.CertThumbprint).Append(")\r\n");
            byte[] extra = Encoding.GetEncoding(1251).GetBytes(sb.ToString());
            byte[] res = new byte[content.Length + extra.Length];
            Buffer.BlockCopy(content, 0, res, 0, content.Length);
            Buffer.BlockCopy(extra, 0, res, content.Length, extra.Length);
            return res;
        }

        /// <summary>
        /// Добавляет к XML документа элемент "Подписи" со сведениями о подписях
        /// </summary>
        protected void addSignaturesInfoToXml(XmlDocument doc, List<CourierSignature> signatures)
        {
            // Returns without changes when there is no root element. Otherwise the "Подписи"
            // element is added as the last child of the root.
            if (doc == null || doc.DocumentElement == null || signatures == null)
                return;
            XmlElement root = doc.CreateElement("Подписи");
            foreach (CourierSignature s in signatures)
            {
                XmlElement e = doc.CreateElement("Подпись");
                e.SetAttribute("ФИО", s.FIO);
                e.SetAttribute("Сертификат", s.CertThumbprint);
                root.AppendChild(e);
            }
            doc.DocumentElement.AppendChild(root);
        }

        protected virtual CourierDocument getKvitDocFor2SignStamp()
        {
            return null;
        }
        #endregion

        #region edit
        /// <summary>
        /// Правка документа: через форму его типа, иначе как текст
        /// </summary>
        public virtual bool edit()
        {
            // Without a form for this type, code and version, the file is edited as windows-1251
            // text.
            CourierDocumentBaseForm form = engine.PluginsManager.getDocFormPlugin(document.docType, document.Code, document.version);
            if (form == null)
                return editDocument(Encoding.GetEncoding(1251));
            using (form)
            {
                form.init(engine);
                form.Document = document;
                XmlDocument xml = new XmlDocument();
                // The form edits a node of the document's stored XML content. The same xml object
                // is saved back after editing.
                xml.LoadXml(document.getDocContentXML());
                XmlNode docNode = document.getDocumentXmlNode(xml);
                // beforeEdit runs once the form has the engine and the document, and before the
                // form opens.
                beforeEdit(form);
                // If the form returns false, nothing is written.
                if (!form.edit(docNode))
                    return false;
                // The transport XML built by the form is serialised as windows-1251.
                // extraCheckAfterEdit can still reject it before anything is stored.
                XmlDocument transport = generateXMLForTransport(form);
                byte[] content = XmlUtil.getXmlByteArray(transport, Encoding.GetEncoding(1251), false, " ");
                if (!extraCheckAfterEdit(content))
                    return false;
                document.description = form.Description;
                engine.getFileStore().writeFile(document.Id, document.filename, content);
                document.updateDocContentXML(xml);
                // the plug-in's own file, content and description (a SOAP request, headers) have the last word
                afterEdit(form, docNode);
                // Saved after afterEdit, so the record includes any changes the hook made.
                document.update();
                // The state stays as it was; only the last-edited date is stamped.
                document.updateDocStateWithDate(document.state, "DOC_LAST_EDITED_DATE");
                document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
                return true;
            }
        }

        /// <summary>
        /// Правка файла документа как текста в указанной кодировке
        /// </summary>
        protected virtual bool editDocument(Encoding encoding)
        {
            byte[] content = engine.getFileStore().readFile(document.Id, document.filename);
            string text = encoding.GetString(content);
            string edited = GenericArmGUI.getSimpleMultilineTextInputFromUser("Правка " + document.filename, text);
            // An empty or unchanged text counts as no edit and returns false, so clearing all the
            // text cannot be saved.
            if (String.IsNullOrEmpty(edited) || edited == text)
                return false;
            byte[] newContent = encoding.GetBytes(edited);
            if (!extraCheckAfterEdit(newContent))
                return false;
            engine.getFileStore().writeFile(document.Id, document.filename, newContent);
            // Text editing always resets the state to DRAFT, so a checked document has to be
            // checked again.
            document.updateDocState("DRAFT");
            document.addDocHistoryItem("INFO", "EDIT", "Документ отредактирован");
            return true;
        }

        protected virtual void beforeEdit(CourierDocumentBaseForm form)
        {
        }

        protected virtual void afterEdit(CourierDocumentBaseForm form, XmlNode docnode)
        {
        }

        protected virtual bool extraCheckAfterEdit(byte[] content)
        {
            // The base accepts any content.
            return true;
        }
        #endregion
    }
}
