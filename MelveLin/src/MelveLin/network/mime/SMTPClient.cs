/*
 * Sends mail over SMTP on the base client's connection. connect expects a 220 greeting, and login
 * runs EHLO (falling back to HELO), optionally STARTTLS followed by a second EHLO, then AUTH LOGIN
 * or PLAIN. The send methods write the envelope and then the message, either through DATA or
 * through BDAT chunks. EHLO parsing fills the capability fields that later steps read: serverSize
 * adds SIZE to MAIL FROM, serverChunking gates BDAT, and maxMsgSize, serverAuthSupported and the
 * static isBINARYMIME and MaxMessagesPerSession are exposed to callers. Each reply is read in
 * full, multiline included, and reduced to its three-digit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MelveLin.network.mime
{
    /// <summary>
    /// Клиент SMTP (RFC 5321): EHLO, STARTTLS, AUTH LOGIN/PLAIN, отправка через DATA либо BDAT (BINARYMIME)
    /// </summary>
    public class SMTPClient : GenericProtocolClient, IMailSendingClient
    {
        /// <summary>Последний сервер принимает BINARYMIME через BDAT (либо режим ГП-3 задан в настройках)</summary>
        public static bool isBINARYMIME = false;
        /// <summary>Сколько сообщений сервер готов принять за сессию (расширение XMMPS в ответе на EHLO)</summary>
        public static int MaxMessagesPerSession = Int32.MaxValue;
        /// <summary>Режим ГП-3 (BINARYMIME) включен настройкой MailServer/GP3Mode независимо от ответа сервера</summary>
        public static bool isGP3ModeForced = false;

        /// <summary>
        /// Both the byte count at which the DATA buffer is flushed and the largest BDAT chunk.
        /// </summary>
        const int CHUNK_SIZE = 65536;

        /// <summary>
        /// Set from the latest EHLO's CHUNKING keyword; sendMailBinary refuses to run without it.
        /// </summary>
        protected bool serverChunking = false;
        /// <summary>
        /// Set when EHLO lists SIZE; envelope then declares the message size in MAIL FROM.
        /// </summary>
        protected bool serverSize = false;

        public List<String> LastServerResponseFull { get; set; }
        public Int64 CurrentMsgTransferred { get; set; }
        public Int64 CurrentMsgSize { get; set; }
        public Boolean isServerSTARTTLSCapable { get; set; }
        /// <summary>
        /// Int64.MaxValue until the server's SIZE keyword gives a positive limit.
        /// </summary>
        public Int64 maxMsgSize { get; set; }
        /// <summary>
        /// The text after the AUTH keyword, for example "LOGIN PLAIN"; empty when it is not
        /// advertised.
        /// </summary>
        public String serverAuthSupported { get; set; }

        public SMTPClient(TcpClient tcp) : base(tcp)
        {
            LastServerResponseFull = new List<string>();
            maxMsgSize = Int64.MaxValue;
            serverAuthSupported = "";
        }

        public override void connect(String host, Int32 port, Int32 timeout, Int32 connTimeout)
        {
            base.connect(host, port, timeout, connTimeout);
            if (readResponse() != 220)
                throw new Exception("Сервер SMTP отказал в соединении: " + LastServerResponse);
        }

        /// <summary>
        /// Читает (многострочный) ответ сервера, возвращает его код
        /// </summary>
        protected int readResponse()
        {
            // A new list is made per reply, so it holds only the lines of the latest response.
            LastServerResponseFull = new List<string>();
            string line;
            // A line like "250-SIZE 1000" has '-' after the code and continues the reply; the
            // first line without it, such as "250 OK", ends it.
            do
            {
                line = readLine();
                LastServerResponseFull.Add(line);
            }
            while (line.Length > 3 && line[3] == '-');
            LastServerResponse = line;
            int code;
            // A final line shorter than three characters or not starting with digits yields 0,
            // which matches no expected code, so callers treat it as failure.
            if (line.Length < 3 || !Int32.TryParse(line.Substring(0, 3), out code)) return 0;
            return code;
        }

        protected int command(string cmd)
        {
            writeLine(cmd);
            return readResponse();
        }

        protected bool ehlo()
        {
            // The local host name is used as the EHLO/HELO domain.
            string me = System.Net.Dns.GetHostName();
            // A non-250 EHLO reply falls back to HELO, and the capability fields stay as they
            // were.
            if (command("EHLO " + me) != 250)
            {
                // сервер без расширений
                return command("HELO " + me) == 250;
            }
            // Reset before parsing so the EHLO after STARTTLS reflects only the current
            // advertisement; serverSize, maxMsgSize and MaxMessagesPerSession are not reset.
            isServerSTARTTLSCapable = false;
            serverChunking = false;
            bool binaryMime = false;
            // Starts at 1 because the first line is the server's greeting text, not an extension.
            for (int i = 1; i < LastServerResponseFull.Count; i++)
            {
                // Strips the "250-" or "250 " prefix. Example: "250-AUTH=LOGIN PLAIN" becomes
                // "AUTH=LOGIN PLAIN", which splits on spaces and '=' into "AUTH", "LOGIN" and
                // "PLAIN", so serverAuthSupported becomes "LOGIN PLAIN".
                string ext = LastServerResponseFull[i].Length > 4 ? LastServerResponseFull[i].Substring(4).Trim() : "";
                string[] parts = ext.Split(new char[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                string kw = parts[0].ToUpperInvariant();
                if (kw == "STARTTLS") isServerSTARTTLSCapable = true;
                else if (kw == "CHUNKING") serverChunking = true;
                else if (kw == "BINARYMIME") binaryMime = true;
                else if (kw == "AUTH") serverAuthSupported = string.Join(" ", parts, 1, parts.Length - 1);
                else if (kw == "SIZE")
                {
                    serverSize = true;
                    long sz;
                    // "SIZE 35882577" sets maxMsgSize to 35882577; "SIZE" with no number, or with
                    // 0, only sets serverSize.
                    if (parts.Length > 1 && Int64.TryParse(parts[1], out sz) && sz > 0) maxMsgSize = sz;
                }
                else if (kw == "XMMPS")
                {
                    int n;
                    // Static, so the value applies to all instances; it changes only when a
                    // positive number is advertised.
                    if (parts.Length > 1 && Int32.TryParse(parts[1], out n) && n > 0) MaxMessagesPerSession = n;
                }
            }
            // BINARYMIME needs CHUNKING: a server advertising BINARYMIME without CHUNKING still
            // gives false, while the forced setting turns it on for any CHUNKING server.
            isBINARYMIME = serverChunking && (binaryMime || isGP3ModeForced);
            return true;
        }

        public Boolean login()
        {
            if (!ehlo()) return false;
            // STARTTLS is tried only when it is requested, the connection is not already SSL, and
            // the server advertises it. EHLO is then repeated so the extensions are read again
            // over the protected channel.
            if (UseStartTLS && !UseSSL && isServerSTARTTLSCapable)
            {
                if (command("STARTTLS") != 220) return false;
                startTls();
                if (!ehlo()) return false;
            }
            // Any other AuthType, including null, skips authentication, and login returns true.
            string auth = (AuthType ?? "").ToUpperInvariant();
            if (auth == "LOGIN")
            {
                // AUTH LOGIN: each 334 prompt is answered first with the Base64 user name and then
                // with the Base64 password; 235 means the login was accepted.
                if (command("AUTH LOGIN") != 334) return false;
                if (command(Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName ?? ""))) != 334) return false;
                return command(Convert.ToBase64String(Encoding.UTF8.GetBytes(Password ?? ""))) == 235;
            }
            if (auth == "PLAIN")
            {
                // The token is Base64 of an empty authorization identity, NUL, the user name, NUL
                // and the password; for user "a" and password "b" the encoded bytes are 0, 'a', 0,
                // 'b'.
                string token = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + UserName + "\0" + Password));
                return command("AUTH PLAIN " + token) == 235;
            }
            return true;
        }

        public Boolean quit()
        {
            return command("QUIT") == 221;
        }

        public Boolean rset()
        {
            return command("RSET") == 250;
        }

        public Boolean noop()
        {
            return command("NOOP") == 250;
        }

        protected bool envelope(String from, String to, long size, bool binary)
        {
            // Example: from "a@x", binary mode, a server with SIZE and 1000 bytes gives "MAIL
            // FROM:<a@x> BODY=BINARYMIME SIZE=1000".
            string mailFrom = "MAIL FROM:<" + from + ">";
            if (binary) mailFrom += " BODY=BINARYMIME";
            if (serverSize) mailFrom += " SIZE=" + size;
            if (command(mailFrom) != 250) return false;
            // Recipients are separated by ',' or ';'. Empty items are skipped and each is trimmed,
            // and the first refusal (anything but 250 or 251) returns false without sending RSET.
            foreach (string rcpt in to.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int code = command("RCPT TO:<" + rcpt.Trim() + ">");
                if (code != 250 && code != 251) return false;
            }
            return true;
        }

        public Boolean sendMail(String from, String to, Int32 size, Byte[] content, String attFilename)
        {
            // Progress and the envelope SIZE both use the content array's length.
            CurrentMsgSize = content.LongLength;
            CurrentMsgTransferred = 0;
            if (!envelope(from, to, content.LongLength, false)) return false;
            if (command("DATA") != 354) return false;

            // построчно, с удвоением точки в начале строки (RFC 5321, 4.5.2)
            MemoryStream outBuf = new MemoryStream(CHUNK_SIZE + 1024);
            // lineStart is true at the start and after each LF byte, so a '.' in that position is
            // doubled: ".x\r\n" goes out as "..x\r\n".
            bool lineStart = true;
            for (int i = 0; i < content.Length; i++)
            {
                byte b = content[i];
                if (lineStart && b == (byte)'.') outBuf.WriteByte((byte)'.');
                outBuf.WriteByte(b);
                lineStart = b == 10;
                // CurrentMsgTransferred counts source bytes consumed, not bytes sent, so doubled
                // dots do not inflate it.
                if (outBuf.Length >= CHUNK_SIZE)
                {
                    // GetBuffer avoids a copy, but only the first Length bytes are valid;
                    // SetLength(0) then reuses the same buffer for the next block.
                    writeBytes(outBuf.GetBuffer(), 0, (int)outBuf.Length);
                    outBuf.SetLength(0);
                    CurrentMsgTransferred = i + 1;
                    reportProgress(CurrentMsgTransferred);
                }
            }
            // Content not ending in LF gets CR LF so the terminating "." stands on its own line;
            // the ".\r\n" terminator follows.
            if (!lineStart) outBuf.Write(new byte[] { 13, 10 }, 0, 2);
            outBuf.Write(new byte[] { (byte)'.', 13, 10 }, 0, 3);
            writeBytes(outBuf.GetBuffer(), 0, (int)outBuf.Length);
            stream.Flush();
            CurrentMsgTransferred = content.LongLength;
            reportProgress(CurrentMsgTransferred);
            // A 250 after the terminator means the server accepted the message.
            return readResponse() == 250;
        }

        public Boolean sendMailFromFile(String from, String to, String tmpFileName, String attFilename, String transId)
        {
            // Reads the whole file into memory and sends it through the DATA path.
            byte[] content = File.ReadAllBytes(tmpFileName);
            return sendMail(from, to, content.Length, content, attFilename);
        }

        /// <summary>
        /// Отправка сообщения BINARYMIME частями через BDAT (RFC 3030)
        /// </summary>
        public Boolean sendMailBinary(String from, String to, Byte[] content, String attFileName, String transId)
        {
            CurrentMsgSize = content.LongLength;
            CurrentMsgTransferred = 0;
            // Checked before any command, so nothing reaches the server and LastServerResponse
            // holds the local explanation.
            if (!serverChunking)
            {
                LastServerResponse = "Сервер не поддерживает команду BDAT (CHUNKING), отправка BINARYMIME невозможна";
                return false;
            }
            if (!envelope(from, to, content.LongLength, true)) return false;
            int pos = 0;
            do
            {
                // Example: 150000 bytes go as "BDAT 65536", "BDAT 65536" and "BDAT 18928 LAST".
                // Empty content sends a single "BDAT 0 LAST" because the loop body always runs
                // once.
                int len = Math.Min(CHUNK_SIZE, content.Length - pos);
                bool last = pos + len >= content.Length;
                // The command line is followed directly by exactly len raw bytes, with no dot
                // stuffing and no terminator.
                writeLine("BDAT " + len + (last ? " LAST" : ""));
                writeBytes(content, pos, len);
                stream.Flush();
                pos += len;
                // Each chunk waits for its 250 before the next is sent, so a refusal stops the
                // transfer at that chunk.
                if (readResponse() != 250) return false;
                CurrentMsgTransferred = pos;
                reportProgress(pos);
            }
            while (pos < content.Length);
            return true;
        }
    }
}
