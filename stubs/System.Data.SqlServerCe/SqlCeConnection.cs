// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact is not served):
// opens the .sdf file named by "Data Source" as an SQLite database through Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : DbConnection
	{
		private string connectionString = "";
		internal SqliteConnection Inner { get; private set; }

		public SqlCeConnection() { }
		public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

		public override string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value ?? ""; }
		}

		/// <summary>
		/// Path of the database file ("Data Source" of the SQL CE connection string)
		/// </summary>
		public override string DataSource
		{
			get
			{
				foreach (string part in connectionString.Split(';'))
				{
					int eq = part.IndexOf('=');
					if (eq < 0) continue;
					string key = part.Substring(0, eq).Trim().ToLowerInvariant();
					if (key == "data source" || key == "datasource")
						return part.Substring(eq + 1).Trim().Trim('"', '\'');
				}
				return "";
			}
		}

		public override string Database { get { return Path.GetFileNameWithoutExtension(DataSource); } }
		public override string ServerVersion { get { return "4.0.8876.1"; } }
		public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

		public override void Open()
		{
			if (State == ConnectionState.Open) return;
			string file = DataSource;
			if (file == "") throw new InvalidOperationException("The connection string has no Data Source.");
			SqlCeFunctions.EnsureRegistered();
			// A Data Source naming a file that does not exist opens a new, empty SQLite database
			// here, where SQL Server Compact throws because the file cannot be found.
			Inner = new SqliteConnection("Data Source=" + file + ";Version=3;DateTimeFormat=JulianDay;");
			Inner.Open();
			using (SqliteCommand pragma = new SqliteCommand("PRAGMA busy_timeout=10000", Inner))
				pragma.ExecuteNonQuery();
		}

		public override void Close()
		{
			if (Inner != null) { Inner.Close(); Inner.Dispose(); Inner = null; }
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException("SQL Server Compact has one database per file.");
		}

		/// <summary>
		/// The isolation level is ignored and an SQLite transaction is returned, whereas SQL Server
		/// Compact applies the level it is asked for.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			if (State != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
			return Inner.BeginTransaction();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqlCeCommand("", this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}
	}
}
