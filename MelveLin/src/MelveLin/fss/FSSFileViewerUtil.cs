/*
 * Renders an XML file as a simple HTML page. The page has the file name as its title and heading,
 * the re-indented XML as escaped preformatted text, and any caller-supplied HTML after it. It is
 * written to the engine's temp folder under the file's base name with .html and can be opened
 * through the shell. If the content does not load as XML, nothing is written and the method
 * returns false.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;

namespace MelveLin.fss
{
    /// <summary>
    /// Просмотр XML-файлов СФР (Форма 4, 4а, реестры ЛН): HTML-страница с содержимым файла и, при
    /// необходимости, штампами ЭП под ним, открываемая во внешнем просмотрщике
    /// </summary>
    public static class FSSFileViewerUtil
    {
        /// <summary>
        /// false - файл не удалось показать (не XML и т.п.), вызывающий откроет его сам
        /// </summary>
        public static bool viewXMLFSSFile(string filename, byte[] content, bool showInShell, string extraHtml)
        {
            string html;
            try
            {
                XmlDocument doc = new XmlDocument();
                // Null content or content that is not well-formed XML throws here and ends in the
                // catch, so the caller gets false.
                using (MemoryStream ms = new MemoryStream(content))
                    doc.Load(ms);
                StringBuilder sb = new StringBuilder();
                sb.Append("<html><head><meta charset=\"utf-8\"><title>").Append(SecurityElement.Escape(Path.GetFileName(filename))).Append("</title></head><body>");
                sb.Append("<h3>").Append(SecurityElement.Escape(Path.GetFileName(filename))).Append("</h3><pre>");
                using (StringWriter sw = new StringWriter())
                {
                    // Writing the document again with Indented formatting re-indents it, whatever
                    // its original line breaks were.
                    using (XmlTextWriter w = new XmlTextWriter(sw) { Formatting = Formatting.Indented })
                        doc.WriteTo(w);
                    // Escaping the serialised XML shows its tags as text inside the pre block
                    // instead of letting the browser parse them as HTML.
                    sb.Append(SecurityElement.Escape(sw.ToString()));
                }
                sb.Append("</pre>");
                // extraHtml is appended without escaping, so it must already be valid HTML.
                if (!string.IsNullOrEmpty(extraHtml))
                    sb.Append(extraHtml);
                sb.Append("</body></html>");
                html = sb.ToString();
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось показать файл " + filename + " как XML: " + ex.Message);
                return false;
            }
            // The page name depends only on the source file's base name, so viewing another file
            // with the same name overwrites the earlier page.
            string file = Path.Combine(GenericArmEngine.TempPath, Path.GetFileNameWithoutExtension(filename) + ".html");
            // Encoding.UTF8.GetBytes writes no byte order mark; the bytes match the utf-8 charset
            // declared in the page head.
            File.WriteAllBytes(file, Encoding.UTF8.GetBytes(html));
            if (showInShell)
                GenericArmEngine.viewInShell(file);
            return true;
        }
    }
}
