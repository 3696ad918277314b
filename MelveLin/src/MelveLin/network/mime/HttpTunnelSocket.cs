/*
 * A TcpClient that first connects to an HTTP proxy and asks it for a tunnel with CONNECT. After a
 * 200 status, the same socket carries the target protocol. GenericProtocolClient.connect calls
 * this Connect through an explicit cast, because it hides the base method rather than overriding
 * it.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MelveLin.network.mime
{
    /// <summary>
    /// TCP-соединение через HTTP-прокси (метод CONNECT, при заданном логине - с Basic-авторизацией)
    /// </summary>
    public class HttpTunnelSocket : TcpClient
    {
        string proxyHost;
        int proxyPort;
        string proxyLogin;
        string proxyPwd;

        public HttpTunnelSocket(string proxyHost, int proxyPort, string proxyLogin, string proxyPwd)
        {
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            this.proxyLogin = proxyLogin;
            this.proxyPwd = proxyPwd;
        }

        /// <summary>
        /// Соединяется с прокси и открывает через него туннель к host:port
        /// </summary>
        public new void Connect(string host, int port)
        {
            base.Connect(proxyHost, proxyPort);
            NetworkStream ns = GetStream();
            // The request names the target in both the request line and the Host header.
            string req = "CONNECT " + host + ":" + port + " HTTP/1.1\r\nHost: " + host + ":" + port + "\r\n";
            if (!string.IsNullOrEmpty(proxyLogin))
            {
                // The Basic credentials are "login:password" encoded as UTF-8 and then base64.
                req += "Proxy-Authorization: Basic "
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes(proxyLogin + ":" + proxyPwd)) + "\r\n";
            }
            // The empty line ends the request headers.
            req += "\r\n";
            byte[] b = Encoding.ASCII.GetBytes(req);
            ns.Write(b, 0, b.Length);

            // заголовки ответа читаются побайтно, чтобы не захватить данные сервера за туннелем
            string status = null;
            StringBuilder line = new StringBuilder();
            while (true)
            {
                int c = ns.ReadByte();
                if (c < 0) throw new IOException("Прокси-сервер " + proxyHost + " закрыл соединение");
                if (c == 10)
                {
                    // Lines end at LF, with CR trimmed. The first line is kept as the status, and
                    // the header lines after it are skipped until the empty line.
                    string l = line.ToString().TrimEnd('\r');
                    line.Length = 0;
                    if (status == null) status = l;
                    else if (l.Length == 0) break;
                }
                else line.Append((char)c);
            }
            string[] parts = status.Split(' ');
            // The second space-separated field must be exactly "200". For example, "HTTP/1.1 200
            // Connection established" passes, while "HTTP/1.1 407 Proxy Authentication Required"
            // closes the socket and throws with that status text.
            if (parts.Length < 2 || parts[1] != "200")
            {
                Close();
                throw new Exception("Прокси-сервер " + proxyHost + ":" + proxyPort + " отказал в соединении с " + host + ":" + port + ": " + status);
            }
        }
    }
}
