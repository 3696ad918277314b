// Stand-in for System.Data.SqlServerCe.SqlCeParameter and SqlCeParameterCollection (SQL Server
// Compact is not served): plain name/value holders copied into SQLite parameters on execution.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeParameter : DbParameter
	{
		public SqlCeParameter() { }
		public SqlCeParameter(string name, object value) { ParameterName = name; Value = value; }

		public override DbType DbType { get; set; }
		/// <summary>
		/// Starts as 0, which is not a ParameterDirection member, whereas the real class starts at
		/// Input.
		/// </summary>
		public override ParameterDirection Direction { get; set; }
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override string SourceColumn { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override object Value { get; set; }
		public override int Size { get; set; }
		public override void ResetDbType() { DbType = DbType.Object; }
	}

	public sealed class SqlCeParameterCollection : DbParameterCollection
	{
		private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

		public SqlCeParameter AddWithValue(string parameterName, object value)
		{
			SqlCeParameter p = new SqlCeParameter(parameterName, value);
			items.Add(p);
			return p;
		}

		public override int Add(object value) { items.Add((SqlCeParameter)value); return items.Count - 1; }
		public override void AddRange(Array values) { foreach (object o in values) Add(o); }
		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains(value as SqlCeParameter); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override int Count { get { return items.Count; } }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf(value as SqlCeParameter); }
		public override int IndexOf(string parameterName)
		{
			string n = (parameterName ?? "").TrimStart('@');
			return items.FindIndex(p => String.Equals((p.ParameterName ?? "").TrimStart('@'), n, StringComparison.OrdinalIgnoreCase));
		}
		public override void Insert(int index, object value) { items.Insert(index, (SqlCeParameter)value); }
		public override void Remove(object value) { items.Remove(value as SqlCeParameter); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { int i = IndexOf(parameterName); if (i >= 0) items.RemoveAt(i); }
		public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		/// <summary>
		/// An unknown name gives null here, whereas SQL Server Compact's collection throws an
		/// IndexOutOfRangeException.
		/// </summary>
		protected override DbParameter GetParameter(string parameterName) { int i = IndexOf(parameterName); return i >= 0 ? items[i] : null; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (SqlCeParameter)value; }
		/// <summary>
		/// An unknown name appends the parameter here instead of throwing as the real collection
		/// does.
		/// </summary>
		protected override void SetParameter(string parameterName, DbParameter value)
		{
			int i = IndexOf(parameterName);
			if (i >= 0) items[i] = (SqlCeParameter)value; else items.Add((SqlCeParameter)value);
		}
	}
}
