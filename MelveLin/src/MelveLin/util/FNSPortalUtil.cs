/*
 * Helpers for an XML-over-HTTP exchange with a portal. getRequest builds a GET request carrying
 * the caller's headers plus a fixed client tag header. sendMultipartHTTPPost can then turn that
 * request into a multipart POST that carries the form fields, the same tag as a form field, and
 * one file part, and it returns the response. processResult reads the body as Windows-1251 text
 * through decodeStream and parses it as XML. It throws HttpPortalException when parsing fails or
 * when an Error element is present.
 */
using MelveLin.network;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace MelveLin.util
{
    public class FNSPortalUtil
    {
        public static System.Xml.XmlDocument processResult(WebResponse wresp)
        {
            // The body is always decoded as code page 1251, whatever charset the response
            // declares.
            string res = decodeStream(wresp.GetResponseStream());

            XmlDocument respXml = new XmlDocument();
            try
            {
                respXml.LoadXml(res);
            }
            catch (System.Exception ex)
            {
                // The raw response text and the response headers travel inside the exception, so
                // callers can inspect unparseable replies.
                throw new HttpPortalException("Ошибка при обработке ответа: " + ex.Message + "\r\nТекст ответа портала:\r\n" + res, res, wresp.Headers);
            }

            // Error elements are searched at any depth, and only the first one's text goes into
            // the message.
            XmlNodeList errNodes = respXml.GetElementsByTagName("Error");
            if (errNodes.Count > 0)
            {
                throw new HttpPortalException("Ошибка обмена с порталом! Ответ портала: " + errNodes[0].InnerText, res, wresp.Headers);
            }
            else
            {
                return respXml;
            }
        }

        public const string RENNEFEN_SECURITY_TAG_NAME = "RennefenClient";
        protected const string RENNEFEN_SECURITY_TAG_VALUE = "CourierNET";

        /// <summary>
        /// The same value is sent as an HTTP header in getRequest and as a form field in
        /// sendMultipartHTTPPost.
        /// </summary>
        public static string getSecurityHeaderValue()
        {
            return RENNEFEN_SECURITY_TAG_VALUE;
        }

        public static string decodeStream(Stream str)
        {
            // Closing str closes the response stream; the reader itself is not disposed
            // separately.
            TextReader tr = new StreamReader(str, Encoding.GetEncoding(1251));
            string response = tr.ReadToEnd();
            str.Close();
            return response;
        }

        public static HttpWebRequest getRequest(string Url, string action, Dictionary<string, string> headers = null)
        {
            string resourceUri = Url + action;
            var webrequest = (HttpWebRequest)WebRequest.Create(resourceUri);
            // This content type only matters for GET; sendMultipartHTTPPost overwrites it with a
            // multipart one.
            webrequest.ContentType = "text/xml;charset=\"utf-8\"";

            webrequest.Method = "GET";

            if (null != headers)
            {
                foreach (string header in headers.Keys)
                {
                    webrequest.Headers.Add(header + ":" + headers[header]);
                }
            }

            // The tag header is added after the caller's headers.
            webrequest.Headers.Add(RENNEFEN_SECURITY_TAG_NAME + ":" + FNSPortalUtil.getSecurityHeaderValue());
            webrequest.KeepAlive = true;

            return webrequest;
        }

        /// <summary>
        /// Writes a boundary and then one form field named s1 with value s2; the field ends where
        /// the next boundary's leading CRLF begins.
        /// </summary>
        public static void addHeader(Stream rs, string s1, string s2, byte[] boundarybytes)
        {
            const string formitemTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
            rs.Write(boundarybytes, 0, boundarybytes.Length);
            string formitem = string.Format(formitemTemplate, s1, s2);
            byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
            rs.Write(formitembytes, 0, formitembytes.Length);
        }

        ///<summary>
        ///Send a file as a multipart HTTP POST, with other fields
        ///wr          - http web request
        ///fname       - имя файла с содержимым, которое надо отправить
        ///headers     - additional fields (null if none)
        ///</summary>
        ///<param name="content">Содержимое файла, которое надо отправить</param>
        public static WebResponse sendMultipartHTTPPost(HttpWebRequest wr, string fname, byte[] content, Dictionary<string, string> headers = null)
        {
            MemoryStream file = new MemoryStream(content);

            // The boundary is the current tick count in hex, appended to dashes; it must not occur
            // inside the file content.
            string boundary = "---------------------------" + System.DateTime.Now.Ticks.ToString("x");
            // Each delimiter starts with CRLF, so it also closes the previous part.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            wr.ContentType = "multipart/form-data; charset=\"utf-8\"; boundary=" + boundary;
            wr.Method = "POST";
            // Method and ContentType must be set before the request stream is opened, because
            // HttpWebRequest rejects header changes after that.
            Stream rs = wr.GetRequestStream();

            if (null != headers)
            {
                foreach (string header in headers.Keys)
                {
                    addHeader(rs, header, headers[header], boundarybytes);
                }
            }

            addHeader(rs, RENNEFEN_SECURITY_TAG_NAME, FNSPortalUtil.getSecurityHeaderValue(), boundarybytes);

            rs.Write(boundarybytes, 0, boundarybytes.Length);

            string header2Template = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n\r\n";
            // The file part is named "filein", and only the file name is sent, with any directory
            // stripped.
            string header2 = string.Format(
                                           header2Template, "filein"
                                          ,System.IO.Path.GetFileName(fname));

            byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header2);
            rs.Write(headerbytes, 0, headerbytes.Length);

            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            int tempLength = 0;

            // Copies the content in 4096-byte chunks into the request body.
            while ((bytesRead = file.Read(buffer, 0, buffer.Length)) != 0)
            {
                rs.Write(buffer, 0, bytesRead);
                tempLength += bytesRead;
            }

            // trailer
            byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            rs.Write(trailer, 0, trailer.Length);
            // The request stream must be closed before GetResponse, which then sends the finished
            // body.
            rs.Close();

            WebResponse wresp = null;

            // GetResponse throws WebException for error HTTP statuses; the caller owns the
            // returned response.
            wresp = wr.GetResponse();

            return wresp;
        }
    }
}
