/*
 * Opens SQL Server connections from one process-wide connection string. That string is either a
 * value assigned through ConnectionString or, while none is assigned, the DBConnectionString app
 * setting.
 */
using System.Configuration;

using System.Data.SqlClient;

namespace AlleNor.Modelling.Generators
{
	public sealed class DataConnector
	{
        private static string _connectionString = null;

		/// <summary>
		/// Returns a connection that is already open; the caller owns it and must close or dispose
		/// it.
		/// </summary>
		public static SqlConnection getConnection()
		{
            string configConnection = _connectionString == null ? ConfigurationManager.AppSettings["DBConnectionString"] : _connectionString;
            
            SqlConnection conn = new SqlConnection(configConnection);
			conn.Open();
			return conn;
		}

        public static string ConnectionString
        {
            get
            {
                if (_connectionString != null) return _connectionString;
                return ConfigurationManager.AppSettings["DBConnectionString"];
            }
            set { _connectionString = value; }
        }     
	}
}
