// Stand-in for System.Data.SqlServerCe.SqlCeProviderFactory (SQL Server Compact is not served):
// creates the stand-in connection, command, parameter and adapter.
using System;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory
	{
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

		public override DbConnection CreateConnection() { return new SqlCeConnection(); }
		public override DbCommand CreateCommand() { return new SqlCeCommand(); }
		public override DbParameter CreateParameter() { return new SqlCeParameter(); }
		public override DbDataAdapter CreateDataAdapter() { return new SqlCeDataAdapter(); }
	}
}
