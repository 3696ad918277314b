/*
 * Text helpers for producing HTML and fetching pages. filterHTML escapes plain text, optionally
 * turns curly brackets and a small set of bracketed codes into tags, converts line breaks, and
 * wraps email-like text in mailto links through emailRegex and putEmail. insertHyperlink,
 * escapeURLString and getWebPage are independent utilities.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Net;
using System.IO;

namespace MelveLin.util
{


    public class HTMLHelper
    {
        protected static Regex emailRegex = new Regex(@"([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)");
        /// <summary>
        /// Shared evaluator, so every filterHTML call hands each email match to putEmail.
        /// </summary>
        protected static MatchEvaluator emailReplacer = new MatchEvaluator(putEmail);
        public HTMLHelper()
        {
        }


        /// <summary>
        /// Замена html-тегов на спец. символы
        /// </summary>
        /// <param name="oldHTML">Исходный текст в html-формате</param>
        /// <returns>Отфильтрованный текст</returns>
        public static string filterHTML(string oldHTML, bool enableBBCodes, bool enableCurlyBrackets)
        {
            StringBuilder contents = new StringBuilder(oldHTML);
            // '&' is escaped first. Done later, it would also hit the entities just produced,
            // turning "&lt;" into "&amp;lt;".
            contents.Replace("&", "&amp;");
            contents.Replace("<", "&lt;");
            contents.Replace(">", "&gt;");
            contents.Replace("\"", "&quot;");
            if (enableCurlyBrackets)
            {
                // Runs after escaping, so "{b}" becomes a real <b> tag while a literal "<b>" in
                // the input stays escaped.
                contents.Replace("{", "<");
                contents.Replace("}", ">");
            }
            // CRLF is handled before lone LF and CR, so one Windows line break yields a single
            // <br/> rather than two.
            contents.Replace("\r\n", "<br/>");
            contents.Replace("\n", "<br/>");
            contents.Replace("\r", "<br/>");
            if (enableBBCodes)
            {
                contents.Replace("[br/]", "<br/>");
                contents.Replace("[b]", "<b>");
                contents.Replace("[/b]", "</b>");
                contents.Replace("[i]", "<i>");
                contents.Replace("[/i]", "</i>");
                contents.Replace("[u]", "<u>");
                contents.Replace("[/u]", "</u>");
                contents.Replace("[c]", "<font color=red>");
                contents.Replace("[/c]", "</font>");
            }
            string filtered = contents.ToString();
            // Runs last, on text that may already contain generated tags.
            filtered = emailRegex.Replace(filtered, emailReplacer);
            return filtered;
        }

        public static string insertHyperlink(string oldHTML, string linktag, string url, string name)
        {
            // Every occurrence of linktag is replaced; url and name are inserted exactly as given.
            url = "<a href=\"" + url + "\">" + name + "</a>";
            return oldHTML.Replace(linktag, url);
        }

        /// <summary>
        /// Заменяет email адрес тегом из-за которого, браузер интерпретирует
        /// его как ссылку. (только для пользования с регулярными выражениями)
        /// </summary>
        /// <param name="m">Совпавшая подстрока</param>
        /// <returns>строка, проинтерпретированная браузером как email-ссылка</returns>
        protected static string putEmail(Match m)
        {
            // A Match's Captures holds the single whole-match capture, so this is the full matched
            // text.
            string email = m.Captures[m.Captures.Count - 1].Value;
            return "<a href='mailto:" + email + "'>" + email + "</a>";
        }

        /// <summary>
        /// Замена html-тегов на спец. символы
        /// </summary>
        /// <param name="s">Исходный текст в html-формате</param>
        /// <returns>Отфильтрованный текст</returns>
        public static string filterHTML(object s)
        {
            if (s == null)
                return "";
            // Non-string values, like null, give an empty string rather than their ToString text.
            if (!(s is string))
                return "";
            return filterHTML((string)s, false, false);
        }

        /// <summary>
        /// Заменяет символы юникода, которые не входят в ASCII
        /// на ND. (для кодирования URL)
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding">Кодировка (напр, "windows-1251"), в которую нужно перекодировать URL</param>
        /// <returns>Корректная скорректированная строка</returns>
        public static string escapeURLString(string s, string encoding)
        {
            Encoding enc = Encoding.GetEncoding(encoding);
            String correctedString = "";
            char[] c = s.ToCharArray();

            foreach (char c1 in c)
            {
                // Characters with a code below 1040 are copied unchanged. Any other character is
                // encoded with the given encoding, and only its first byte is written as a %XX
                // escape, so a character that encodes to byte 0xC0 becomes "%C0".
                if (c1 < 1040)
                    correctedString += c1.ToString();
                else
                {
                    byte[] encodedWord = enc.GetBytes(c1.ToString());
                    correctedString += Uri.HexEscape((char)encodedWord[0]);
                }
            }
            return correctedString;
        }

        public static byte[] getWebPage(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            request.Method = "GET";
            request.KeepAlive = true;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Credentials = CredentialCache.DefaultCredentials;

            // GetResponse throws WebException for error statuses, and that exception reaches the
            // caller.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            Stream stream = response.GetResponseStream();

            byte[] result;
            using (MemoryStream memstr = new MemoryStream())
            {
                while (true)
                {
                    // Copies the body one byte at a time until ReadByte returns -1 at end of
                    // stream.
                    int data = stream.ReadByte();
                    if (data == -1)
                        break;
                    memstr.WriteByte((byte)data);
                }
                result = memstr.ToArray();
            }
            response.Close();

            return result;
        }

    }
}
