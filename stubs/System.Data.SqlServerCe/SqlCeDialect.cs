// Part of the System.Data.SqlServerCe stand-in (SQL Server Compact is not served): rewrites the
// SQL Server forms the program's queries use into SQLite ones. String literals are left alone.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
	internal static class SqlCeDialect
	{
		private const string InfoSchemaTables =
			"(SELECT name AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE " +
			"FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite_%')";
		/// <summary>
		/// Gives only these four columns, and DATA_TYPE is the type text declared in SQLite. The
		/// INFORMATION_SCHEMA.COLUMNS of SQL Server has more, such as IS_NULLABLE.
		/// </summary>
		private const string InfoSchemaColumns =
			"(SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.type AS DATA_TYPE, p.cid + 1 AS ORDINAL_POSITION " +
			"FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite_%')";

		// sp_helplogins: the program's users (USERS) as logins, then as users of this database with their roles
		private const string HelpLogins =
			"SELECT DISTINCT USER_LOGIN AS LoginName, 'yes' AS AUser, 'courier' AS DefDBName, 'russian' AS DefLangName FROM USERS WHERE USER_DELETED=0; " +
			"SELECT USER_LOGIN AS LoginName, 'courier' AS DBName, USER_NAME AS UserName, 'User' AS UserOrAlias FROM USERS WHERE USER_DELETED=0 " +
			"UNION ALL SELECT USER_LOGIN, 'courier', ROLE_NAME, 'MemberOf' FROM USERS JOIN ROLES ON USER_ROLE_ID=ROLE_ID WHERE USER_DELETED=0";

		private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(\(\s*(\d+)\s*\)|(\d+))\s*", RegexOptions.IgnoreCase);

		private static readonly Tuple<Regex, string>[] Rules =
		{
			Tuple.Create(new Regex(@"@@identity", RegexOptions.IgnoreCase), "last_insert_rowid()"),
			Tuple.Create(new Regex(@"\bscope_identity\s*\(\s*\)", RegexOptions.IgnoreCase), "last_insert_rowid()"),
			Tuple.Create(new Regex(@"\bWITH\s*\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase), ""),
			Tuple.Create(new Regex(@"\bCONVERT\s*\(\s*DATETIME\s*,", RegexOptions.IgnoreCase), "CONVERT_DATETIME("),
			Tuple.Create(new Regex(@"\bDATEPART\s*\(\s*([A-Za-z]+)\s*,", RegexOptions.IgnoreCase), "DATEPART('$1',"),
			Tuple.Create(new Regex(@"\bINFORMATION_SCHEMA\.TABLES\b", RegexOptions.IgnoreCase), InfoSchemaTables),
			Tuple.Create(new Regex(@"\bINFORMATION_SCHEMA\.COLUMNS\b", RegexOptions.IgnoreCase), InfoSchemaColumns),
			Tuple.Create(new Regex(@"^\s*(EXEC\s+)?sp_helplogins\s*;?\s*$", RegexOptions.IgnoreCase), HelpLogins),
		};

		public static string Translate(string sql)
		{
			if (String.IsNullOrEmpty(sql)) return sql;
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < sql.Length)
			{
				int q = sql.IndexOf('\'', i);
				if (q < 0) q = sql.Length;
				sb.Append(code(sql.Substring(i, q - i)));
				if (q >= sql.Length) break;
				int end = q + 1;
				while (end < sql.Length)
				{
					if (sql[end] == '\'')
					{
						if (end + 1 < sql.Length && sql[end + 1] == '\'') { end += 2; continue; }
						break;
					}
					end++;
				}
				end = Math.Min(end + 1, sql.Length);
				// N'...' (Unicode literal) is a plain literal in SQLite
				if (sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n') && (sb.Length == 1 || !Char.IsLetterOrDigit(sb[sb.Length - 2]) && sb[sb.Length - 2] != '_'))
					sb.Length--;
				sb.Append(sql, q, end - q);
				i = end;
			}
			string res = limits(sb.ToString());
			// "(SELECT ...) ORDER BY ..." (SQL Server) is a sub-select for SQLite
			return Regex.IsMatch(res, @"^\s*\(\s*SELECT\b", RegexOptions.IgnoreCase) ? "SELECT * FROM " + res : res;
		}

		private static string code(string s)
		{
			foreach (Tuple<Regex, string> r in Rules)
				s = r.Item1.Replace(s, r.Item2);
			return s;
		}

		/// <summary>
		/// SELECT TOP(n) ... becomes SELECT ... LIMIT n at the end of the same parenthesised level
		/// </summary>
		private static string limits(string sql)
		{
			Match m;
			while ((m = Top.Match(sql)).Success)
			{
				string n = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
				string head = sql.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + " ";
				string rest = sql.Substring(m.Index + m.Length);
				int depth = 0, pos = 0;
				bool inStr = false;
				for (; pos < rest.Length; pos++)
				{
					char c = rest[pos];
					if (c == '\'') inStr = !inStr;
					if (inStr) continue;
					if (c == '(') depth++;
					else if (c == ')') { if (depth == 0) break; depth--; }
					else if (c == ';' && depth == 0) break;
				}
				sql = head + rest.Substring(0, pos).TrimEnd() + " LIMIT " + n + rest.Substring(pos);
			}
			return sql;
		}
	}
}
