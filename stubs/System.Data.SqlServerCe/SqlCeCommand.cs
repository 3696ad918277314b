// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact is not served):
// translates the SQL Server dialect the program writes (TOP, @@identity, getDate()...) to SQLite
// and runs it through Mono.Data.Sqlite, giving back 32-bit integers as SQL Server does.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : DbCommand
	{
		private SqlCeConnection connection;
		private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

		public SqlCeCommand() { CommandText = ""; }
		public SqlCeCommand(string commandText) { CommandText = commandText; }
		public SqlCeCommand(string commandText, SqlCeConnection connection) { CommandText = commandText; this.connection = connection; }

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new SqlCeParameterCollection Parameters { get { return parameters; } }
		protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
		protected override DbTransaction DbTransaction { get; set; }

		public new SqlCeConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (SqlCeConnection)value; }
		}

		public override void Cancel() { }
		public override void Prepare() { }

		protected override DbParameter CreateDbParameter()
		{
			return new SqlCeParameter();
		}

		private SqliteCommand build()
		{
			if (connection == null || connection.State != ConnectionState.Open)
				throw new InvalidOperationException("ExecuteNonQuery requires an open and available Connection.");
			if (CommandType == CommandType.StoredProcedure)
				throw new NotSupportedException("SQL Server Compact does not support stored procedures.");
			SqliteCommand cmd = new SqliteCommand(SqlCeDialect.Translate(CommandText), connection.Inner);
			if (DbTransaction != null) cmd.Transaction = (SqliteTransaction)DbTransaction;
			foreach (SqlCeParameter p in parameters)
			{
				string name = p.ParameterName ?? "";
				if (name.Length > 0 && name[0] != '@' && name[0] != ':' && name[0] != '$') name = "@" + name;
				object v = p.Value ?? DBNull.Value;
				cmd.Parameters.Add(new SqliteParameter(name, v));
			}
			return cmd;
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand cmd = build())
				return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Any whole number in Int32 range comes back as int here, even from a BIGINT column, where
		/// SQL Server Compact would give a long.
		/// </summary>
		public override object ExecuteScalar()
		{
			using (SqliteCommand cmd = build())
				return SqlCeDataReader.Narrow(cmd.ExecuteScalar());
		}

		public new SqlCeDataReader ExecuteReader()
		{
			return (SqlCeDataReader)ExecuteDbDataReader(CommandBehavior.Default);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			SqliteCommand cmd = build();
			return new SqlCeDataReader(cmd, cmd.ExecuteReader(behavior));
		}
	}
}
