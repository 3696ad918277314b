using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Courier.NET.DB
{
	/// <summary>
	/// Запись таблицы БД: чтение полей из DbDataReader, выборки get/getAll/select через ICourierDBAdapter
	/// (параметры запросов именуются @param1, @param2...).
	/// </summary>
	public abstract partial class AGenericDBRecord
	{
		/// <summary>
		/// Адаптер БД для записей; если не задан, берется у CourierEngine.
		/// </summary>
		public static ICourierDBAdapter Adapter
		{
			get
			{
				ICourierDBAdapter a = adapter;
				if (a == null) engineAdapter(ref a);
				if (a == null) throw new InvalidOperationException("Соединение с БД не установлено");
				return a;
			}
			set { adapter = value; }
		}
		private static ICourierDBAdapter adapter;

		/// <summary>
		/// Адаптер БД движка (AGenericDBRecord.Engine.cs)
		/// </summary>
		static partial void engineAdapter(ref ICourierDBAdapter a);

		/// <summary>
		/// Значения полей последней прочитанной строки (имена в верхнем регистре)
		/// </summary>
		public Dictionary<string, object> dbFields { get; set; }

		protected int id;
		public virtual int Id { get { return id; } }

		/// <summary>
		/// Таблица записи
		/// </summary>
		protected virtual string TableName { get { return null; } }

		/// <summary>
		/// Поле первичного ключа
		/// </summary>
		protected virtual string IdColumn { get { return null; } }

		/// <summary>
		/// Запрос, к которому добавляется условие WHERE в get/getAll
		/// </summary>
		protected virtual string SelectQuery { get { return "SELECT * FROM " + TableName; } }

		/// <summary>
		/// Прочитать текущую строку reader в запись
		/// </summary>
		public virtual void read(DbDataReader reader)
		{
			dbFields = new Dictionary<string, object>();
			recordToHashMap(reader, dbFields);
			readFields();
		}

		/// <summary>
		/// Разобрать dbFields в свойства записи
		/// </summary>
		protected virtual void readFields()
		{
			if (IdColumn != null) id = fieldInt(IdColumn) ?? 0;
		}

		protected static void recordToHashMap(DbDataReader reader, Dictionary<string, object> fields)
		{
			for (int i = 0; i < reader.FieldCount; i++)
			{
				string name = reader.GetName(i).ToUpper();
				object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
				fields[name] = v;
			}
		}

		#region чтение полей
		protected object field(string name)
		{
			object v;
			if (dbFields == null || !dbFields.TryGetValue(name.ToUpper(), out v)) return null;
			return v is DBNull ? null : v;
		}
		protected string fieldStr(string name)
		{
			object v = field(name);
			if (v == null) return null;
			if (v is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])v);
			return Convert.ToString(v);
		}
		protected int? fieldInt(string name)
		{
			object v = field(name);
			if (v == null) return null;
			return Convert.ToInt32(v);
		}
		protected bool fieldBool(string name)
		{
			object v = field(name);
			if (v == null) return false;
			if (v is bool) return (bool)v;
			if (v is string) return v.Equals("1") || ((string)v).Equals("true", StringComparison.OrdinalIgnoreCase);
			return Convert.ToInt64(v) != 0;
		}
		protected DateTime? fieldDate(string name)
		{
			object v = field(name);
			if (v == null) return null;
			if (v is DateTime) return (DateTime)v;
			DateTime d;
			if (DateTime.TryParse(Convert.ToString(v), out d)) return d;
			return null;
		}
		protected byte[] fieldBytes(string name)
		{
			object v = field(name);
			if (v == null) return null;
			if (v is byte[]) return (byte[])v;
			return System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v));
		}
		#endregion

		#region выполнение запросов
		/// <summary>
		/// Открыть соединение к БД (вызывающий закрывает)
		/// </summary>
		protected static DbConnection openConnection()
		{
			DbConnection conn = Adapter.getDBConnection();
			conn.Open();
			return conn;
		}

		protected static DbCommand command(DbConnection conn, string query, object[] parameters)
		{
			DbCommand cmd = Adapter.createCommand(conn, Adapter.adoptQuery(query));
			cmd.CommandType = CommandType.Text;
			if (parameters != null)
				for (int i = 0; i < parameters.Length; i++)
					Adapter.addParameter(cmd, "param" + (i + 1), parameters[i] ?? DBNull.Value);
			return cmd;
		}

		/// <summary>
		/// Выполнить запрос, не возвращающий строк
		/// </summary>
		public static int executeNonQuery(string query, params object[] parameters)
		{
			using (DbConnection conn = openConnection())
			using (DbCommand cmd = command(conn, query, parameters))
				return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Выполнить запрос, вернуть первое значение (null вместо DBNull)
		/// </summary>
		public static object executeScalar(string query, params object[] parameters)
		{
			using (DbConnection conn = openConnection())
			using (DbCommand cmd = command(conn, query, parameters))
			{
				object o = cmd.ExecuteScalar();
				return o is DBNull ? null : o;
			}
		}

		/// <summary>
		/// Выполнить INSERT и вернуть значение созданного первичного ключа
		/// </summary>
		protected static int executeInsert(string query, params object[] parameters)
		{
			using (DbConnection conn = openConnection())
			{
				if (Adapter.joinGetPKQuery)
				{
					using (DbCommand cmd = command(conn, query + "; " + Adapter.getGeneratedPKQuery(), parameters))
						return Convert.ToInt32(cmd.ExecuteScalar());
				}
				using (DbCommand cmd = command(conn, query, parameters))
					cmd.ExecuteNonQuery();
				using (DbCommand cmd = command(conn, Adapter.getGeneratedPKQuery(), null))
					return Convert.ToInt32(cmd.ExecuteScalar());
			}
		}

		/// <summary>
		/// Выбрать записи полным запросом
		/// </summary>
		public static List<T> select<T>(string query, params object[] parameters) where T : AGenericDBRecord, new()
		{
			List<T> result = new List<T>();
			using (DbConnection conn = openConnection())
			using (DbCommand cmd = command(conn, query, parameters))
			using (DbDataReader reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					T rec = new T();
					rec.read(reader);
					result.Add(rec);
				}
			}
			return result;
		}

		/// <summary>
		/// Первая запись полного запроса или null
		/// </summary>
		public static T getFromQuery<T>(string query, params object[] parameters) where T : AGenericDBRecord, new()
		{
			List<T> l = select<T>(query, parameters);
			return l.Count > 0 ? l[0] : null;
		}

		/// <summary>
		/// Все записи таблицы T с условием where (пустое - все), в порядке orderBy
		/// </summary>
		public static List<T> getAll<T>(string where, string orderBy, params object[] parameters) where T : AGenericDBRecord, new()
		{
			string q = new T().SelectQuery;
			if (!String.IsNullOrEmpty(where)) q += " WHERE " + where;
			if (!String.IsNullOrEmpty(orderBy)) q += " ORDER BY " + orderBy;
			return select<T>(q, parameters);
		}

		/// <summary>
		/// Первая запись таблицы T с условием where или null
		/// </summary>
		public static T get<T>(string where, params object[] parameters) where T : AGenericDBRecord, new()
		{
			List<T> l = getAll<T>(where, null, parameters);
			return l.Count > 0 ? l[0] : null;
		}

		/// <summary>
		/// Запись таблицы T по первичному ключу или null
		/// </summary>
		public static T getById<T>(int recordId) where T : AGenericDBRecord, new()
		{
			T r = new T();
			return r.getById(recordId) ? r : null;
		}

		/// <summary>
		/// Перечитать запись по первичному ключу
		/// </summary>
		public virtual bool getById(int recordId)
		{
			string q = SelectQuery + " WHERE " + IdColumn + "=@param1";
			using (DbConnection conn = openConnection())
			using (DbCommand cmd = command(conn, q, new object[] { recordId }))
			using (DbDataReader reader = cmd.ExecuteReader())
			{
				if (!reader.Read()) return false;
				read(reader);
				return true;
			}
		}

		/// <summary>
		/// Удалить запись по первичному ключу
		/// </summary>
		public virtual void delete()
		{
			executeNonQuery("DELETE FROM " + TableName + " WHERE " + IdColumn + "=@param1", Id);
		}

		/// <summary>
		/// Записать одно поле записи
		/// </summary>
		public virtual void updateColumnValue(string column, object value)
		{
			executeNonQuery("UPDATE " + TableName + " SET " + column + "=@param1 WHERE " + IdColumn + "=@param2", value, Id);
			if (dbFields != null) dbFields[column.ToUpper()] = value;
		}

		protected static object dbValue(object v)
		{
			return v ?? DBNull.Value;
		}
		#endregion
	}
}
