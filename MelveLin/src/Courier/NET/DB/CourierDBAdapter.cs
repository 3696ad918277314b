/*
 * Base class for database adapters. It holds the connection string, the login supplied at
 * construction and a command timeout, and declares the server-specific operations that subclasses
 * must provide: connections, commands, parameters, query adaptation, key retrieval, boolean and
 * date literals, and database login management. A few members have overridable defaults: joined
 * key query, multi-user mode, UTF-8 XML encoding and no integrated security.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Courier.NET.DB
{
	/// <summary>
	/// Основа адаптеров БД: строка подключения, пользователь и таймаут команд; серверные особенности - в наследниках
	/// </summary>
	public abstract class CourierDBAdapter : ICourierDBAdapter
	{
		/// <summary>
		/// Credentials from the constructor, kept for subclasses; getUserName returns user.
		/// </summary>
		protected string user;
		protected string password;

		/// <summary>
		/// Таймаут команд в секундах (0 - по умолчанию провайдера)
		/// </summary>
		public int CommandTimeout { get; set; }

		public string ConnectionString { get; set; }

		protected CourierDBAdapter(string connectionString, string user, string password)
		{
			// A null connection string is stored as an empty string, so ConnectionString is never
			// null after construction.
			ConnectionString = connectionString ?? "";
			this.user = user;
			this.password = password;
		}

		public abstract DbConnection getDBConnection();
		public abstract void updateConnStringForUser(string login, string password);
		public abstract DbCommand createCommand(DbConnection conn, string query);
		public abstract void addParameter(DbCommand cmd, string name, object value);
		public abstract void addParameter(DbCommand cmd, string name, object value, DbType type);
		public abstract string adoptQuery(string query);
		public abstract string getGeneratedPKQuery();
		public abstract string joinDocHeadersToQuery(string query, string[] headers);
		public abstract string SQLTRUE { get; }
		public abstract string SQLFALSE { get; }
		public abstract string SQLDATE { get; }

		/// <summary>
		/// Запрос ключа добавленной записи выполняется в одном пакете с INSERT
		/// </summary>
		public virtual bool joinGetPKQuery { get { return true; } }
		public virtual bool isMultiUser { get { return true; } }
		/// <summary>
		/// CourierDocument.getDocContentXML uses this to decode DOC_CONTENT_XML when the column
		/// comes back as bytes; it is UTF-8 unless a subclass overrides it.
		/// </summary>
		public virtual Encoding XMLColumnEncoding { get { return Encoding.UTF8; } }

		public virtual bool IsIntegratedSecurity { get { return false; } }
		/// <summary>
		/// Returns the login given to the constructor, not a value read from the server;
		/// getDBUserName and getDBUserLogin are the server-side lookups.
		/// </summary>
		public virtual string getUserName() { return user; }
		public abstract bool SetDBUser(string login, string dbName);
		public abstract bool CreateDBLogin(string login, string pwd, string defaultName);
		public abstract string GetDBLoginInfo(string login);
		public virtual void AlterUserPassword(string login, string pwd, string dbName)
		{
			// By default, changing a password throws NotSupportedException naming the adapter's
			// database type; adapters that support it override this method.
			throw new NotSupportedException("Смена пароля пользователя БД не поддерживается для " + getDBType());
		}

		public abstract DbDataAdapter getDbDataAdapter();
		public abstract string getDBType();
		public abstract string getDBUserRole(string userName);
		public abstract string getDBUserSchema(string userName);
		public abstract string getDBUserName();
		public abstract string getDBUserLogin();
		public abstract string getDBUserNameForLogin(string login);
	}
}
