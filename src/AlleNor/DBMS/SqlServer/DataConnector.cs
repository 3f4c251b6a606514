using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// Used to connect to the back end data source
	/// </summary>
	public sealed class DataConnector
	{
		#region Connection stuff - manages our database connections
		/// <summary>
		/// This is shared by the whole process. While it is null, every read goes back to the
		/// DBConnectionString app setting.
		/// </summary>
		private static string _connectionString;

		/// <summary>
		/// Get a connection using the connection string for the database.
		/// </summary>
		/// <returns>Open sql connection opje</returns>
		public static SqlConnection getConnection()
		{
			// If the app setting is also missing, the connection string is null and Open throws.
			string connString = _connectionString == null? ConfigurationManager.AppSettings["DBConnectionString"]	: _connectionString;

			SqlConnection connection = new SqlConnection(connString);
			// The caller owns the returned open connection and must close or dispose it.
			connection.Open();

			return connection;
		}

		/// <summary>
		/// Get a connection using a connection string for the database.
		/// </summary>
		/// <param name="sqlConnection">The database connection string to use.</param>
		/// <returns></returns>
		public static SqlConnection getConnection( string sqlConnection )
		{
			AlleNor.InputValidator.ArgumentNullOrEmptyCheck(sqlConnection, "sqlConnection");
			SqlConnection connection = new SqlConnection(sqlConnection);
			connection.Open();
			return connection;
		}
		/// <summary>
		/// database connection string. Settable in case the calling appplciation changes the connection string.
		/// Has prority over config file setting
		/// </summary>
		public static string ConnectionString
		{
			get { return _connectionString == null ? ConfigurationManager.AppSettings["DBConnectionString"] : _connectionString; }
			set { _connectionString = value; }
		} // end prop

		#endregion

		#region CTor
		/// <summary>
		/// The C Tor- do not create an instance of this object
		/// </summary>
		public DataConnector()
		{
		} // end ctor
		#endregion

		#region original getData
		/// <summary>
		/// A null inputValues array throws before the command runs.
		/// </summary>
		internal static SqlDataReader GetData(SqlConnection sqlCon, SqlTransaction tran, string StoredProcedureName, SqlParameter[] inputValues, CommandBehavior behavior)
		{
			SqlCommand sqlcom = new SqlCommand(StoredProcedureName, sqlCon);
			sqlcom.CommandType = CommandType.StoredProcedure;
			sqlcom.Transaction = tran;

			foreach (SqlParameter p in inputValues)
			{
				sqlcom.Parameters.Add(p);
			}
			SqlDataReader dr;
			try
			{
				// The command is not disposed. The reader's lifetime and whether the connection
				// closes with it depend on the behavior passed in.
				dr = sqlcom.ExecuteReader(behavior);
			}
			catch (Exception e)
			{
				// attempt to close the connection clean
				try
				{ if (sqlCon.State != ConnectionState.Closed) { sqlCon.Close(); } }
				catch {}
				// wrap the exception
				throw new Exception("DB access error. Error in GetData() of the data provider", e);
			}

			return dr;
		}
		#endregion
	} // end Class 
}
