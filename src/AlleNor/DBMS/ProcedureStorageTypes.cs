namespace AlleNor.DBMS
{
	/// <summary>
	/// Specifies where the procedure's definition is stored
	/// </summary>
	public enum ProcedureStorageTypes
	{
		/// <summary>
		/// Unknown is 0, the value of an unset field.
		/// </summary>
		Unknown,
		/// <summary>
		/// Procedure is stored in the database
		/// </summary>
		InDb,
		/// <summary>
		/// Procedure that the definition is stored in an external file that the db has access to
		/// </summary>
		External,
		/// <summary>
		/// Procedure is defined within a CLR
		/// </summary>
		InLine
	}
}
