using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using MelveLin.util;

namespace Courier.NET.DB
{
    /// <summary>
    /// Embedded single-file variant. There is no server security, so the login and user methods
    /// return fixed values or false.
    /// </summary>
    public class CourierSQLCEDBAdapter : CourierMSSQLDBAdapter
    {
        public const string SQLCE = "SQLCE";
        
        /// <summary>
        /// The base constructor has already appended MARS and possibly credentials; that result is
        /// discarded and the string is rebuilt from the raw argument.
        /// </summary>
        public CourierSQLCEDBAdapter(string connectionString, string user, string password)
            : base(connectionString, user, password)
        {
            ConnectionString = fixConnectionString(connectionString);
        }

        /// <summary>
        /// Does nothing: the embedded file has no per-user credentials.
        /// </summary>
        public override void updateConnStringForUser(string login, string password)
        {
        }

        public override DbConnection getDBConnection()
        {
            string cs = ConnectionString;
            SqlCeConnection sqlConn = new SqlCeConnection(cs);
            return sqlConn;
        }

        /// <summary>
        /// Фиксит строку подключения для sql ce: добавляем режимы подключения, если их нет, и расширяем базу, если нужно
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <returns></returns>
        private string fixConnectionString(string ConnectionString)
        {
            // Appends Mode = Shared Read unconditionally and a 2-second flush interval unless one
            // is given. It also raises Max Database Size when the size is not set and the file is
            // large.
            string thisCS = ConnectionString.Trim();
            if (!thisCS.EndsWith(";")) thisCS += ";";

            //добавим mode=shared read на всякий случай (пока курьер с гуем не закроется, к базе никто не соединится
            thisCS += "Mode = Shared Read;";

            //каждые n сек sql ce будет принудительно записывать на диск (понятно, только операции записи, не чтения); может помочь, если вдруг "undetected loss of database connection" + обновления редко
            if (!thisCS.ToLower().Contains("flush interval"))
                thisCS += "flush interval = 2;";

            //берем текущий размер базы, чтобы получить текущие параметры; это для монопольного ока SDF. Если больше 250Мб (почти максимум), то расширяем!
            if (!thisCS.Contains("Max Database Size"))
            {
                // A relative path, so it depends on the process working directory.
                if (System.IO.File.Exists("courier6.sdf"))
                {
                    FileInfo fi = new FileInfo("courier6.sdf");
                    // Whole megabytes, rounded down. E.g. a 300 MB file gives 300, which exceeds
                    // 250, so newSize = 360.
                    long l = fi.Length / 1024 / 1024;
                    if (l > 250)
                    {//extend by 20% of current value
                        int newSize = (int)(l * 1.2);
                        if (!thisCS.EndsWith(";")) thisCS += ";";
                        // The value is not terminated with ';', so this must stay the last key
                        // appended.
                        thisCS += " Max Database Size = " + newSize;

                        RennefenLogger.infoDevMode("Выставили Max Database Size = " + newSize);
                    }
                }
            }

            return thisCS;
        }

        public override DbCommand createCommand(DbConnection conn, string query)
        {
            return new SqlCeCommand(query, conn as SqlCeConnection);
        }
        public override void addParameter(DbCommand cmd, string name, object value)
        {
            (cmd as SqlCeCommand).Parameters.AddWithValue(name, value);
        }
        public override void addParameter(DbCommand cmd, string name, object value, DbType type)
        {
            (cmd as SqlCeCommand).Parameters.AddWithValue(name, value);
        }
        public override string adoptQuery(string query)
        {
            return query;
        }
        public override string getGeneratedPKQuery()
        {
            // @@identity is used here instead of scope_identity.
            return "SELECT CAST(@@identity as int)";
        }
        public override string SQLTRUE
        {
            get { return "CAST(1 as bit)"; }
        }
        public override string SQLFALSE
        {
            get { return "CAST(0 as bit)"; }
        }
        public override string SQLDATE
        {
            get { return "getDate()"; }
        }
        /// <summary>
        /// The embedded database is treated as a single-user store.
        /// </summary>
        public override bool isMultiUser
        {
            get { return false; }
        }

        public override bool joinGetPKQuery
        {
            get { return false; }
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
            for (int i = 0; i < headers.Length; i++)
            {
                string h = headers[i];
                string Ti = "T" + i;

                // Same nesting as the server version, but without NOLOCK.
                q = "SELECT " + Ti + ".*, HEADER_VALUE AS [" + qName(h) + "]" +
                    " FROM (" + q + ") AS " + Ti + " LEFT OUTER JOIN DOC_HEADERS ON HEADER_DOC_ID=" + Ti + ".DOC_ID " +
                    "AND DOC_HEADERS.HEADER_NAME='" + qLiteral(h) + "'"
                    ;
            }

            return q;
        }

        public override bool SetDBUser(string login, string dbName)
        {
            return false;
        }

        public override bool CreateDBLogin(string login, string pwd, string defaultName)
        {
            return false;
        }
        public override string GetDBLoginInfo(string login)
        {
            return "";
        }

        public override DbDataAdapter getDbDataAdapter()
        {
            return new SqlCeDataAdapter();
        }

        public override string getDBType()
        {
            return SQLCE;
        }

        public override string getDBUserRole(string userName)
        {
            return "db_owner";
        }

        public override string getDBUserSchema(string userName)
        {
            return "dbo";
        }

        public override string getDBUserName()
        {
            return "dbo";
        }

        public override string getDBUserLogin()
        {
            return "sa";
        }

        public override string getDBUserNameForLogin(string login)
        {
            return "dbo"; 
        }
    }


}
