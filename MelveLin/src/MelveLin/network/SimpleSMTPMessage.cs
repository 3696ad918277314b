/*
 * Builds an email with one attachment, either as text or as bytes. Both composers share
 * composeHeaders, which writes From, To, Subject, Date, Message-ID and MIME-Version, then the
 * caller's extra headers and the attachment's content headers, and finally the blank line. The
 * body is the attachment itself, with no multipart structure. composeMessage appends base64 text,
 * while composeBinaryMimeMessageToArray appends the raw bytes after ASCII-encoded headers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace MelveLin.network
{
    /// <summary>
    /// Составление письма с одним вложением: либо обычное MIME (вложение - само письмо, base64),
    /// либо BINARYMIME (заголовки, пустая строка и двоичное содержимое вложения)
    /// </summary>
    public class SimpleSMTPMessage
    {
        static readonly Encoding encoding1251 = Encoding.GetEncoding(1251);

        string senderEmail;
        string senderName;

        public SimpleSMTPMessage(string senderEmail, string senderName)
        {
            this.senderEmail = senderEmail ?? "";
            this.senderName = senderName ?? "";
        }

        /// <summary>
        /// Значение заголовка: ASCII - как есть, иначе RFC 2047 (windows-1251, base64)
        /// </summary>
        public static string encodeHeaderValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            foreach (char c in value)
            {
                // A single character outside 32..126, such as one Cyrillic letter or a tab, makes
                // the whole value encoded.
                if (c > 126 || c < 32)
                    return "=?windows-1251?B?" + Convert.ToBase64String(encoding1251.GetBytes(value)) + "?=";
            }
            return value;
        }

        static string address(string name, string email)
        {
            if (string.IsNullOrEmpty(name)) return "<" + email + ">";
            string n = encodeHeaderValue(name);
            // An ASCII name is quoted, with double quotes inside it turned into single quotes so
            // the quoted string stays intact. An encoded name is left unquoted.
            if (n == name) n = "\"" + name.Replace("\"", "'") + "\"";
            return n + " <" + email + ">";
        }

        string composeHeaders(string receiver, string receiverName, string subject, string attName, string[] headers, string transferEncoding)
        {
            StringBuilder sb = new StringBuilder();
            // The Message-ID domain is the part of the sender address after the first @, or
            // "localhost" if there is no @.
            string domain = senderEmail.IndexOf('@') >= 0 ? senderEmail.Substring(senderEmail.IndexOf('@') + 1) : "localhost";
            sb.Append("From: ").Append(address(senderName, senderEmail)).Append("\r\n");
            sb.Append("To: ").Append(address(receiverName, receiver)).Append("\r\n");
            sb.Append("Subject: ").Append(encodeHeaderValue(subject)).Append("\r\n");
            // The colon is removed from the time-zone offset, so "+03:00" becomes "+0300" as the
            // Date header expects.
            sb.Append("Date: ").Append(DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture))
                .Append(DateTime.Now.ToString("zzz", CultureInfo.InvariantCulture).Replace(":", "")).Append("\r\n");
            sb.Append("Message-ID: <").Append(Guid.NewGuid().ToString("N")).Append("@").Append(domain).Append(">\r\n");
            sb.Append("MIME-Version: 1.0\r\n");
            if (headers != null)
            {
                foreach (string h in headers)
                {
                    // Empty entries are skipped, and trailing CR or LF characters are stripped, so
                    // each extra header ends in exactly one CRLF.
                    if (!string.IsNullOrEmpty(h)) sb.Append(h.TrimEnd('\r', '\n')).Append("\r\n");
                }
            }
            // Only the file-name part of attName is used, encoded the same way as other header
            // values.
            string name = encodeHeaderValue(Path.GetFileName(attName));
            sb.Append("Content-Type: application/octet-stream; name=\"").Append(name).Append("\"\r\n");
            sb.Append("Content-Transfer-Encoding: ").Append(transferEncoding).Append("\r\n");
            sb.Append("Content-Disposition: attachment; filename=\"").Append(name).Append("\"\r\n");
            // The blank line separates the headers from the body.
            sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Письмо в 7-битном виде: вложение в base64 строками по 76 символов
        /// </summary>
        public string composeMessage(string receiver, string receiverName, string subject, string attName, byte[] content, string[] headers)
        {
            StringBuilder sb = new StringBuilder(composeHeaders(receiver, receiverName, subject, attName, headers, "base64"));
            // InsertLineBreaks splits the base64 text into lines of 76 characters separated by
            // CRLF.
            sb.Append(Convert.ToBase64String(content, Base64FormattingOptions.InsertLineBreaks));
            sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Письмо BINARYMIME: заголовки, пустая строка и содержимое вложения как есть
        /// </summary>
        public byte[] composeBinaryMimeMessageToArray(string receiver, string receiverName, string subject, string attName, byte[] content, string[] headers)
        {
            // The headers are encoded as ASCII, so any non-ASCII character left in an address or
            // an extra header becomes '?'.
            byte[] head = Encoding.ASCII.GetBytes(composeHeaders(receiver, receiverName, subject, attName, headers, "binary"));
            // The result is the header bytes followed directly by the content, with no CRLF after
            // the content.
            byte[] res = new byte[head.Length + content.Length];
            Buffer.BlockCopy(head, 0, res, 0, head.Length);
            Buffer.BlockCopy(content, 0, res, head.Length, content.Length);
            return res;
        }
    }
}
