/*
 * Three independent helpers that share no state: one reads a bounded prefix of a file, one turns
 * an open-file dialog filter into a ';'-joined mask list, and one maps a file extension to a MIME
 * type.
 */
using System;
using System.IO;
using System.Text;

namespace Courier.NET.DB
{
    /// <summary>
    /// Помощники работы с файлами: чтение начала файла, маски фильтров диалогов, MIME-типы.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// At most maxBytes bytes from the start of the file (the whole file when it is shorter).
        /// </summary>
        public static byte[] ReadNoLessThan(string filename, int maxBytes)
        {
            // FileShare.ReadWrite lets this open a file that another process still has open for
            // writing.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The buffer is the smaller of the file length and maxBytes, so a 300-byte file
                // with maxBytes 1024 gives 300 bytes.
                byte[] buf = new byte[(int)Math.Min(fs.Length, maxBytes)];
                int read = 0, n;
                // Read may return fewer bytes than asked, so the loop continues until the buffer
                // is full or Read returns 0 at end of stream.
                while (read < buf.Length && (n = fs.Read(buf, read, buf.Length - read)) > 0)
                    read += n;
                // If the file shrank after its Length was taken, the result is trimmed to the
                // bytes actually read.
                if (read < buf.Length) Array.Resize(ref buf, read);
                return buf;
            }
        }

        /// <summary>
        /// The masks of an open-file dialog filter ("Описание|маска1|Описание|маска2"), joined by ';'.
        /// </summary>
        public static string getMaskFromFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter)) return "*.*";
            string[] parts = filter.Split('|');
            // With no '|' in the text, the whole string is taken as the mask.
            if (parts.Length == 1) return parts[0];
            StringBuilder sb = new StringBuilder();
            // Masks sit at odd indexes, so "Text|*.txt|All|*.*" gives "*.txt;*.*".
            for (int i = 1; i < parts.Length; i += 2)
            {
                if (sb.Length > 0) sb.Append(';');
                sb.Append(parts[i]);
            }
            return sb.ToString();
        }

        public static string GetFileNameWithoutExt(string filename)
        {
            return Path.GetFileNameWithoutExtension(filename);
        }

        public static string getMimeType(string fileName)
        {
            // Lower-casing makes ".PDF" match ".pdf", and a name with no extension gives "" and so
            // reaches the default.
            switch ((Path.GetExtension(fileName) ?? "").ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".xml": return "application/xml";
                case ".txt": return "text/plain";
                case ".htm":
                case ".html": return "text/html";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".tif":
                case ".tiff": return "image/tiff";
                case ".zip": return "application/zip";
                case ".rar": return "application/x-rar-compressed";
                case ".7z": return "application/x-7z-compressed";
                case ".doc": return "application/msword";
                case ".docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ".xls": return "application/vnd.ms-excel";
                case ".xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case ".odt": return "application/vnd.oasis.opendocument.text";
                case ".ods": return "application/vnd.oasis.opendocument.spreadsheet";
                case ".rtf": return "application/rtf";
                case ".sig":
                case ".sgn":
                case ".p7s": return "application/pkcs7-signature";
            }
            return "application/octet-stream";
        }
    }
}
