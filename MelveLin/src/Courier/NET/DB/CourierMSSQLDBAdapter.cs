/*
 * Adapts the shared database layer to Microsoft SQL Server. It builds the connection string when
 * constructed and hands out SqlConnection, SqlCommand and SqlDataAdapter objects. It also supplies
 * server-specific SQL fragments and manages server logins and database users. Two fields carry the
 * connection state: the constructor fills ConnectionString and connStringWithoutLogin,
 * updateConnStringForUser rebuilds the first from the second, and IsIntegratedSecurity reads the
 * second. CreateDBLogin, CheckDBLogin and AlterUserPassword work on their own SqlConnection, while
 * SetDBUser, CheckDBUser and the sp_helpuser readers go through DBHelper. The helpers q, qLiteral
 * and qName escape values before they are spliced into bracketed names or quoted literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using MelveLin.util;

namespace Courier.NET.DB
{
    /// <summary>
    /// Derived by CourierSQLCEDBAdapter, which reuses the protected qName and qLiteral helpers in
    /// its own joinDocHeadersToQuery.
    /// </summary>
    public class CourierMSSQLDBAdapter : CourierDBAdapter
    {

        /// <summary>
        /// Returned by getDBType so callers can tell this backend apart from the SQL CE one.
        /// </summary>
        public const string MSSQL = "MSSQL";
        /// <summary>
        /// строка подключения без Login\Password
        /// </summary>
        protected string connStringWithoutLogin = "";

        /// <summary>
        /// Normalizes the inherited ConnectionString and then appends credentials. Example:
        /// "Server=x;Database=y" becomes "Server=x;Database=y;MultipleActiveResultSets=true;", and
        /// without integrated security it also gains "User ID=u;Password=p;" at the end.
        /// </summary>
        public CourierMSSQLDBAdapter(string connectionString, string user, string password)
            : base(connectionString, user, password)
        {
            //добавить MultipleActiveResultSets=true;, если его нет -- иначе плохо
            if (!ConnectionString.EndsWith(";"))
            {
                // The terminator is needed so that the options appended next start as a separate
                // key.
                ConnectionString += ";";
            }
            // This is only a substring check, so an existing MultipleActiveResultSets=false is
            // kept as it is.
            if (!ConnectionString.Contains("MultipleActiveResultSets="))
            {
                // Lets one connection keep several readers open at once.
                ConnectionString += "MultipleActiveResultSets=true;";
            }

            // Snapshot taken before credentials are added. updateConnStringForUser builds on it
            // and IsIntegratedSecurity inspects it, so it must be assigned before the check on the
            // next line.
            connStringWithoutLogin = ConnectionString;

            // With SSPI or Trusted_Connection the Windows identity is used, so the user and
            // password arguments are dropped.
            if (IsIntegratedSecurity) return;
            
            ConnectionString = ConnectionString + "User ID=" + user + ";Password=" + password + ";";
        }

        /// <summary>
        /// Rebuilds ConnectionString from the credential-free snapshot, so repeated calls replace
        /// the User ID/Password pair instead of stacking them. Under integrated security the string
        /// is left unchanged.
        /// </summary>
        public override void updateConnStringForUser(string login, string password)
        {
            if (IsIntegratedSecurity) return;

            // This uses the login parameter as the user name, together with the new password.
            ConnectionString = this.connStringWithoutLogin + "User ID=" + login + ";Password=" + password + ";";
        }

        /// <summary>
        /// Returns a new connection that is not yet opened; the caller opens and disposes it.
        /// </summary>
        public override DbConnection getDBConnection()
        {
            SqlConnection conn = new SqlConnection(ConnectionString);
            return conn;
        }
        public override DbCommand createCommand(DbConnection conn, string query)
        {
            SqlCommand cmd = new SqlCommand(query, conn as SqlConnection);
            // Zero or a negative value leaves the SqlCommand default timeout in place.
            if (CommandTimeout > 0)
            {
                cmd.CommandTimeout = CommandTimeout; // величина таймаута в секундах
            }
            return cmd;
        }
        /// <summary>
        /// AddWithValue infers the parameter type from the runtime type of value.
        /// </summary>
        public override void addParameter(DbCommand cmd, string name, object value)
        {
            (cmd as SqlCommand).Parameters.AddWithValue(name, value);
        }
        public override void addParameter(DbCommand cmd, string name, object value, DbType type)
        {
            (cmd as SqlCommand).Parameters.AddWithValue(name, value);
        }
        /// <summary>
        /// T-SQL needs no rewriting, so the query passes through unchanged.
        /// </summary>
        public override string adoptQuery(string query)
        {
            return query;
        }
        /// <summary>
        /// scope_identity returns the last identity generated in the current scope, so identities
        /// made by triggers are not picked up. The cast turns its numeric result into an int.
        /// </summary>
        public override string getGeneratedPKQuery()
        {
            return "SELECT CAST(scope_identity() AS INT)";
        }
        /// <summary>
        /// Bit literals for boolean columns, usable in SELECT lists and comparisons.
        /// </summary>
        public override string SQLTRUE
        {
            get { return "CAST(1 as bit)"; }
        }
        public override string SQLFALSE
        {
            get { return "CAST(0 as bit)"; }
        }
        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian.
        /// </summary>
        public override Encoding XMLColumnEncoding
        {
            get {return Encoding.Unicode; }
        }

        /// <summary>
        /// Evaluated by the server, so it reflects the server clock rather than the client clock.
        /// </summary>
        public override string SQLDATE
        {
            get { return "getDate()"; }
        }


        /// <summary>
        /// Дополняет запрос заголовками документов. Ожидается, что в запросе есть поля DOC_ID, которое будет использовано для подтягивания заголовков
        /// По-хорошему, должно быть небольшое кол-во заголовков, иначе будет мегаогромный запрос
        /// </summary>
        /// <param name="query"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public override string joinDocHeadersToQuery(string query, string[] headers)
        {
            string q = query;
            // Each header wraps the previous query in a new derived table aliased T0, T1, and so
            // on, adding one column through a LEFT OUTER JOIN, so documents without that header
            // keep their row with NULL. Example with headers {"A","B"}: SELECT T1.*, HEADER_VALUE
            // AS [B] FROM (SELECT T0.*, HEADER_VALUE AS [A] FROM (query) AS T0 LEFT OUTER JOIN
            // ...) AS T1 LEFT OUTER JOIN .... An empty array returns the query unchanged.
            for (int i = 0; i < headers.Length; i++)
            {
                string h = headers[i];
                string Ti = "T" + i;

                // qName doubles ']' in the column alias and qLiteral doubles quotes in the
                // header-name literal. WITH(NOLOCK) reads DOC_HEADERS without shared locks, so
                // uncommitted header values can appear.
                q = "SELECT " + Ti + ".*, HEADER_VALUE AS [" + qName(h) + "]" +
                    " FROM (" + q + ") AS " + Ti + " LEFT OUTER JOIN DOC_HEADERS WITH(NOLOCK) ON HEADER_DOC_ID=" + Ti + ".DOC_ID " +
                    "AND DOC_HEADERS.HEADER_NAME='" + qLiteral(h) + "'"
                    ;
            }

            return q;
        }

        /// <summary>
        /// Runs ALTER LOGIN on a fresh connection from getDBConnection, so it executes with the
        /// credentials currently held in ConnectionString.
        /// </summary>
        public override void AlterUserPassword(string login, string pwd, string dbName)
        {
            using (SqlConnection conn = (SqlConnection)getDBConnection())
            {
                conn.Open();
                SqlCommand command = null;

                // The password is escaped as a literal, so a password containing ' or " is
                // set with those characters.
                command = new SqlCommand("ALTER LOGIN [" + q(login) + "] WITH PASSWORD = '" + qLiteral(pwd) + "'", conn);
                command.ExecuteScalar();

                if (conn.State == ConnectionState.Open)
                    CloseConnection(conn);
            }
        }

        /// <summary>
        /// Strips single and double quotes instead of escaping them, so O'Neil becomes ONeil.
        /// </summary>
        private string q(string s)
        {
            return s.Replace("'", "").Replace("\"","");
        }

        /// <summary>
        /// Экранирует значение для подстановки в строковый литерал SQL
        /// </summary>
        protected static string qLiteral(string s)
        {
            // null passes through, and O'Neil becomes O''Neil so that it stays inside a '...'
            // literal.
            return s == null ? null : s.Replace("'", "''");
        }

        /// <summary>
        /// Экранирует значение для подстановки в имя в квадратных скобках
        /// </summary>
        protected static string qName(string s)
        {
            // a]b becomes a]]b, so [a]]b] stays one bracketed identifier.
            return s == null ? null : s.Replace("]", "]]");
        }

        /// <summary>
        /// Applies fixed defaults, role db_owner and schema dbo. It reports true whenever the
        /// overload returns, because failures surface as exceptions from the overload.
        /// </summary>
        public override bool SetDBUser(string login, string dbName)
        {
            SetDBUser(login, dbName, "db_owner", "dbo");
            return true;
        }
        public void SetDBUser(string login, string dbName, string dbRole, string dbSchema)
        {
            // The login is stripped of quotes once here, and that form is used for the lookup and
            // every procedure call below.
            login = q(login);
            // DBHelper.raiseExceptionOnErrors is a global switch. It is forced on so that each
            // execute throws, and the finally block restores the caller's value even when an
            // exception leaves the method.
            bool oldRaise = DBHelper.raiseExceptionOnErrors;
            try
            {
                DBHelper.raiseExceptionOnErrors = true;

                // For an existing user, db_owner and the three Courier roles are dropped so that
                // only the requested role remains. Failures here only show a warning, and the role
                // is still added below.
                if (CheckDBUser(dbName, login))
                {//Пользователь уже добавлен к базе данных
                    try
                    {
                        // All four drops share one try block, so the first failure skips the
                        // remaining drops.
                        DBHelper.execute(@"EXEC sp_droprolemember 'db_owner', '" + login + "'");
                        DBHelper.execute(@"EXEC sp_droprolemember 'CourierUser', '" + login + "'");
                        DBHelper.execute(@"EXEC sp_droprolemember 'CourierGroupUser', '" + login + "'");
                        DBHelper.execute(@"EXEC sp_droprolemember 'CourierPowerUser', '" + login + "'");
                    }
                    catch(Exception ex)
                    {
                        MelveLin.GUI.GenericArmGUI.getInstance().showWarningMessage("Не удалось удалить полномочия имеющегося пользователя уровня БД ["+login+"]:\r\n"+ex.Message + "\r\nПроверьте полномочия пользователя вручную и при необходимости удалите лишние!");
                    }
                }
                else
                {
                    try
                    {
                        RennefenLogger.info("Создаем нового юзера БД...");
                        // sp_grantdbaccess adds the login as a user of the database DBHelper is
                        // connected to. Any failure aborts the method, with the original exception
                        // kept as the inner exception.
                        DBHelper.execute(@"EXEC sp_grantdbaccess '" + login + "'");
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Ошибка добавления нового пользователя " + login + " в базу данных: " + e.Message, e);
                    }
                }

                try
                {
                    // The role name goes into a literal, so it passes through qLiteral; the login
                    // was already stripped of quotes.
                    DBHelper.execute(@"EXEC sp_addrolemember '" + qLiteral(dbRole) + "', '" + login + "'");
                }
                catch(Exception e)
                {
                    throw new Exception("Ошибка добавление роли ["+dbRole+"] для пользователя " + login + ": " + e.Message, e);
                }

                // This runs only after the role was added, so a role failure leaves the default
                // schema untouched.
                string q = "ALTER USER [" + qName(login) + "] WITH DEFAULT_SCHEMA=[" + qName(dbSchema) + "]";
                try
                {
                    DBHelper.execute(q);
                    return;
                }
                catch (Exception e)
                {
                    throw new Exception("Ошибка определения схемы по умолчанию [" + dbSchema + "] для пользователя " + login + ": " + e.Message);
                }
            }
            finally
            {
                DBHelper.raiseExceptionOnErrors = oldRaise;
            }
        }

        /// <summary>
        /// Creates a server login, dropping an existing one first if the user confirms in a dialog.
        /// It returns false on cancel and true on success, and throws if CREATE LOGIN fails.
        /// </summary>
        public override bool CreateDBLogin(string login, string pwd, string defaultName)
        {
            SqlConnection conn = (SqlConnection)getDBConnection();
            conn.Open();
            SqlCommand command = null;
            // CheckDBLogin queries sys.server_principals on this same connection.
            if (CheckDBLogin(conn, login))
            {
                if (DialogResult.OK == MessageBox.Show(Form.ActiveForm, "Логин " + login + " уже присутсвует в СУБД.\r\nДальнейшие действия могут привести к измениям, которые затронут не только БД Курьера, но и другие.\r\nЖелаете ли Вы продолжить?", "Изменить логин", MessageBoxButtons.OKCancel))
                {
                    // DROP LOGIN is server-wide, so it affects every database mapped to that
                    // login.
                    command = new SqlCommand("DROP LOGIN [" + qName(q(login)) + "]", conn);
                    command.ExecuteScalar();
                }
                else
                {
                    CloseConnection(conn);
                    return false;
                }
            }
            if (login.IndexOf("\\") > 0)
            {
                command = new SqlCommand(
                    "CREATE LOGIN [" + qName(q(login)) + "] FROM WINDOWS ", conn);
            }
            else
            {
                command = new SqlCommand(
                    "CREATE LOGIN [" + qName(q(login)) + "] WITH PASSWORD='" + qLiteral(pwd) + "'", conn);
            }
            try
            {
                command.ExecuteScalar();
            }
            catch (Exception e)
            {
                // The connection is closed before the new exception is thrown, so it is not left
                // open.
                CloseConnection(conn);
                throw new Exception("Не удалось создать имя входа " + login + " на SQL Server: " + e.Message);
            }
            CloseConnection(conn);

            return true;
        }
        /// <summary>
        /// This backend produces no login details; callers get an empty string.
        /// </summary>
        public override string GetDBLoginInfo(string login)
        {
            return "";
        }
        /// <summary>
        /// Closes only when the connection is open, so calling it on a closed connection does
        /// nothing.
        /// </summary>
        private void CloseConnection(SqlConnection conn)
        {
            if (conn.State == ConnectionState.Open) conn.Close();
        }
        /// <summary>
        /// Opens conn if needed and leaves it open for the caller. It counts the
        /// sys.server_principals rows with exactly this name and returns true when there is at
        /// least one.
        /// </summary>
        public bool CheckDBLogin(SqlConnection conn, string login)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
            string sql = "select count (*) from sys.server_principals WHERE name = @lgn";
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("lgn", login);
            object o = cmd.ExecuteScalar();
            if (o == null) return false;
            int count = (int)o;
            if (count > 0) return true;
            return false;
        }

        /// <summary>
        /// Reads sys.sysusers of the named database. dbName is bracket-escaped with qName, and user
        /// is passed as a query parameter. Example: dbName Courier gives
        /// [Courier].[sys].[sysusers]; the result is true when the count is positive.
        /// </summary>
        public bool CheckDBUser(string dbName, string user)
        {
            string dbPath = "[" + qName(dbName) + "].[sys].[sysusers]";
            string queryCheck = "SELECT COUNT(*) FROM " + dbPath + " WHERE " + dbPath + ".[name]=@param1";

            int c = DBHelper.executeScalar<int>(queryCheck, user);
            return (c > 0);
        }

        public override DbDataAdapter getDbDataAdapter()
        {
            return new SqlDataAdapter();
        }

        /// <summary>
        /// These are case-sensitive substring tests on the credential-free string. Integrated
        /// Security=True or trusted_connection=yes do not match, so in those cases credentials are
        /// appended.
        /// </summary>
        public override bool IsIntegratedSecurity
        {
            get { return connStringWithoutLogin.Contains("Integrated Security=SSPI") || connStringWithoutLogin.Contains("Trusted_Connection=yes"); }
        }

        /// <summary>
        /// SYSTEM_USER is the server login name of the current session.
        /// </summary>
        public override string getUserName()
        {
            return (string)DBHelper.executeScalar("SELECT SYSTEM_USER");
        }

        /// <summary>
        /// Builds a multi-line text report. It resolves the database user name for the login,
        /// prints each sp_helpuser row, and appends server-level data from sys.server_principals if
        /// a login name came back. Any exception ends the report with an error line while keeping
        /// the text already collected.
        /// </summary>
        public string getDBUserInfo(string login)
        {
            string ret = "";
            try
            {
                string userName = getDBUserNameForLogin(login);
                // Falls back to the raw argument when no mapping is found, which covers the case
                // where a database user name is passed in directly.
                if (String.IsNullOrEmpty(userName)) userName = login;

                List<Dictionary<string, object>> qry = DBHelper.executeQuery("EXEC sp_helpuser '" + qLiteral(userName) + "'");
                string loginname = "";

                // An empty result is turned into an exception so that the catch below reports it.
                if (qry == null || qry.Count == 0)
                {
                    throw new Exception("Не удалось получить данные о пользователе через sp_helpuser (возможно, не хватает прав)");
                }

                foreach (Dictionary<string, object> r in qry)
                {
                    // ROLENAME is tried first; GROUPNAME is the column name some servers return
                    // instead.
                    object dbRole = "[не удалось получить]";
                    if (!r.TryGetValue("ROLENAME", out dbRole))
                        r.TryGetValue("GROUPNAME", out dbRole); //для старых СУБД
                    object dbSchema = "[не удалось получить]";
                    // The schema line is printed only when the row has DEFSCHEMANAME.
                    bool hasSchemaNow = r.TryGetValue("DEFSCHEMANAME", out dbSchema);
                    ret += "Пользователь:" + r["USERNAME"] +
                        "\r\nЛогин:" + r["LOGINNAME"] +
                        "\r\nРоль/группа:" + dbRole +
                        "\r\nБД по умолчанию:" + r["DEFDBNAME"] +
                        (hasSchemaNow ? "\r\nСхема по умолчанию:" + dbSchema : "") +
                        "\r\n";
                    // Keeps the last row's login name; it only decides whether the server-level
                    // block is appended.
                    loginname = r["LOGINNAME"].ToString();
                }

                //logins of sqlserver
                if (!String.IsNullOrEmpty(loginname))
                {
                    // Queried with the original login argument, not the resolved user name.
                    List<Dictionary<string, object>> qry_logins = DBHelper.executeQuery("select * from sys.server_principals WHERE name = @param1", login);
                    if (qry_logins != null && qry_logins.Count > 0)
                    {
                        ret += "=========ДАННЫЕ ЛОГИНА УРОВНЯ СЕРВЕРА========\r\n";
                        foreach (Dictionary<string, object> r in qry_logins)
                        {
                            ret += "Логин: " + r["NAME"] +
                            "\r\nТип: " + r["TYPE_DESC"] +
                            "\r\nБД по умолчанию: " + r["DEFAULT_DATABASE_NAME"];
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!String.IsNullOrEmpty(ret)) ret += "\r\n";
                return ret + "ОШИБКА: " + e.Message;
            }
            return ret;
        }

        public override string getDBType()
        {
            return MSSQL;
        }

        /// <summary>
        /// The first sp_helpuser row that has ROLENAME or GROUPNAME decides the result. An empty
        /// result returns the not-found marker, and any exception is logged and returns an empty
        /// string.
        /// </summary>
        public override string getDBUserRole(string userName)
        {
            object o = "[Без роли]";
            try
            {
                List<Dictionary<string, object>> qry = DBHelper.executeQuery("EXEC sp_helpuser '" + qLiteral(userName) + "'");

                if (qry == null || qry.Count == 0)
                {
                    RennefenLogger.infoDevMode("Пользователь " + userName + " не существует на сервере или Вы пытаетесь получить информацию о другом пользователе, не имея на это прав.\r\nНеобходимо создать пользователя заново в БД!");
                    return "[Пользователь не найден]";
                }

                foreach (Dictionary<string, object> r in qry)
                {
                    if (r.TryGetValue("ROLENAME", out o))
                        break;
                    if (r.TryGetValue("GROUPNAME", out o))
                        break; //для старых СУБД
                }
            }
            catch (Exception e)
            {
                RennefenLogger.error("Ошибка получения сведений о БД", e);
                return "";
            }

            return o.ToString();
        }

        /// <summary>
        /// Same pattern as getDBUserRole but for DEFSCHEMANAME: an empty result gives the not-found
        /// marker and an exception gives an empty string.
        /// </summary>
        public override string getDBUserSchema(string userName)
        {
            try
            {
                List<Dictionary<string, object>> qry = DBHelper.executeQuery("EXEC sp_helpuser '" + qLiteral(userName) + "'");

                if (qry == null || qry.Count == 0)
                {
                    RennefenLogger.infoDevMode("Пользователь " + userName + " не существует на сервере или Вы пытаетесь получить информацию о другом пользователе, не имея на это прав.\r\nНеобходимо создать пользователя заново в БД!");
                    return "[Пользователь не найден]";
                }

                object o = "[не удалось получить]";
                foreach (Dictionary<string, object> r in qry)
                {
                    if (r.TryGetValue("DEFSCHEMANAME", out o))
                        break;
                }
                return o.ToString();
            }
            catch (Exception e)
            {
                RennefenLogger.error("Ошибка получения сведений о БД", e);
                return "";
            }
        }

        /// <summary>
        /// USER_NAME() is the database user of the session, while getDBUserLogin returns the server
        /// login through SYSTEM_USER.
        /// </summary>
        public override string getDBUserName()
        {
            return DBHelper.executeScalar<string>("SELECT USER_NAME()");
        }

        public override string getDBUserLogin()
        {
            return DBHelper.executeScalar<string>("SELECT SYSTEM_USER");
        }
        /// <summary>
        /// Looks up the upper-cased column name and maps null to an empty string. A key that is
        /// absent throws KeyNotFoundException from the indexer.
        /// </summary>
        private string getField(Dictionary<string,object> r, string fieldName)
        {
            object o = r[fieldName.ToUpper()];
            if (o == null) return "";
            return o.ToString();
        }
        /// <summary>
        /// Matches LOGINNAME against the login ignoring case, first in sp_helpuser output for the
        /// given name and then in the full user list. Returns null when no row matches.
        /// </summary>
        public override string getDBUserNameForLogin(string login)
        {
            // Quotes are removed rather than doubled before the name is placed in the literal.
            List<Dictionary<string, object>> qry = DBHelper.executeQuery("EXEC sp_helpuser '" + login.Replace("'", "") + "'");

            if (qry != null)
            foreach (Dictionary<string, object> r in qry)
            {
                if (getField(r, "LOGINNAME").Equals(login, StringComparison.OrdinalIgnoreCase))
                    return getField(r, "USERNAME").ToString();
            }

            //не удалось сработал: нам передали не логин, а имя пользователя БД, и sp_helpuser не сработал. Тогда получим вместе со всеми
            qry = DBHelper.executeQuery("EXEC sp_helpuser");
            
            foreach (Dictionary<string, object> r in qry)
            {
                if (getField(r, "LOGINNAME").Equals(login, StringComparison.OrdinalIgnoreCase))
                    return getField(r, "USERNAME");
            }
            return null;
        }
    }
}
