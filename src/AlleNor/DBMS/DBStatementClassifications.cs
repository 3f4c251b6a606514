#region Using Directives


#endregion //Using Directives

namespace AlleNor.DBMS
{
	/// <summary>
	/// Specifies the classification of a DbStatement
	/// </summary>
	public enum DBStatementClassifications
	{
		/// <summary>
		/// Unknown is 0, so an unset classification reads as Unknown.
		/// </summary>
		Unknown,
		Query,
		Update,
		Delete,
		Insert,
		DDL,
		All
	}
}
