/*
 * Declares what a database backend must supply so callers can open a DbConnection, build and bind
 * a DbCommand, rewrite SQL for the backend's dialect and manage database users and logins. Through
 * it, callers do not depend on any one ADO.NET provider.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data;

namespace Courier.NET.DB
{
    public interface ICourierDBAdapter
    {
        #region Connection stuff
        DbConnection getDBConnection();
        void updateConnStringForUser(string login, string password);
        string ConnectionString { get; set; }
        DbCommand createCommand(DbConnection conn, string query);
        void addParameter(DbCommand cmd, string name, object value);
        /// <summary>
        /// Same as the three-argument overload, but the DbType is given explicitly instead of being
        /// left to the provider to infer from the value.
        /// </summary>
        void addParameter(DbCommand cmd, string name, object value, DbType type);
        string adoptQuery(string query);
        string getGeneratedPKQuery();
        bool joinGetPKQuery { get; }
        System.Text.Encoding XMLColumnEncoding { get; } 
        string joinDocHeadersToQuery(string query, string[] headers);
        /// <summary>
        /// These give dialect-specific SQL text for true, false and a date, so query strings can be
        /// built without hard-coded literals.
        /// </summary>
        string SQLTRUE { get; }
        string SQLFALSE { get; }
        string SQLDATE { get; }
        bool isMultiUser { get; }
        #endregion Connection stuff

        #region DBUser
        bool IsIntegratedSecurity { get; }
        string getUserName();
        bool SetDBUser(String login, String dbName);
        bool CreateDBLogin(String login, String pwd, String defaultName);
        String GetDBLoginInfo(String login);
        #endregion DBUser

        DbDataAdapter getDbDataAdapter();

        String getDBType();
        String getDBUserRole(String userName);
        String getDBUserSchema(String userName);
        String getDBUserName();

        String getDBUserLogin();
        String getDBUserNameForLogin(String login);
    }
}
