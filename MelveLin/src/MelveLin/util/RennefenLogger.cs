using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace MelveLin.util
{
    /// <summary>
    /// Журнал работы программы. Каждая запись хранится в памяти (logBuilder, его показывает
    /// окно монитора лога) и дописывается строкой "[yyyy-MM-dd HH:mm:ss][LEVEL]текст" в файл
    /// logs/courier_yyyy-MM-dd.log рядом с программой. Уровни: INFO, WARN, ERROR, FATAL; записи
    /// infoDevMode вне режима разработчика пишутся только в файл с уровнем DEBUG.
    /// </summary>
    public static class RennefenLogger
    {
        public class LogEntry
        {
            public DateTime Time;
            public string AlertLevel;
            public string Text;

            public LogEntry(DateTime time, string alertLevel, string text)
            {
                Time = time;
                AlertLevel = alertLevel;
                Text = text;
            }
        }

        /// <summary>
        /// Entries of this run, oldest first.
        /// </summary>
        public static readonly List<LogEntry> logBuilder = new List<LogEntry>();

        /// <summary>
        /// Set by the engine from its developer mode: infoDevMode entries then show as INFO.
        /// </summary>
        public static bool DevMode = false;

        private static readonly object fileLock = new object();
        private static string logsDir;

        /// <summary>
        /// Folder of the log files (logs beside the program), created on first use.
        /// </summary>
        public static string LogsDir
        {
            get
            {
                if (logsDir == null)
                {
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                    try { Directory.CreateDirectory(dir); } catch (Exception) { }
                    logsDir = dir;
                }
                return logsDir;
            }
        }

        public static string LogFileName
        {
            get { return Path.Combine(LogsDir, "courier_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"); }
        }

        private static void log(string level, string text, bool keepInMemory)
        {
            DateTime now = DateTime.Now;
            text = text ?? "";
            if (keepInMemory)
            {
                lock (logBuilder)
                {
                    logBuilder.Add(new LogEntry(now, level, text));
                }
            }
            lock (fileLock)
            {
                try
                {
                    File.AppendAllText(LogFileName, "[" + now.ToString("yyyy-MM-dd HH:mm:ss") + "][" + level + "]" + text + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception) { }
            }
        }

        public static void info(string text)
        {
            log("INFO", text, true);
        }

        /// <summary>
        /// Details wanted only by developers: INFO in developer mode, otherwise a DEBUG line in the
        /// file alone.
        /// </summary>
        public static void infoDevMode(string text)
        {
            if (DevMode) log("INFO", text, true);
            else log("DEBUG", text, false);
        }

        public static void warn(string text)
        {
            log("WARN", text, true);
        }

        public static void error(string text)
        {
            log("ERROR", text, true);
        }

        public static void error(string text, Exception ex)
        {
            log("ERROR", text + (ex == null ? "" : ": " + describe(ex)), true);
        }

        public static void fatal(string text)
        {
            log("FATAL", text, true);
        }

        private static string describe(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e != ex) sb.Append("\r\nВнутренняя ошибка: ");
                sb.Append(e.GetType().Name).Append(": ").Append(e.Message).Append("\r\n").Append(getStackTrace(e));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The exception's stack trace, "" when it has none.
        /// </summary>
        public static string getStackTrace(Exception ex)
        {
            return ex == null ? "" : (ex.StackTrace ?? "");
        }

        /// <summary>
        /// True when the error (or one inside it) looks like a network failure that a wrong proxy
        /// setting can cause: proxy name not resolved, 407, no connection, time-out.
        /// </summary>
        public static bool isProxyErrorPossible(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                WebException we = e as WebException;
                if (we != null)
                {
                    switch (we.Status)
                    {
                        case WebExceptionStatus.ProxyNameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.Timeout:
                        case WebExceptionStatus.ConnectionClosed:
                            return true;
                    }
                    HttpWebResponse resp = we.Response as HttpWebResponse;
                    if (resp != null && resp.StatusCode == HttpStatusCode.ProxyAuthenticationRequired) return true;
                }
                if (e is System.Net.Sockets.SocketException) return true;
                string msg = e.Message ?? "";
                if (msg.IndexOf("proxy", StringComparison.OrdinalIgnoreCase) >= 0 || msg.Contains("407")) return true;
            }
            return false;
        }
    }
}
