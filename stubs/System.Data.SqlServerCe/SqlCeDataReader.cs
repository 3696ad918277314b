// Stand-in for System.Data.SqlServerCe.SqlCeDataReader (SQL Server Compact is not served): reads
// an SQLite result and gives 64-bit integers that fit back as Int32, the type SQL Server uses for
// INT columns, COUNT(*) and identities.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeDataReader : DbDataReader
	{
		private readonly SqliteCommand command;
		private readonly SqliteDataReader inner;

		internal SqlCeDataReader(SqliteCommand command, SqliteDataReader inner)
		{
			this.command = command;
			this.inner = inner;
		}

		/// <summary>
		/// Narrowing depends on the value, not the column, so a BIGINT column gives int where SQL
		/// Server Compact gives long. A value outside Int32 range, such as 3000000000, stays long,
		/// so one column can yield both types.
		/// </summary>
		internal static object Narrow(object v)
		{
			if (v is long)
			{
				long l = (long)v;
				if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
			}
			return v;
		}

		public override object GetValue(int ordinal) { return Narrow(inner.GetValue(ordinal)); }
		public override int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++) values[i] = GetValue(i);
			return n;
		}
		/// <summary>
		/// Reports Int32 for every column that SQLite types as Int64, BIGINT included. This holds
		/// even for a row whose value GetValue leaves as long because it exceeds Int32 range.
		/// </summary>
		public override Type GetFieldType(int ordinal)
		{
			Type t = inner.GetFieldType(ordinal);
			return t == typeof(long) ? typeof(int) : t;
		}
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override int Depth { get { return inner.Depth; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(inner.GetValue(ordinal)); }
		public override byte GetByte(int ordinal) { return inner.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(inner.GetValue(ordinal)); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(inner.GetValue(ordinal)); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(inner.GetValue(ordinal)); }
		public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(inner.GetValue(ordinal)); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(inner.GetValue(ordinal)); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(inner.GetValue(ordinal)); }
		public override string GetName(int ordinal) { return inner.GetName(ordinal); }
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public override string GetString(int ordinal) { return Convert.ToString(inner.GetValue(ordinal)); }
		public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
		public override bool NextResult() { return inner.NextResult(); }
		public override bool Read() { return inner.Read(); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }

		public override void Close()
		{
			inner.Close();
			command.Dispose();
		}
	}
}
