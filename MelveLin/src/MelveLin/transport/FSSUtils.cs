/*
 * Helpers for sending report files. sign and encrypt delegate to CryptUtils. sendMultipartHTTPPost
 * uploads bytes as a single "file" field of a multipart/form-data POST, and getResponse reads the
 * reply body as UTF-8 text. The two static flags are read on each upload and apply to every
 * request made afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// Подпись, шифрование и отправка файлов отчетности в шлюз ФСС (загрузка файла POST-запросом multipart/form-data).
    /// </summary>
    public static class FSSUtils
    {
        /// <summary>
        /// Посылать заголовок "Expect: 100-continue"
        /// </summary>
        public static bool setExpect100Continue = true;

        /// <summary>
        /// Отправлять запрос по HTTP/1.0
        /// </summary>
        public static bool setHttpVersion10 = false;

        /// <summary>
        /// Присоединенная подпись CMS: файл вместе с подписью
        /// </summary>
        public static byte[] sign(byte[] content, X509Certificate2 cert)
        {
            SignedCms cms;
            return CryptUtils.sign(content, cert, out cms, false);
        }

        /// <summary>
        /// Шифрование (CMS EnvelopedData) на сертификат получателя
        /// </summary>
        public static byte[] encrypt(byte[] content, X509Certificate2 rcptCert)
        {
            return CryptUtils.encrypt(content, new X509Certificate2Collection(rcptCert));
        }

        public static WebResponse sendMultipartHTTPPost(string filename, string url, byte[] content)
        {
            // The boundary is dashes plus the current tick count in hex, so it changes between
            // requests.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            req.ServicePoint.Expect100Continue = setExpect100Continue;
            if (setHttpVersion10)
                req.ProtocolVersion = HttpVersion.Version10;
            // The file name is inserted as given, between quotes.
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\n"
                + "Content-Disposition: form-data; name=\"file\"; filename=\"" + filename + "\"\r\n"
                + "Content-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            // ContentLength is set before writing, so the body goes with a fixed length rather
            // than chunked; it must equal the three parts written below.
            req.ContentLength = head.Length + content.Length + tail.Length;
            using (Stream s = req.GetRequestStream())
            {
                s.Write(head, 0, head.Length);
                s.Write(content, 0, content.Length);
                s.Write(tail, 0, tail.Length);
            }
            // GetResponse throws WebException for HTTP error statuses, and the caller must dispose
            // the returned response.
            return req.GetResponse();
        }

        public static string getResponse(Stream stream)
        {
            // Disposing the reader also closes the passed stream.
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
