/*
 * Decides whether a file picked in the import dialog suits an import plugin and supplies what the
 * dialog shows for it. parse must be called first: it remembers the path and clears the column
 * values. isContentSuitable, Headers and getFilePreview then read from that state. Fonts derived
 * from one prototype are kept in static fields, so they are shared by every filter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Courier.NET.engine
{
    /// <summary>
    /// Фильтр файлов диалога импорта: разбирает выбранный файл, решает, подходит ли он плагину импорта,
    /// и дает значения дополнительных колонок, иконку и шрифт строки файла.
    /// </summary>
    public class DefaultFileParsingFilter
    {
        /// <summary>
        /// Значения дополнительных колонок (по getExtraColumnNames)
        /// </summary>
        protected Dictionary<string, string> headers = new Dictionary<string, string>();
        protected string fullPath;
        protected Font defaultFont;
        protected static Font strikeoutFont;
        protected static Font italicFont;
        /// <summary>
        /// Зачеркивать уже импортированные файлы
        /// </summary>
        protected bool strikeoutAlreadyImported = false;

        public Dictionary<string, string> Headers
        {
            get { return headers; }
        }

        public virtual bool parse(string fullpath)
        {
            this.fullPath = fullpath;
            headers.Clear();
            // The result only reports whether the file exists; derived filters add real parsing on
            // top.
            return File.Exists(fullpath);
        }

        public virtual bool isContentSuitable()
        {
            return true;
        }

        public virtual string getFileDialogTitle()
        {
            return "Выберите файл для импорта";
        }

        public virtual string[] getExtraColumnNames()
        {
            return new string[0];
        }

        public virtual string getItemIconName()
        {
            return "doc.png";
        }

        public virtual void setItemFontPrototype(Font prototype)
        {
            defaultFont = prototype;
            // Static, so the last prototype set by any filter instance is used by all of them.
            strikeoutFont = new Font(prototype, FontStyle.Strikeout);
            italicFont = new Font(prototype, FontStyle.Italic);
        }

        public virtual Font getItemFont()
        {
            return defaultFont;
        }

        public virtual string getOnlineHelpPage()
        {
            return "";
        }

        public virtual string getFilePreview()
        {
            // Reads at most the first 4096 bytes as Windows-1251; because that code page is
            // single-byte, the preview is at most 4096 characters.
            return readTextWithLimit(fullPath, Encoding.GetEncoding(1251), 4096);
        }

        public virtual int getReportYear()
        {
            return DateTime.Now.Year;
        }

        /// <summary>
        /// Первые maxBytes байт файла
        /// </summary>
        protected static byte[] readFirst(string path, int maxBytes)
        {
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] buf = new byte[Math.Min(maxBytes, fs.Length)];
                int read = 0;
                // Read may return fewer bytes than asked, so the loop repeats until the buffer is
                // full or the stream ends.
                while (read < buf.Length)
                {
                    int n = fs.Read(buf, read, buf.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
                return buf;
            }
        }

        /// <summary>
        /// Начало текста файла в кодировке, не длиннее maxBytes байт
        /// </summary>
        protected static string readTextWithLimit(string path, Encoding encoding, int maxBytes)
        {
            // An empty path or a missing file yields an empty string instead of an exception.
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
                return "";
            return encoding.GetString(readFirst(path, maxBytes));
        }
    }
}
