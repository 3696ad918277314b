// Stand-in for System.Data.SqlServerCe.SqlCeEngine (SQL Server Compact is not served): creates and
// checks the SQLite database file named by the connection string.
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeEngine : IDisposable
	{
		public string LocalConnectionString { get; set; }

		public SqlCeEngine() { }
		public SqlCeEngine(string connectionString) { LocalConnectionString = connectionString; }

		private string File { get { return new SqlCeConnection(LocalConnectionString).DataSource; } }

		public void CreateDatabase()
		{
			if (System.IO.File.Exists(File)) throw new IOException("The database file already exists: " + File);
			SqliteConnection.CreateFile(File);
		}

		/// <summary>
		/// Checks the file with SQLite's integrity check
		/// </summary>
		public bool Verify()
		{
			using (SqlCeConnection c = new SqlCeConnection(LocalConnectionString))
			{
				c.Open();
				using (SqliteCommand cmd = new SqliteCommand("PRAGMA integrity_check", c.Inner))
					return "ok".Equals(Convert.ToString(cmd.ExecuteScalar()), StringComparison.OrdinalIgnoreCase);
			}
		}

		public void Shrink()
		{
			using (SqlCeConnection c = new SqlCeConnection(LocalConnectionString))
			{
				c.Open();
				using (SqliteCommand cmd = new SqliteCommand("VACUUM", c.Inner))
					cmd.ExecuteNonQuery();
			}
		}

		public void Compact(string connectionString) { Shrink(); }

		public void Dispose() { }
	}
}
