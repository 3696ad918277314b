// Stand-in for System.Data.SqlServerCe.SqlCeDataAdapter (SQL Server Compact is not served):
// the framework's DbDataAdapter over SqlCeCommand.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeDataAdapter : DbDataAdapter
	{
		public SqlCeDataAdapter() { }
		public SqlCeDataAdapter(SqlCeCommand selectCommand) { SelectCommand = selectCommand; }
		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection) { SelectCommand = new SqlCeCommand(selectCommandText, connection); }
	}
}
