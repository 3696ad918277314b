using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using Courier.NET.DB;

namespace MelveLin.DB
{
	/// <summary>
	/// Создает адаптер БД по типу (MSSQL, SQLCE) и создает схему на новой базе
	/// </summary>
	public static class CourierDBConnFactory
	{
		/// <summary>
		/// Файл схемы БД (рядом с программой, в папке sql)
		/// </summary>
		public const string SCHEMA_FILE = "courier.sql";

		public static CourierDBAdapter getDBAdapter(string dbType, string connectionString, string user, string password)
		{
			CourierDBAdapter a;
			if (String.Equals(dbType, CourierSQLCEDBAdapter.SQLCE, StringComparison.OrdinalIgnoreCase))
				a = new CourierSQLCEDBAdapter(connectionString, user, password);
			else if (String.IsNullOrEmpty(dbType) || String.Equals(dbType, CourierMSSQLDBAdapter.MSSQL, StringComparison.OrdinalIgnoreCase))
				a = new CourierMSSQLDBAdapter(connectionString, user, password);
			else
				throw new ArgumentException("Неизвестный тип БД: " + dbType);
			return a;
		}

		/// <summary>
		/// Путь файла схемы: папка sql рядом с программой
		/// </summary>
		public static string getSchemaFilePath()
		{
			string[] dirs = { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(CourierDBConnFactory).Assembly.Location) };
			foreach (string d in dirs)
			{
				string p = Path.Combine(Path.Combine(d, "sql"), SCHEMA_FILE);
				if (File.Exists(p)) return p;
			}
			throw new FileNotFoundException("Не найден файл схемы БД sql/" + SCHEMA_FILE);
		}

		/// <summary>
		/// Есть ли в базе таблицы программы
		/// </summary>
		public static bool schemaExists(ICourierDBAdapter adapter)
		{
			using (DbConnection conn = adapter.getDBConnection())
			{
				conn.Open();
				try
				{
					using (DbCommand cmd = adapter.createCommand(conn, "SELECT COUNT(*) FROM DOCS"))
						cmd.ExecuteScalar();
					return true;
				}
				catch (DbException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Создать схему на новой базе (если таблиц программы нет); возвращает true, если создавали
		/// </summary>
		public static bool ensureSchema(ICourierDBAdapter adapter)
		{
			if (schemaExists(adapter)) return false;
			string script = File.ReadAllText(getSchemaFilePath(), Encoding.UTF8);
			// справочники программы - после схемы (sql/references.sql)
			string refs = Path.Combine(Path.GetDirectoryName(getSchemaFilePath()), "references.sql");
			if (File.Exists(refs)) script += "\n" + File.ReadAllText(refs, Encoding.UTF8);
			using (DbConnection conn = adapter.getDBConnection())
			{
				conn.Open();
				foreach (string stmt in splitScript(script))
					using (DbCommand cmd = adapter.createCommand(conn, stmt))
						cmd.ExecuteNonQuery();
			}
			return true;
		}

		/// <summary>
		/// Разбить скрипт на команды: команда заканчивается строкой с ';' в конце; строки '--' - комментарии
		/// </summary>
		public static List<string> splitScript(string script)
		{
			List<string> res = new List<string>();
			StringBuilder sb = new StringBuilder();
			foreach (string raw in script.Replace("\r\n", "\n").Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("--")) continue;
				sb.Append(line).Append('\n');
				if (line.EndsWith(";"))
				{
					res.Add(sb.ToString().TrimEnd('\n', ';'));
					sb.Length = 0;
				}
			}
			if (sb.ToString().Trim().Length > 0) res.Add(sb.ToString().Trim());
			return res;
		}
	}
}
