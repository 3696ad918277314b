/*
 * Drives a POP3 session over the connection held by the base client. connect reads the greeting,
 * and login optionally upgrades the connection with STLS and then sends USER and PASS. STAT or
 * LIST then fill the count and size properties, while RETR, DELE, NOOP and QUIT act on numbered
 * messages. Every command goes through command, which writes one line and reads one status line
 * into LastServerResponse, so after any false or null result the caller can read the server's text
 * there. Calls must follow the protocol order: connect, login, mailbox commands, then quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MelveLin.network.mime
{
    /// <summary>
    /// Клиент POP3 (RFC 1939): STLS, USER/PASS, STAT, LIST, RETR, DELE, QUIT
    /// </summary>
    public class POP3Client : GenericProtocolClient, IMailReceivingClient
    {
        /// <summary>
        /// Holds only the greeting and the PASS reply; connect replaces the list, so each session
        /// starts fresh.
        /// </summary>
        public List<String> FullServerResponse { get; set; }
        /// <summary>
        /// Sizes from the last LIST in listing order, so index 0 is the first listed message.
        /// </summary>
        public List<Int64> MessageSizes { get; set; }
        public Int32 TotalMsgCount { get; set; }
        public Int64 TotalMsgSize { get; set; }

        public POP3Client(TcpClient tcp) : base(tcp)
        {
            FullServerResponse = new List<string>();
            MessageSizes = new List<long>();
        }

        public override void connect(String host, Int32 port, Int32 timeout, Int32 connTimeout)
        {
            base.connect(host, port, timeout, connTimeout);
            // Reset before the greeting so a reconnect does not keep the previous session's lines.
            FullServerResponse = new List<string>();
            if (!readResponse())
                throw new Exception("Сервер POP3 отказал в соединении: " + LastServerResponse);
            FullServerResponse.Add(LastServerResponse);
        }

        protected bool readResponse()
        {
            LastServerResponse = readLine();
            // Any reply starting with "+OK", in any letter case, counts as success; "-ERR" and
            // everything else is failure.
            return LastServerResponse.StartsWith("+OK", StringComparison.OrdinalIgnoreCase);
        }

        protected bool command(string cmd)
        {
            writeLine(cmd);
            return readResponse();
        }

        public Boolean login()
        {
            if (UseStartTLS && !UseSSL)
            {
                // STLS is sent only when explicit TLS is wanted and the connection is not already
                // SSL; USER and PASS then travel over the upgraded stream.
                if (!command("STLS")) return false;
                startTls();
            }
            if (!command("USER " + UserName)) return false;
            bool ok = command("PASS " + Password);
            // The PASS reply is stored whether or not login succeeded.
            FullServerResponse.Add(LastServerResponse);
            return ok;
        }

        public Boolean quit()
        {
            return command("QUIT");
        }

        public Boolean noop()
        {
            return command("NOOP");
        }

        public Boolean deleteMessage(Int32 n)
        {
            return command("DELE " + n);
        }

        /// <summary>
        /// Число и общий размер сообщений по команде STAT (без списка размеров)
        /// </summary>
        public bool qstat()
        {
            if (!command("STAT")) return false;
            // Example: "+OK 2 320" splits into "+OK", "2" and "320", giving TotalMsgCount 2 and
            // TotalMsgSize 320. A reply with fewer than three parts, or with non-numeric fields,
            // returns false and leaves both properties unchanged.
            string[] parts = LastServerResponse.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int count;
            long size;
            if (parts.Length < 3 || !Int32.TryParse(parts[1], out count) || !Int64.TryParse(parts[2], out size)) return false;
            TotalMsgCount = count;
            TotalMsgSize = size;
            return true;
        }

        public Boolean list()
        {
            if (!command("LIST")) return false;
            MessageSizes = new List<long>();
            TotalMsgSize = 0;
            string line;
            // Reads scan lines such as "1 120" until the lone "." terminator; the message number
            // is ignored, so sizes are stored by position.
            while ((line = readLine()) != ".")
            {
                string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                long size = 0;
                // A line with a missing or unparsable size adds 0, so the list length still equals
                // the number of listed messages.
                if (parts.Length > 1) Int64.TryParse(parts[1], out size);
                MessageSizes.Add(size);
                TotalMsgSize += size;
            }
            // The count comes from the lines read, not from the "+OK" line.
            TotalMsgCount = MessageSizes.Count;
            return true;
        }

        /// <summary>
        /// Сообщение n целиком (с заголовками); null - сервер ответил ошибкой (текст в LastServerResponse)
        /// </summary>
        public Byte[] retrieveMessageBytes(Int32 n)
        {
            if (!command("RETR " + n)) return null;
            MemoryStream ms = new MemoryStream();
            long lastReported = 0;
            while (true)
            {
                byte[] line = readLineBytes();
                // A null line means the stream ended before the terminating "." line.
                if (line == null) throw new IOException("Сервер " + serverHost + " закрыл соединение при получении сообщения " + n);
                int offset = 0;
                // A line of just "." ends the message. A line starting with "." had that dot added
                // by the server, so the first byte is dropped: "..x" is stored as ".x".
                if (line.Length > 0 && line[0] == (byte)'.')
                {
                    if (line.Length == 1) break;
                    offset = 1; // точка, удвоенная сервером
                }
                ms.Write(line, offset, line.Length - offset);
                // Each line is stored with CR LF appended, so the result is the message with
                // standard line endings and without the terminator.
                ms.WriteByte(13);
                ms.WriteByte(10);
                // Progress is reported roughly every 64 KiB of stored data, and once more at the
                // end with the full length.
                if (ms.Length - lastReported >= 65536)
                {
                    lastReported = ms.Length;
                    reportProgress(lastReported);
                }
            }
            reportProgress(ms.Length);
            return ms.ToArray();
        }

        public String retrieveMessage(Int32 n)
        {
            byte[] b = retrieveMessageBytes(n);
            // Decodes with code page 1251 regardless of the message's own charset headers; a null
            // from a server error passes through.
            return b == null ? null : Encoding.GetEncoding(1251).GetString(b);
        }

        public Boolean retrieveMessageToFile(Int32 n, String tmpFileName)
        {
            byte[] b = retrieveMessageBytes(n);
            if (b == null) return false;
            // Nothing is written when the server refuses the message.
            File.WriteAllBytes(tmpFileName, b);
            return true;
        }

        /// <summary>
        /// Версия клиента, которую требует сервер обмена: команда XCLIENTVER [appname], ответ "+OK версия".
        /// Сервер без такого расширения отвечает -ERR - тогда пустая строка.
        /// </summary>
        public String getLastClientVersionFromServer(String appname)
        {
            if (!command("XCLIENTVER " + appname)) return "";
            // Example: "+OK 2.5.1" gives "2.5.1". A bare "+OK", or a second word that
            // System.Version cannot parse such as "2", gives the empty string.
            string[] parts = LastServerResponse.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return "";
            Version v;
            return Version.TryParse(parts[1], out v) ? parts[1] : "";
        }
    }
}
