/*
 * Opens Oracle connections and runs stored procedures as data readers. The parameterless
 * getConnection and the ConnectionString getter use a value set through ConnectionString and fall
 * back to the DBConnectionString app setting. GetData builds the command, runs it and hands the
 * open reader to the caller.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;
using System.Configuration;

using AlleNor;


namespace AlleNor.DBMS.Oracle
{
	public sealed class DataConnector
	{

		/// <summary>
		/// This is null until ConnectionString is set; while it is null, both readers go to
		/// configuration on every call.
		/// </summary>
		private static string _connectionString;

		public static OracleConnection getConnection ()
		{
			string connectionString;
			if (_connectionString == null) {
				connectionString = ConfigurationManager.AppSettings ["DBConnectionString"];
			}
			else {
				connectionString = _connectionString;
			}
			OracleConnection sqlCon = new OracleConnection (connectionString);
			sqlCon.Open ();
			return sqlCon;
		}

		public static OracleConnection getConnection (string sqlConnection)
		{
			InputValidator.ArgumentNullOrEmptyCheck (sqlConnection, "sqlConnection");

			OracleConnection sqlCon = new OracleConnection (sqlConnection);
			sqlCon.Open ();
			return sqlCon;
		}

		public static string ConnectionString {
			get {
				if (_connectionString != null) {
					return _connectionString;
				}
				return ConfigurationManager.AppSettings ["DBConnectionString"];
			}
			set {
				_connectionString = value;
			}
		}

		internal static
		OracleDataReader GetData (OracleConnection sqlCon, OracleTransaction tran, string StoredProcedureName, OracleParameter[] inputValues, CommandBehavior behavior)
		{
			OracleCommand sqlCmd = new OracleCommand (StoredProcedureName, sqlCon);
			// Parameters are matched by name, not by position, so their order in inputValues does
			// not matter.
			sqlCmd.BindByName = true;
			sqlCmd.CommandType = CommandType.StoredProcedure;
			sqlCmd.Transaction = tran;
			foreach (OracleParameter param in inputValues) {
				sqlCmd.Parameters.Add (param);
			}

			try {
				OracleDataReader objDataReader = sqlCmd.ExecuteReader (behavior);
				return objDataReader;
			}
			catch (Exception exc) {
				// On failure the connection is closed, any error while closing is ignored, and the
				// original exception is wrapped and rethrown.
				try {
					if (sqlCon.State != ConnectionState.Closed) {
						sqlCon.Close ();
					}
				}
				catch {
				}
				throw new Exception ("DB access error. Error in GetData() of the data provider", exc);
			}
		}
	}
}
