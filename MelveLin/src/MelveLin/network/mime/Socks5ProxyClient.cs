/*
 * Opens a TCP connection through a SOCKS5 proxy. Connect first connects to the proxy and
 * negotiates either no authentication or user name and password. It then asks the proxy to connect
 * to the target by host name and reads the reply. Once Connect returns, GetStream carries traffic
 * to the target, so protocol clients can use it like a direct connection.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MelveLin.network.mime
{
    /// <summary>
    /// TCP-соединение через прокси SOCKS5 (RFC 1928, авторизация логином и паролем - RFC 1929)
    /// </summary>
    public class Socks5ProxyClient : TcpClient
    {
        string proxyHost;
        int proxyPort;
        string proxyLogin;
        string proxyPwd;

        public Socks5ProxyClient(string proxyHost, int proxyPort, string proxyLogin, string proxyPwd)
        {
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            this.proxyLogin = proxyLogin;
            this.proxyPwd = proxyPwd;
        }

        /// <summary>
        /// NetworkStream.Read may return fewer bytes than asked for, so this loops until count
        /// bytes arrive; a read of 0 (connection closed) raises IOException.
        /// </summary>
        static void readExactly(NetworkStream ns, byte[] buf, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = ns.Read(buf, read, count - read);
                if (n <= 0) throw new IOException("Прокси-сервер SOCKS5 закрыл соединение");
                read += n;
            }
        }

        /// <summary>
        /// Соединяется с прокси и запрашивает у него соединение с host:port
        /// </summary>
        public new void Connect(string host, int port)
        {
            base.Connect(proxyHost, proxyPort);
            NetworkStream ns = GetStream();
            bool withLogin = !string.IsNullOrEmpty(proxyLogin);
            // The greeting is version 5, the method count, then the methods: 0 is no
            // authentication and 2 is user name and password. With a login both are offered and
            // the proxy chooses.
            byte[] greeting = withLogin ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 };
            ns.Write(greeting, 0, greeting.Length);
            // 262 bytes hold the longest reply tail: a 255-byte name plus 2 port bytes.
            byte[] buf = new byte[262];
            readExactly(ns, buf, 2);
            // The reply is the version and the chosen method; 0xFF means no offered method was
            // accepted.
            if (buf[0] != 5 || buf[1] == 0xFF)
                throw new Exception("Прокси-сервер SOCKS5 " + proxyHost + " не принял ни один способ авторизации");
            if (buf[1] == 2)
            {
                byte[] u = Encoding.UTF8.GetBytes(proxyLogin ?? "");
                byte[] p = Encoding.UTF8.GetBytes(proxyPwd ?? "");
                MemoryStream auth = new MemoryStream();
                // The RFC 1929 subnegotiation is version 1, then the length-prefixed user name and
                // password; a second reply byte of 0 means success.
                auth.WriteByte(1);
                auth.WriteByte((byte)u.Length);
                auth.Write(u, 0, u.Length);
                auth.WriteByte((byte)p.Length);
                auth.Write(p, 0, p.Length);
                ns.Write(auth.ToArray(), 0, (int)auth.Length);
                readExactly(ns, buf, 2);
                if (buf[1] != 0)
                    throw new Exception("Прокси-сервер SOCKS5 " + proxyHost + " отверг логин или пароль");
            }
            byte[] h = Encoding.ASCII.GetBytes(host);
            MemoryStream req = new MemoryStream();
            // The request is version 5, command 1 (CONNECT), reserved 0, address type 3 (domain
            // name) and the name length, so the proxy resolves the name.
            req.Write(new byte[] { 5, 1, 0, 3, (byte)h.Length }, 0, 5);
            req.Write(h, 0, h.Length);
            // The port goes in network byte order: 443 becomes 0x01, 0xBB.
            req.WriteByte((byte)(port >> 8));
            req.WriteByte((byte)(port & 0xFF));
            ns.Write(req.ToArray(), 0, (int)req.Length);
            readExactly(ns, buf, 4);
            if (buf[1] != 0)
                throw new Exception("Прокси-сервер SOCKS5 " + proxyHost + " отказал в соединении с " + host + ":" + port + " (код " + buf[1] + ")");
            // адрес привязки: IPv4, имя либо IPv6, затем порт
            int addrLen = buf[3] == 1 ? 4 : buf[3] == 4 ? 16 : -1;
            // A name-type address is preceded by its length byte, read here; a length of 11 then
            // reads 13 more bytes including the port.
            if (addrLen < 0)
            {
                readExactly(ns, buf, 1);
                addrLen = buf[0];
            }
            // The bound address and port are read and discarded, so the stream is positioned at
            // the target's first byte.
            readExactly(ns, buf, addrLen + 2);
        }
    }
}
