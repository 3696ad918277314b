/*
 * Base for line-based mail protocol clients. connect opens the TCP connection, either directly
 * with a connect timeout or through the Connect method of a proxy subclass. It then takes the
 * stream and, if UseSSL is set, switches to TLS at once. Subclasses exchange commands with
 * writeLine and read replies with readLine or readLineBytes. Reads go through one 64 KiB buffer,
 * so the buffer position must be reset whenever the stream is replaced, as startTls does.
 * Disconnect closes the stream and the socket and ignores any errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace MelveLin.network.mime
{
    /// <summary>
    /// Основа строчных почтовых протоколов (SMTP, POP3): TCP-соединение (напрямую либо через прокси-сокет),
    /// SSL/TLS, обмен командами и ответами, уведомление о ходе передачи.
    /// </summary>
    public class GenericProtocolClient
    {
        /// <summary>
        /// Ход передачи: сколько байт текущего сообщения уже передано
        /// </summary>
        public delegate void OnTransferProgressEvent(long bytesTransferred);

        public event OnTransferProgressEvent OnTransferProgress;

        protected TcpClient tcp;
        protected Stream stream;
        protected string serverHost = "";

        /// <summary>
        /// inBuf holds bytes already read from the stream but not yet used. inPos is the next
        /// unread byte, and inLen is the number of valid bytes.
        /// </summary>
        private byte[] inBuf = new byte[65536];
        private int inPos = 0;
        private int inLen = 0;

        public String UserName { get; set; }
        public String Password { get; set; }
        public Boolean UseSSL { get; set; }
        public Boolean UseStartTLS { get; set; }
        public String AuthType { get; set; }
        public String LastServerResponse { get; set; }
        public String sslInfo { get; set; }
        /// <summary>
        /// Holds the thumbprints that validateServerCertificate accepts. Spaces are ignored and
        /// case does not matter.
        /// </summary>
        public List<String> knownCerverCerts { get; set; }

        public GenericProtocolClient(TcpClient tcp)
        {
            // A null socket means a direct connection through a new TcpClient.
            this.tcp = tcp ?? new TcpClient();
            UserName = "";
            Password = "";
            AuthType = "";
            LastServerResponse = "";
            sslInfo = "";
            knownCerverCerts = new List<string>();
        }

        /// <summary>
        /// Соединение с сервером (через прокси, если сокет - прокси-клиент) и, для SSL/TLS, установка защищенного канала
        /// </summary>
        public virtual void connect(String host, Int32 port, Int32 timeout, Int32 connTimeout)
        {
            serverHost = host;
            // TcpClient timeouts are in milliseconds.
            tcp.ReceiveTimeout = timeout;
            tcp.SendTimeout = timeout;
            // The proxy classes hide Connect with "new" rather than overriding it. A call through
            // a TcpClient reference would therefore connect directly, which is why the code casts
            // to the proxy type.
            if (tcp is HttpTunnelSocket)
            {
                ((HttpTunnelSocket)tcp).Connect(host, port);
            }
            else if (tcp is Socks5ProxyClient)
            {
                ((Socks5ProxyClient)tcp).Connect(host, port);
            }
            else
            {
                IAsyncResult ar = tcp.BeginConnect(host, port, null, null);
                // A connTimeout of zero or less falls back to 15000 ms.
                if (!ar.AsyncWaitHandle.WaitOne(connTimeout > 0 ? connTimeout : 15000))
                {
                    tcp.Close();
                    throw new TimeoutException("Истекло время ожидания соединения с " + host + ":" + port);
                }
                // EndConnect rethrows any failure that happened during the connection attempt.
                tcp.EndConnect(ar);
            }
            stream = tcp.GetStream();
            // UseSSL means TLS starts right after the TCP connection. UseStartTLS is not read
            // here.
            if (UseSSL) startTls();
        }

        /// <summary>
        /// Перевод текущего соединения в SSL/TLS
        /// </summary>
        protected void startTls()
        {
            // leaveInnerStreamOpen is false, so closing the SslStream also closes the network
            // stream under it.
            SslStream ssl = new SslStream(stream, false, validateServerCertificate);
            // No client certificates are sent, revocation is not checked, and TLS 1.0 to 1.2 are
            // allowed.
            ssl.AuthenticateAsClient(serverHost, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
            sslInfo = ssl.SslProtocol + ", " + ssl.CipherAlgorithm + " " + ssl.CipherStrength
                + (ssl.RemoteCertificate != null ? ", сертификат " + ssl.RemoteCertificate.Subject : "");
            stream = ssl;
            // Any bytes still in the buffer arrived before the handshake. They are discarded so
            // that later reads take only data from the TLS stream.
            inPos = inLen = 0;
        }

        /// <summary>
        /// Сертификат сервера принимается, если он проходит проверку либо его отпечаток есть среди известных сертификатов сервера обмена
        /// </summary>
        protected bool validateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None) return true;
            if (certificate == null || knownCerverCerts == null) return false;
            string thumb = new X509Certificate2(certificate).Thumbprint;
            foreach (string known in knownCerverCerts)
            {
                // Spaces are stripped from the stored thumbprint and case is ignored, so "ab cd…"
                // matches "ABCD…".
                if (thumb.Equals(known.Replace(" ", ""), StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        protected void writeLine(string line)
        {
            // Every line is sent as UTF-8 with CRLF added and is flushed at once.
            byte[] b = Encoding.UTF8.GetBytes(line + "\r\n");
            stream.Write(b, 0, b.Length);
            stream.Flush();
        }

        protected void writeBytes(byte[] b, int offset, int count)
        {
            // Unlike writeLine, this method does not flush.
            stream.Write(b, offset, count);
        }

        /// <summary>
        /// Чтение строки ответа в байтах (без CRLF); null - соединение закрыто сервером
        /// </summary>
        protected byte[] readLineBytes()
        {
            MemoryStream line = new MemoryStream();
            while (true)
            {
                // The buffer is refilled only after all of its bytes have been used.
                if (inPos >= inLen)
                {
                    inLen = stream.Read(inBuf, 0, inBuf.Length);
                    inPos = 0;
                    if (inLen <= 0)
                    {
                        inLen = 0;
                        // End of stream returns null only if no bytes have been collected. A
                        // partial last line is returned as it is.
                        if (line.Length == 0) return null;
                        break;
                    }
                }
                int start = inPos;
                while (inPos < inLen && inBuf[inPos] != 10) inPos++;
                line.Write(inBuf, start, inPos - start);
                if (inPos < inLen)
                {
                    inPos++; // \n
                    break;
                }
            }
            byte[] res = line.ToArray();
            int len = res.Length;
            // A trailing CR (13) is removed, so both CRLF and bare LF line endings give the same
            // result.
            if (len > 0 && res[len - 1] == 13) Array.Resize(ref res, len - 1);
            return res;
        }

        protected string readLine()
        {
            byte[] b = readLineBytes();
            // Turns readLineBytes' null, meaning the server closed the connection, into an
            // IOException.
            if (b == null) throw new IOException("Сервер " + serverHost + " закрыл соединение");
            return Encoding.UTF8.GetString(b);
        }

        protected void reportProgress(long bytesTransferred)
        {
            // Copying the handler into a local variable keeps it from becoming null between the
            // check and the call if another thread unsubscribes.
            OnTransferProgressEvent handler = OnTransferProgress;
            if (handler != null) handler(bytesTransferred);
        }

        /// <summary>
        /// Закрыть соединение
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (stream != null) stream.Close();
            }
            catch { }
            try
            {
                tcp.Close();
            }
            catch { }
            stream = null;
        }
    }
}
