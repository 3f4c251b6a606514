// Stands in for ODP.NET's Oracle.DataAccess.Client.OracleTransaction: holds the PostgreSQL (Npgsql)
// transaction a command runs in.
using Npgsql;

namespace Oracle.DataAccess.Client
{
	public sealed class OracleTransaction
	{
		internal readonly NpgsqlTransaction Transaction;

		internal OracleTransaction(NpgsqlTransaction transaction)
		{
			Transaction = transaction;
		}
	}
}
