#region Using Directives


#endregion //Using Directives

namespace AlleNor.DBMS
{
	/// <summary>
	/// Specifies the preferred method to execute a command for DataRetrieval purposes; according to PreferredCommandExecutionTypes and record type members
	/// </summary>
    public enum CommandExecutionTypes
	{
		/// <summary>
		/// Unknown is 0, so an unset field reads as Unknown.
		/// </summary>
		Unknown,
		ExecuteReader, //"ExecuteReader" 
		ExecuteScalar, //"ExecuteScalar"
		ExecuteXmlReader, //"ExecuteXMLReader"
		ExecuteSingleRow, //"ExecuteSingleRow"
		ExecuteNonQuery, //"ExecuteNonQuery
		ExecuteNonQueryWithRowsAffected,
		ExecuteNonQueryWithRowCount,
		ExecuteDataReaderWithOutputParameters
	}
}
