// Stands in for ODP.NET's Oracle.DataAccess.Client.OracleConnection: opens a PostgreSQL connection
// through Npgsql instead. The connection string is handed to Npgsql unchanged.
using System.Data;
using Npgsql;

namespace Oracle.DataAccess.Client
{
	public sealed class OracleConnection
	{
		internal readonly NpgsqlConnection Connection;

		public OracleConnection(string connectionString)
		{
			Connection = new NpgsqlConnection(connectionString);
		}

		public ConnectionState State
		{
			get { return Connection.State; }
		}

		/// <summary>The server: the PostgreSQL host.</summary>
		public string DataSource
		{
			get { return Connection.Host; }
		}

		public string DatabaseName
		{
			get { return Connection.Database; }
		}

		public void Open()
		{
			Connection.Open();
		}

		public void Close()
		{
			Connection.Close();
		}
	}
}
