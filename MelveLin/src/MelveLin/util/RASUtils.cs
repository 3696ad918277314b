/*
 * Wraps the DotRas library to list remote-access phone book entries and to dial one of them.
 * Static helpers open the all-users and current-user phone books, read entry names or entries from
 * both, or find one entry by name. An instance is used by calling connect: it clears log and
 * error, builds a new RasDialer whose StateChanged handler appends each state and any error to
 * log, and points the dialer at the book that holds the entry. It then dials if needed and stores
 * the matching active connection, which getConnection, getLog and getError read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using DotRas;

namespace MelveLin.util
{
    public class RASUtils
    {
        /// <summary>
        /// Replaced by a new RasDialer on every connect call and null before the first one;
        /// getDialer returns whichever is current.
        /// </summary>
        private RasDialer dialer;
        /// <summary>
        /// Set only when an active connection with the requested entry name is found; connect does
        /// not clear it first, so if no match is found the value from an earlier call stays.
        /// </summary>
        protected RasConnection connection;

        /// <summary>
        /// Runs for each state change the dialer reports. Every state is appended to log, but error
        /// keeps only the most recent message.
        /// </summary>
        void dialer_StateChanged(object sender, StateChangedEventArgs e)
        {
            log += "Состояние: " + e.State.ToString() + "\r\n";
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                error = e.ErrorMessage;
                log += "Ошибка: " + e.ErrorCode.ToString() + " " + e.ErrorMessage + "\r\n";
            }
        }
        /// <summary>
        /// Both strings are reset to empty at the start of connect, so they describe only the
        /// latest attempt.
        /// </summary>
        protected string log = "";
        protected string error = "";

        /// <summary>
        /// Shows the phone book dialog modally and preselects the entry when a non-empty name is
        /// given.
        /// </summary>
        public static void OpenRASSettings(string entry)
        {
            RasPhoneBookDialog pbd = new RasPhoneBookDialog();
            if (!string.IsNullOrEmpty(entry))
                pbd.EntryName = entry;
            pbd.ShowDialog();
        }
        /// <summary>
        /// Returns the opened book of the chosen type; exceptions from Open reach the caller.
        /// </summary>
        public static RasPhoneBook openRASBook(bool userBook)
        {
            RasPhoneBook book = new RasPhoneBook();
            string bookPath = RasPhoneBook.GetPhoneBookPath(userBook ? RasPhoneBookType.User : RasPhoneBookType.AllUsers);
            book.Open(bookPath);
            return book;
        }
        /// <summary>
        /// Collects names from the all-users book and then the user book. Each book has its own
        /// try, so a failure in one still lets the other's names through. The result may hold names
        /// from both books, from one, or none, and a name present in both books appears twice.
        /// </summary>
        public static List<string> getRASEntries(bool showMessages)
        {
            List<string> result = new List<string>();
            RasPhoneBook book = new RasPhoneBook();
            string bookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers);
            try
            {
                book.Open(bookPath);
                if (showMessages)
                    MessageBox.Show(Form.ActiveForm, "Открыта книга (все пользователи) " + bookPath + "\r\nЗаписей: " + book.Entries.Count.ToString());
                foreach (RasEntry entry in book.Entries)
                {
                    result.Add(entry.Name);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                bookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.User);
                book.Open(bookPath);
                if (showMessages)
                    MessageBox.Show(Form.ActiveForm, "Открыта книга (текущий пользователь) " + bookPath + "\r\nЗаписей: " + book.Entries.Count.ToString());
                foreach (RasEntry entry in book.Entries)
                {
                    result.Add(entry.Name);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Same two-book walk and per-book error swallowing as getRASEntries, but it returns the
        /// entry objects and never shows messages.
        /// </summary>
        public static List<RasEntry> getRASEntries1()
        {
            List<RasEntry> result = new List<RasEntry>();
            RasPhoneBook book = new RasPhoneBook();
            string bookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers);
            try
            {
                book.Open(bookPath);
                foreach (RasEntry entry in book.Entries)
                {
                    result.Add(entry);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                bookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.User);
                book.Open(bookPath);
                foreach (RasEntry entry in book.Entries)
                {
                    result.Add(entry);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Returns the first entry whose name matches case-insensitively, or null when none does; a
        /// failure to open the book is thrown to the caller, which connect relies on.
        /// </summary>
        public static RasEntry getRASEntry(string name, bool userBook)
        {
            RasEntry resultEntry = null;
            RasPhoneBook book = new RasPhoneBook();
            string bookPath = RasPhoneBook.GetPhoneBookPath(userBook ? RasPhoneBookType.User : RasPhoneBookType.AllUsers);
            book.Open(bookPath);
            foreach (RasEntry entry in book.Entries)
            {
                if (entry.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    resultEntry = entry;
                    break;
                }
            }
            return resultEntry;
        }
        public string getError()
        {
            return error;
        }
        public string getLog()
        {
            return log;
        }
        public RasDialer getDialer()
        {
            return dialer;
        }
        public RasConnection getConnection()
        {
            return connection;
        }
        /// <summary>
        /// Throws if the entry is in neither book; otherwise returns the matching active
        /// connection, which can be null or an older value.
        /// </summary>
        public RasConnection connect(string entry)
        {
            log = "";
            error = "";
            RasHandle handle = null;
            dialer = new RasDialer();
            dialer.StateChanged += new EventHandler<StateChangedEventArgs>(dialer_StateChanged);
            dialer.EntryName = entry;
            // The all-users book is the default; it is switched to the user book when the entry is
            // found only there.
            dialer.PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers);
            RasEntry findedEntry = null;
            try
            {
                findedEntry = getRASEntry(entry, false);
                if (findedEntry == null)
                {
                    findedEntry = getRASEntry(entry, true);
                    dialer.PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.User);
                }
            }
            catch
            {
                // The catch covers both lookups in the try, so after a failure the user book is
                // searched once more; an exception from this second search propagates.
                dialer.PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.User);
                findedEntry = getRASEntry(entry, true);
            }
            if (findedEntry == null)
                throw new Exception("Не обнаружено удаленного соединения с именем " + entry + ", возможно, оно было удалено (или отсутствует на данной машине - например, в случае переноса АРМ)");
            // The count is of all active RAS connections, so dialing happens only when nothing at
            // all is connected; if another entry is connected, no dial is made and only an
            // existing match is picked up.
            ReadOnlyCollection<RasConnection> cs = dialer.GetActiveConnections();
            if (cs.Count == 0)
            {
                handle = dialer.Dial();
            }
            // Queried again so that a connection just opened by Dial is included.
            cs = dialer.GetActiveConnections();
            foreach (RasConnection c in cs)
            {
                // Matched by entry name ignoring case; the first match wins.
                if (c.EntryName.Equals(entry, StringComparison.OrdinalIgnoreCase))
                {
                    connection = c;
                    break;
                }
            }
            return connection;
        }
    }
}
